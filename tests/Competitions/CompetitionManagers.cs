using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.SimEngine;
using UnityEngine;
using Xunit;

namespace Tests.Competitions
{
	// The managers a cup runs on, added to one object as ManagerInitializer adds them, over a game
	// database built from the shipped SQL in a data folder of its own, with the team list loaded.
	public class CompetitionManagers : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "competitions-" + Guid.NewGuid());
		readonly string savedPersistentPath = EngineHost.PersistentDataPath;
		public readonly GameObject Managers;
		public readonly FrontEndDataManager FrontEnd;
		public readonly SeasonDataManager Season;
		public readonly List<PELRILOR.Event> Events = new List<PELRILOR.Event>();

		public CompetitionManagers(FrontEndDataManager.GameModes mode)
		{
			EngineHost.Reset();
			Managers = new GameObject("Managers");
			EngineHost.PersistentDataPath = folder;
			Directory.CreateDirectory(folder);
			GameEventManager.CreateInstance();
			Managers.AddComponent<GameManager>();
			Managers.AddComponent<GameDataManager>();
			FrontEnd = Managers.AddComponent<FrontEndDataManager>();
			Managers.AddComponent<CompetitionDataManager>();
			Season = Managers.AddComponent<SeasonDataManager>();
			Managers.AddComponent<PlayoffsDataManager>();
			Managers.AddComponent<SimulationManager>();
			FrontEnd.GameMode = mode;
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(e => Events.Add(e));
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.RoundRobinComplete>(e => Events.Add(e));
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.MatchSimulationEvent>(e => Events.Add(e));
			StartGameDatabase();
		}

		public void Dispose()
		{
			UnityEngine.Object.DestroyImmediate(Managers);
			GameEventManager.DestroyInstance();
			EngineHost.PersistentDataPath = savedPersistentPath;
			Directory.Delete(folder, true);
		}

		// The shipped game database and its teams, as at the start of a session.
		public void StartGameDatabase()
		{
			Run(DatabaseManager.InitGameDatabase(FrontEnd, Database.GameDatabasePath, null));
			Run(FrontEnd.LoadTeams());
		}

		// Runs a coroutine the way the menus do, frame by frame, to its end.
		public void Run(IEnumerator routine)
		{
			Season.StartCoroutine(routine);
			for (int i = 0; i < 10000 && EngineHost.HasRunningCoroutines(Season); i++)
			{
				EngineHost.Frame();
			}
			Assert.False(EngineHost.HasRunningCoroutines(Season));
		}

		// A cup of a fixed mode with the user in control of the given teams, as the team selector hands them on.
		public void StartCup(params int[] userTeams)
		{
			List<TeamUIData> selector = FrontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL).Select(team => new TeamUIData(team)).ToList();
			selector.AddRange(userTeams.Where(id => selector.All(team => team.GetTeamID() != id)).Select(id => new TeamUIData(FrontEnd.GetTeamData(id))));
			selector.Where(team => userTeams.Contains(team.GetTeamID())).ToList().ForEach(team => team.ToggleUserControlledTeam());
			Season.ResetSeasonData();
			Season.UpdateTeamUIListWithUserControlledTeam(selector);
			Run(Season.CreateCupRoster(FrontEnd.GameMode));
		}

		// The user's next match played to the given result, and the results screen after it. The season hub hands the
		// fixture to the GameManager; at full time the referee hands it the teams' stats and marks the fixture completed
		// (a shootout score no match code writes, so it is set by hand).
		public GameData Play(int homeScore, int awayScore, int homeTries = 0, int awayTries = 0, int homeShootout = -1, int awayShootout = -1)
		{
			GameManager manager = GameManager.GetInstance();
			manager.SetGameData(Season.FindNextUserMatch());
			manager.SetHomeGameStats(new TeamGameStats { TeamScore = homeScore, NumOfTries = homeTries });
			manager.SetAwayGameStats(new TeamGameStats { TeamScore = awayScore, NumOfTries = awayTries });
			GameData game = manager.GetGameData();
			game.HomeShootoutScore = homeShootout;
			game.AwayShootoutScore = awayShootout;
			game.Completed = true;
			// The results screen records it and simulates the games up to the user's next match.
			Season.UpdateUserPlayedMatch(manager.GetGameData());
			Season.SimToUserMatch(false);
			return game;
		}

		public TeamScore Row(int teamId)
		{
			return Season.GetPoolStandings(teamId).Single(row => row.TeamID == teamId);
		}

		// The n of the statement's row (0 for a statement without rows).
		public static int Count(string sql, params int[] values)
		{
			SQLiteQuery query = new SQLiteQuery(DatabaseManager.GetGameDatabase(), sql);
			foreach (int value in values)
			{
				query.Bind(value);
			}
			int count = query.Step() ? query.GetInteger("n") : 0;
			query.Release();
			return count;
		}
	}
}
