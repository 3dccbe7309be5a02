using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.FrontEnd;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
	// The commentary as the match plays it: game events reach SpeechEventDispatcher, which triggers
	// the cues of the five context modules; SpeechContextManager picks a cue whose conditions hold
	// and a sample of its bank from the shipped sample list, and has AudioPlayer play it.
	public class CommentaryTests
	{
		[Fact]
		public void ACardATryAKickAtGoalAndATackleEachGetTheirLines()
		{
			using (AudioScene scene = new AudioScene())
			{
				scene.StartSpeech();
				AudioHelpers.Instance.CrowdExcitementLevel = 60f;

				// The play-by-play line, then the colour commentator's.
				AudioScene.Fire(new CardGiven { CardType = CardManager.CardType.Red, PlayerId = AudioScene.FirstAwayPlayer });
				Assert.Equal(new[] { "PlayerCarded M_PLAYER_CARDED_RED", "PlayerCarded C_PLAYER_CARDED_RED" }, scene.Lines());

				scene.Ball.Position = new Vector3(0f, 0f, 52f);
				AudioScene.Fire(new ScoreTry { ScorerId = AudioScene.FirstHomePlayer + 10, Distance = 20f, DidHomeTeamScore = true });
				List<string> lines = scene.Lines();
				Assert.StartsWith("Try M_TRY", lines[0]);
				Assert.StartsWith("Try C_TRY", lines[1]);

				scene.State = Referee.GameState.Conversion;
				scene.Ball.KickedBy = scene.Home.Players[9];
				AudioScene.Fire(new ConversionStateChange { CurrentState = Referee.ConversionState.BallIsKicked, NewState = Referee.ConversionState.KickIsGood });
				lines = scene.Lines();
				Assert.Equal("GoalKickSuccess M_KICK_SUCCESS_CONVERSION_GEN", lines[0]);
				Assert.StartsWith("GoalKickSuccess C_KICK_SUCCESS", lines[1]);

				scene.State = Referee.GameState.OpenPlay;
				scene.Ball.KickedBy = null;
				AudioScene.Fire(new TackleStart { TacklerId = AudioScene.FirstAwayPlayer + 6, TackleeId = AudioScene.FirstHomePlayer + 12 });
				Assert.Equal(new[] { "Tackle M_TACKLE_ATTEMPT_EXCITED" }, scene.Lines());
			}
		}

		[Fact]
		public void OpenPlayBringsPassiveLinesAndARepeatWaitsAsTheHistorySays()
		{
			using (AudioScene scene = new AudioScene())
			{
				scene.StartSpeech();
				AudioHelpers.Instance.CrowdExcitementLevel = 55f;
				AudioScene.Fire(new TackleStart { TacklerId = AudioScene.FirstAwayPlayer + 6, TackleeId = AudioScene.FirstHomePlayer + 12 });
				Assert.Equal(new[] { "Tackle M_TACKLE_ATTEMPT_EXCITED" }, scene.Lines());

				// The tackle cue waits two seconds after a line of its group (NotGroup2Sec).
				AudioScene.Fire(new TackleStart { TacklerId = AudioScene.FirstAwayPlayer + 6, TackleeId = AudioScene.FirstHomePlayer + 12 });
				Assert.Empty(scene.Lines());
				EngineHost.Run(2f);
				AudioScene.Fire(new TackleStart { TacklerId = AudioScene.FirstAwayPlayer + 5, TackleeId = AudioScene.FirstHomePlayer + 11 });
				Assert.Equal(new[] { "Tackle M_TACKLE_ATTEMPT_EXCITED" }, scene.Lines());

				// Late in the first half with the score close, the passive tick (every second of open
				// play) has the colour commentator talk about it, once speech has been silent a second.
				FrontEndWorld.Bind(scene.Referee.MatchClock, "totalSeconds", 36f * 60f);
				scene.Referee.HomeTeamScore = 3;
				EngineHost.Run(1.5f);
				Assert.Equal(new[] { "Passive C_SCORE_CLOSE" }, scene.Lines());
				EngineHost.Run(2f);
				Assert.Empty(scene.Lines());
			}
		}
	}
}
