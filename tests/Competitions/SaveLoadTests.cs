/*
 * Plays two rounds of a league cup for one user club and snapshots the fixtures, the standings and
 * the total tries in player_stats. It then saves the season, clears both the in-memory season and
 * the game database, and loads the season back. Each snapshot must match before the remaining
 * matches are played out. Fixtures and Table turn the season into comparable string lists, and Win
 * plays each user match through CompetitionManagers.Play.
 */
using System.Collections.Generic;
using System.Linq;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using Xunit;

namespace Tests.Competitions
{
	public class SaveLoadTests
	{
		/// <summary>
		/// Writes each scheduled game as one line: date, week, type, both team ids, scores, home
		/// tries, completion and human control. A missing team is written as -1, so unfilled
		/// playoff slots still compare equal after loading.
		/// </summary>
		static List<string> Fixtures(SeasonDataManager season)
		{
			return season.GetScheduledGameList().Select(game => string.Join(" ", game.Date.ToString("d"), game.Week, game.GameCondition, game.HomeTeam == null ? -1 : game.HomeTeam.id,
				game.AwayTeam == null ? -1 : game.AwayTeam.id, game.HomeScore, game.AwayScore, game.GetHomeTriesFor(), game.Completed, game.IsHumanControlled)).ToList();
		}

		static List<string> Table(SeasonDataManager season)
		{
			// Single() requires the season to have exactly one standings table; each row becomes
			// id:points:difference.
			return season.GetStandings().Single().Select(row => row.TeamID + ":" + row.Points + ":" + row.GoalsDifference).ToList();
		}

		// The user's team wins its match by ten.
		static void Win(CompetitionManagers cup, int team)
		{
			// Puts the user club's score first or second by its side: at home it plays 20-10, away
			// 10-20.
			bool home = cup.Season.FindNextUserMatch().HomeTeam.id == team;
			cup.Play(home ? 20 : 10, home ? 10 : 20);
		}

		[Fact]
		public void ASeasonInProgressIsSavedLoadedBackAndPlayedOn()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.PRO12_CUP))
			{
				// Seven clubs (a bye each round), the user's club among them.
				SeasonDataManager season = cup.Season;
				cup.StartCup(40);
				Win(cup, 40);
				Win(cup, 40);
				List<string> fixtures = Fixtures(season), table = Table(season);
				// Read straight from the database, so the test can see this total fall to 0 after
				// the restart and return after the load.
				int tries = CompetitionManagers.Count("SELECT SUM(tries) AS n FROM player_stats");
				Assert.True(tries > 0);

				bool saved = false;
				// Run drives the save to its end; the flag shows that the completion callback was
				// called.
				cup.Run(season.SaveSeasonProgress(() => saved = true));
				Assert.True(saved);

				// A later session: the shipped database and no season, then Continue on the same cup.
				season.ResetSeasonData();
				cup.StartGameDatabase();
				Assert.Equal(0, CompetitionManagers.Count("SELECT SUM(tries) AS n FROM player_stats"));
				cup.Run(season.LoadSchedule(FrontEndDataManager.GameModes.PRO12_CUP));

				Assert.IsType<SeasonLoaded>(cup.Events.Last());
				// Date, scores, tries and completion must all come back unchanged, including for
				// games not yet played.
				Assert.Equal(fixtures, Fixtures(season));
				Assert.Equal(table, Table(season));
				Assert.Equal(new List<int> { 40 }, season.GetUserControlledTeamList());
				Assert.Equal(tries, CompetitionManagers.Count("SELECT SUM(tries) AS n FROM player_stats"));
				Assert.Equal(CompetitionData.RoundRobinType.DOUBLE, CompetitionDataManager.GetInstance().GetData().roundRobinType);

				// Played on to the end: the round robin, then the semi-finals and the final.
				while (season.FindNextUserMatch() != null)
				{
					Win(cup, 40);
				}
				Assert.True(season.GetScheduledGameList().All(game => game.Completed));
				Assert.Equal(40, season.GetSeasonWinningTeam().id);
				Assert.Equal(40, PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam().id);
			}
		}
	}
}
