/*
 * Keeps the front end's team, player and lookup data in memory, read from the game SQLite
 * database. It also runs the coroutine sequence that opens the game and profile databases, loads
 * or creates the user profile, loads the roster and builds the team list. Awake makes the object
 * the static instance and subscribes it to storage, save and load events; OnDestroy removes those
 * listeners and closes both databases. Save and load progress is shared through flags: IsDone*
 * properties set by callbacks, and ioErrorHandled, which the event handlers or popup buttons set
 * and the setup coroutines poll each frame. Team rows flow from SelectTeamsAndPlayers into
 * teamDataList, which the lookup and league-filter methods then read, after the position,
 * nationality, skill and league dictionaries are cached once. When storage is lost or a save or
 * load fails, the storage-selection flow and the error popups decide whether
 * GameDataManager.StorageAvailable stays true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby {
    /// <summary>
    /// A MonoBehaviour so it can own and stop the setup coroutines; other code reaches the live
    /// object through GetInstance rather than a scene reference.
    /// </summary>
    public class FrontEndDataManager : MonoBehaviour {

        // Private members

        private static Coroutine SetupProfileAndRosterCoroutine = null;
        /// <summary>
        /// Set by Awake to the object that awoke most recently and cleared in OnDestroy, so
        /// GetInstance returns null before the first Awake and after destruction.
        /// </summary>
        private static FrontEndDataManager instance = null;

        // Members

        private List<TeamData> teamDataList = new List<TeamData>();

        /// <summary>
        /// Starts true so the first SetupProfileAndRoster call runs. Each setup pass sets it to
        /// false and nothing in this class sets it back, so later passes need forceInitialization.
        /// </summary>
        private bool setupProfileAndRosterInitalized = true;
        /// <summary>
        /// Reads true only while no setup pass has yet been started on this object.
        /// </summary>
        public bool SetupProfileAndRosterInitalized { get { return setupProfileAndRosterInitalized; } }

        /// <summary>
        /// True both before any setup has been started and after a pass finishes or is stopped,
        /// because all three cases leave the static handle null.
        /// </summary>
        public bool ProfileAndRosterSetupComplete {
            get { return SetupProfileAndRosterCoroutine == null; }
        }

        public StorageManager.LoadCompleteResult LoadResult { get { return lastLoadResult; } }
        /// <summary>
        /// INVALID until the first LoadComplete event reaches OnLoadResult; after that it holds the
        /// result of the most recent load.
        /// </summary>
        private StorageManager.LoadCompleteResult lastLoadResult = StorageManager.LoadCompleteResult.INVALID;

        public StorageManager.SaveCompleteResult SaveResult { get { return lastSaveResult; } }
        /// <summary>
        /// INVALID until the first SaveComplete event reaches OnSaveResult.
        /// </summary>
        private StorageManager.SaveCompleteResult lastSaveResult = StorageManager.SaveCompleteResult.INVALID;

        /// <summary>
        /// True once the latest load or save succeeded, or once the user picked a popup button
        /// after a failure. The OR with setupProfileAndRosterInitalized makes every wait on this
        /// property finish at once before any setup pass has started.
        /// </summary>
        public bool IOErrorHandled { get { return ioErrorHandled || setupProfileAndRosterInitalized; } }
        /// <summary>
        /// Cleared at the start of each load or save, both by OnLoadStart and OnSaveStart and
        /// directly by the coroutines that start one. It becomes true again only through a success
        /// result or a popup choice.
        /// </summary>
        private bool ioErrorHandled = false;

        public bool IsInStorageSelectionFlow { get { return inStorageSelectionFlow; } }
        /// <summary>
        /// Guards the storage prompt so it opens once. CheckForStorageRemoval polls this flag to
        /// know when the user has finished choosing.
        /// </summary>
        private bool inStorageSelectionFlow = false;

        public bool HandleStorageRemoval { get { return handleStorageRemoval; } set { handleStorageRemoval = value; } }
        /// <summary>
        /// Stays false until CheckStorageAfterBoot has made its first check; while false,
        /// OnSystemStorageRemoved ignores every removal event.
        /// </summary>
        private bool handleStorageRemoval = false;

        private bool fileDeleteComplete = false;

        /// <summary>
        /// The team picked through SetSelectedTeam. It is the same object held in teamDataList, not
        /// a copy.
        /// </summary>
        private TeamData selectedTeam;

        // Game modes enum.
        public enum GameModes {
            NONE = 0,
            PRO12_CUP,
            TOP14_CUP,
            PROD2_CUP,
            AVIVA_CUP,
            CUSTOM_CUP,
            FOUR_NATIONS_CUP,
            SIX_COUNTRIES_CUP,
            EUROPEAN_TROPHY,
            SOUTHERN15_CUP,
            WORLD_CUP,
            FRIENDLY_MATCH,
            PRACTICE
        };
        /// <summary>
        /// Reset to NONE by Awake and by each setup pass.
        /// </summary>
        public GameModes GameMode { get; set; }

        public bool GameDatabaseLoaded { get; set; }

        public SystemControllerIndex LeadController { get; set; }

        /// <summary>
        /// Makes LoadDicts load the lookup tables once. Only Awake clears it, so reopening the game
        /// database does not refresh the cached lookups.
        /// </summary>
        private bool dictsInitialized = false;

        /// <summary>
        /// These completion flags are polled once per frame by the setup coroutines. They are set
        /// by lambdas passed to DatabaseManager and by outside callers such as
        /// OnRosterSaveCompleted and OnProfileSaveCompleted, and reset after each wait so the next
        /// wait needs a fresh signal.
        /// </summary>
        public bool IsDoneLoadingGameDB { get; set; }
        public bool IsDoneCreatingProfile { get; set; }
        public bool IsDoneLoadingProfile { get; set; }
        public bool IsDoneSavingProfile { get; set; }
        public bool IsDoneLoadingRoster { get; set; }
        public bool IsDoneSavingRoster { get; set; }
        public bool DoesFileExist { get; set; }

        public SquadManagementData squadManagementData { get; set; }
        public PlayerStatsScreenData PlayerStatsData { get; set; }

        /// <summary>
        /// Completion callback type used by SaveRosterFile and CreateAndLoadProfile.
        /// </summary>
        public delegate void OnLoadCompleted();

        /// <summary>
        /// False only while a team query started by RetrieveDBData is running;
        /// SelectTeamsAndPlayers sets it back to true after its last frame.
        /// </summary>
        private bool doneBGQuery = true;
        /// <summary>
        /// Passed to profile creation and to the settings load; nothing in this class changes it.
        /// </summary>
        private string userName = "defaultName";

        // Returns singleton object
        public static FrontEndDataManager GetInstance() {
            return instance;
        }

        public static bool Exists() {
            return FrontEndDataManager.instance != null;
        }

        /// <summary>
        /// Starts a setup pass if one is allowed, then yields on the stored Coroutine so the caller
        /// resumes only when that pass has ended. If a pass started earlier is still running,
        /// SetupProfileAndRoster does nothing, but the static handle is still set and the caller
        /// waits on that pass instead. If nothing is running, it returns at once.
        /// </summary>
        public IEnumerator WaitForSetup() {
            SetupProfileAndRoster(false);
            if (SetupProfileAndRosterCoroutine != null) {
                yield return SetupProfileAndRosterCoroutine;
            }
        }

        // MonoBehaviour

        private void Awake() {
            if (instance != null) {
            }

            // The most recent Awake wins, so a second object replaces the first as the instance.
            instance = this;

            // Clears the completion flags so later waits do not see values left over from an
            // earlier object.
            this.IsDoneLoadingGameDB = false;
            this.IsDoneCreatingProfile = false;
            this.IsDoneLoadingProfile = false;
            this.IsDoneLoadingRoster = false;
            this.GameMode = GameModes.NONE;
            this.dictsInitialized = false;

            // The same six listeners are removed in OnDestroy; any listener added here needs a
            // matching removal there, or the event manager keeps calling a destroyed object.
            GameEventManager.Instance.AddEventListener<GameEvents.SystemStorageRemoved>(this.OnSystemStorageRemoved);
            GameEventManager.Instance.AddEventListener<GameEvents.MainMenuEntered>(this.OnMainMenuEntered);
            GameEventManager.Instance.AddEventListener<GameEvents.SaveStart>(this.OnSaveStart);
            GameEventManager.Instance.AddEventListener<GameEvents.SaveComplete>(this.OnSaveResult);
            GameEventManager.Instance.AddEventListener<GameEvents.LoadStart>(this.OnLoadStart);
            GameEventManager.Instance.AddEventListener<GameEvents.LoadComplete>(this.OnLoadResult);

            // Removal events are ignored until CheckStorageAfterBoot has checked storage once
            // after the main menu opens.
            handleStorageRemoval = false;
        }

        public void OnDestroy() {
            // During shutdown the event manager may already be gone, so removal is skipped rather
            // than recreating or touching a missing manager.
            if (GameEventManager.Exists() == true) {
                GameEventManager.Instance.RemoveEventListener<GameEvents.SaveStart>(this.OnSaveStart);
                GameEventManager.Instance.RemoveEventListener<GameEvents.SaveComplete>(this.OnSaveResult);
                GameEventManager.Instance.RemoveEventListener<GameEvents.LoadStart>(this.OnLoadStart);
                GameEventManager.Instance.RemoveEventListener<GameEvents.LoadComplete>(this.OnLoadResult);

                GameEventManager.Instance.RemoveEventListener<GameEvents.SystemStorageRemoved>(this.OnSystemStorageRemoved);
                GameEventManager.Instance.RemoveEventListener<GameEvents.MainMenuEntered>(this.OnMainMenuEntered);
            }

            // Both databases are closed even when the listeners could not be removed, and the
            // singleton is cleared last.
            DatabaseManager.CleanupGameDatabase();
            DatabaseManager.CleanupProfileDatabase();
            FrontEndDataManager.instance = null;
        }

        /// <summary>
        /// Runs the storage-backed startup steps in a fixed order. The game database is opened
        /// before the profile database, the profile is loaded before its settings are read, and the
        /// roster load comes after both because it may save the open game database as the roster
        /// file. InjuryManager parses its data only after the teams have been built.
        /// </summary>
        public IEnumerator Init() {
            //Initalize Databases
            yield return StartCoroutine(InitializeGameDatabase());
            yield return StartCoroutine(InitializeUserProfile());

            //Load Default User Profile
            yield return StartCoroutine(LoadUserProfile());
            LoadUserSettings();

            //Load teams
            yield return StartCoroutine(LoadUserRoster());

            InjuryManager.GetInstance.ParseInjuryData();

            // Resets these flags so the waits in a later pass block until fresh callbacks arrive
            // instead of passing on stale true values.
            IsDoneLoadingProfile = false;
            IsDoneCreatingProfile = false;
            IsDoneLoadingGameDB = false;
        }

        // Public members

        public static string GetGameModeLocalizationKey(bool formatted) {
            return GetGameModeLocalizationKey(FrontEndDataManager.instance.GameMode, formatted);
        }

        /// <summary>
        /// Maps a mode to its localization key. NONE, FRIENDLY_MATCH, PRACTICE and any mode without
        /// a case keep the friendly-match key set before the switch. When formatted is true the
        /// suffix is added after the switch, so every key gets it; for example, CUSTOM_CUP with
        /// formatted true returns "STR_CUSTOM_CUP_HIGH".
        /// </summary>
        public static string GetGameModeLocalizationKey(GameModes gamemode, bool formatted) {
            string key = "STR_FRIENDLY_MATCH";
            switch (gamemode) {
                case GameModes.AVIVA_CUP:
                    key = "STR_AVIVA_PREMIERSHIP";
                    break;

                case GameModes.CUSTOM_CUP:
                    key = "STR_CUSTOM_CUP";
                    break;

                case GameModes.EUROPEAN_TROPHY:
                    key = "STR_EUROPEAN_TROPHY";
                    break;

                case GameModes.FOUR_NATIONS_CUP:
                    key = "STR_FOUR_NATIONS";
                    break;

                case GameModes.FRIENDLY_MATCH:
                    key = "STR_FRIENDLY_MATCH";
                    break;

                case GameModes.NONE:
                    key = "STR_FRIENDLY_MATCH";//Practice/Exhibition
                    break;

                case GameModes.PRO12_CUP:
                    key = "STR_PRO12";
                    break;

                case GameModes.PROD2_CUP:
                    key = "STR_PRO_D2";
                    break;

                case GameModes.SIX_COUNTRIES_CUP:
                    key = "STR_SIX_COUNTRIES";
                    break;

                case GameModes.SOUTHERN15_CUP:
                    key = "STR_SOUTHERN_FIFTEEN";
                    break;

                case GameModes.TOP14_CUP:
                    key = "STR_TOP_14";
                    break;

                case GameModes.WORLD_CUP:
                    key = "STR_RUGBY_WORLD_CUP_2015";
                    break;
            }

            if (formatted == true) {
                key += "_HIGH";
            }

            return key;
        }

        //Get the integer id for the mode to be saved in a slot for that game type.
        public int GetSlotIdForMode() {
            GameDataManager.SlotIds id = GameDataManager.SlotIds.UNKNOWN;

            switch (this.GameMode) {
                case GameModes.NONE:
                    id = GameDataManager.SlotIds.NO_GAMEMODE;
                    break;
                case GameModes.CUSTOM_CUP:
                    id = GameDataManager.SlotIds.CUSTOM_CUP;
                    break;
                case GameModes.FRIENDLY_MATCH:
                    id = GameDataManager.SlotIds.NO_GAMEMODE;
                    break;
                case GameModes.AVIVA_CUP:
                    id = GameDataManager.SlotIds.AVIVA_CUP;
                    break;
                case GameModes.PRO12_CUP:
                    id = GameDataManager.SlotIds.PRO12_CUP;
                    break;
                case GameModes.PROD2_CUP:
                    id = GameDataManager.SlotIds.PROD2_CUP;
                    break;
                case GameModes.TOP14_CUP:
                    id = GameDataManager.SlotIds.TOP14_CUP;
                    break;
                case GameModes.FOUR_NATIONS_CUP:
                    id = GameDataManager.SlotIds.FOUR_NATIONS_CUP;
                    break;
                case GameModes.SIX_COUNTRIES_CUP:
                    id = GameDataManager.SlotIds.SIX_COUNTRIES_CUP;
                    break;
                case GameModes.SOUTHERN15_CUP:
                    id = GameDataManager.SlotIds.SOUTHERN15_CUP;
                    break;
                case GameModes.EUROPEAN_TROPHY:
                    id = GameDataManager.SlotIds.EUROPEAN_TROPHY;
                    break;
                case GameModes.WORLD_CUP:
                    id = GameDataManager.SlotIds.WORLD_CUP;
                    break;
            }

            return (int)id;
        }

        public string GetUserName() {
            return this.userName;
        }

        // Set the selected team
        public void SetSelectedTeam(TeamData team) {
            this.selectedTeam = team;

            // The property value is read into a local, changed and assigned back, so the new team
            // id reaches squadManagementData through its setter.
            SquadManagementData data = this.squadManagementData;
            data.CurrentTeamID = team.id;
            this.squadManagementData = data;
        }
        // Get the selected team
        public TeamData GetSelectedTeam() {
            return this.selectedTeam;
        }

        /// <summary>
        /// Returns the file-name fragment for a mode; NONE, FRIENDLY_MATCH and PRACTICE have no
        /// case and get an empty string.
        /// </summary>
        public string GetGameNameForMode(GameModes mode) {
            string gameName = string.Empty;

            switch (mode) {
                case GameModes.AVIVA_CUP:
                    gameName = "Aviva";
                    break;

                case GameModes.PRO12_CUP:
                    gameName = "Pro12";
                    break;

                case GameModes.PROD2_CUP:
                    gameName = "ProD2";
                    break;

                case GameModes.TOP14_CUP:
                    gameName = "Top14";
                    break;

                case GameModes.FOUR_NATIONS_CUP:
                    gameName = "FourNations";
                    break;

                case GameModes.SIX_COUNTRIES_CUP:
                    gameName = "SixCountries";
                    break;

                case GameModes.SOUTHERN15_CUP:
                    gameName = "Southern15";
                    break;

                case GameModes.EUROPEAN_TROPHY:
                    gameName = "EuropeanTrophy";
                    break;

                case GameModes.WORLD_CUP:
                    gameName = "WorldCup";
                    break;

                case GameModes.CUSTOM_CUP:
                    gameName = "CustomCup";
                    break;
            }

            return gameName;
        }

        // Database methods

        public void GetTeamData(
            int id, 
            ref TeamData teamData) {

            // When GameDataManager reports itself invalid, teamData is left exactly as passed in,
            // with its old roster.
            if (!GameDataManager.IsValid()) {
                return;
            }

            // Cleared first so repeated calls replace the roster instead of adding the same links
            // again.
            teamData.Roster.Clear();

            string strQuery = "SELECT * FROM team_player_links" +
                              " WHERE teamid=" + id.ToString() +
                              " ORDER BY positionid ASC;";

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());

            while (querySql.Step()) {
                TeamPlayerLink tpl = new TeamPlayerLink();

                // Each link costs one extra players query through GetPlayerData, so a 30-man
                // roster runs 31 queries in all.
                tpl.position = GetPosition(querySql.GetInteger("positionid"));
                tpl.player = GetPlayerData(querySql.GetInteger("playerid"));
                tpl.id = querySql.GetInteger("id");
                tpl.teamId = id;
                tpl.jerseyNumber = querySql.GetInteger("jerseynumber");

                teamData.Roster.Add(tpl);
            }
            querySql.Release();

            // The role ids must already be set on teamData. An id with no players row gives a
            // default PlayerData rather than null.
            teamData.Captain = GetPlayerData(teamData.CaptainId);
            teamData.ViceCaptain = GetPlayerData(teamData.ViceCaptainId);
            teamData.ShortPunter = GetPlayerData(teamData.ShortPunterId);
            teamData.ShortGoalKicker = GetPlayerData(teamData.ShortGoalKickerId);
            teamData.LongPunter = GetPlayerData(teamData.LongPunterId);
            teamData.LongGoalKicker = GetPlayerData(teamData.LongGoalKickerId);
            teamData.KickOffTaker = GetPlayerData(teamData.KickoffTakerId);
        }

        // Get the customized stadium data if set
        public StadiumData GetStadiumData(int id) {

            StadiumData stadiumData = new StadiumData();

            string strQuery = "SELECT * FROM stadiums" +
                              " WHERE id=" + id.ToString();

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());

            if (querySql.Step()) {
                int goalPostId = querySql.GetInteger("goalpostid");
                stadiumData.GoalPostPadId = querySql.GetInteger("goalpostpadid");
                stadiumData.GoalPostPatternId = querySql.GetInteger("goalpostpatternid");
                stadiumData.PitchMowId = querySql.GetInteger("pitchmowid");
                stadiumData.PitchMowColorId = querySql.GetInteger("pitchmowcolorid");

                string strQuery2 = "SELECT * FROM goalposts" +
                              " WHERE id=" + goalPostId.ToString();

                SQLiteQuery querySql2 = QueryExtensions.ToSQL(strQuery2, DatabaseManager.GetGameDatabase());

                if (querySql2.Step()) {
                    stadiumData.Height = querySql2.GetInteger("height");
                    stadiumData.Color1Red = querySql2.GetInteger("color1red");
                    stadiumData.Color1Green = querySql2.GetInteger("color1green");
                    stadiumData.Color1Blue = querySql2.GetInteger("color1blue");
                    stadiumData.Color1Alpha = querySql2.GetInteger("color1alpha");
                    stadiumData.Color2Red = querySql2.GetInteger("color2red");
                    stadiumData.Color2Green = querySql2.GetInteger("color2green");
                    stadiumData.Color2Blue = querySql2.GetInteger("color2blue");
                    stadiumData.Color2Alpha = querySql2.GetInteger("color2alpha");
                    stadiumData.Color3Red = querySql2.GetInteger("color3red");
                    stadiumData.Color3Green = querySql2.GetInteger("color3green");
                    stadiumData.Color3Blue = querySql2.GetInteger("color3blue");
                    stadiumData.Color3Alpha = querySql2.GetInteger("color3alpha");
                }

                // The inner query is released inside the branch, before the outer query is
                // released.
                querySql2.Release();
            }

            querySql.Release();


            return stadiumData;
        }

        /// <summary>
        /// Returns a default PlayerData when no row matches. If several rows matched, the last one
        /// stepped would win because each pass of the loop overwrites playerData.
        /// </summary>
        private PlayerData GetPlayerData(int id) {
            PlayerData playerData = new PlayerData();

            string strQuery = "SELECT * FROM players" +
                              " WHERE id=" + id.ToString();

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            while (querySql.Step()) {
                playerData = GetPlayerData(querySql);
            }
            querySql.Release();

            return playerData;
        }

        /// <summary>
        /// Maps the current row of a single-table players query. Some column names differ from the
        /// fields they fill: kickaccuracy feeds Kicking and kickpower feeds KickingPower. Every
        /// skill id read here must exist in skillDict and every position id must resolve in
        /// GetPosition, or the lookup throws.
        /// </summary>
        private PlayerData GetPlayerData(SQLiteQuery query) {
            PlayerData playerData = new PlayerData();

            playerData.PlayerBio.FirstName = query.GetString("firstname");
            playerData.PlayerBio.LastName = query.GetString("lastname");

            playerData.Attributes.Acceleration = query.GetInteger("acceleration");
            playerData.Attributes.Aggression = query.GetInteger("aggression");
            playerData.Attributes.Agility = query.GetInteger("agility");
            playerData.Attributes.Attack = query.GetInteger("attack");
            playerData.Attributes.Bravery = query.GetInteger("bravery");
            playerData.Attributes.Consistency = query.GetInteger("consistency");
            playerData.Attributes.Creativity = query.GetInteger("creativity");
            playerData.Attributes.Defense = query.GetInteger("defense");
            playerData.Attributes.Discipline = query.GetInteger("discipline");
            playerData.Attributes.Fitness = query.GetInteger("fitness");
            playerData.PlayerBio.FootPreference = query.GetString("footpreference");
            playerData.Attributes.GoalKicking = query.GetInteger("goalkicking");
            playerData.Attributes.Handling = query.GetInteger("handling");
            playerData.PlayerBio.Height = query.GetInteger("height");
            playerData.Attributes.Hooking = query.GetInteger("hooking");
            playerData.Attributes.Kicking = query.GetInteger("kickaccuracy");
            playerData.Attributes.KickingPower = query.GetInteger("kickpower");
            playerData.Attributes.LineOuts = query.GetInteger("lineouts");
            playerData.Attributes.Passing = query.GetInteger("passing");
            playerData.Attributes.Rucking = query.GetInteger("rucking");
            playerData.Attributes.Scrummaging = query.GetInteger("scrummaging");
            playerData.Attributes.Speed = query.GetInteger("speed");
            playerData.Attributes.Stamina = query.GetInteger("stamina");
            playerData.Attributes.Strength = query.GetInteger("strength");
            playerData.Attributes.Tackling = query.GetInteger("tackling");
            playerData.Attributes.Temperament = query.GetInteger("temperament");
            playerData.PlayerBio.Weight = query.GetInteger("weight");
            // Unknown nationality ids do not throw; GetNationality returns a fresh default
            // Nationality instead.
            playerData.PlayerBio.Nationality = GetNationality(query.GetInteger("nationalityid"));
            playerData.Skill1 = GetSkill(query.GetInteger("skill1"));
            playerData.Skill2 = GetSkill(query.GetInteger("skill2"));
            playerData.Skill3 = GetSkill(query.GetInteger("skill3"));
            playerData.PlayerBio.Position1 = GetPosition(query.GetInteger("position1"));
            playerData.PlayerBio.Position2 = GetPosition(query.GetInteger("position2"));
            playerData.PlayerBio.Position3 = GetPosition(query.GetInteger("position3"));
            playerData.id = query.GetInteger("id");
            playerData.PlayerRender.ArmAccessory = query.GetInteger("armaccessory");
            playerData.PlayerRender.LegAccessory = query.GetInteger("legaccessory");
            playerData.PlayerRender.HairAccessory = query.GetInteger("hairaccessory");
            playerData.PlayerRender.HairColor = query.GetInteger("haircolor");
            playerData.PlayerRender.HeadAccessory = query.GetInteger("headaccessory");
            playerData.PlayerRender.HeadModel = query.GetInteger("headmodel");
            playerData.PlayerRender.HeadTexture = query.GetInteger("headtexture");
            playerData.PlayerRender.UnderArmor = query.GetInteger("underarmor");
            playerData.PlayerRender.BlendAverage = query.GetInteger("blendaverage");
            playerData.PlayerRender.BlendThick = query.GetInteger("blendthick");
            playerData.Attributes.Health = query.GetInteger("health");
            playerData.PlayerBio.PlayerPortrait = query.GetString("playerportrait");

            return playerData;
        }

        /// <summary>
        /// Any id above 24 is clamped to 24, so 30 reads positionDict[24]. Ids of 24 or less are
        /// used as given, so an id with no positions row, including 0 or a negative number, throws
        /// KeyNotFoundException.
        /// </summary>
        public Position GetPosition(int id) {
            int clampUpId = id;
            if (id > 24) {
                clampUpId = 24;
            }
            return positionDict[clampUpId];
        }

        /// <summary>
        /// Keyed by the positions table id and filled by LoadPosition.
        /// </summary>
        private Dictionary<int, Position> positionDict = new Dictionary<int, Position>();

        /// <summary>
        /// Has no fallback, so an id missing from skillDict throws KeyNotFoundException. LoadSkill
        /// always adds key 0, so a skill slot stored as 0 still resolves.
        /// </summary>
        private Skill GetSkill(int id) {
            return skillDict[id];
        }

        /// <summary>
        /// A missing id returns a new default Nationality, so a player with an unknown nationality
        /// still loads.
        /// </summary>
        private Nationality GetNationality(int id) {
            if (nationalityDict.ContainsKey(id)) {
                return nationalityDict[id];
            } else {
                return new Nationality();
            }                   
        }

        private Dictionary<int, Nationality> nationalityDict = new Dictionary<int, Nationality>();
        private Dictionary<int, Skill> skillDict = new Dictionary<int, Skill>();
        /// <summary>
        /// Team id to all its league ids, since one team can be linked to several leagues.
        /// </summary>
        private Dictionary<int, List<int>> leagueDict = new Dictionary<int, List<int>>();

        // Get Team Strategy
        public TeamStrategy GetTeamStrategy(int id) {
            TeamStrategy teamStrategy = new TeamStrategy();

            string strQuery = "SELECT rank,physical,tactics,kickingoption FROM teams" +
                              " WHERE id=" + id.ToString();

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());

            while (querySql.Step()) {
                int tacticsId = querySql.GetInteger("tactics");
                int kickingId = querySql.GetInteger("kickingoption");

                teamStrategy.KickingTactic = (DB.E_DB_KICKING_OPTIONS)kickingId;
                teamStrategy.Physical = querySql.GetInteger("physical");
                teamStrategy.Rank = querySql.GetInteger("rank");
                teamStrategy.TeamTactic = (DB.E_DB_TACTICS)tacticsId;
            }

            querySql.Release();

            return teamStrategy;
        }

        //Get Internal cached team attributes
        public TeamAttributes GetTeamAttributesFromDatabase(int id) {
            TeamAttributes teamAttributes = new TeamAttributes();

            string strQuery = "SELECT * FROM teams" +
                              " WHERE id=" + id.ToString();

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());

            while (querySql.Step()) {
                teamAttributes.Attacking = querySql.GetInteger("attacking");
                teamAttributes.Defending = querySql.GetInteger("defending");
                teamAttributes.Flair = querySql.GetInteger("flair");
                teamAttributes.Kicking = querySql.GetInteger("kicking");
                teamAttributes.LineOuts = querySql.GetInteger("lineouts");
                teamAttributes.Loose = querySql.GetInteger("loose");
                teamAttributes.Overall = querySql.GetInteger("overall");
                teamAttributes.Scrummaging = querySql.GetInteger("scrummaging");
                teamAttributes.Stamina = querySql.GetInteger("stamina");
                teamAttributes.Technique = querySql.GetInteger("technique");
            }

            querySql.Release();

            return teamAttributes;
        }

        /// <summary>
        /// Returns the teams column that stores a role's player id, the same columns UpdateTeams
        /// writes. Any role without a case gets an empty string.
        /// </summary>
        public string GetColumnNameForRole(TeamData.PlayerRole role) {
            string columnName = string.Empty;

            switch (role) {
                case TeamData.PlayerRole.CAPTAIN:
                    columnName = "captainid";
                    break;

                case TeamData.PlayerRole.KICKOFFTAKER:
                    columnName = "kickofftakerid";
                    break;

                case TeamData.PlayerRole.LONGGOALKICKER:
                    columnName = "longgoalkickerid";
                    break;

                case TeamData.PlayerRole.LONGPUNTER:
                    columnName = "longpunterid";
                    break;

                case TeamData.PlayerRole.SHORTGOALKICKER:
                    columnName = "shortgoalkickerid";
                    break;

                case TeamData.PlayerRole.SHORTPUNTER:
                    columnName = "shortpunterid";
                    break;

                case TeamData.PlayerRole.VICECAPTAIN:
                    columnName = "vicecaptainid";
                    break;
            }

            return columnName;
        }

        // Update Team
        public void UpdateTeams(TeamData team) {
            string strQuery = string.Format("UPDATE teams" +
                                            " SET captainid={0}, vicecaptainid={1}, longgoalkickerid={2}, shortgoalkickerid={3}, longpunterid={4}, shortpunterid={5}, kickofftakerid={6}" +
                                            " WHERE id={7};",
                                            team.CaptainId, team.ViceCaptainId, team.LongGoalKickerId, team.ShortGoalKickerId, team.LongPunterId, team.ShortPunterId,
                                            team.KickoffTakerId, team.id);

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            // A single Step executes the UPDATE; no rows are returned, and Release frees the
            // statement.
            querySql.Step();
            querySql.Release();
        }

        /// <summary>
        /// Doubles each double quote so the text fits inside the double-quoted literals of
        /// UpdatePlayers; for example a"b becomes a""b. null stays null, and string.Format then
        /// writes it as an empty string.
        /// </summary>
        private static string EscapeSqlText(string value) {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        // Update players
        public void UpdatePlayers(List<TeamPlayerLink> playersList) {
            for (int i = 0; i < playersList.Count; ++i) {
                string strQuery =
                          string.Format(
                          "UPDATE players" +
                          " SET firstname=\"{0}\", lastname=\"{1}\", nationalityid={2}, height={3}, weight={4}, position1={5}, position2={6}, position3={7}, footpreference=\"{8}\"," +
                          " speed={9}, acceleration={10}, agility={11}, handling={12}, passing={13}, kickaccuracy={14}, kickpower={15}," +
                          " goalkicking={16}, tackling={17}, strength={18}, rucking={19}, scrummaging={20}, hooking={21}, lineouts={22}," +
                          " discipline={23}, aggression={24}, skill1={25}, skill2={26}, skill3={27} " +
                          "WHERE id={28};",
                          EscapeSqlText(playersList[i].player.PlayerBio.FirstName), EscapeSqlText(playersList[i].player.PlayerBio.LastName), playersList[i].player.PlayerBio.Nationality.id,
                          playersList[i].player.PlayerBio.Height, playersList[i].player.PlayerBio.Weight, playersList[i].player.PlayerBio.Position1.id,
                          playersList[i].player.PlayerBio.Position2.id, playersList[i].player.PlayerBio.Position3.id,
                          EscapeSqlText(playersList[i].player.PlayerBio.FootPreference), playersList[i].player.Attributes.Speed,
                          playersList[i].player.Attributes.Acceleration, playersList[i].player.Attributes.Agility,
                          playersList[i].player.Attributes.Handling, playersList[i].player.Attributes.Passing,
                          playersList[i].player.Attributes.Kicking, playersList[i].player.Attributes.KickingPower,
                          playersList[i].player.Attributes.GoalKicking, playersList[i].player.Attributes.Tackling,
                          playersList[i].player.Attributes.Strength, playersList[i].player.Attributes.Rucking,
                          playersList[i].player.Attributes.Scrummaging, playersList[i].player.Attributes.Hooking,
                          playersList[i].player.Attributes.LineOuts, playersList[i].player.Attributes.Discipline,
                          playersList[i].player.Attributes.Aggression, playersList[i].player.Skill1.skillId,
                          playersList[i].player.Skill2.skillId, playersList[i].player.Skill3.skillId, playersList[i].player.id);

                SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
                querySql.Step();
                querySql.Release();
            }
        }

        // Update team player links
        public void UpdateTeamPlayerLinks(List<TeamPlayerLink> playersList) {
            for (int i = 0; i < playersList.Count; ++i) {
                string strQuery =
                          string.Format(
                          "UPDATE team_player_links " +
                          "SET teamid={0}, positionid={1}, jerseynumber={2} " +
                          "WHERE playerid={3} AND id={4};",
                          playersList[i].teamId,
                          playersList[i].position.id,
                          playersList[i].jerseyNumber,
                          playersList[i].player.id,
                          playersList[i].id);

                SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
                querySql.Step();
                querySql.Release();
            }
        }

        /// <summary>
        /// Clears before filling so a reload drops ids no longer in the table. A repeated id would
        /// overwrite the earlier entry rather than throw.
        /// </summary>
        private void LoadPosition() {
            positionDict.Clear();

            string strQuery = "SELECT * FROM positions;";

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            while (querySql.Step()) {
                Position position = new Position();

                position.id = querySql.GetInteger("id");
                position.name = querySql.GetString("name");
                position.alpha = querySql.GetInteger("alpha");
                position.blue = querySql.GetInteger("blue");
                position.green = querySql.GetInteger("green");
                position.red = querySql.GetInteger("red");
                position.shortname = querySql.GetString("shortname");

                positionDict[position.id] = position;   
            }
            querySql.Release();
        }

        /// <summary>
        /// Same clear-and-fill pattern, keyed by nationality id; GetNationality covers ids that are
        /// not in the table.
        /// </summary>
        private void LoadNationality() {
            nationalityDict.Clear();

            string strQuery = "SELECT * FROM nationalities;";

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            while (querySql.Step()) {
                Nationality nationality = new Nationality();

                nationality.id = querySql.GetInteger("id");
                nationality.name = querySql.GetString("name");

                nationalityDict[nationality.id] = nationality;
            }
            querySql.Release();
        }

        /// <summary>
        /// Skills are keyed by their id column, and a repeated id overwrites the earlier one.
        /// </summary>
        private void LoadSkill() {
            skillDict.Clear();

            string strQuery = "SELECT * FROM player_skills;";

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            while (querySql.Step()) {
                Skill skill = new Skill();

                skill.skillId = querySql.GetInteger("id");
                skill.name = querySql.GetString("name");

                skillDict[skill.skillId] = skill;
            }
            querySql.Release();

            // Makes sure key 0 exists with a default Skill, so GetSkill(0) works even when the
            // table has no row 0.
            if (!skillDict.ContainsKey(0)) {
                skillDict[0] = new Skill();
            }
        }

        /// <summary>
        /// Loads all four lookup tables once. Later calls do nothing until Awake clears
        /// dictsInitialized. SelectTeamsAndPlayers calls this before any mapping; the other readers
        /// that use GetPosition or GetSkill rely on it having run already.
        /// </summary>
        private void LoadDicts() {
            if (this.dictsInitialized == false) {
                this.LoadPosition();
                this.LoadNationality();
                this.LoadSkill();
                LoadLeaguesId();
                this.dictsInitialized = true;
            }
        }

        /// <summary>
        /// Groups team_league_links by team. For example, rows (team 5, league 1), (5, 3) and (7,
        /// 1) give {5: [1, 3], 7: [1]}.
        /// </summary>
        private void LoadLeaguesId() {
            leagueDict.Clear();
            string strQuery = string.Format("SELECT * FROM team_league_links");

            SQLiteQuery querySql = QueryExtensions.ToSQL(strQuery, DatabaseManager.GetGameDatabase());
            while (querySql.Step()) {
                int teamId = querySql.GetInteger("teamid");
                int leagueId = querySql.GetInteger("leagueid");
                if (!leagueDict.ContainsKey(teamId)) {
                    leagueDict[teamId] = new List<int>();
                }
                leagueDict[teamId].Add(leagueId);
            }
            querySql.Release();
        }

        /// <summary>
        /// Wraps the team query in the loading icon. It shows the icon only when none was already
        /// active and hides it only in that case, so an icon owned by an outer caller stays up.
        /// whereClause is appended unchanged after the join; an empty string loads every team.
        /// </summary>
        public IEnumerator RetrieveDBData(string whereClause) {

            bool loadingVisible = StaticLoadingScreen.IsLoadingIconActive();

            if (loadingVisible == false)
            {
                StaticLoadingScreen.SetVisible(true, StaticLoadingScreen.LoadIconType.LOADING);
            }

            // Set before the query starts so the wait loop below holds until SelectTeamsAndPlayers
            // marks its last frame done.
            doneBGQuery = false;

            //TeamData
            yield return StartCoroutine(SelectTeamsAndPlayers(whereClause));

            while (doneBGQuery == false) {
                yield return null;
            }
            
            if (loadingVisible == false)
            {
                StaticLoadingScreen.SetVisible(false, StaticLoadingScreen.LoadIconType.LOADING);
            }
        }

        /// <summary>
        /// Forces a full garbage collection and waits for finalizers at each pause of the team
        /// query, then reports whether the system UI is shutting down. A true result makes the
        /// caller stop at once.
        /// </summary>
        private bool CleanupAndCheckExitConditions() {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            if (SystemUIManager.IsShuttingDown()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds teamDataList from one joined query that returns a row per team-player link. It
        /// yields a frame before the query, after it and at each new team, so a large load spreads
        /// across frames. Each pause also forces a garbage collection and checks for shutdown.
        /// stateInfo must be a string; it is cast directly.
        /// </summary>
        private IEnumerator SelectTeamsAndPlayers(object stateInfo) {
            if (SystemUIManager.IsShuttingDown()) {
                yield break;
            }
            string whereClause = (string)stateInfo;

            this.LoadDicts();

            teamDataList.Clear();

            if (CleanupAndCheckExitConditions()) {
                yield break;
            }
            yield return null;

            // The aliases separate columns with the same name in teams, team_player_links and
            // players. The team id becomes team_id, the link id tpl_id and the player id
            // player_id, and the player's scrummaging, lineouts and stamina get player_ prefixes.
            // Filters such as the one from LoadBackEndTeams must use these aliases.
            string selectQuery = string.Format(
                        @"SELECT te.id AS team_id, localizedname, assetname, awayalpha, awayblue,awaygreen,awayred, awaycolorgroup, homealpha, homeblue, homegreen, homered, homecolorgroup, captainid, kickofftakerid, longgoalkickerid, longpunterid, rank, shortgoalkickerid, shortpunterid, defaultstadiumid, vicecaptainid,

				tpl_pl.id AS tpl_id, positionid, jerseynumber,

				tpl_pl.playerid AS player_id, firstname, lastname, nationalityid, height, weight, attack, defense, speed, acceleration, agility, handling, passing, kickaccuracy, kickpower, goalkicking, tackling, strength, rucking, tpl_pl.scrummaging AS player_scrummaging, hooking, tpl_pl.lineouts AS player_lineouts, discipline, aggression, tpl_pl.stamina AS player_stamina, consistency, temperament, creativity, bravery, fitness, footpreference, headmodel, headtexture, headaccessory, armaccessory, legaccessory, haircolor, hairaccessory, underarmor, blendaverage, blendthick, health, skill1, skill2, skill3, position1, position2, position3, playerportrait

				FROM teams te 
				JOIN (team_player_links tpl JOIN players pl ON pl.id = tpl.playerid) tpl_pl ON te.id = tpl_pl.teamid {0};",
                        whereClause);

            SQLiteQuery query = QueryExtensions.ToSQL(selectQuery, DatabaseManager.GetGameDatabase());

            if (CleanupAndCheckExitConditions()) {
                yield break;
            }
            yield return null;
            TeamData currentTeam = null;
            // Starts at -1 so the first row always opens a team, as long as no team uses id -1. A
            // new TeamData begins whenever team_id differs from the previous row's, so each run of
            // consecutive rows with one team_id forms one team.
            int lastTeamId = -1;

            while (query.Step()) {
                int teamId = query.GetInteger("team_id");
                if (teamId != lastTeamId) {

                    if (CleanupAndCheckExitConditions()) {
                        yield break;
                    }
                    yield return null;

                    lastTeamId = teamId;

                    TeamData teamData = new TeamData();
                    currentTeam = teamData;
                    teamData.id = teamId;
                    teamData.LocalizedName = query.GetString("localizedname");
                    teamData.AssetName = query.GetString("assetname");
                    // The display names come from localization keys built from localizedname; a
                    // value X looks up "STR_TEAM_X" and "STR_TEAM_SHORTNAME_X".
                    teamData.Name = LocalizedTextObject.GetLocalizedText("STR_TEAM_" + teamData.LocalizedName);
                    teamData.NameAbb = LocalizedTextObject.GetLocalizedText("STR_TEAM_SHORTNAME_" + teamData.LocalizedName);
                    teamData.AwayAlpha = query.GetInteger("awayalpha");
                    teamData.AwayBlue = query.GetInteger("awayblue");
                    teamData.AwayGreen = query.GetInteger("awaygreen");
                    teamData.AwayRed = query.GetInteger("awayred");
                    teamData.AwayColorGroup = query.GetInteger("awaycolorgroup");
                    teamData.HomeAlpha = query.GetInteger("homealpha");
                    teamData.HomeBlue = query.GetInteger("homeblue");
                    teamData.HomeGreen = query.GetInteger("homegreen");
                    teamData.HomeRed = query.GetInteger("homered");
                    teamData.HomeColorGroup = query.GetInteger("homecolorgroup");
                    teamData.CaptainId = query.GetInteger("captainid");
                    teamData.KickoffTakerId = query.GetInteger("kickofftakerid");
                    // A team with no league links keeps TeamData's default LeagueId.
                    if (leagueDict.ContainsKey(teamId)) {
                            teamData.LeagueId = leagueDict[teamId];
                        }
                    teamData.LongGoalKickerId = query.GetInteger("longgoalkickerid");
                    teamData.LongPunterId = query.GetInteger("longpunterid");
                    teamData.Rank = query.GetInteger("rank");
                    teamData.ShortGoalKickerId = query.GetInteger("shortgoalkickerid");
                    teamData.ShortPunterId = query.GetInteger("shortpunterid");
                    teamData.StadiumDataId = query.GetInteger("defaultstadiumid");
                    teamData.ViceCaptainId = query.GetInteger("vicecaptainid");
                    teamData.Roster.Clear();

                    // Added before its players are read; the rows that follow fill its roster
                    // through currentTeam.
                    teamDataList.Add(teamData);
                }

                PlayerData playerData = new PlayerData();

                playerData.id = query.GetInteger("player_id");
                playerData.PlayerBio.FirstName = query.GetString("firstname");
                playerData.PlayerBio.LastName = query.GetString("lastname");
                playerData.Attributes.Acceleration = query.GetInteger("acceleration");
                playerData.Attributes.Aggression = query.GetInteger("aggression");
                playerData.Attributes.Agility = query.GetInteger("agility");
                playerData.Attributes.Attack = query.GetInteger("attack");
                playerData.Attributes.Bravery = query.GetInteger("bravery");
                playerData.Attributes.Consistency = query.GetInteger("consistency");
                playerData.Attributes.Creativity = query.GetInteger("creativity");
                playerData.Attributes.Defense = query.GetInteger("defense");
                playerData.Attributes.Discipline = query.GetInteger("discipline");
                playerData.Attributes.Fitness = query.GetInteger("fitness");
                playerData.PlayerBio.FootPreference = query.GetString("footpreference");
                playerData.Attributes.GoalKicking = query.GetInteger("goalkicking");
                playerData.Attributes.Handling = query.GetInteger("handling");
                playerData.PlayerBio.Height = query.GetInteger("height");
                playerData.Attributes.Hooking = query.GetInteger("hooking");
                playerData.Attributes.Kicking = query.GetInteger("kickaccuracy");
                playerData.Attributes.KickingPower = query.GetInteger("kickpower");
                // These three read the player_ aliases, because the unprefixed names would be
                // ambiguous with the teams columns of the same name.
                playerData.Attributes.LineOuts = query.GetInteger("player_lineouts");
                playerData.Attributes.Passing = query.GetInteger("passing");
                playerData.Attributes.Rucking = query.GetInteger("rucking");
                playerData.Attributes.Scrummaging = query.GetInteger("player_scrummaging");
                playerData.Attributes.Speed = query.GetInteger("speed");
                playerData.Attributes.Stamina = query.GetInteger("player_stamina");
                playerData.Attributes.Strength = query.GetInteger("strength");
                playerData.Attributes.Tackling = query.GetInteger("tackling");
                playerData.Attributes.Temperament = query.GetInteger("temperament");
                playerData.PlayerBio.Weight = query.GetInteger("weight");
                playerData.PlayerBio.Nationality = GetNationality(query.GetInteger("nationalityid"));
                playerData.Skill1 = GetSkill(query.GetInteger("skill1"));
                playerData.Skill2 = GetSkill(query.GetInteger("skill2"));
                playerData.Skill3 = GetSkill(query.GetInteger("skill3"));
                playerData.PlayerBio.Position1 = GetPosition(query.GetInteger("position1"));
                playerData.PlayerBio.Position2 = GetPosition(query.GetInteger("position2"));
                playerData.PlayerBio.Position3 = GetPosition(query.GetInteger("position3"));
                playerData.PlayerRender.ArmAccessory = query.GetInteger("armaccessory");
                playerData.PlayerRender.LegAccessory = query.GetInteger("legaccessory");
                playerData.PlayerRender.HairColor = query.GetInteger("haircolor");
                playerData.PlayerRender.HairAccessory = query.GetInteger("hairaccessory");
                playerData.PlayerRender.HeadAccessory = query.GetInteger("headaccessory");
                playerData.PlayerRender.HeadModel = query.GetInteger("headmodel");
                playerData.PlayerRender.HeadTexture = query.GetInteger("headtexture");
                playerData.PlayerRender.UnderArmor = query.GetInteger("underarmor");
                playerData.PlayerRender.BlendAverage = query.GetInteger("blendaverage");
                playerData.PlayerRender.BlendThick = query.GetInteger("blendthick");
                playerData.Attributes.Health = query.GetInteger("health");
                playerData.PlayerBio.PlayerPortrait = query.GetString("playerportrait");

                // Every player is checked against all seven role ids, so one player can fill
                // several roles. A role whose id matches no row of this team stays unset on this
                // TeamData.
                if (playerData.id == currentTeam.CaptainId) {
                    currentTeam.Captain = playerData;
                }

                if (playerData.id == currentTeam.ViceCaptainId) {
                    currentTeam.ViceCaptain = playerData;
                }

                if (playerData.id == currentTeam.ShortPunterId) {
                    currentTeam.ShortPunter = playerData;
                }

                if (playerData.id == currentTeam.ShortGoalKickerId) {
                    currentTeam.ShortGoalKicker = playerData;
                }

                if (playerData.id == currentTeam.LongPunterId) {
                    currentTeam.LongPunter = playerData;
                }

                if (playerData.id == currentTeam.LongGoalKickerId) {
                    currentTeam.LongGoalKicker = playerData;
                }

                if (playerData.id == currentTeam.KickoffTakerId) {
                    currentTeam.KickOffTaker = playerData;
                }

                TeamPlayerLink tpl = new TeamPlayerLink();
                tpl.id = query.GetInteger("tpl_id");
                tpl.teamId = teamId;
                tpl.player = playerData;
                // The link position is the player's roster slot for this team, separate from the
                // three preferred positions in the player bio.
                tpl.position = GetPosition(query.GetInteger("positionid"));
                tpl.jerseyNumber = query.GetInteger("jerseynumber");

                currentTeam.Roster.Add(tpl);
            }

            // Overall is computed only after every team's roster is complete. Each call finds its
            // team again through GetTeamData(int), which scans teamDataList.
            for (int i = 0; i < teamDataList.Count; i++) {
                UpdateTeamOverall(teamDataList[i].id);
            }

            query.Release();
            query = null;

            if (CleanupAndCheckExitConditions()) {
                yield break;
            }
            yield return null;
            // Set only after the final pause, so RetrieveDBData keeps waiting until every team and
            // the cleanup are done.
            doneBGQuery = true;
        }

        /// <summary>
        /// Averages GetOverallForPosition over the first 15 roster entries at most, passing slot
        /// numbers 1 to 15 in roster order. Integer division truncates; for example, 15 entries
        /// summing to 1000 give 66. An empty roster gives 0 without dividing. For an id not in
        /// teamDataList, the result lands on a throwaway TeamData.
        /// </summary>
        public void UpdateTeamOverall(int teamId) {
            TeamData teamData = GetTeamData(teamId);
            Roster roster = teamData.Roster;
            int overall = 0;
            int totalScore = roster.Count;
            if (roster.Count > 15) {
                totalScore = 15;
            }

            for (int i = 0; i < totalScore; i++) {
                overall += roster[i].player.GetOverallForPosition(i +1); 
            }

            if (totalScore != 0) {
                overall /= totalScore;
            }
            teamData.Overall = overall;
        }

        /// <summary>
        /// Loads every team, because the empty clause adds no filter.
        /// </summary>
        public IEnumerator LoadTeams() {
            return RetrieveDBData(string.Empty);
        }

        /// <summary>
        /// Loads just two teams; for example, ids 3 and 8 give "WHERE team_id=3 OR team_id=8",
        /// filtering on the team_id alias.
        /// </summary>
        public IEnumerator LoadBackEndTeams(int teamId1, int teamId2) {
            string whereClause = "WHERE team_id=" + teamId1.ToString()
                                 + " OR team_id=" + teamId2.ToString();
            return RetrieveDBData(whereClause);
        }

        // Get team data for a particular team
        public TeamData GetTeamData(int TeamID) {
            TeamData teamData = new TeamData();

            for (int i = 0; i < teamDataList.Count; i++) {
                if (teamDataList[i].id == TeamID) {
                    teamData = teamDataList[i];
                }
            }

            return teamData;
        }

        // Get all team data
        public List<TeamData> GetTeamDataList() {
            return teamDataList;
        }

        /// <summary>
        /// Builds six LeagueData entries in a fixed order, each holding the teams of one league. It
        /// goes through GetInstance, so it reads the singleton's list and returns an empty list
        /// when no instance exists. A team linked to several leagues appears in each of them.
        /// </summary>
        public List<LeagueData> GetTeamDataLists() {
            List<LeagueData> leagueData = new List<LeagueData>();
            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            if (frontEndDataManager != null) {
                LeagueData aviva = new LeagueData() { League = TeamData.LeagueInformation.AVIVA,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.AVIVA) };
                LeagueData top14 = new LeagueData() { League = TeamData.LeagueInformation.TOP14,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.TOP14) };
                LeagueData prod2 = new LeagueData() { League = TeamData.LeagueInformation.PROD2,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.PROD2) };
                LeagueData pro12 = new LeagueData() { League = TeamData.LeagueInformation.PRO12,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.PRO12) };
                LeagueData super15 = new LeagueData() { League = TeamData.LeagueInformation.SOUTHERN15,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.SOUTHERN15) };
                LeagueData international = new LeagueData() { League = TeamData.LeagueInformation.INTERNATIONAL,
                    TeamDataList = frontEndDataManager.GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL) };
                leagueData.Add(aviva);
                leagueData.Add(top14);
                leagueData.Add(prod2);
                leagueData.Add(pro12);
                leagueData.Add(super15);
                leagueData.Add(international);
            }
            return leagueData;
        }

        /// <summary>
        /// ALL returns every loaded team. For other leagues the enum's integer value is passed to
        /// IsTeamInLeague, so it must match the league ids stored in team_league_links.
        /// </summary>
        public List<TeamData> GetTeamDataListForLeague(TeamData.LeagueInformation league) {
            List<TeamData> teamDataListForLeague = new List<TeamData>();

            for (int i = 0; i < teamDataList.Count; i++) {
                if (teamDataList[i].IsTeamInLeague((int)league) || league == TeamData.LeagueInformation.ALL) {
                        teamDataListForLeague.Add(teamDataList[i]);
                    }
            }
            return teamDataListForLeague;
        }

        //Will attempt to close the db, and delete the file
        private void CleanupDatabaseFile(string path, SQLiteDB db) {
            // When the file does not exist the database handle is left open. Exceptions from the
            // delete are swallowed, so the method returns normally even when the file remains.
            if (System.IO.File.Exists(path)) {
                //Close the db before we try to delete the file
                DatabaseManager.CleanupDatabase(db);
                try {
                    //Delete the file
                    System.IO.File.Delete(path);
                }
                catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Deletes the slot 0 profile file and reopens the profile database if closing it left it
        /// null, then creates a fresh profile and saves it. It waits for both the save callback
        /// (IsDoneSavingProfile) and the handling of the save result (IOErrorHandled) before it
        /// returns.
        /// </summary>
        public IEnumerator CreateUserProfile() {
            //Delete the old profiles file

            string userProfilePath = GameDataManager.GetUserProfileDataPath() + GameDataManager.GetFileNameForSlot(0);
            CleanupDatabaseFile(userProfilePath, DatabaseManager.GetUserProfileDatabase());
         
            //Closed and deleted, re-init the database
            if (DatabaseManager.GetUserProfileDatabase() == null) {
                DatabaseManager.CleanupProfileDatabase();
                //Initailise the User database
                yield return StartCoroutine(DatabaseManager.InitUserProfileDatabase(null));
            }

            yield return StartCoroutine(GameDataManager.CreateUserProfile(GetUserName()));
            // Cleared before the save so the wait below reflects this save's result, not an
            // earlier one.
            ioErrorHandled = false;
            yield return StartCoroutine(GameDataManager.SaveProfile());
            while (GetInstance().IsDoneSavingProfile == false) {
                yield return null;
            }
            while (IOErrorHandled == false) {
                yield return null;
            }

            // Reset so the next profile save has to signal again.
            GetInstance().IsDoneSavingProfile = false;
        }

        /// <summary>
        /// Fire-and-forget wrapper; callback runs when the save has signalled completion.
        /// </summary>
        public void SaveRosterFile(OnLoadCompleted callback) {
            StartCoroutine(SaveRosterFileAsync(callback));
        }

        public IEnumerator SaveRosterFileAsync(OnLoadCompleted callback) {
            // Reset before saving so the wait below ignores a completion left from an earlier
            // save.
            IsDoneSavingRoster = false;

            yield return StartCoroutine(GameDataManager.SaveRoster());

            // Waits only for the completion signal from OnRosterSaveCompleted; callers that need
            // the error outcome wait on IOErrorHandled themselves.
            while (IsDoneSavingRoster == false) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Fire-and-forget; callback runs after the profile is created, saved and its settings
        /// loaded.
        /// </summary>
        public void CreateAndLoadProfile(OnLoadCompleted callback) {
            StartCoroutine(CreateAndLoadProfileAsync(callback));
        }

        /// <summary>
        /// callback is invoked without a null check, so passing null throws NullReferenceException
        /// after the work is done.
        /// </summary>
        public IEnumerator CreateAndLoadProfileAsync(OnLoadCompleted callback) {
            yield return StartCoroutine(CreateUserProfile());
            GameDataManager.LoadUserSettingsFromDB(GetUserName(), DatabaseManager.GetUserProfileDatabase());
            callback();
        }

        /// <summary>
        /// Starts a setup pass only on the first call or when forced, resetting GameMode to NONE.
        /// The coroutine is chosen by method name, so the storage and no-storage methods must keep
        /// these exact names and take no arguments. The handle is kept so WaitForSetup and
        /// ProfileAndRosterSetupComplete can track the pass.
        /// </summary>
        public void SetupProfileAndRoster(bool forceInitialization) {
            if (setupProfileAndRosterInitalized || forceInitialization) {
				this.GameMode = GameModes.NONE;
                this.setupProfileAndRosterInitalized = false;

                string functionToCall = string.Empty;
                if (GameDataManager.StorageAvailable == true) {
                    functionToCall = "SetupProfileAndRosterStorage";
                } else {
                    functionToCall = "SetupProfileAndRosterNoStorage";
                }

                SetupProfileAndRosterCoroutine = StartCoroutine(functionToCall);
            }
        }

        /// <summary>
        /// The storage path: the GameDataManager initialization runs before this object's Init, and
        /// the handle is cleared last so ProfileAndRosterSetupComplete turns true only after both.
        /// </summary>
        private IEnumerator SetupProfileAndRosterStorage() {
            yield return StartCoroutine(GameDataManager.manager.Init());
            yield return StartCoroutine(this.Init());
            SetupProfileAndRosterCoroutine = null;
        }

        /// <summary>
        /// The path without storage opens the game database and a new profile database, creates the
        /// profile in memory and builds the teams from the bundled game database. No profile or
        /// roster file is read or saved.
        /// </summary>
        private IEnumerator SetupProfileAndRosterNoStorage() {
            DatabaseManager.CleanupGameDatabase();
            this.IsDoneLoadingGameDB = false;
            // This coroutine is started but not yielded on; its lambda signals completion, which
            // the loop below polls.
            StartCoroutine(DatabaseManager.InitGameDatabase(this, Database.GameDatabasePath,() => {
                this.IsDoneLoadingGameDB = true;
            }));
            while (this.IsDoneLoadingGameDB == false) {
                yield return null;
            }

            //Initialize the User database
            yield return StartCoroutine(DatabaseManager.InitUserProfileDatabase(() => {
                this.IsDoneCreatingProfile = true;
            }));
            while (this.IsDoneCreatingProfile == false) {
                yield return null;
            }

            yield return StartCoroutine(GameDataManager.manager.Init());
            yield return StartCoroutine(GameDataManager.CreateUserProfile(this.GetUserName()));

            yield return StartCoroutine(LoadTeams());

            // Both flags are reset so a later pass waits for fresh callbacks.
            this.IsDoneCreatingProfile = false;
            this.IsDoneLoadingGameDB = false;
            SetupProfileAndRosterCoroutine = null;
        }

        /// <summary>
        /// StopAllCoroutines stops every coroutine running on this object, not only the setup pass,
        /// including storage prompts and save retries. setupProfileAndRosterInitalized stays false,
        /// so a new pass needs forceInitialization.
        /// </summary>
        public void StopProfileAndRosterSetup() {
            if (SetupProfileAndRosterCoroutine != null) {
                StopAllCoroutines();
                SetupProfileAndRosterCoroutine = null;
            }
        }

        /// <summary>
        /// Closes any open game database, reopens it from the bundled path and waits until the
        /// completion lambda fires.
        /// </summary>
        private IEnumerator InitializeGameDatabase() {
            //Initalize the game database
            DatabaseManager.CleanupGameDatabase();

            this.IsDoneLoadingGameDB = false;
            StartCoroutine(DatabaseManager.InitGameDatabase(this, Database.GameDatabasePath, () => {
                this.IsDoneLoadingGameDB = true;
            }));
            while (this.IsDoneLoadingGameDB == false) {
                yield return null;
            }
        }

        /// <summary>
        /// Closes and reopens the profile database. It both yields on the init coroutine and polls
        /// the flag, so it continues only once the completion lambda has fired.
        /// </summary>
        private IEnumerator InitializeUserProfile() {
            //The database was closed storage device was removed
            //So re-initalize
            DatabaseManager.CleanupProfileDatabase();

            //Initailize the User database
            this.IsDoneCreatingProfile = false;
            yield return StartCoroutine(DatabaseManager.InitUserProfileDatabase(() => {
                this.IsDoneCreatingProfile = true;
            }));
            while (this.IsDoneCreatingProfile == false) {
                yield return null;
            }   
        }

        /// <summary>
        /// With storage present, loads the profile file and waits for the load callback and its
        /// result handling. If the file held no profile, it resets the game manager, checks storage
        /// again and creates and loads a new profile. Finally, if the profile database version does
        /// not match, the profile is recreated without waiting; this check runs even without
        /// storage.
        /// </summary>
        private IEnumerator LoadUserProfile() {
            ioErrorHandled = false;
            yield return StartCoroutine(CheckForStorageRemoval());

            if (GameDataManager.StorageAvailable == true) {
                yield return StartCoroutine(GameDataManager.LoadProfilesDatabaseFile(DatabaseManager.GetUserProfileDatabase()));

                while (IsDoneLoadingProfile == false) {
                    yield return null;
                }

                while (IOErrorHandled == false) {
                    yield return null;
                }

                // ProfileHasData is false both for an empty file and for a missing one, because
                // OnLoadResult treats a missing file as handled without a popup.
                if (GameDataManager.ProfileHasData == false) {
                    GameManager.GetInstance().Reset();
                    yield return StartCoroutine(CheckForStorageRemoval());
                    // Storage is checked again because the removal check above may have turned it
                    // off through the user's choice.
                    if (GameDataManager.StorageAvailable == true) {// check for availability again after enabling SystemUI
                        IsDoneLoadingProfile = false;
                        CreateAndLoadProfile(() => {
                            IsDoneLoadingProfile = true;
                            GameEventManager.Instance.FireEvent<ProfileDatabaseLoaded>(new ProfileDatabaseLoaded {});
                        });
                        while (IsDoneLoadingProfile == false) {
                            yield return null;
                        }

                        while (IOErrorHandled == false) {
                            yield return null;
                        }
                    }
                }
            }

            if (DatabaseManager.ValidateDatabaseVersion(DatabaseManager.GetUserProfileDatabase(), DatabaseManager.USER_PROFILE_DATABASE_VERSION, DatabaseManager.PROFILE_DATABASE_NAME) == false) {
                CreateAndLoadProfile(GameDataManager.OnCreateAndLoadProfilesCompletedCallback);
            }
        }

        /// <summary>
        /// With storage present, loads the roster file into the game database and waits for its
        /// callback and result handling. If no roster data was found, the current game database is
        /// saved as the roster file. A version mismatch triggers a fire-and-forget roster save. In
        /// every case the teams are then built from the open database.
        /// </summary>
        private IEnumerator LoadUserRoster() {
            if (GameDataManager.StorageAvailable == true) {
                yield return StartCoroutine(CheckForStorageRemoval());
                if (GameDataManager.StorageAvailable == true) {
                    ioErrorHandled = false;
                    yield return StartCoroutine(GameDataManager.LoadGameDatabaseFile(DatabaseManager.GetGameDatabase()));

                    while (IsDoneLoadingRoster == false) {
                        yield return null;
                    }

                    while (IOErrorHandled == false) {
                        yield return null;
                    }

                    if (GameDataManager.RosterHasData == false) {
                        yield return StartCoroutine(CheckForStorageRemoval());
                        bool skipRosterSave = false;
                        if (GameDataManager.StorageAvailable == true && skipRosterSave == false) {
                            yield return StartCoroutine(SaveRosterFileAsync (null));

                            while (IOErrorHandled == false) {
                                yield return null;
                            }
                        }
                    }
                }
 
                if (DatabaseManager.ValidateDatabaseVersion(DatabaseManager.GetGameDatabase(), DatabaseManager.ROSTER_DATABASE_VERSION, DatabaseManager.GAME_DATABASE_NAME) == false) {
                     SaveRosterFile(GameDataManager.OnCreateAndLoadRosterCompletedCallback);
                }
            }

            // Reset so the next profile load waits for a new callback.
            IsDoneLoadingProfile = false;

            // loadFromSaveFile is false, so the file is not read again and the mode argument has
            // no effect; only the team list is built.
            yield return StartCoroutine(LoadRoster(1, false));
        }

        /// <summary>
        /// Saves the season data through SeasonDataManager, then, with storage present, saves the
        /// roster file. It waits for the save callback and for the result to be handled.
        /// </summary>
        public IEnumerator CopyRoster(string mode) {
            SeasonDataManager.GetInstance().SaveTeamPools();
            SeasonDataManager.GetInstance().SaveSeasonSettings();
            SeasonDataManager.GetInstance().SaveFixtures();

            if (GameDataManager.StorageAvailable == true) {
                IsDoneSavingRoster = false;
                yield return StartCoroutine(GameDataManager.SaveRoster());

                while (IsDoneSavingRoster == false) {
                    yield return null;
                }

                while (GetInstance().IOErrorHandled == false) {
                    yield return null;
                }
            }
        }

        public void LoadUserSettings() {
            GameDataManager.LoadUserSettingsFromDB(GetUserName(), DatabaseManager.GetUserProfileDatabase());
        }

        /// <summary>
        /// Returns without building teams when GameDataManager is invalid. With storage and
        /// loadFromSaveFile, mode -1 loads the default roster file and any other value loads that
        /// mode's file, such as a slot id from GetSlotIdForMode. The team list is then rebuilt from
        /// the game database.
        /// </summary>
        public IEnumerator LoadRoster(int mode = -1, bool loadFromSaveFile = true) {
            if (!GameDataManager.IsValid())
                yield break;

            if (GameDataManager.StorageAvailable && loadFromSaveFile) {
                if(mode == -1)
                    yield return StartCoroutine(GameDataManager.LoadGameDatabaseFile(DatabaseManager.GetGameDatabase()));
                else
                    yield return StartCoroutine(GameDataManager.LoadGameDatabaseFileForMode(DatabaseManager.GetGameDatabase(), mode));
            }

            yield return StartCoroutine(LoadTeams());
        }

        /// <summary>
        /// Builds just the two given teams. On the listed desktop and editor platforms the roster
        /// file is not reloaded and the already open game database is queried; on every other
        /// platform the roster file is loaded first.
        /// </summary>
        public IEnumerator LoadBackendRoster(int teamId1, int teamId2) {
            if (!GameDataManager.IsValid()) {
                yield break;
            }

            if (!(Application.platform == RuntimePlatform.OSXEditor ||
                  Application.platform == RuntimePlatform.OSXPlayer ||
                  Application.platform == RuntimePlatform.WindowsPlayer ||
                  Application.platform == RuntimePlatform.WindowsEditor)) {
                yield return StartCoroutine(GameDataManager.LoadGameDatabaseFile(DatabaseManager.GetGameDatabase()));
            }

            yield return StartCoroutine(LoadBackEndTeams(teamId1, teamId2));
        }

        /// <summary>
        /// When storage was available but the device is gone, it opens the selection prompt and
        /// waits first for the user's choice and then for the system UI to close. Otherwise it
        /// returns at once.
        /// </summary>
        public IEnumerator CheckForStorageRemoval() {
            if (GameDataManager.StorageAvailable && GameDataManager.manager.StorageDeviceRemoved()) {
                GetInstance().EnterStorageSelectionFlow();

                while (GetInstance().IsInStorageSelectionFlow) {
                    yield return null;
                }

                while (SystemUIManager.GetInstance().GetCurrentSystemUIState() == SystemUIManager.SystemUIState.Active) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Only acts once the boot check has enabled removal handling, only in NONE,
        /// FRIENDLY_MATCH, WORLD_CUP and CUSTOM_CUP, and only while storage is still marked
        /// available.
        /// </summary>
        public void OnSystemStorageRemoved(SystemStorageRemoved data) {
            if (this.handleStorageRemoval == true) {
                if (this.GameMode == GameModes.NONE ||
                    this.GameMode == GameModes.FRIENDLY_MATCH ||
                    this.GameMode == GameModes.WORLD_CUP ||
                    this.GameMode == GameModes.CUSTOM_CUP) {
                    if (GameDataManager.StorageAvailable == true) {
                        EnterStorageSelectionFlow();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the current popup before the prompt opens so the two popups are not stacked.
        /// </summary>
        private void EnterStorageSelectionFlowCallback(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            this.EnterStorageSelectionFlow();
        }

        /// <summary>
        /// A second call while the prompt is open does nothing, so repeated removal events show one
        /// prompt.
        /// </summary>
        public void EnterStorageSelectionFlow() {
            if (inStorageSelectionFlow == false) {
                this.inStorageSelectionFlow = true;
                this.ShowNoDeviceAvailableOrSelectedPrompt();
            }
        }

        /// <summary>
        /// Shows two choices: the A button opens the system storage picker and the B button
        /// continues without saving. The tournament message replaces the generic one for WORLD_CUP
        /// and CUSTOM_CUP.
        /// </summary>
        private void ShowNoDeviceAvailableOrSelectedPrompt() {
            List<CallOutButtonData> buttonData = new List<CallOutButtonData>();

            string message = "STR_POPUP_NOSTORAGEDEVICE";

            if (this.GameMode == GameModes.WORLD_CUP ||
                this.GameMode == GameModes.CUSTOM_CUP) {
                message = "STR_POPUP_STORAGEREMOVED_TOURNAMENT";
            }

            buttonData.Add(new CallOutButtonData() {
                    ButtonText = "STR_POPUP_OPTION_SELECTSTORAGEDEVICE",
                    InputButton = InputType.aButton,
                    ButtonCallback = this.OnShowStorageDeviceUI ,
                });
            buttonData.Add(new CallOutButtonData() {
                ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                InputButton = InputType.bButton,
                ButtonCallback = this.OnContinueWithoutSaving ,
            });

            WidgetOverlayStack.ShowDelayedPopup(buttonData, GenericPopUpViewController.ButtonAlignment.Vertical, message, true);
        }

        private void OnShowStorageDeviceUI(InputData data) {
            StartCoroutine(ShowStorageDeviceUI(data));
        }

        /// <summary>
        /// Opens the system storage picker for the primary user, closes the prompt and waits until
        /// the picker is hidden. If no device is available afterwards, the prompt reopens, so the
        /// user stays in this loop until a device is chosen or they continue without saving.
        /// </summary>
        private IEnumerator ShowStorageDeviceUI(InputData data) {
            bool deviceAvailable = false;
            GameDataManager.manager.SelectUserStorageDevice(UserManager.GetInstance().GetPrimaryUserIndex(), true);
            GenericPopUpViewController.CloseWindow(data);

            while (GameDataManager.manager.IsSystemStorageUIVisible() == true) {
                yield return null;
            }

            deviceAvailable = GameDataManager.manager.IsStorageDeviceAvailable();

            if (deviceAvailable == false) {
                ShowNoDeviceAvailableOrSelectedPrompt();
            } else {
                ExitStorageSelectionFlow (deviceAvailable);
            }

            yield return null;
        }

        /// <summary>
        /// Resets the manager's removal state so the same removal is not reported again, then
        /// leaves the flow with storage turned off.
        /// </summary>
        private void OnContinueWithoutSaving(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            GameDataManager.manager.StorageDeviceRemovedReset();
            this.ExitStorageSelectionFlow(false);
        }

        /// <summary>
        /// Leaving the flow sets storage availability, ends the wait in CheckForStorageRemoval and
        /// marks the pending IO as handled, so any coroutine waiting on IOErrorHandled also
        /// continues.
        /// </summary>
        private void ExitStorageSelectionFlow(bool storageAvailable) {
            GameDataManager.StorageAvailable = storageAvailable;
            this.inStorageSelectionFlow = false;
            this.ioErrorHandled = true;
        }

        /// <summary>
        /// Called from outside once a roster save finishes; SaveRosterFileAsync and CopyRoster poll
        /// the flag it sets.
        /// </summary>
        public void OnRosterSaveCompleted() {
            IsDoneSavingRoster = true;
        }

        /// <summary>
        /// Called from outside once a profile save finishes; CreateUserProfile polls the flag it
        /// sets.
        /// </summary>
        public void OnProfileSaveCompleted() {
            IsDoneSavingProfile = true;
        }

        public void OnSaveStart(GameEvents.SaveStart startEvent) {
            StaticLoadingScreen.SetVisible (true, StaticLoadingScreen.LoadIconType.SAVING);
            // Cleared so every wait on IOErrorHandled holds until OnSaveResult or a popup choice
            // marks this save as handled.
            this.ioErrorHandled = false;
        }

        /// <summary>
        /// Records the result and hides the saving icon. Success marks the IO as handled at once.
        /// Each failure shows a popup and leaves ioErrorHandled false until the user picks a
        /// button. Continue without saving turns storage off and releases the waits. Try again
        /// starts another save, whose own SaveComplete event then decides.
        /// </summary>
        public void OnSaveResult(GameEvents.SaveComplete saveEvent) {
            StaticLoadingScreen.SetVisible (false, StaticLoadingScreen.LoadIconType.SAVING);
            this.lastSaveResult = saveEvent.Result;

            switch (saveEvent.Result) {
                case (StorageManager.SaveCompleteResult.SUCCESS):
                    this.ioErrorHandled = true;
                    break;

                case (StorageManager.SaveCompleteResult.FAILED_NOT_ENOUGH_STORAGE):
                    List<CallOutButtonData> buttonsFullStorageData = new List<CallOutButtonData>();
                    // The full-storage message is the same for every file type; only the retry
                    // target varies, and save games retry through the roster save.
                    string messageFull = "STR_POPUP_FULLSTORAGEDEVICE";
                    buttonsFullStorageData.Add(new CallOutButtonData() {
                        ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                        InputButton = InputType.bButton,
                        ButtonCallback = this.OnContinueNoSaving
                    });
                    switch (saveEvent.Type) {
                        case (GameEvents.SaveComplete.FileType.Roster):
                            buttonsFullStorageData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                ButtonCallback = this.OnRetryRosterGameSave
                            });
                            break;
                        case (GameEvents.SaveComplete.FileType.Profile):
                            buttonsFullStorageData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                ButtonCallback = this.OnRetryProfileSave
                            });
                            break;
                        case (GameEvents.SaveComplete.FileType.SaveGame):
                            buttonsFullStorageData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                ButtonCallback = this.OnRetryRosterGameSave
                            });
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsFullStorageData, GenericPopUpViewController.ButtonAlignment.Vertical, messageFull, false);

                    StaticLoadingScreen.SetVisible (false);
                    break;

                case (StorageManager.SaveCompleteResult.FAILED_GENERIC):
                    string messageSaveGeneric = string.Empty;
                    List<CallOutButtonData> buttonsSaveGenericData = new List<CallOutButtonData>();
                    buttonsSaveGenericData.Add(new CallOutButtonData() {
                        ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                        InputButton = InputType.bButton,
                        ButtonCallback = this.OnContinueNoSaving
                    });
                    switch (saveEvent.Type) {
                        case (GameEvents.SaveComplete.FileType.Roster):
                            messageSaveGeneric = "STR_POPUP_SAVENOTCOMPLETE_ROSTER";
                            buttonsSaveGenericData.Add(new CallOutButtonData() {
                                    ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                    ButtonCallback = this.OnRetryRosterGameSave
                            });
                            break;
                        case (GameEvents.SaveComplete.FileType.Profile):
                            messageSaveGeneric = "STR_POPUP_SAVENOTCOMPLETE_PROFILE";
                            buttonsSaveGenericData.Add(new CallOutButtonData() {
                                    ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                    ButtonCallback = this.OnRetryProfileSave
                            });
                            break;
                        case (GameEvents.SaveComplete.FileType.SaveGame):
                            messageSaveGeneric = "STR_POPUP_SAVENOTCOMPLETE_SAVEGAME";
                            buttonsSaveGenericData.Add(new CallOutButtonData() {
                                    ButtonText = "STR_POPUP_OPTION_TRYAGAIN",
                                    ButtonCallback = this.OnRetryRosterGameSave
                            });
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsSaveGenericData, GenericPopUpViewController.ButtonAlignment.Horizontal, messageSaveGeneric, true);

                    StaticLoadingScreen.SetVisible (false);
                    break;

                // Storage removal during a save offers no retry, only continuing without saving.
                case (StorageManager.SaveCompleteResult.FAILED_STORAGE_REMOVED_DURING_SAVE):
                    string messageRemoved = string.Empty;
                    List<CallOutButtonData> buttonsRemovedData = new List<CallOutButtonData>();
                    buttonsRemovedData.Add(new CallOutButtonData() {
                        ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                        InputButton = InputType.bButton,
                        ButtonCallback = this.OnContinueNoSaving
                    });
                    switch (saveEvent.Type) {
                        case (GameEvents.SaveComplete.FileType.Roster):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGSAVE_ROSTER";
                            break;
                        case (GameEvents.SaveComplete.FileType.Profile):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGSAVE_PROFILE";
                            break;
                        case (GameEvents.SaveComplete.FileType.SaveGame):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGSAVE_SAVEGAME";
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsRemovedData, GenericPopUpViewController.ButtonAlignment.Vertical, messageRemoved, true);

                    StaticLoadingScreen.SetVisible (false);
                    break;

                // Any other failure gets the generic message for its file type and no retry
                // button.
                default:
                    string messageDefault = string.Empty;
                    List<CallOutButtonData> buttonsDefaultData = new List<CallOutButtonData>();
                    buttonsDefaultData.Add(new CallOutButtonData() {
                        ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                        InputButton = InputType.bButton,
                        ButtonCallback = this.OnContinueNoSaving
                    });
                    switch (saveEvent.Type) {
                        case (GameEvents.SaveComplete.FileType.Roster):
                            messageDefault = "STR_POPUP_SAVENOTCOMPLETE_ROSTER";
                            break;
                        case (GameEvents.SaveComplete.FileType.Profile):
                            messageDefault = "STR_POPUP_SAVENOTCOMPLETE_PROFILE";
                            break;
                        case (GameEvents.SaveComplete.FileType.SaveGame):
                            messageDefault = "STR_POPUP_SAVENOTCOMPLETE_SAVEGAME";
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsDefaultData, GenericPopUpViewController.ButtonAlignment.Horizontal, messageDefault, true);

                    StaticLoadingScreen.SetVisible (false);
                    break;
            }
        }

        public void OnLoadStart(GameEvents.LoadStart startEvent) {
            StaticLoadingScreen.SetVisible(true, StaticLoadingScreen.LoadIconType.LOADING);
            this.ioErrorHandled = false;
        }

        /// <summary>
        /// Records the result and hides the loading icon. The platform suffix picks a per-platform
        /// message; for example, a corrupted roster on WindowsPlayer uses
        /// "STR_POPUP_CORRUPTROSTERDATA_WINDOWSPLAYER". Corrupt, not-owner and unknown failures
        /// offer Continue, which keeps storage on. Missing storage and removal during load offer
        /// continue without saving, which turns storage off.
        /// </summary>
        public void OnLoadResult(GameEvents.LoadComplete loadEvent) {
            StaticLoadingScreen.SetVisible(false, StaticLoadingScreen.LoadIconType.LOADING);
            this.lastLoadResult = loadEvent.Result;
            string platformNamespace = "_" + Application.platform.ToString().ToUpper();

            switch (loadEvent.Result) {
                case (StorageManager.LoadCompleteResult.SUCCESS):
                    this.ioErrorHandled = true;
                    break;

                case (StorageManager.LoadCompleteResult.FAILED_CORRUPTED):
                    List<CallOutButtonData> buttonsCorruptedData = new List<CallOutButtonData>();
                    string messageCorrupt = string.Empty;
                    switch (loadEvent.Type) {
                        case (GameEvents.LoadComplete.FileType.Roster):
                            messageCorrupt = "STR_POPUP_CORRUPTROSTERDATA" + platformNamespace;
                            buttonsCorruptedData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                        case (GameEvents.LoadComplete.FileType.Profile):
                            messageCorrupt = "STR_POPUP_CORRUPTPROFILEDATA" + platformNamespace;
                            buttonsCorruptedData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                        case (GameEvents.LoadComplete.FileType.SaveGame):
                            messageCorrupt = "STR_POPUP_CORRUPTSAVEGAMEDATA" + platformNamespace;
                            buttonsCorruptedData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsCorruptedData, GenericPopUpViewController.ButtonAlignment.Vertical, messageCorrupt, false);
                    StaticLoadingScreen.SetVisible (false);
                    break;

                case (StorageManager.LoadCompleteResult.FAILED_NOT_DATA_OWNER):
                    List<CallOutButtonData> buttonsNotDataOwnerData = new List<CallOutButtonData>();
                    string messageNotDataOwner = string.Empty;
                    switch (loadEvent.Type) {
                        case (GameEvents.LoadComplete.FileType.Profile):
                            messageNotDataOwner = "STR_POPUP_NOTDATAOWNER_PROFILE";
                            buttonsNotDataOwnerData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                        case (GameEvents.LoadComplete.FileType.Roster):
                            messageNotDataOwner = "STR_POPUP_NOTDATAOWNER_ROSTER";
                            buttonsNotDataOwnerData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                        case (GameEvents.LoadComplete.FileType.SaveGame):
                            messageNotDataOwner = "STR_POPUP_NOTDATAOWNER_SAVEGAME";
                            buttonsNotDataOwnerData.Add(new CallOutButtonData() {
                                ButtonText = "STR_POPUP_OPTION_CONTINUE",
                                InputButton = InputType.aButton,
                                ButtonCallback = this.OnCloseSaveLoadErrorPopup
                            });
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsNotDataOwnerData, GenericPopUpViewController.ButtonAlignment.Horizontal, messageNotDataOwner, false);
                    StaticLoadingScreen.SetVisible (false);
                    break;

                case (StorageManager.LoadCompleteResult.FAILED_NO_STORAGE):
                    List<CallOutButtonData> buttonsNoStorageData = new List<CallOutButtonData>();
                    string messageNoStorage = "STR_POPUP_NOSTORAGEDEVICE" + platformNamespace;
                    buttonsNoStorageData.Add(new CallOutButtonData() {
                            ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                            InputButton = InputType.bButton,
                            ButtonCallback = this.OnContinueNoSaving
                    });
                    WidgetOverlayStack.ShowDelayedPopup(buttonsNoStorageData, GenericPopUpViewController.ButtonAlignment.Horizontal, messageNoStorage, false);
                    StaticLoadingScreen.SetVisible (false);
                    break;

                // Access denied and a missing file count as handled with no popup. The profile and
                // roster loaders then see no data and create or save new files.
                case (StorageManager.LoadCompleteResult.FAILED_ACCESS_DENIED):
                 case (StorageManager.LoadCompleteResult.FAILED_FILE_DOES_NOT_EXIST):
                    this.ioErrorHandled = true;
                    break;

                case (StorageManager.LoadCompleteResult.FAILED_STORAGE_REMOVED_DURING_LOAD):
                    string messageRemoved = string.Empty;
                    List<CallOutButtonData> buttonsRemovedData = new List<CallOutButtonData>();
                    buttonsRemovedData.Add(new CallOutButtonData() {
                            ButtonText = "STR_POPUP_OPTION_CONTINUEWITHOUTSAVING",
                            InputButton = InputType.bButton,
                            ButtonCallback = this.OnContinueNoSaving
                    });
                    switch (loadEvent.Type) {
                        case (GameEvents.LoadComplete.FileType.Roster):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGLOAD_ROSTER";
                            break;
                        case (GameEvents.LoadComplete.FileType.Profile):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGLOAD_PROFILE";
                            break;
                        case (GameEvents.LoadComplete.FileType.SaveGame):
                            messageRemoved = "STR_POPUP_STORAGEREMOVED_DURINGLOAD_SAVEGAME";
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsRemovedData, 
                        GenericPopUpViewController.ButtonAlignment.Vertical, messageRemoved, false);

                    StaticLoadingScreen.SetVisible(false);
                    break;

                default:
                    string messageDefault = string.Empty;
                    List<CallOutButtonData> buttonsDefaultData = new List<CallOutButtonData>();
                    buttonsDefaultData.Add(new CallOutButtonData() {
                            ButtonText = "STR_POPUP_OPTION_CONTINUE",
                            InputButton = InputType.aButton,
                            ButtonCallback = this.OnCloseSaveLoadErrorPopup
                    });
                    switch (loadEvent.Type) {
                        case (GameEvents.LoadComplete.FileType.Roster):
                            messageDefault = "STR_POPUP_LOADNOTCOMPLETE_ROSTER";
                            break;
                        case (GameEvents.LoadComplete.FileType.Profile):
                            messageDefault = "STR_POPUP_LOADNOTCOMPLETE_PROFILE";
                            break;
                        case (GameEvents.LoadComplete.FileType.SaveGame):
                            messageDefault = "STR_POPUP_LOADNOTCOMPLETE_SAVEGAME";
                            break;
                    }

                    WidgetOverlayStack.ShowDelayedPopup(buttonsDefaultData, GenericPopUpViewController.ButtonAlignment.Horizontal, messageDefault, false);
                    StaticLoadingScreen.SetVisible (false);
                    break;
            }
        }

        /// <summary>
        /// Closes the popup and saves the profile again; the next SaveComplete event decides
        /// whether another popup appears.
        /// </summary>
        private void OnRetryProfileSave(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            StartCoroutine(GameDataManager.SaveProfile());
        }

        /// <summary>
        /// Used for both roster and save-game failures, so either one retries by saving the roster.
        /// </summary>
        private void OnRetryRosterGameSave(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            StartCoroutine(GameDataManager.SaveRoster());
        }

        /// <summary>
        /// Turns storage off for the rest of the session, unless something later sets
        /// StorageAvailable back to true, and releases the IO waits.
        /// </summary>
        private void OnContinueNoSaving(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            GameDataManager.StorageAvailable = false;
            this.ioErrorHandled = true;
        }

        /// <summary>
        /// Closes the popup and marks the IO as handled without changing storage availability.
        /// </summary>
        private void OnContinue(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            this.ioErrorHandled = true;
        }

        /// <summary>
        /// Same effect as OnContinue: the popup closes, the waits are released and storage stays as
        /// it was.
        /// </summary>
        private void OnCloseSaveLoadErrorPopup(InputData data) {
            GenericPopUpViewController.CloseWindow(data);
            this.ioErrorHandled = true;
        }

        private void OnMainMenuEntered(GameEvents.MainMenuEntered e) {             
            StartCoroutine(CheckStorageAfterBoot());
        }

        /// <summary>
        /// Runs its check only while removal handling is still off and storage is available, then
        /// turns handling on. If storage is unavailable on the first main-menu entry, the check is
        /// tried again on each later entry.
        /// </summary>
        private IEnumerator CheckStorageAfterBoot() {
            if (HandleStorageRemoval == false && GameDataManager.StorageAvailable) {
                yield return StartCoroutine(CheckForStorageRemoval());
                HandleStorageRemoval = true;
            }
        }
    }
}
