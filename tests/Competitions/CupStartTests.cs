/*
 * Checks the pools and schedules that three kinds of cup start with, each in a fresh
 * CompetitionManagers that is disposed before the next: a World Cup with team 7 as the user's, a
 * club league with team 21, and a custom cup set up as its screens do, through
 * CompetitionDataManager and then SeasonDataManager.CreateSchedule. AssertRoundRobin counts the
 * games between every pair of a pool, and Playoffs lists the knock-out games' types in schedule
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using Xunit;

namespace Tests.Competitions
{
	public class CupStartTests
	{
		// Each pair of a pool meets legs times, sides swapped in the return game.
		static void AssertRoundRobin(List<GameData> schedule, List<TeamUIData> pool, int legs)
		{
			foreach (TeamUIData a in pool)
			{
				// Each ordered pair is visited, so with two legs both home counts are checked to
				// be 1, e.g. A home to B once and B home to A once; with one leg, one game either
				// way.
				foreach (TeamUIData b in pool.Where(b => b != a))
				{
					int home = schedule.Count(game => game.HomeTeam == a.mData && game.AwayTeam == b.mData);
					Assert.Equal(legs, home + schedule.Count(game => game.HomeTeam == b.mData && game.AwayTeam == a.mData));
					Assert.True(legs == 1 || home == 1);
				}
			}
		}

		static List<GameData.GameType> Playoffs(SeasonDataManager season)
		{
			return season.GetSeasonData().GetPlayoffsGameList().Select(game => game.GameCondition).ToList();
		}

		[Fact]
		public void AWorldCupAClubCupAndACustomCupStartWithTheirPoolsAndFullSchedule()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.WORLD_CUP))
			{
				SeasonDataManager season = cup.Season;
				cup.StartCup(7);
				// A single SeasonLoaded: starting the cup fires no round robin or simulation
				// events.
				Assert.IsType<SeasonLoaded>(cup.Events.Single());

				// Four pools of five dealt by rank, each a single round robin with a bye a round, then the knock-out rounds.
				List<List<TeamUIData>> pools = season.GetTeamUIList();
				Assert.Equal(new[] { 5, 5, 5, 5 }, pools.Select(pool => pool.Count));
				// Pool leaders ranked 1 to 4 show the pools are dealt by rank.
				Assert.Equal(new[] { 1, 2, 3, 4 }, pools.Select(pool => pool[0].mData.Rank));
				pools.ForEach(pool => AssertRoundRobin(season.GetScheduledGameList(), pool, 1));
				// 40 is 4 pools of 10 pairs (five teams, 5×4/2); 20 byes are 4 pools of 5 rounds
				// with one idle team each.
				Assert.Equal(40, season.GetSeasonData().GetSeasonGameList().Count(game => game.GameCondition == GameData.GameType.SEASON));
				Assert.Equal(20, season.GetScheduledGameList().Count(game => game.GameCondition == GameData.GameType.BYE));
				Assert.Equal(new[] { GameData.GameType.QUARTER_FINAL, GameData.GameType.QUARTER_FINAL, GameData.GameType.QUARTER_FINAL, GameData.GameType.QUARTER_FINAL,
					GameData.GameType.SEMI_FINAL, GameData.GameType.SEMI_FINAL, GameData.GameType.BRONZE_FINAL, GameData.GameType.FINAL }, Playoffs(season));
				// Knock-out games have no teams until the pools are played.
				Assert.True(season.GetSeasonData().GetPlayoffsGameList().All(game => game.HomeTeam == null && game.AwayTeam == null));
				Assert.True(season.GetScheduledGameList().All(game => game.TournamentCondition == GameData.TournamentType.WORLD_CUP));
				Assert.Equal(new List<int> { 7 }, season.GetUserControlledTeamList());
				// Team 7 plays the other four in its pool.
				Assert.Equal(4, season.GetScheduledGameList().Count(game => game.IsHumanControlled));
				Assert.Equal(1, season.FindNextUserMatch().Week);
				Assert.Equal(CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP, CompetitionDataManager.GetInstance().GetData().playoffQualify);
			}

			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.AVIVA_CUP))
			{
				// A club league: the league's six clubs play each other home and away, then semi-finals and a final.
				cup.StartCup(21);
				List<TeamUIData> league = cup.Season.GetTeamUIList().Single();
				Assert.Equal(6, league.Count);
				Assert.True(league.All(team => team.mData.IsTeamInLeague((int)TeamData.LeagueInformation.AVIVA)));
				AssertRoundRobin(cup.Season.GetScheduledGameList(), league, 2);
				// 6 clubs home and away: 6×5 = 30 games.
				Assert.Equal(30, cup.Season.GetSeasonData().GetSeasonGameList().Count);
				Assert.Equal(new[] { GameData.GameType.SEMI_FINAL, GameData.GameType.SEMI_FINAL, GameData.GameType.FINAL }, Playoffs(cup.Season));
				Assert.False(cup.Season.PostSeasonOnly());
			}

			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.CUSTOM_CUP))
			{
				// The custom cup screens: settings saved, pools drawn from the unused teams, playoff settings, schedule.
				CompetitionDataManager competitions = CompetitionDataManager.GetInstance();
				competitions.SaveData(new CompetitionData { format = CompetitionData.FormatType.TOURNAMENT, numberOfPools = 2, teamsPerPool = 4, teamCount = 8,
					roundRobinType = CompetitionData.RoundRobinType.DOUBLE, playoffs = true, playoffPlaces = 4, playoffLegs = 2,
					playoffQualify = CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP });
				// Resetting first lets every team be drawn; the next check shows the eight draws
				// are all different.
				competitions.ResetTeams();
				List<List<TeamUIData>> pools = Enumerable.Range(0, 2).Select(p => Enumerable.Range(0, 4).Select(t => new TeamUIData(competitions.GetRandomUnusedTeam())).ToList()).ToList();
				Assert.Equal(8, pools.SelectMany(pool => pool).Select(team => team.GetTeamID()).Distinct().Count());
				// The user takes the third team of the second pool, which the last assert finds as
				// the only user team.
				pools[1][2].ToggleUserControlledTeam();
				CompetitionData data = competitions.GetData();
				cup.Season.SetSettings(data.playoffPlaces, data.playoffLegs, data.playoffQualify, data.playoffTieBreak, data.hasBronzeFinal);
				// CreateSchedule is a coroutine, run frame by frame to its end.
				cup.Run(cup.Season.CreateSchedule(pools));

				pools.ForEach(pool => AssertRoundRobin(cup.Season.GetScheduledGameList(), pool, 2));
				// 2 pools of 4 home and away: 2×4×3 = 24.
				Assert.Equal(24, cup.Season.GetSeasonData().GetSeasonGameList().Count);
				// This schedule starts at week 0, where the World Cup's first user match is week
				// 1.
				Assert.Equal(0, cup.Season.GetScheduledGameList()[0].Week);
				// Two-legged semi-finals and final: a first leg, then the last leg a week later.
				Assert.Equal(new[] { GameData.GameType.SEMI_FINAL, GameData.GameType.SEMI_FINAL, GameData.GameType.SEMI_FINAL, GameData.GameType.SEMI_FINAL,
					GameData.GameType.FINAL, GameData.GameType.FINAL }, Playoffs(cup.Season));
				// Each two-legged tie lists its first leg before its last leg, so the flags
				// alternate per tie.
				Assert.Equal(new[] { false, false, true, true, false, true }, cup.Season.GetSeasonData().GetPlayoffsGameList().Select(game => game.LastLeg));
				Assert.Equal(pools[1][2].GetTeamID(), cup.Season.GetUserControlledTeamList().Single());
			}
		}
	}
}
