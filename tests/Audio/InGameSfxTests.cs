using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
	// The match's sound effects as the match audio prefab's InGameSfxManager plays them, with its
	// inspector settings: one-shots on the match events, the stadium PA on the pre-game camera pans, and the
	// players' calls each frame of a ruck (or maul, or pushing scrum).
	public class InGameSfxTests
	{
		static string[] Playing(AudioCategories category)
		{
			return AudioController.GetPlayingAudioObjectsInCategory(category.ToString()).Select(audioObject => audioObject.audioID).ToArray();
		}

		[Fact]
		public void EventsWhistleKickCatchTackleAndHitTheWoodworkAnthemsPlayAndRucksCall()
		{
			using (AudioScene scene = new AudioScene())
			{
				GameManager.GetInstance().GetGameData().TournamentCondition = GameData.TournamentType.WORLD_CUP;
				scene.State = Referee.GameState.PreGame;
				EngineHost.Frame();

				// The pans: the tournament's song, then each side's anthem, each stopping the one before.
				AudioScene.Fire(new PregameCameraChange { CurrentPan = 0, PanDuration = 6f });
				EngineHost.Frame();
				Assert.Equal(new[] { "world_in_union" }, Playing(AudioCategories.StadiumPA));
				AudioScene.Fire(new PregameCameraChange { CurrentPan = 1, PanDuration = 6f });
				EngineHost.Run(2.5f);
				Assert.Equal(new[] { "anthem_" + AudioScene.HomeTeamId }, Playing(AudioCategories.StadiumPA));
				AudioScene.Fire(new PregameCameraChange { CurrentPan = 2, PanDuration = 6f });
				EngineHost.Run(2.5f);
				Assert.Equal(new[] { "anthem_" + AudioScene.AwayTeamId }, Playing(AudioCategories.StadiumPA));
				AudioScene.Fire(new PresentationFinished { GameState = Referee.GameState.PreGame });
				EngineHost.Run(2.5f);
				Assert.Empty(Playing(AudioCategories.StadiumPA));

				scene.State = Referee.GameState.OpenPlay;
				AudioScene.Fire(new GameStateChange { CurrentState = Referee.GameState.PreGame, NewState = Referee.GameState.Kickoff });
				AudioScene.Fire(new BallKicked { KickType = Kicking.KickType.Kickoff });
				AudioScene.Fire(new PassReceived());
				AudioScene.Fire(new TackleStart());
				scene.Ball.Velocity = new Vector3(0f, 0f, 10f);
				AudioScene.Fire(new BallHitPost { Ball = scene.Ball });
				scene.Ball.Velocity = Vector3.zero;
				AudioScene.Fire(new BallBounce { Ball = scene.Ball });
				AudioScene.Fire(new RefereeStoppage { StoppageType = Referee.StoppageTypes.Try });
				AudioObject[] effects = AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.IngameSfx.ToString());
				Assert.Equal(new[] { "sfx_whistle_long", "sfx_kick_gen", "sfx_catch_gen", "sfx_group_tackle", "sfx_ball_post", "sfx_whistle_short" },
					effects.Select(effect => effect.audioID).ToArray());
				Assert.Equal(0.8f, effects[3].volumeItem);
				Assert.Equal(0.5f, effects[4].volumeItem, 2);

				// Each frame of a ruck the players call, louder as the crowd is; they stop when it ends.
				scene.State = Referee.GameState.Ruck;
				AudioHelpers.Instance.CrowdExcitementLevel = 100f;
				EngineHost.Frame();
				AudioObject call = AudioController.GetPlayingAudioObjects().Last(audioObject => audioObject.audioID == "sfx_player_calls");
				Assert.Equal(1f, call.volumeItem);
				scene.State = Referee.GameState.OpenPlay;
				AudioScene.Fire(new GameStateChange { CurrentState = Referee.GameState.Ruck, NewState = Referee.GameState.OpenPlay });
				EngineHost.Run(2.5f);
				Assert.DoesNotContain("sfx_player_calls", Playing(AudioCategories.IngameSfx));
			}
		}

		[Fact]
		public void AnAnthemStillLoadingWhenThePresentationEndsIsDropped()
		{
			using (AudioScene scene = new AudioScene())
			{
				EngineHost.Frame();
				AudioScene.Fire(new PregameCameraChange { CurrentPan = 1, PanDuration = 6f });
				AudioScene.Fire(new PresentationFinished { GameState = Referee.GameState.PreGame });
				EngineHost.RunFrames(3);
				Assert.Empty(Playing(AudioCategories.StadiumPA));

				// The next anthem plays again.
				AudioScene.Fire(new PregameCameraChange { CurrentPan = 2, PanDuration = 6f });
				EngineHost.RunFrames(3);
				Assert.Equal(new[] { "anthem_" + AudioScene.AwayTeamId }, Playing(AudioCategories.StadiumPA));
			}
		}
	}
}
