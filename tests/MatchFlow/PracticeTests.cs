using PELRILOR;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using UnityEngine;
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

		// Practice opens with free play, which goes on as a match: a try, the conversion, then the
		// other side's kick-off. A place kick drill kicked over starts again where a match would
		// kick off.
		[Fact]
		public void FreePlayGoesOnAndADrillStartsAgainWhenItsPlayIsOver()
		{
			using (MatchWorld world = MatchWorld.Start(practice: true))
			{
				PracticeReferee referee = (PracticeReferee)world.Referee;
				world.KickOff();
				MatchFlowTests.GroundTheBall(world);
				Assert.Equal(Referee.GameState.PostTry, referee.State);
				world.RunUntil(() => referee.State == Referee.GameState.Conversion);
				Team scorers = referee.PossessionTeam;
				MatchFlowTests.KickAtGoal(world, true);
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.Same(scorers.OtherTeam, referee.PossessionTeam);

				GameEventManager.Instance.FireEvent(new StartDrill { NewDrillType = PracticeReferee.DrillType.PLACE_KICK });
				world.RunUntil(() => referee.State == Referee.GameState.PenaltyKickForGoal);
				MatchFlowTests.KickAtGoal(world, true);
				Assert.Equal(Referee.ConversionState.ResetToKickOff, referee.ConversionKickState);
				MatchFlowTests.KickAtGoal(world, true);
				Assert.Equal(Referee.GameState.PenaltyKickForGoal, referee.State);
			}
		}

		// In free play a ball carried into touch gives the other side the lineout, as in a match.
		[Fact]
		public void FreePlayBallInTouchGivesTheOtherSideTheLineout()
		{
			using (MatchWorld world = MatchWorld.Start(practice: true))
			{
				Referee referee = world.Referee;
				world.KickOff();
				Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
				MatchWorld.Place(carrier, new Vector3(33f, 0f, carrier.Position.z));
				world.RunUntil(() => referee.State == Referee.GameState.Lineout && referee.Ball.IsHeld && referee.Ball.HoldingPlayer != carrier, 300);
				Assert.Same(carrier.Team.OtherTeam, referee.Ball.HoldingPlayer.Team);
			}
		}
	}
}
