using System.Linq;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.SystemEvents;
using Tests.FrontEnd;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
	// The crowd of the match audio prefab, with its inspector curves: the beds start when the game is
	// ready, their volumes follow the intensity that Crowd builds each frame from its floor, the
	// ball's position, the clock and the score, plus the spikes that events add and that fade.
	public class CrowdTests
	{
		static float Intensity
		{
			get { return PELRILOR.Rugby.Audio.AudioHelpers.Instance.CrowdExcitementLevel; }
		}

		static AudioObject Bed(AudioItemNames bed)
		{
			return AudioController.GetPlayingAudioObjects(true).Single(audioObject => audioObject.audioID == bed.ToString());
		}

		[Fact]
		public void IntensityFollowsPlayAndSpikesAndPausesWithTheOverlay()
		{
			using (AudioScene scene = new AudioScene())
			{
				AudioScene.Fire(new GameReadyToStart());
				EngineHost.Frame();
				AudioObject low = Bed(AudioItemNames.bed_low_norm), high = Bed(AudioItemNames.bed_high_norm);
				Assert.NotNull(Bed(AudioItemNames.bed_med_norm));

				// A friendly's floor is 25 (give or take the 4 of its swell), once the welcome's spike
				// has gone; the ball deep in the opposition half lifts it, the ball in the home team's
				// own half hardly does.
				scene.Ball.Position = new Vector3(0f, 0f, -40f);
				EngineHost.Run(3f);
				float ownHalf = Intensity;
				Assert.InRange(ownHalf, 20f, 31f);
				scene.Ball.Position = new Vector3(0f, 0f, 40f);
				EngineHost.Run(1f);
				float attacking = Intensity;
				Assert.InRange(attacking - ownHalf, 20f, 35f);
				Assert.Equal(AudioScene.LowBed.Evaluate(attacking / 100f), low.volumeItem, 2);
				Assert.Equal(AudioScene.HighBed.Evaluate(attacking / 100f), high.volumeItem, 2);

				// Late in the half it rises, less so when the score is far apart.
				FrontEndWorld.Bind(scene.Referee.MatchClock, "totalSeconds", 39f * 60f);
				EngineHost.Run(1f);
				Assert.InRange(Intensity - attacking, 15f, 25f);
				scene.Referee.HomeTeamScore = 15;
				EngineHost.Run(1f);
				Assert.InRange(Intensity - attacking, 3f, 12f);
				float beforeTry = Intensity;

				// The home (focus) team scores: cheers and big applause, and a spike that fades over
				// its 8 seconds.
				AudioScene.Fire(new ScoreTry { ScorerId = AudioScene.FirstHomePlayer + 10, DidHomeTeamScore = true });
				string[] reactions = AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.CrowdReactions.ToString()).Select(audioObject => audioObject.audioID).ToArray();
				EngineHost.Run(0.5f);
				reactions = reactions.Concat(AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.CrowdReactions.ToString()).Select(audioObject => audioObject.audioID)).ToArray();
				Assert.Contains(AudioItemNames.crowd_applause_big.ToString(), reactions);
				Assert.Contains(reactions, id => id.StartsWith("crowd_cheer_"));
				Assert.InRange(Intensity - beforeTry, 20f, 60f);
				EngineHost.Run(8f);
				Assert.InRange(Intensity - beforeTry, -5f, 5f);

				// While the system's overlay is up the crowd holds where it is; it goes on after.
				AudioScene.Fire(new SystemUIEvent { SystemUIState = SystemUIEvent.SYSTEM_UI_STATE.CLOSE });
				float held = Intensity, heldVolume = high.volumeItem;
				scene.Ball.Position = new Vector3(0f, 0f, -40f);
				EngineHost.Run(1f);
				Assert.Equal(held, Intensity);
				Assert.Equal(heldVolume, high.volumeItem);
				AudioScene.Fire(new SystemUIEvent { SystemUIState = SystemUIEvent.SYSTEM_UI_STATE.OPEN });
				EngineHost.Run(1f);
				Assert.True(Intensity < held - 15f);
			}
		}

		[Fact]
		public void TheCrowdIsBehindTheSideThePlayerControls()
		{
			using (AudioScene scene = new AudioScene(awayIsHuman: true))
			{
				AudioScene.Fire(new GameReadyToStart());
				EngineHost.Frame();
				AudioScene.Fire(new ScoreTry { ScorerId = AudioScene.FirstHomePlayer + 10, DidHomeTeamScore = true });
				EngineHost.Frame();
				Assert.Equal(new[] { AudioItemNames.crowd_boos.ToString() },
					AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.CrowdReactions.ToString()).Select(audioObject => audioObject.audioID).Where(id => !id.StartsWith("crowd_applause")).ToArray());
			}
		}

		[Fact]
		public void APracticeHasItsAmbienceInsteadOfACrowd()
		{
			using (AudioScene scene = new AudioScene(practice: true))
			{
				AudioScene.Fire(new GameReadyToStart());
				Assert.Equal(new[] { AudioItemNames.bed_practice_ambience.ToString() }, AudioController.GetPlayingAudioObjects().Select(audioObject => audioObject.audioID).ToArray());
				Assert.Equal(10f, Intensity);
			}
		}
	}
}
