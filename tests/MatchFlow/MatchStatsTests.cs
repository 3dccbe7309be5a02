using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.AI;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.MatchFlow
{
	// The stats a match raises for the human's controller (the first pad, the primary user's, on
	// the home side), as the front end ticker reads them, and the achievements they unlock.
	public class MatchStatsTests : System.IDisposable
	{
		public void Dispose()
		{
			MatchControlTests.Unplug();
		}

		static string Line(FrontendTicker.LocalStat stat)
		{
			return new FrontendTicker().GetLocalStat(stat);
		}

		[Fact]
		public void AMatchPlayedToItsEndFillsTheTickerAndUnlocksTheFirstTry()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				GameManager.GetInstance().GetGameSettings().CurrentAIDifficulty = GameSettings.AIDifficulty.AI_DIFFICULTY_HARD;
				var tries = world.Record<ScoreTry>();
				world.KickOff();
				referee.PossessionTeam = world.Home;
				Assert.False(ManagedSteam.Steam.Instance.Stats.IsAchievementStored("FirstTry"));
				MatchFlowTests.GroundTheBall(world);
				Assert.True(ManagedSteam.Steam.Instance.Stats.IsAchievementStored("FirstTry"));

				// Converted in line with the grounding, 15 m out (A places the ball, the pad kicks); a
				// drop goal from 30 m; a penalty goal from 25 m.
				world.RunUntil(() => referee.State == Referee.GameState.Conversion && referee.ConversionKickState == Referee.ConversionState.Setup);
				MatchControlTests.Tap(world, "button 0");
				MatchFlowTests.PadKickAtGoal(world, 0f);
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				referee.DropGoalDetected(world.Home.Players[9], 30);
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				referee.RulesManager.InfringementPosition = new Vector3(0, 0, 25 * world.Home.TargetDirection);
				referee.ResetToKickAtGoal(world.Home);
				world.RunUntil(() => referee.State == Referee.GameState.PenaltyKickForGoal);
				MatchFlowTests.PadKickAtGoal(world, 0f);

				MatchFlowTests.PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Halftime);
				// The human side kicks off the second half: A held starts the kick.
				referee.ResumeFromHalftime();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && world.Ball.HoldingPlayer != null);
				EngineHost.SetButton("button 0_1", true);
				world.Frames(5);
				EngineHost.SetButton("button 0_1", false);
				MatchFlowTests.PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Fulltime);
				world.RunUntil(() => !AchievementManager.IsSaveInProgress());

				Assert.Equal("Longest try: " + tries[0].Distance + " m", Line(FrontendTicker.LocalStat.LONGESTTRY));
				Assert.Equal("Longest goal kick: 25 m", Line(FrontendTicker.LocalStat.LONGESTKICK));
				Assert.Equal("Longest drop goal: 30 m", Line(FrontendTicker.LocalStat.DROPGOAL));
				Assert.Equal("Most tries in a match: 1", Line(FrontendTicker.LocalStat.TRIESMATCH));
				Assert.Equal("Most points in a match: 13", Line(FrontendTicker.LocalStat.POINTSMATCH));
				Assert.Equal("Most penalty goals in a match: 1", Line(FrontendTicker.LocalStat.PENALTYGOALSMATCH));
				Assert.Equal("Won 1 Drawn 0 Lost 0", Line(FrontendTicker.LocalStat.WINDRAWLOSS));
				Assert.Equal("Wins on hard: 100.00%", Line(FrontendTicker.LocalStat.WINHARD));
				Assert.Equal("Longest winning run: 1", Line(FrontendTicker.LocalStat.WINSTREAK));
				Assert.Equal("Tries per match: 1.00", Line(FrontendTicker.LocalStat.AVERAGESCOREMATCH));
				Assert.NotEqual(0, AchievementManager.GetInstance().GetPlayerStat(PlayerStatData.Stats.TimeInGame));
			}
		}

		// The human side's conversions are its own, through the pad: one kicked straight goes over,
		// one aimed full right goes wide, and both count in its goal kicking.
		[Fact]
		public void AHumanSideKicksItsOwnConversionsAimedByThePad()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				world.KickOff();
				foreach (float aim in new[] { 0f, 1f })
				{
					referee.PossessionTeam = world.Home;
					MatchFlowTests.GroundTheBall(world);
					world.RunUntil(() => referee.State == Referee.GameState.Conversion && referee.ConversionKickState == Referee.ConversionState.Setup);
					MatchControlTests.Tap(world, "button 0");
					MatchFlowTests.PadKickAtGoal(world, aim);
					world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				}
				Assert.Equal(2 * Referee.TRY_VALUE + Referee.CONVERSION_VALUE, referee.HomeTeamScore);
				Assert.Equal("Goal kicking success: 50.00%", Line(FrontendTicker.LocalStat.AVERAGEKICKGOAL));
			}
		}

		// The streak counts the wins in a row (above 0) or the losses (below 0); a draw ends it.
		[Fact]
		public void WinsOrLossesInARowMakeTheStreaksAndADrawEndsThem()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				// The human side won, won, lost, lost, lost, drew and won.
				int[] home = { 3, 3, 0, 0, 0, 3, 3 };
				int[] away = { 0, 0, 3, 3, 3, 3, 0 };
				float[] streaks = { 1, 2, -1, -2, -3, 0, 1 };
				for (int i = 0; i < streaks.Length; i++)
				{
					world.Referee.HomeTeamScore = home[i];
					world.Referee.AwayTeamScore = away[i];
					GameEventManager.Instance.FireEvent(new MatchComplete());
					Assert.Equal(streaks[i], AchievementManager.GetInstance().GetPlayerStat(PlayerStatData.Stats.CurrentStreak));
				}
				Assert.Equal("Longest winning run: 2", Line(FrontendTicker.LocalStat.WINSTREAK));
				Assert.Equal("Longest losing run: 3", Line(FrontendTicker.LocalStat.LOSESTREAK));
				world.RunUntil(() => !AchievementManager.IsSaveInProgress());
			}
		}
	}
}
