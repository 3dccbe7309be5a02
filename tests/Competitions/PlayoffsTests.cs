using System.Collections.Generic;
using System.Linq;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using Xunit;

namespace Tests.Competitions
{
	public class PlayoffsTests
	{
		static int[] Teams(GameData game)
		{
			return new[] { game.HomeTeam.id, game.AwayTeam.id };
		}

		[Fact]
		public void PoolWinnersAndRunnersUpGoThroughTwoLeggedTiesToTheFinalAndTheBronzeFinal()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.CUSTOM_CUP))
			{
				// Two pools of three, every team the user's; two-legged semi-finals, a bronze final and a final.
				SeasonDataManager season = cup.Season;
				int[][] ids = { new[] { 1, 5, 9 }, new[] { 2, 6, 10 } };
				List<List<TeamUIData>> pools = ids.Select(pool => pool.Select(id => new TeamUIData(cup.FrontEnd.GetTeamData(id)) { mIsUserTeam = true }).ToList()).ToList();
				CompetitionDataManager.GetInstance().GetData().format = CompetitionData.FormatType.TOURNAMENT;
				season.SetSettings(4, 2, CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP, CompetitionData.PlayoffTieBreakType.SUDDEN_DEATH, true);
				cup.Run(season.CreateSchedule(pools));

				// Round robin: the team listed first in its pool wins, 30-10 in pool A, 30-20 in pool B.
				while (!season.IsInPlayoffs())
				{
					GameData game = season.FindNextUserMatch();
					int[] pool = ids.Single(p => p.Contains(game.HomeTeam.id));
					bool homeWins = System.Array.IndexOf(pool, game.HomeTeam.id) < System.Array.IndexOf(pool, game.AwayTeam.id);
					int loser = (pool == ids[0]) ? 10 : 20;
					cup.Play(homeWins ? 30 : loser, homeWins ? loser : 30);
				}
				Assert.IsType<RoundRobinComplete>(cup.Events.Last());

				// Seeds: 1 (+40) and 2 (+20) win their pools; 6 (50 scored) is the better runner-up but
				// 1 meets the runner-up of the other pool. The first legs are at the lower seed's ground.
				List<GameData> playoffs = season.GetSeasonData().GetPlayoffsGameList();
				Assert.Equal(new[] { 6, 1 }, Teams(playoffs[0]));
				Assert.Equal(new[] { 5, 2 }, Teams(playoffs[1]));
				Assert.Equal(new[] { 1, 6 }, Teams(playoffs[2]));
				Assert.Equal(new[] { 2, 5 }, Teams(playoffs[3]));

				cup.Play(20, 10);
				cup.Play(10, 30);
				// 25-25 on aggregate: the last leg's shoot-out decides, for the away side. 2 goes through on aggregate though it loses the last leg.
				cup.Play(15, 5, 0, 0, 3, 4);
				cup.Play(10, 25);

				// The winners meet in the final (left of the bracket at home in the last leg), the losers in the bronze final.
				Assert.Equal(new[] { 5, 1 }, Teams(playoffs[4]));
				Assert.Equal(new[] { 2, 6 }, Teams(playoffs[5]));
				Assert.Equal(new[] { 1, 5 }, Teams(playoffs[6]));
				Assert.Equal(new[] { 6, 2 }, Teams(playoffs[7]));
				Assert.Equal(GameData.GameType.FINAL, playoffs[7].GameCondition);
				Assert.Null(PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam());

				cup.Play(10, 20);
				cup.Play(10, 10);
				cup.Play(5, 10);
				cup.Play(13, 20);
				Assert.True(season.IsEndOfPostSeason());
				Assert.Null(season.FindNextUserMatch());
				Assert.Equal(2, PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam().id);
			}
		}
		[Fact]
		public void ASixTeamPlayoffSendsTheTopTwoStraightToTheSemiFinals()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.TOP14_CUP))
			{
				// No user team: the whole season is simulated, single-game knock-out ties included.
				cup.StartCup();
				cup.Season.SimToUserMatch(false);
				int[] seeds = cup.Season.GetStandings().Single().Select(row => row.TeamID).ToArray();
				List<GameData> playoffs = cup.Season.GetSeasonData().GetPlayoffsGameList();
				Assert.Equal(new[] { seeds[2], seeds[5] }, Teams(playoffs[0]));
				Assert.Equal(new[] { seeds[3], seeds[4] }, Teams(playoffs[1]));
				Assert.Equal(new[] { seeds[0], seeds[1] }, new[] { playoffs[2].HomeTeam.id, playoffs[3].HomeTeam.id });
				Assert.Equal(new[] { playoffs[0], playoffs[1] }.Select(game => game.GetWinningTeam().id).OrderBy(id => id), new[] { playoffs[2], playoffs[3] }.Select(game => game.AwayTeam.id).OrderBy(id => id));
				Assert.Equal(new[] { playoffs[2], playoffs[3] }.Select(game => game.GetWinningTeam().id), Teams(playoffs[4]));
				Assert.Same(playoffs[4].GetWinningTeam(), PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam());
			}
		}

		[Fact]
		public void ASixTeamPlayoffWithABronzeFinalSendsTheSemiFinalLosersToIt()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.CUSTOM_CUP))
			{
				// A simulated six-team knock-out cup: two first-round ties, the semi-finals, the bronze final, the final.
				List<TeamUIData> teams = Enumerable.Range(1, 6).Select(id => new TeamUIData(cup.FrontEnd.GetTeamData(id))).ToList();
				CompetitionDataManager.GetInstance().GetData().format = CompetitionData.FormatType.PLAYOFFS;
				cup.Season.SetSettings(6, 1, CompetitionData.PlayoffQualifyType.NONE, CompetitionData.PlayoffTieBreakType.EXTRA_TIME_PLUS_SUDDEN_DEATH, true);
				cup.Run(cup.Season.CreateSchedule(new List<List<TeamUIData>> { teams }));
				cup.Season.SimToUserMatch(false);

				List<GameData> playoffs = cup.Season.GetSeasonData().GetPlayoffsGameList();
				Assert.Equal(GameData.GameType.BRONZE_FINAL, playoffs[4].GameCondition);
				Assert.Equal(new[] { playoffs[2], playoffs[3] }.Select(game => game.GetLosingTeam().id), Teams(playoffs[4]));
				Assert.Equal(new[] { playoffs[2], playoffs[3] }.Select(game => game.GetWinningTeam().id), Teams(playoffs[5]));
				Assert.Same(playoffs[5].GetWinningTeam(), PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam());
			}
		}

		[Fact]
		public void AKnockOutCupStartsWithTheTiesAsThePoolSelectionPairsThem()
		{
			using (CompetitionManagers cup = new CompetitionManagers(FrontEndDataManager.GameModes.CUSTOM_CUP))
			{
				// Eight teams shown in two columns, left row i against right row i (team 7 - i).
				List<TeamUIData> teams = Enumerable.Range(1, 8).Select(id => new TeamUIData(cup.FrontEnd.GetTeamData(id))).ToList();
				CompetitionDataManager.GetInstance().GetData().format = CompetitionData.FormatType.PLAYOFFS;
				cup.Season.SetSettings(8, 1, CompetitionData.PlayoffQualifyType.NONE, CompetitionData.PlayoffTieBreakType.EXTRA_TIME_PLUS_SUDDEN_DEATH, false);
				cup.Run(cup.Season.CreateSchedule(new List<List<TeamUIData>> { teams }));

				Assert.True(cup.Season.PostSeasonOnly());
				Assert.True(cup.Season.IsInPlayoffs());
				List<GameData> firstRound = cup.Season.GetSeasonData().GetPlayoffsGameList().Take(4).ToList();
				Assert.Equal(new[] { 1, 8, 4, 5, 2, 7, 3, 6 }, firstRound.SelectMany(Teams));
				Assert.True(firstRound.All(game => game.GameCondition == GameData.GameType.QUARTER_FINAL));
			}
		}
	}
}
