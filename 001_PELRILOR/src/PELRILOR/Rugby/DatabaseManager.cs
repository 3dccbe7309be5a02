using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Opens and closes the two SQLite databases. The game database (teams, players, lookups)
    /// is rebuilt from the shipped SQL each time it is initialised, into GAME_DATABASE_NAME under
    /// Application.persistentDataPath; edited squads come back from the save slots. The user
    /// profile database is the file PROFILE_DATABASE_NAME there, kept between runs. Each database
    /// records its name and version in its database_version table.
    /// </summary>
    public static class DatabaseManager
    {
        public const string GAME_DATABASE_NAME = "GameDatabase.db";
        public const string PROFILE_DATABASE_NAME = "UserProfile.db";
        public const int ROSTER_DATABASE_VERSION = 1;
        public const int USER_PROFILE_DATABASE_VERSION = 1;

        private static SQLiteDB gameDatabase = null;
        private static SQLiteDB profileDatabase = null;

        public static SQLiteDB GetGameDatabase()
        {
            return gameDatabase;
        }

        public static SQLiteDB GetUserProfileDatabase()
        {
            return profileDatabase;
        }

        /// <summary>
        /// Builds the game database afresh from the SQL text asset at path (a Resources path), opens
        /// it and calls onComplete. Any game database already open is closed first. Without the
        /// asset the database is left empty and an error is logged; onComplete is still called.
        /// </summary>
        public static IEnumerator InitGameDatabase(MonoBehaviour owner, string path, Action onComplete)
        {
            CleanupGameDatabase();

            ResourceRequest request = Resources.LoadAsync(path);
            yield return request;

            string file = Path.Combine(Application.persistentDataPath, GAME_DATABASE_NAME);
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            SQLiteDB db = new SQLiteDB();
            db.Open(file);

            TextAsset sql = request.asset as TextAsset;
            if (sql != null)
            {
                Execute(db, sql.text);
            }
            else
            {
                Debug.LogError("DatabaseManager: no game database SQL at Resources/" + path);
            }

            WriteDatabaseVersion(db, ROSTER_DATABASE_VERSION, GAME_DATABASE_NAME);
            gameDatabase = db;

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Opens the user profile database, creating the file (stamped with
        /// USER_PROFILE_DATABASE_VERSION) when there is none, then calls onComplete if given. Its
        /// tables are made by GameDataManager when it creates a profile.
        /// </summary>
        public static IEnumerator InitUserProfileDatabase(Action onComplete)
        {
            CleanupProfileDatabase();

            string file = Path.Combine(Application.persistentDataPath, PROFILE_DATABASE_NAME);
            bool isNew = !File.Exists(file);

            SQLiteDB db = new SQLiteDB();
            db.Open(file);
            if (isNew)
            {
                WriteDatabaseVersion(db, USER_PROFILE_DATABASE_VERSION, PROFILE_DATABASE_NAME);
            }
            profileDatabase = db;

            yield return null;

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// True only when db is open and its database_version table holds version for name. A
        /// database without that table (an old or foreign file) is not valid.
        /// </summary>
        public static bool ValidateDatabaseVersion(SQLiteDB db, int version, string name)
        {
            if (db == null)
            {
                return false;
            }

            bool valid = false;
            SQLiteQuery query = new SQLiteQuery(db, "SELECT version FROM database_version WHERE name = ?;");
            query.Bind(name);
            try
            {
                valid = query.Step() && query.GetInteger("version") == version;
            }
            catch (Exception)
            {
                valid = false;
            }
            query.Release();

            return valid;
        }

        public static void CleanupGameDatabase()
        {
            CleanupDatabase(gameDatabase);
        }

        public static void CleanupProfileDatabase()
        {
            CleanupDatabase(profileDatabase);
        }

        /// <summary>
        /// Closes db. When it is the game or profile database, that one counts as not open from
        /// then on (its Get returns null).
        /// </summary>
        public static void CleanupDatabase(SQLiteDB db)
        {
            if (db == null)
            {
                return;
            }

            db.Close();

            if (db == gameDatabase)
            {
                gameDatabase = null;
            }
            if (db == profileDatabase)
            {
                profileDatabase = null;
            }
        }

        /// <summary>
        /// Runs one statement (or script) with its values bound in order (numbers, flags as 0 or
        /// 1, texts); the statement is freed even when it fails.
        /// </summary>
        public static void Execute(SQLiteDB db, string sql, params object[] values)
        {
            SQLiteQuery query = new SQLiteQuery(db, sql);
            try
            {
                foreach (object value in values)
                {
                    if (value is string)
                    {
                        query.Bind((string)value);
                    }
                    else if (value is bool)
                    {
                        query.Bind((bool)value ? 1 : 0);
                    }
                    else
                    {
                        query.Bind((int)value);
                    }
                }
                query.Step();
            }
            finally
            {
                query.Release();
            }
        }

        public static bool HasTable(SQLiteDB db, string table)
        {
            SQLiteQuery query = new SQLiteQuery(db, "SELECT COUNT(*) AS count FROM sqlite_master WHERE type = 'table' AND name = ?;");
            query.Bind(table);
            try
            {
                return query.Step() && query.GetInteger("count") > 0;
            }
            finally
            {
                query.Release();
            }
        }

        private static void WriteDatabaseVersion(SQLiteDB db, int version, string name)
        {
            Execute(db, "CREATE TABLE IF NOT EXISTS database_version (name TEXT PRIMARY KEY, version INTEGER NOT NULL);");
            Execute(db, "INSERT OR REPLACE INTO database_version (name, version) VALUES (?, ?);", name, version);
        }
    }
}
