using PELRILOR;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using Xunit;

namespace Tests.MatchFlow
{
	// Practice mode: the in-match training menu starts a drill (StartDrill), and a drill over
	// starts again the same way.
	public class PracticeTests
	{
		[Fact]
		public void EachDrillStartsAndResets()
		{
			using (MatchWorld world = MatchWorld.Start(practice: true))
			{
				PracticeReferee referee = (PracticeReferee)world.Referee;
				Assert.True(RugbyGame.IsPracticeMode());
				Assert.True(PracticeReferee.IsCurrentDrillOfType(PracticeReferee.DrillType.FREEPLAY));

				var drills = new[]
				{
					new { Drill = PracticeReferee.DrillType.SCRUM, State = Referee.GameState.Scrum },
					new { Drill = PracticeReferee.DrillType.LINEOUT, State = Referee.GameState.Lineout },
					new { Drill = PracticeReferee.DrillType.MAUL, State = Referee.GameState.Lineout },
					new { Drill = PracticeReferee.DrillType.RUCK, State = Referee.GameState.OpenPlay },
					new { Drill = PracticeReferee.DrillType.PLACE_KICK, State = Referee.GameState.PenaltyKickForGoal },
					new { Drill = PracticeReferee.DrillType.FREEPLAY, State = Referee.GameState.Kickoff },
				};
				foreach (var drill in drills)
				{
					GameEventManager.Instance.FireEvent(new StartDrill { NewDrillType = drill.Drill });
					world.RunUntil(() => referee.State == drill.State);
					Assert.Equal(drill.Drill, referee.CurrentDrillType);
					Assert.Same(referee.HomeTeam, referee.PossessionTeam);
				}

				referee.ResetCurrentDrillWithTransition();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.Equal(PracticeReferee.DrillType.FREEPLAY, referee.CurrentDrillType);
			}
		}
	}
}
