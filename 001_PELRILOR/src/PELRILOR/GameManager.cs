using UnityEngine;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR
{
    /// <summary>
    /// Holds the match being set up or played: the fixture (GameData, null until the front end or
    /// the referee makes one), the match settings and the player's options. The front end writes
    /// them and the match reads them. Added by ManagerInitializer; the last one to wake is the
    /// instance.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public enum GAME_REGION
        {
            EU,
            NONE,
        }

        private static GameManager instance = null;

        private GameData gameData = null;
        private GameSettings gameSettings = new GameSettings();
        private GameOptions gameOptions = new GameOptions();

        public bool IsGameLoading { get; set; }
        public bool IsGameLoaded { get; set; }

        public static GameManager GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        public static RuntimePlatform GetCurrentPlatform()
        {
            return Application.platform;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public GameData GetGameData()
        {
            return gameData;
        }

        public void SetGameData(GameData data)
        {
            gameData = data;
        }

        public GameSettings GetGameSettings()
        {
            return gameSettings;
        }

        public void SetGameSettings(GameSettings settings)
        {
            gameSettings = settings;
        }

        public GameOptions GetGameOptions()
        {
            return gameOptions;
        }

        public void SetGameOptions(GameOptions options)
        {
            gameOptions = options;
        }

        /// <summary>
        /// The referee's result for the home side; its score and tries go to the fixture, where
        /// the season and the results screen read them.
        /// </summary>
        public void SetHomeGameStats(TeamGameStats stats)
        {
            if (gameData != null)
            {
                gameData.SetHomeScore(stats.TeamScore);
                gameData.SetHomeTriesFor(stats.NumOfTries);
            }
        }

        public void SetAwayGameStats(TeamGameStats stats)
        {
            if (gameData != null)
            {
                gameData.SetAwayScore(stats.TeamScore);
                gameData.SetAwayTriesFor(stats.NumOfTries);
            }
        }

        /// <summary>
        /// Forgets the match: no fixture, default settings, no result, nothing loading or loaded.
        /// The options stay.
        /// </summary>
        public void ResetData()
        {
            gameData = null;
            gameSettings = new GameSettings();
            IsGameLoading = false;
            IsGameLoaded = false;
        }

        /// <summary>
        /// Forgets the match and puts the options back to their defaults too, as for a new
        /// profile.
        /// </summary>
        public void Reset()
        {
            ResetData();
            gameOptions = new GameOptions();
        }

        public GameSettings.AIDifficulty GetDifficulty()
        {
            return gameSettings.CurrentAIDifficulty;
        }

        /// <summary>
        /// True when the match has a wind (its wind type was generated and is not "none"), so
        /// open-play kicks use the presets that allow for wind.
        /// </summary>
        public bool UseWindOpenPlay()
        {
            GameSettings.WindType wind = gameSettings.CurrentWindType;
            return wind != GameSettings.WindType.RANDOM && wind != GameSettings.WindType.WINDTYPE_NONE;
        }

        /// <summary>
        /// Called every frame of the match: lets the wind vary about its nominal value.
        /// </summary>
        public void UpdateWind(float delta)
        {
            gameSettings.RefreshWind(delta);
        }

        /// <summary>
        /// Adds the player's scoring and cards in this match to his row of player_stats (attempts
        /// include the kicks that scored). A player without a row, or with nothing to add, changes
        /// nothing.
        /// </summary>
        public void UpdatePlayersStats(SQLiteDB db, Player player)
        {
            PlayerGameStats stats = player.GameStats;
            if (db == null || stats == null)
            {
                return;
            }

            if (stats.NumberOfTries + stats.NumberOfConversions + stats.NumberOfPenaltyGoals + stats.NumberOfDropGoals
                + stats.NumberOfRedCards + stats.NumberOfYellowCards == 0)
            {
                return;
            }

            DatabaseManager.Execute(db,
                "UPDATE player_stats SET tries = tries + ?, conversions_succeeded = conversions_succeeded + ?, conversions = conversions + ?," +
                " penalty_goals_succeeded = penalty_goals_succeeded + ?, penalty_goals = penalty_goals + ?," +
                " drop_goals_succeeded = drop_goals_succeeded + ?, drop_goals = drop_goals + ?," +
                " redcards = redcards + ?, yellowcards = yellowcards + ? WHERE playerid = ?;",
                stats.NumberOfTries, stats.NumberOfConversionsSucceeded, stats.NumberOfConversions,
                stats.NumberOfPenaltyGoalsSucceeded, stats.NumberOfPenaltyGoals,
                stats.NumberOfSuccessfulDropGoals, stats.NumberOfDropGoals,
                stats.NumberOfRedCards, stats.NumberOfYellowCards, player.PlayerId);
        }

        /// <summary>
        /// The kit a team wears (kit 0 home, 1 away) from the team_jerseys table. A kit made for
        /// the tournament is taken before the team's usual one (tournament -1). With no row, or no
        /// game database, every id stays INVALID_ID and the jersey keeps its own settings.
        /// </summary>
        public TeamJersey.JerseyInformation LoadTeamJersey(int teamId, int kitIndex, int tournament)
        {
            TeamJersey.JerseyInformation jersey = new TeamJersey.JerseyInformation();

            SQLiteDB db = DatabaseManager.GetGameDatabase();
            if (db == null)
            {
                return jersey;
            }

            SQLiteQuery query = new SQLiteQuery(db,
                "SELECT shirtid, shortid, numbersid FROM team_jerseys" +
                " WHERE teamid = ? AND kit = ? AND (tournament = ? OR tournament = -1) ORDER BY tournament DESC;");
            query.Bind(teamId);
            query.Bind(kitIndex);
            query.Bind(tournament);
            if (query.Step())
            {
                jersey.ShirtId = query.GetInteger("shirtid");
                jersey.ShortId = query.GetInteger("shortid");
                jersey.NumbersId = query.GetInteger("numbersid");
            }
            query.Release();

            return jersey;
        }
    }
}
