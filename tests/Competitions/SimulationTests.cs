/*
 * Checks the match simulation. A simulated fixture's score must equal the points rebuilt from the
 * player_stats rows of each side's players, and a fixed UnityEngine.Random seed must replay the
 * same score. A stronger side must win most games, sudden-death try chances must follow the away
 * side's overall rating, and a drawn last leg already decided on aggregate must not go to extra
 * time. Stat and Points read the stats by SQL joined on team_player_links, so each assertion
 * depends on the simulation having written its stats first.
 */
using System;
using System.Linq;
using PELRILOR.Rugby;
using PELRILOR.Rugby.SimEngine;
using Xunit;

namespace Tests.Competitions
{
	public class SimulationTests
	{
		static int Stat(string column, int teamId)
		{
			// Sums one player_stats column over every player linked to the team. The column name
			// is spliced into the SQL text and must be a real column; the team id is bound as a
			// parameter.
			return CompetitionManagers.Count("SELECT SUM(ps." + column + ") AS n FROM player_stats ps JOIN team_player_links tpl ON tpl.playerid = ps.playerid WHERE tpl.teamid = ?", teamId);
		}

		static int Points(int teamId)
		{
			// Rebuilds a score at rugby's point values: 5 per try, 2 per conversion, 3 per penalty
			// goal or drop goal. For example, 2 tries, 1 conversion and 2 penalty goals give 10 +
			// 2 + 6 = 18.
			return 5 * Stat("tries", teamId) + 2 * Stat("conversions_succeeded", teamId) + 3 * Stat("penalty_goals_succeeded", teamId) + 3 * Stat("drop_goals_succeeded", teamId);
		}

		[Fact]
		public void ASimulatedMatchIsScoredFromTheTeamsRatingsIntoTheFixtureAndThePlayerStats()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.WORLD_CUP))
			{
				cup.StartCup();
				GameData fixture = cup.Season.FindNextMatch();
				int home = fixture.HomeTeam.id, away = fixture.AwayTeam.id;
				// Setting the seed just before the call makes the random draws repeatable, which
				// the replay below relies on.
				UnityEngine.Random.seed = 5;
				SimulationManager.GetInstance().SimulateMatch(fixture, true, null);

				// The score is the players' tries, conversions, penalty goals and drop goals; every try has its conversion kick.
				Assert.True(fixture.Completed);
				Assert.Equal(new[] { Points(home), Points(away) }, new[] { fixture.HomeScore, fixture.AwayScore });
				Assert.Equal(new[] { Stat("tries", home), Stat("tries", away) }, new[] { fixture.GetHomeTriesFor(), fixture.GetAwayTriesFor() });
				Assert.Equal(new[] { Stat("tries", home), Stat("tries", away) }, new[] { Stat("conversions", home), Stat("conversions", away) });
				Assert.True(fixture.HomeScore + fixture.AwayScore > 0);
				Assert.True(Stat("yellowcards", home) + Stat("yellowcards", away) + Stat("redcards", home) + Stat("redcards", away) > 0);

				// The same seed plays the same match again.
				GameData again = new GameData(fixture.HomeTeam, fixture.AwayTeam, fixture.StadiumID, fixture.Date, fixture.Week, GameData.GameType.SEASON, false, false, false);
				UnityEngine.Random.seed = 5;
				SimulationManager.GetInstance().SimulateMatch(again, true, null);
				Assert.Equal(new[] { fixture.HomeScore, fixture.AwayScore }, new[] { again.HomeScore, again.AwayScore });

				// The first-ranked nation beats the last-ranked one nearly every time, at home or away.
				TeamData best = cup.FrontEnd.GetTeamData(2), worst = cup.FrontEnd.GetTeamData(19);
				// The ten games alternate venues, best side at home for even i and away for odd i,
				// so home advantage cannot carry the result. No seed is set here, so the count can
				// vary between runs, which is why the bar is eight and not ten.
				int wins = Enumerable.Range(0, 10).Count(i =>
				{
					GameData game = (i % 2 == 0) ? new GameData(best, worst, 0, DateTime.Now, 1, GameData.GameType.SEASON, false, false, false)
						: new GameData(worst, best, 0, DateTime.Now, 1, GameData.GameType.SEASON, false, false, false);
					SimulationManager.GetInstance().SimulateMatch(game, true, null);
					return game.GetWinningTeam() == best;
				});
				Assert.True(wins >= 8, wins + " wins in 10");
			}
		}
		// Sudden-death scoring chances between the fixture's teams, the away side rated overall as given.
		static int[] SuddenDeathTries(GameData fixture, int awayOverall)
		{
			// Count is used only to execute the UPDATE; the new rating is written before the
			// simulation below is set up.
			CompetitionManagers.Count("UPDATE teams SET overall = ? WHERE id = ?", awayOverall, fixture.AwayTeam.id);
			RugbySimulation simulation = new RugbySimulation();
			simulation.SimulateGame(fixture, true, null);
			// The tries returned at the end are read from these two objects, after the loop has
			// run its chances through them.
			TeamDataSimulation home = new TeamDataSimulation(fixture.HomeTeam, false), away = new TeamDataSimulation(fixture.AwayTeam, false);
			simulation.SetHomeTeam(home);
			simulation.SetAwayTeam(away);
			simulation.SetUpRosters();
			// Both calls use the same seed, so the two runs differ only in the away rating.
			UnityEngine.Random.seed = 3;
			for (int i = 0; i < 1000; i++)
			{
				simulation.ProcessSuddenDeathScoringChance();
			}
			return new[] { home.GetTriesScored(), away.GetTriesScored() };
		}

		[Fact]
		public void InSuddenDeathBothSidesHaveTryChancesThatFollowTheirRatings()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.WORLD_CUP))
			{
				cup.StartCup();
				GameData fixture = cup.Season.FindNextMatch();
				CompetitionManagers.Count("UPDATE teams SET overall = 50 WHERE id = ?", fixture.HomeTeam.id);
				// The home side is fixed at 50, so the two calls pit an away side rated 90 and one
				// rated 10 against the same opponent.
				int[] strongAway = SuddenDeathTries(fixture, 90), weakAway = SuddenDeathTries(fixture, 10);
				Assert.True(strongAway[0] > 0 && weakAway[0] > 0);
				Assert.True(weakAway[1] > 0);
				// Over 1000 chances, a margin of more than 20 tries requires the rating to make a
				// clear difference, beyond chance.
				Assert.True(strongAway[1] > weakAway[1] + 20, strongAway[1] + " against " + weakAway[1]);
			}
		}
		[Fact]
		public void ALastLegWonOnAggregateIsNotTakenToExtraTime()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.WORLD_CUP))
			{
				cup.StartCup();
				TeamData home = cup.FrontEnd.GetTeamData(1), away = cup.FrontEnd.GetTeamData(2);
				// A seed with which a game between two close rivals that may be drawn is drawn.
				int seed = Enumerable.Range(0, 300).First(s =>
				{
					UnityEngine.Random.seed = s;
					GameData game = new GameData(home, away, 0, DateTime.Now, 1, GameData.GameType.SEASON, false, false, false);
					SimulationManager.GetInstance().SimulateMatch(game, true, null);
					return game.HomeScore == game.AwayScore;
				});

				// The same game as the last leg of a tie whose first leg the home side won 50-0: no extra time.
				GameData firstLeg = new GameData(away, home, 0, DateTime.Now, 1, GameData.GameType.SEMI_FINAL, false, false, false);
				firstLeg.SetHomeScore(0);
				firstLeg.SetAwayScore(50);
				GameData lastLeg = new GameData(home, away, 0, DateTime.Now, 2, GameData.GameType.SEMI_FINAL, true, false, false);
				// Replaying the found seed gives the drawn game again, so a level score here shows
				// that no extra time was added.
				UnityEngine.Random.seed = seed;
				SimulationManager.GetInstance().SimulateMatch(lastLeg, false, firstLeg);
				Assert.Equal(lastLeg.HomeScore, lastLeg.AwayScore);
			}
		}
	}
}
