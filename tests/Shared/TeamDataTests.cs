/*
 * Loads the shipped teams through the front end in a throwaway persistent folder. It then checks
 * squads, league filters and kit colour clashes. The kit test builds TeamData values directly and
 * needs no database.
 */
using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
	// TeamData over the shipped game database, loaded the way the front end loads it.
	public class TeamDataTests
	{
		/// <summary>
		/// Redirects the persistent path, creates the event manager and the manager objects, and
		/// builds the game database. It then pumps frames until the team-loading coroutine stops,
		/// runs the check, and undoes all of this in finally.
		/// </summary>
		static void WithLoadedTeams(System.Action<FrontEndDataManager> check)
		{
			string savedPersistentPath = EngineHost.PersistentDataPath;
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shared-teams-" + System.Guid.NewGuid());
			EngineHost.PersistentDataPath = folder;
			GameEventManager.CreateInstance();
			GameObject managers = new GameObject("Managers");
			try
			{
				managers.AddComponent<GameDataManager>();
				FrontEndDataManager frontEnd = managers.AddComponent<FrontEndDataManager>();
				GameDatabaseTests.InitGameDatabase();
				frontEnd.StartCoroutine(frontEnd.LoadTeams());
				// Stops after 1000 frames even if loading is unfinished; the check still runs, and
				// its asserts report what is missing.
				for (int frame = 0; frame < 1000 && EngineHost.HasRunningCoroutines(frontEnd); frame++) EngineHost.Frame();
				check(frontEnd);
			}
			finally
			{
				Object.DestroyImmediate(managers);
				GameEventManager.DestroyInstance();
				EngineHost.PersistentDataPath = savedPersistentPath;
				System.IO.Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void LoadRosterFromDBGivesTheTeamItsSquad()
		{
			WithLoadedTeams(frontEnd =>
			{
				TeamData team = frontEnd.GetTeamData(1);
				// Cleared first, so the asserts below can pass only from what LoadRosterFromDB
				// fills in.
				team.Roster.Clear();
				team.Captain = null;

				team.LoadRosterFromDB();

				// 25 entries: the 23 match-day places in order, each with its position id as
				// jersey number (index 0 is 1). The last entry has the short name "R". The game
				// roster keeps only the 23.
				Assert.Equal(25, team.Roster.Count);
				for (int i = 0; i < 23; i++)
				{
					Assert.Equal(i + 1, team.Roster[i].position.id);
					Assert.Equal(i + 1, team.Roster[i].jerseyNumber);
				}
				Assert.Equal("R", team.Roster[24].position.shortname);
				Assert.Equal(team.CaptainId, team.Captain.id);
				Assert.Equal(team.LongGoalKickerId, team.LongGoalKicker.id);
				Assert.Equal(23, team.GetGameRoster().Count);
			});
		}

		[Fact]
		public void LeagueFilterGivesEachCompetitionItsTeams()
		{
			WithLoadedTeams(frontEnd =>
			{
				List<TeamData> international = frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL);
				Assert.Equal(20, international.Count);
				Assert.True(international.TrueForAll(t => t.IsTeamInLeague((int)TeamData.LeagueInformation.WORLD_CUP)));
				Assert.Equal(frontEnd.GetTeamDataList().Count, frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.ALL).Count);
				// No AVIVA team appears in the international list.
				Assert.DoesNotContain(frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.AVIVA), international.Contains);
				Assert.Equal(TeamData.LeagueInformation.WORLD_CUP, TeamData.GetLeagueForGameMode(FrontEndDataManager.GameModes.WORLD_CUP));
			});
		}

		[Fact]
		public void KitColoursClashUntilTheAwayKitIsWorn()
		{
			TeamData home = new TeamData { HomeColorGroup = 3, AwayColorGroup = 5 };
			TeamData away = new TeamData { HomeColorGroup = 3, AwayBlue = 255, AwayAlpha = 255, AwayColorGroup = 1 };
			// Both home kits are in group 3, so they clash.
			Assert.True(home.DoesColorGroupClash(away.GetTeamColorGroup()));

			away.UseAwayKitColors = true;
			Assert.False(home.DoesColorGroupClash(away.GetTeamColorGroup()));
			// With the away kit worn, AwayBlue 255 gives a blue of 1 and the unset red gives 0.
			Assert.Equal(1f, away.GetTeamColor().b);
			Assert.Equal(0f, away.GetTeamColor().r);
		}
	}
}
