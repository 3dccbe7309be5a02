using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The profile and roster store. Its saves are files in the game's data folder
    /// (Application.persistentDataPath), one for each slot. Slot 0 is the user profile database
    /// itself (DatabaseManager.PROFILE_DATABASE_NAME), which SQLite writes in place; each other
    /// slot is a copy of the game database: NO_GAMEMODE holds the edited squads, each cup its own
    /// squads and season. The profile database keeps, for each user, rows of settings: the game
    /// options, the custom cup settings and the player stats. Added by ManagerInitializer;
    /// `manager` is that component.
    /// </summary>
    public class GameDataManager : MonoBehaviour
    {
        public enum SlotIds
        {
            UNKNOWN,
            NO_GAMEMODE,
            CUSTOM_CUP,
            AVIVA_CUP,
            PRO12_CUP,
            PROD2_CUP,
            TOP14_CUP,
            FOUR_NATIONS_CUP,
            SIX_COUNTRIES_CUP,
            SOUTHERN15_CUP,
            EUROPEAN_TROPHY,
            WORLD_CUP,
        }

        private const string SETTINGS_TABLE = "user_settings";
        private const string OPTIONS_SECTION = "options";
        private const string CUSTOM_CUP_SECTION = "customcup";
        private const string STATS_SECTION = "stats";

        public static GameDataManager manager = null;

        /// <summary>
        /// Whether saves are written. Off once the player chooses to go on without saving.
        /// </summary>
        public static bool StorageAvailable = true;

        /// <summary>Set by the last profile load: the profile holds a user's settings.</summary>
        public static bool ProfileHasData = false;

        /// <summary>Set by the last roster load: a saved roster was read into the game database.</summary>
        public static bool RosterHasData = false;

        public static bool IsValid()
        {
            return manager != null;
        }

        private void Awake()
        {
            manager = this;
            StorageAvailable = IsStorageDeviceAvailable();
        }

        private void OnDestroy()
        {
            if (manager == this)
            {
                manager = null;
            }
        }

        // The storage device: on this desktop build, the data folder.

        /// <summary>
        /// Keeps saving on only while the data folder can be used.
        /// </summary>
        public IEnumerator Init()
        {
            StorageAvailable = StorageAvailable && IsStorageDeviceAvailable();
            yield break;
        }

        public bool IsStorageDeviceAvailable()
        {
            try
            {
                return Directory.Exists(Application.persistentDataPath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool StorageDeviceRemoved()
        {
            return !IsStorageDeviceAvailable();
        }

        /// <summary>
        /// The data folder is the only storage there is: nothing to pick, no picker shown.
        /// </summary>
        public void SelectUserStorageDevice(int userIndex, bool showSystemUI)
        {
        }

        public bool IsSystemStorageUIVisible()
        {
            return false;
        }

        /// <summary>
        /// Nothing is remembered of a removal: StorageDeviceRemoved looks at the folder each time.
        /// </summary>
        public void StorageDeviceRemovedReset()
        {
        }

        // Files

        public static string GetUserProfileDataPath()
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar;
        }

        public static string GetFileNameForSlot(int slot)
        {
            if (slot == (int)SlotIds.UNKNOWN)
            {
                return DatabaseManager.PROFILE_DATABASE_NAME;
            }
            return ((SlotIds)slot).ToString().ToLowerInvariant() + ".sav";
        }

        public static bool DoesFileExist(string fileName)
        {
            return File.Exists(GetUserProfileDataPath() + fileName);
        }

        /// <summary>
        /// The slot of the front end's game mode; a mode without a slot of its own keeps its
        /// squads with NO_GAMEMODE.
        /// </summary>
        private static int GetRosterSlot()
        {
            int slot = FrontEndDataManager.Exists() ? FrontEndDataManager.GetInstance().GetSlotIdForMode() : (int)SlotIds.NO_GAMEMODE;
            return (slot == (int)SlotIds.UNKNOWN) ? (int)SlotIds.NO_GAMEMODE : slot;
        }

        // Roster

        /// <summary>
        /// Saves the game database to the slot of the current game mode.
        /// </summary>
        public static IEnumerator SaveRoster()
        {
            int slot = GetRosterSlot();
            SaveComplete.FileType type = (slot == (int)SlotIds.NO_GAMEMODE) ? SaveComplete.FileType.Roster : SaveComplete.FileType.SaveGame;
            StorageManager.SaveDatabase(DatabaseManager.GetGameDatabase(), GetUserProfileDataPath() + GetFileNameForSlot(slot), type);

            if (FrontEndDataManager.Exists())
            {
                FrontEndDataManager.GetInstance().OnRosterSaveCompleted();
            }
            yield break;
        }

        /// <summary>
        /// Reads the save of the current game mode into db.
        /// </summary>
        public static IEnumerator LoadGameDatabaseFile(SQLiteDB db)
        {
            return LoadGameDatabaseFileForMode(db, GetRosterSlot());
        }

        /// <summary>
        /// Reads the save in slot mode (a SlotIds value) into db. RosterHasData tells whether
        /// there was one to read.
        /// </summary>
        public static IEnumerator LoadGameDatabaseFileForMode(SQLiteDB db, int mode)
        {
            LoadSlot(db, mode);
            yield break;
        }

        /// <summary>
        /// Loads the save of the current game mode into db when there is one; the front end's
        /// DoesFileExist tells whether it was read.
        /// </summary>
        public static IEnumerator DoesGameDatabaseFileExist(SQLiteDB db)
        {
            int slot = GetRosterSlot();
            bool exists = DoesFileExist(GetFileNameForSlot(slot));
            if (exists)
            {
                LoadSlot(db, slot);
            }

            if (FrontEndDataManager.Exists())
            {
                FrontEndDataManager.GetInstance().DoesFileExist = exists && RosterHasData;
                FrontEndDataManager.GetInstance().IsDoneLoadingRoster = true;
            }
            yield break;
        }

        private static void LoadSlot(SQLiteDB db, int slot)
        {
            LoadComplete.FileType type = (slot == (int)SlotIds.NO_GAMEMODE) ? LoadComplete.FileType.Roster : LoadComplete.FileType.SaveGame;
            StorageManager.LoadCompleteResult result = StorageManager.LoadDatabase(db, GetUserProfileDataPath() + GetFileNameForSlot(slot), type);
            RosterHasData = (result == StorageManager.LoadCompleteResult.SUCCESS);

            if (FrontEndDataManager.Exists())
            {
                FrontEndDataManager.GetInstance().IsDoneLoadingRoster = true;
            }
        }

        public static void OnCreateAndLoadRosterCompletedCallback()
        {
            RosterHasData = FrontEndDataManager.GetInstance().SaveResult == StorageManager.SaveCompleteResult.SUCCESS;
        }

        // Profile

        /// <summary>
        /// The profile database is written as it changes, so saving it only confirms the file is
        /// there.
        /// </summary>
        public static IEnumerator SaveProfile()
        {
            bool written = DatabaseManager.GetUserProfileDatabase() != null && DoesFileExist(GetFileNameForSlot((int)SlotIds.UNKNOWN));
            StorageManager.ConfirmSave(written, SaveComplete.FileType.Profile);

            if (FrontEndDataManager.Exists())
            {
                FrontEndDataManager.GetInstance().OnProfileSaveCompleted();
            }
            yield break;
        }

        /// <summary>
        /// Gives the profile database its table and the user a row of settings: the current
        /// options and stats.
        /// </summary>
        public static IEnumerator CreateUserProfile(string name)
        {
            SQLiteDB db = DatabaseManager.GetUserProfileDatabase();
            DatabaseManager.Execute(db, "CREATE TABLE IF NOT EXISTS " + SETTINGS_TABLE + " (username TEXT NOT NULL, section TEXT NOT NULL, name TEXT NOT NULL, value TEXT," +
                    " PRIMARY KEY (username, section, name));");
            WriteUserSettingsToDB(name);
            ProfileHasData = true;
            yield break;
        }

        /// <summary>
        /// Checks the profile database: ProfileHasData tells whether a user's settings are in it.
        /// A file that is not a database loads as FAILED_CORRUPTED.
        /// </summary>
        public static IEnumerator LoadProfilesDatabaseFile(SQLiteDB db)
        {
            StorageManager.LoadCompleteResult result = StorageManager.LoadCompleteResult.SUCCESS;
            ProfileHasData = false;
            if (!DoesFileExist(GetFileNameForSlot((int)SlotIds.UNKNOWN)))
            {
                result = StorageManager.LoadCompleteResult.FAILED_FILE_DOES_NOT_EXIST;
            }
            else
            {
                try
                {
                    ProfileHasData = DatabaseManager.HasTable(db, SETTINGS_TABLE) && CountRows(db, "SELECT COUNT(*) AS count FROM " + SETTINGS_TABLE + ";") > 0;
                }
                catch (Exception)
                {
                    result = StorageManager.LoadCompleteResult.FAILED_CORRUPTED;
                }
            }

            StorageManager.ReportLoad(LoadComplete.FileType.Profile, result);

            if (FrontEndDataManager.Exists())
            {
                FrontEndDataManager.GetInstance().IsDoneLoadingProfile = true;
            }
            yield break;
        }

        public static void OnCreateAndLoadProfilesCompletedCallback()
        {
            GameEventManager.Instance.FireEvent(new ProfileDatabaseLoaded());
        }

        // Settings: rows of (user, section, name, value) in the profile database.

        /// <summary>
        /// Writes the user's options and stats, and in a custom cup its settings.
        /// </summary>
        public static void WriteUserSettingsToDB(string name)
        {
            SQLiteDB db = DatabaseManager.GetUserProfileDatabase();
            if (db == null || !DatabaseManager.HasTable(db, SETTINGS_TABLE))
            {
                return;
            }

            if (GameManager.GetInstance() != null)
            {
                WriteRows(db, name, OPTIONS_SECTION, GetValues(GameManager.GetInstance().GetGameOptions()));
            }
            if (AchievementManager.Exists())
            {
                WriteRows(db, name, STATS_SECTION, AchievementManager.GetInstance().GetPlayerStats());
            }
            if (FrontEndDataManager.Exists() && FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.CUSTOM_CUP
                && CompetitionDataManager.GetInstance() != null && CompetitionDataManager.GetInstance().GetData() != null)
            {
                WriteRows(db, name, CUSTOM_CUP_SECTION, GetValues(CompetitionDataManager.GetInstance().GetData()));
            }
        }

        /// <summary>
        /// Puts the user's saved options and stats back; what was never saved keeps its value.
        /// </summary>
        public static void LoadUserSettingsFromDB(string name, SQLiteDB db)
        {
            if (db == null || !DatabaseManager.HasTable(db, SETTINGS_TABLE))
            {
                return;
            }

            if (GameManager.GetInstance() != null)
            {
                GameOptions options = GameManager.GetInstance().GetGameOptions();
                SetValues(options, ReadRows(db, name, OPTIONS_SECTION));
                GameManager.GetInstance().SetGameOptions(options);
                AudioController.SetCategoryVolume(AudioCategories.USER_SPEECH.ToString(), options.CommentaryVolume);
                AudioController.SetCategoryVolume(AudioCategories.USER_SFX.ToString(), options.SFXVolume);
                AudioController.SetCategoryVolume(AudioCategories.USER_MUSIC.ToString(), options.MusicVolume);
            }
            if (AchievementManager.Exists())
            {
                AchievementManager.GetInstance().SetPlayerStats(ReadRows(db, name, STATS_SECTION));
            }
        }

        /// <summary>
        /// Puts the user's saved custom cup settings back into the competition data.
        /// </summary>
        public static void LoadCCSettingsFromDB(string name)
        {
            SQLiteDB db = DatabaseManager.GetUserProfileDatabase();
            CompetitionDataManager competitions = CompetitionDataManager.GetInstance();
            if (db == null || competitions == null || !DatabaseManager.HasTable(db, SETTINGS_TABLE))
            {
                return;
            }

            CompetitionData data = competitions.GetData() ?? new CompetitionData();
            SetValues(data, ReadRows(db, name, CUSTOM_CUP_SECTION));
            competitions.SaveData(data);
        }

        /// <summary>
        /// The settings of the season being played: a custom cup's are in the profile, the other
        /// cups' are fixed.
        /// </summary>
        public static void LoadSeasonDataFromDB()
        {
            if (FrontEndDataManager.Exists() && FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.CUSTOM_CUP)
            {
                LoadCCSettingsFromDB(FrontEndDataManager.GetInstance().GetUserName());
            }
        }

        private static int CountRows(SQLiteDB db, string sql)
        {
            SQLiteQuery query = new SQLiteQuery(db, sql);
            try
            {
                return query.Step() ? query.GetInteger("count") : 0;
            }
            finally
            {
                query.Release();
            }
        }

        private static void WriteRows(SQLiteDB db, string user, string section, Dictionary<string, string> values)
        {
            foreach (KeyValuePair<string, string> pair in values)
            {
                DatabaseManager.Execute(db, "INSERT OR REPLACE INTO " + SETTINGS_TABLE + " (username, section, name, value) VALUES (?, ?, ?, ?);", user, section, pair.Key, pair.Value);
            }
        }

        private static Dictionary<string, string> ReadRows(SQLiteDB db, string user, string section)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            SQLiteQuery query = new SQLiteQuery(db, "SELECT name, value FROM " + SETTINGS_TABLE + " WHERE username = ? AND section = ?;");
            query.Bind(user);
            query.Bind(section);
            while (query.Step())
            {
                values[query.GetString("name")] = query.GetString("value");
            }
            query.Release();
            return values;
        }

        /// <summary>
        /// The public numbers, flags, enums and texts of a settings object, by member name.
        /// </summary>
        private static Dictionary<string, string> GetValues(object settings)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (MemberInfo member in settings.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = GetSettingType(member);
                if (type != null)
                {
                    object value = (member is FieldInfo) ? ((FieldInfo)member).GetValue(settings) : ((PropertyInfo)member).GetValue(settings, null);
                    values[member.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            return values;
        }

        private static void SetValues(object settings, Dictionary<string, string> values)
        {
            foreach (MemberInfo member in settings.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = GetSettingType(member);
                string text;
                if (type != null && values.TryGetValue(member.Name, out text))
                {
                    object value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    if (member is FieldInfo)
                    {
                        ((FieldInfo)member).SetValue(settings, value);
                    }
                    else
                    {
                        ((PropertyInfo)member).SetValue(settings, value, null);
                    }
                }
            }
        }

        /// <summary>
        /// The type of a writable field or property that a settings row can hold, else null.
        /// </summary>
        private static Type GetSettingType(MemberInfo member)
        {
            Type type = null;
            if (member is FieldInfo && !((FieldInfo)member).IsInitOnly)
            {
                type = ((FieldInfo)member).FieldType;
            }
            else if (member is PropertyInfo && ((PropertyInfo)member).CanRead && ((PropertyInfo)member).CanWrite
                     && ((PropertyInfo)member).GetIndexParameters().Length == 0)
            {
                type = ((PropertyInfo)member).PropertyType;
            }
            return (type != null && (type.IsPrimitive || type.IsEnum || type == typeof(string))) ? type : null;
        }
    }
}
