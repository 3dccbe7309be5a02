/*
 * Checks that the game database opens on first use, is rebuilt when initialised again, and carries
 * a version that validation matches only for the right version and file name. Each test points the
 * engine's persistent data path at its own temporary folder and reads results back with small
 * count queries. Dispose releases both databases, puts the path back and deletes the folder.
 */
using System;
using System.Collections;
using System.IO;
using PELRILOR.Rugby;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
	// The game database built from the shipped SQL (001_PELRILOR/Resources/Database) and the version check.
	public class GameDatabaseTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the Guid gives every test a folder of its
		/// own.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "shared-db-" + Guid.NewGuid());
		/// <summary>
		/// Read before the constructor changes it, so Dispose can put the earlier path back.
		/// </summary>
		readonly string savedPersistentPath = EngineHost.PersistentDataPath;

		public GameDatabaseTests()
		{
			EngineHost.PersistentDataPath = folder;
		}

		public void Dispose()
		{
			// Both databases are released before the folder holding their files is deleted.
			DatabaseManager.CleanupGameDatabase();
			DatabaseManager.CleanupProfileDatabase();
			EngineHost.PersistentDataPath = savedPersistentPath;
			Directory.Delete(folder, true);
		}

		internal static void InitGameDatabase()
		{
			bool done = false;
			// The completion callback is the only sign that the initialisation finished.
			IEnumerator init = DatabaseManager.InitGameDatabase(null, Database.GameDatabasePath, () => done = true);
			// Runs the coroutine to its end on this thread without engine frames; values it yields
			// are ignored.
			while (init.MoveNext()) { }
			Assert.True(done);
		}

		internal static int Count(string sql)
		{
			// The query must name its single result column "n"; Step returning true shows there
			// was a row to read.
			SQLiteQuery query = new SQLiteQuery(DatabaseManager.GetGameDatabase(), sql);
			Assert.True(query.Step());
			int count = query.GetInteger("n");
			query.Release();
			return count;
		}

		[Fact]
		public void OpensOnFirstUseFromTheShippedSql()
		{
			// Nothing is open before the first initialisation.
			Assert.Null(DatabaseManager.GetGameDatabase());
			InitGameDatabase();

			Assert.True(File.Exists(Path.Combine(folder, DatabaseManager.GAME_DATABASE_NAME)));
			// The World Cup (league 9, TeamData.LeagueInformation.WORLD_CUP) draws four pools of five.
			Assert.Equal(20, Count("SELECT COUNT(*) AS n FROM team_league_links WHERE leagueid=9"));
			// Every team has a full squad: the 23 match-day places once each, and its role players in it.
			Assert.Equal(0, Count("SELECT COUNT(*) AS n FROM teams te WHERE (SELECT COUNT(DISTINCT positionid) FROM team_player_links WHERE teamid=te.id AND positionid<=23) <> 23"
				+ " OR NOT EXISTS (SELECT 1 FROM team_player_links WHERE teamid=te.id AND playerid=te.captainid)"));
			Assert.True(DatabaseManager.ValidateDatabaseVersion(DatabaseManager.GetGameDatabase(), DatabaseManager.ROSTER_DATABASE_VERSION, DatabaseManager.GAME_DATABASE_NAME));
		}

		[Fact]
		public void InitialisingAgainRestoresTheShippedSquads()
		{
			InitGameDatabase();
			SQLiteQuery edit = new SQLiteQuery(DatabaseManager.GetGameDatabase(), "UPDATE players SET firstname=\"Edited\" WHERE id=1;");
			edit.Step();
			edit.Release();

			// Closing and initialising again must rebuild the data: the edit to player 1 is gone
			// afterwards, so the database is not simply reopened with the edit kept.
			DatabaseManager.CleanupGameDatabase();
			Assert.Null(DatabaseManager.GetGameDatabase());
			InitGameDatabase();

			Assert.Equal(0, Count("SELECT COUNT(*) AS n FROM players WHERE firstname='Edited'"));
		}

		[Fact]
		public void VersionValidationNeedsTheNamedVersion()
		{
			// A null database never validates.
			Assert.False(DatabaseManager.ValidateDatabaseVersion(null, 1, DatabaseManager.GAME_DATABASE_NAME));

			// A profile file from elsewhere, without a version table, is not valid.
			SQLiteDB foreign = new SQLiteDB();
			foreign.Open(Path.Combine(Application.persistentDataPath, DatabaseManager.PROFILE_DATABASE_NAME));
			Assert.False(DatabaseManager.ValidateDatabaseVersion(foreign, DatabaseManager.USER_PROFILE_DATABASE_VERSION, DatabaseManager.PROFILE_DATABASE_NAME));
			foreign.Close();

			InitGameDatabase();
			SQLiteDB game = DatabaseManager.GetGameDatabase();
			// One version above the stored one fails.
			Assert.False(DatabaseManager.ValidateDatabaseVersion(game, DatabaseManager.ROSTER_DATABASE_VERSION + 1, DatabaseManager.GAME_DATABASE_NAME));
			// The right version under the other file's name also fails.
			Assert.False(DatabaseManager.ValidateDatabaseVersion(game, DatabaseManager.ROSTER_DATABASE_VERSION, DatabaseManager.PROFILE_DATABASE_NAME));

			// A new profile file is stamped with the profile version.
			File.Delete(Path.Combine(folder, DatabaseManager.PROFILE_DATABASE_NAME));
			// The profile file left by the earlier Open was just deleted, so this initialisation
			// creates a new one.
			IEnumerator init = DatabaseManager.InitUserProfileDatabase(null);
			while (init.MoveNext()) { }
			Assert.True(DatabaseManager.ValidateDatabaseVersion(DatabaseManager.GetUserProfileDatabase(), DatabaseManager.USER_PROFILE_DATABASE_VERSION, DatabaseManager.PROFILE_DATABASE_NAME));
		}
	}
}
