using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using Xunit;

namespace Tests.Competitions
{
	public class SeasonPlayTests
	{
		[Fact]
		public void UserResultsAndSimulatedMatchesUpdateStandingsFixturesAndPlayerStats()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.FOUR_NATIONS_CUP))
			{
				// The four best-ranked nations, double round robin; the user has the first and the fourth seeds.
				cup.StartCup(2, 4);
				SeasonDataManager season = cup.Season;

				// A win with four tries against a four-point loss: 4 + try bonus, and a losing bonus.
				GameData won = cup.Play(24, 20, 4, 2);
				Assert.Equal(new[] { 2, 4 }, new[] { won.HomeTeam.id, won.AwayTeam.id });
				// The other game of the round is simulated; the user's next match waits.
				GameData simulated = season.GetScheduledGameList()[1];
				Assert.True(simulated.Completed);
				Assert.Equal(1, simulated.HomeTeam.id);
				Assert.False(season.FindNextUserMatch().Completed);
				Assert.Equal(2, season.GetScheduledGameList().Count(game => game.Completed));

				TeamScore first = cup.Row(2), fourth = cup.Row(4), home = cup.Row(1);
				Assert.Equal(new[] { 1, 1, 0, 0, 5, 1, 0 }, new[] { first.GamesPlayed, first.Wins, first.Draws, first.Losses, first.Points, first.TBP, first.LBP });
				Assert.Equal(new[] { 1, 0, 0, 1, 1, 0, 1 }, new[] { fourth.GamesPlayed, fourth.Wins, fourth.Draws, fourth.Losses, fourth.Points, fourth.TBP, fourth.LBP });
				Assert.Equal(simulated.HomeScore, home.GoalsFor);
				Assert.Equal(simulated.AwayScore, home.GoalsAgainst);

				// A draw: two points each.
				GameData drawn = cup.Play(10, 10, 1, 1);
				Assert.Equal(7, cup.Row(2).Points);
				Assert.Equal(1, cup.Row(2).Draws);
				Assert.Equal(home.Points + 2, cup.Row(1).Points);

				// Simulating the user's own match: it becomes the game the results screen shows.
				season.SimToUserMatch(true);
				GameData mine = GameManager.GetInstance().GetGameData();
				Assert.True(mine.Completed);
				Assert.True(mine.IsHumanControlled);
				Assert.IsType<MatchSimulationEvent>(cup.Events.Last());
				Assert.Equal(2, cup.Row(mine.AwayTeam.id).GamesPlayed);

				// Simulated games add to the season's player stats: the third nation's tries are its tries in its two games.
				int tries = season.GetScheduledGameList().Where(game => game.Completed && game != won && game != drawn)
					.Sum(game => (game.HomeTeam.id == 3 ? game.GetHomeTriesFor() : 0) + (game.AwayTeam.id == 3 ? game.GetAwayTriesFor() : 0));
				Assert.Equal(tries, season.GetAllPlayerStatsForTeam(3).Sum(player => player.Tries));
				Assert.Equal(CompetitionManagers.Count("SELECT MAX(tries) AS n FROM player_stats"), season.GetLeadingTryScorers(1).Single().Tries);
			}
		}
	}
}
