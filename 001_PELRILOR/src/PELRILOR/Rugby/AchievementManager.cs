using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The players' stats (PlayerStatsCollection, one set for each controller) and the
    /// achievements they unlock through the platform's IAchievementSystem. A stat change fires
    /// StatChanged and AchievementUpdate and unlocks every achievement whose conditions it meets.
    /// The match's events raise the stats of the human controllers on the side they concern.
    /// The primary user's stats are kept in his profile (GameDataManager writes them with his
    /// settings) and fill the front end ticker, a line every TICKER_INTERVAL seconds while
    /// ShouldUpdateTicker is set. Added by ManagerInitializer.
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>Seconds each ticker line shows.</summary>
        private const float TICKER_INTERVAL = 8.0f;

        /// <summary>The stat counting the seasons played to the end in each cup that has one.</summary>
        private static readonly Dictionary<FrontEndDataManager.GameModes, PlayerStatData.Stats> CompletedStats = new Dictionary<FrontEndDataManager.GameModes, PlayerStatData.Stats>
        {
            { FrontEndDataManager.GameModes.PRO12_CUP, PlayerStatData.Stats.CompletedPro12 },
            { FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP, PlayerStatData.Stats.Completed6Countries },
            { FrontEndDataManager.GameModes.FOUR_NATIONS_CUP, PlayerStatData.Stats.Completed4Nations },
            { FrontEndDataManager.GameModes.EUROPEAN_TROPHY, PlayerStatData.Stats.CompletedEuropeanTrophy },
            { FrontEndDataManager.GameModes.SOUTHERN15_CUP, PlayerStatData.Stats.CompletedSouthern15 },
            { FrontEndDataManager.GameModes.CUSTOM_CUP, PlayerStatData.Stats.CompletedCustomCup },
        };

        /// <summary>The stat a match's result raises: a row for each AI difficulty, won, drawn and lost.</summary>
        private static readonly PlayerStatData.Stats[,] ResultStats =
        {
            { PlayerStatData.Stats.EasyMatchWon, PlayerStatData.Stats.EasyMatchDraw, PlayerStatData.Stats.EasyMatchLost },
            { PlayerStatData.Stats.MediumMatchWon, PlayerStatData.Stats.MediumMatchDraw, PlayerStatData.Stats.MediumMatchLost },
            { PlayerStatData.Stats.HardMatchWon, PlayerStatData.Stats.HardMatchDraw, PlayerStatData.Stats.HardMatchLost },
        };

        private static AchievementManager instance = null;
        private static bool saveInProgress = false;

        private PlayerStatsCollection stats = new PlayerStatsCollection();
        private Dictionary<IAchievementSystem.AchievementKeys, AchievementItem> achievements = new Dictionary<IAchievementSystem.AchievementKeys, AchievementItem>();
        private IAchievementSystem achievementSystem = null;
        private FrontendTicker ticker = null;
        private float tickerTimer = 0.0f;

        // The match being played: each side's (home, away) tries and penalty goals, and when it started.
        private int[] matchTries = new int[2];
        private int[] matchPenaltyGoals = new int[2];
        private float matchStartTime = 0.0f;

        public bool ShouldUpdateTicker { get; set; }

        public static bool Exists()
        {
            return instance != null;
        }

        public static AchievementManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// True while the stats are being written to the profile.
        /// </summary>
        public static bool IsSaveInProgress()
        {
            return saveInProgress;
        }

        private void Awake()
        {
            instance = this;
            ticker = new FrontendTicker();
            // The achievements whose names give their stat and its count. The names of the others
            // give no stat or no count: they have no condition and never unlock (README, Data).
            AddAchievement(IAchievementSystem.AchievementKeys.FirstTry, PlayerStatData.Stats.NumberOfTries, 1);
            AddAchievement(IAchievementSystem.AchievementKeys.WorldChampions, PlayerStatData.Stats.WonWorldCup, 1);

            GameEventManager.Instance.AddEventListener<SeasonComplete>(OnSeasonComplete);
            GameEventManager.Instance.AddEventListener<MatchStarted>(OnMatchStarted);
            GameEventManager.Instance.AddEventListener<ScoreTry>(OnScoreTry);
            GameEventManager.Instance.AddEventListener<ScoreDropGoal>(OnScoreDropGoal);
            GameEventManager.Instance.AddEventListener<ConversionStateChange>(OnConversionStateChange);
            GameEventManager.Instance.AddEventListener<MatchComplete>(OnMatchComplete);

            // Steam's Init calls OnAchievementSystemReady, which needs the instance set above.
            achievementSystem = IAchievementSystem.Initialize();
        }

        private void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SeasonComplete>(OnSeasonComplete);
                GameEventManager.Instance.RemoveEventListener<MatchStarted>(OnMatchStarted);
                GameEventManager.Instance.RemoveEventListener<ScoreTry>(OnScoreTry);
                GameEventManager.Instance.RemoveEventListener<ScoreDropGoal>(OnScoreDropGoal);
                GameEventManager.Instance.RemoveEventListener<ConversionStateChange>(OnConversionStateChange);
                GameEventManager.Instance.RemoveEventListener<MatchComplete>(OnMatchComplete);
            }
            if (achievementSystem != null)
            {
                achievementSystem.Destroy();
            }
            if (instance == this)
            {
                instance = null;
                saveInProgress = false;
            }
        }

        private void Update()
        {
            if (achievementSystem != null)
            {
                achievementSystem.Update();
            }

            if (ShouldUpdateTicker)
            {
                tickerTimer -= Time.deltaTime;
                if (tickerTimer <= 0.0f)
                {
                    UpdateTicker(false);
                }
            }
        }

        /// <summary>
        /// Sends the next ticker line to the help bar, now when immediate is set, else when the
        /// ticker is on.
        /// </summary>
        public void UpdateTicker(bool immediate)
        {
            if (!immediate && !ShouldUpdateTicker)
            {
                return;
            }

            tickerTimer = TICKER_INTERVAL;
            string line = ticker.GetStat();
            GameEventManager.Instance.FireEvent(new UpdateTicker { Message = line });
            GameEventManager.Instance.FireEvent(new GameEvents.HelpBarMessage { Message = new Menu.HelpBarMessage(string.Empty, line, TICKER_INTERVAL) });
        }

        /// <summary>
        /// The platform is ready: the achievements the primary user's stats already meet are
        /// unlocked.
        /// </summary>
        public void OnAchievementSystemReady()
        {
            CheckAchievements(GetPrimaryController());
        }

        /// <summary>
        /// The match is over. The stats are plain numbers and the achievements keep nothing of the
        /// match, so there is nothing to let go.
        /// </summary>
        public void CleanupBackendReferences()
        {
        }

        public float GetPlayerStat(PlayerStatData.Stats stat)
        {
            return stats.GetStat(GetPrimaryController(), (int)stat);
        }

        public void IncrementGoalKickAttempts(SystemControllerIndex controller)
        {
            IncreaseStat(controller, PlayerStatData.Stats.NumberOfGoalKicks, 1.0f);
        }

        /// <summary>
        /// The primary user's stats by name, as GameDataManager keeps them in the profile.
        /// </summary>
        public Dictionary<string, string> GetPlayerStats()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            float[] primaryStats = stats.GetStatsArray(GetPrimaryController());
            for (int i = 0; i < (int)PlayerStatData.Stats.Count; i++)
            {
                values[((PlayerStatData.Stats)i).ToString()] = primaryStats[i].ToString(CultureInfo.InvariantCulture);
            }
            return values;
        }

        public void SetPlayerStats(Dictionary<string, string> values)
        {
            SystemControllerIndex controller = GetPrimaryController();
            for (int i = 0; i < (int)PlayerStatData.Stats.Count; i++)
            {
                string text;
                if (values.TryGetValue(((PlayerStatData.Stats)i).ToString(), out text))
                {
                    stats.SetStat(controller, i, float.Parse(text, CultureInfo.InvariantCulture));
                }
            }
        }

        private void OnSeasonComplete(SeasonComplete e)
        {
            if (e.HumanControlledWinner)
            {
                if (e.SeasonType == FrontEndDataManager.GameModes.WORLD_CUP)
                {
                    IncreaseStat(e.ControllerID, PlayerStatData.Stats.WonWorldCup, 1.0f);
                }
                else if (e.SeasonType == FrontEndDataManager.GameModes.CUSTOM_CUP)
                {
                    IncreaseStat(e.ControllerID, PlayerStatData.Stats.WonCustomCup, 1.0f);
                }
            }

            PlayerStatData.Stats completed;
            if (CompletedStats.TryGetValue(e.SeasonType, out completed))
            {
                IncreaseStat(e.ControllerID, completed, 1.0f);
            }

            StartCoroutine(SaveStats());
        }

        private void OnMatchStarted(MatchStarted e)
        {
            matchTries = new int[2];
            matchPenaltyGoals = new int[2];
            matchStartTime = Time.time;
        }

        private void OnScoreTry(ScoreTry e)
        {
            matchTries[e.DidHomeTeamScore ? 0 : 1]++;
            foreach (SystemControllerIndex controller in HumanControllers(e.DidHomeTeamScore))
            {
                IncreaseStat(controller, PlayerStatData.Stats.NumberOfTries, 1.0f);
                RaiseStat(controller, PlayerStatData.Stats.LongestTry, e.Distance);
            }
        }

        private void OnScoreDropGoal(ScoreDropGoal e)
        {
            foreach (SystemControllerIndex controller in HumanControllers(e.DidHomeTeamScore))
            {
                RaiseStat(controller, PlayerStatData.Stats.LongestDropGoal, e.Distance);
            }
        }

        /// <summary>
        /// A kick at goal went over: it counts for the kicker's controller, as its attempt did, and
        /// its length is from the tee to the middle of the goal line (as a drop goal's is).
        /// </summary>
        private void OnConversionStateChange(ConversionStateChange e)
        {
            if (e.NewState != Referee.ConversionState.KickIsGood)
            {
                return;
            }

            Referee referee = RugbyGame.GetInstance().Referee;
            Team team = referee.PossessionTeam;
            if (referee.State == Referee.GameState.PenaltyKickForGoal)
            {
                matchPenaltyGoals[team == referee.HomeTeam ? 0 : 1]++;
            }

            Player kicker = referee.Ball.KickedBy;
            if (kicker != null)
            {
                SystemControllerIndex controller = kicker.Team.TeamControllerManager.GetControllerIdFromPlayer(kicker);
                IncreaseStat(controller, PlayerStatData.Stats.NumberOfSuccessfulGoalKick, 1.0f);
                RaiseStat(controller, PlayerStatData.Stats.LongestGoalKick, Vector3.Distance(referee.NextActionPosition, new Vector3(0.0f, 0.0f, FieldConstants.GoalLineZ * team.TargetDirection)));
            }
        }

        /// <summary>
        /// The match is over. For each human controller: its side's result at the AI difficulty,
        /// the streaks, the side's tries, points and penalty goals if they beat its best match, and
        /// the seconds played. Then the stats are saved.
        /// </summary>
        private void OnMatchComplete(MatchComplete e)
        {
            Referee referee = RugbyGame.GetInstance().Referee;
            for (int side = 0; side < 2; side++)
            {
                int points = side == 0 ? referee.HomeTeamScore : referee.AwayTeamScore;
                int against = side == 0 ? referee.AwayTeamScore : referee.HomeTeamScore;
                int result = points > against ? 0 : (points == against ? 1 : 2);
                foreach (SystemControllerIndex controller in HumanControllers(side == 0))
                {
                    IncreaseStat(controller, ResultStats[(int)GameManager.GetInstance().GetDifficulty(), result], 1.0f);
                    UpdateStreaks(controller, result);
                    RaiseStat(controller, PlayerStatData.Stats.TriesMatch, matchTries[side]);
                    RaiseStat(controller, PlayerStatData.Stats.MostPointsMatch, points);
                    RaiseStat(controller, PlayerStatData.Stats.MostPenaltyGoals, matchPenaltyGoals[side]);
                    IncreaseStat(controller, PlayerStatData.Stats.TimeInGame, Time.time - matchStartTime);
                }
            }
            StartCoroutine(SaveStats());
        }

        /// <summary>
        /// CurrentStreak counts the wins in a row (above 0) or the losses in a row (below 0); a draw
        /// ends either. The longest runs keep the best length the streak has reached.
        /// </summary>
        private void UpdateStreaks(SystemControllerIndex controller, int result)
        {
            float streak = stats.GetStat(controller, (int)PlayerStatData.Stats.CurrentStreak);
            streak = result == 0 ? Mathf.Max(streak, 0.0f) + 1.0f : (result == 2 ? Mathf.Min(streak, 0.0f) - 1.0f : 0.0f);
            stats.SetStat(controller, (int)PlayerStatData.Stats.CurrentStreak, streak);
            AnnounceStat(controller, PlayerStatData.Stats.CurrentStreak, StatChanged.Change.set, streak);
            RaiseStat(controller, PlayerStatData.Stats.LongestWinstreak, streak);
            RaiseStat(controller, PlayerStatData.Stats.LongestLosestreak, -streak);
        }

        /// <summary>
        /// The controllers of the humans playing for the side; none for a CPU side.
        /// </summary>
        private static List<SystemControllerIndex> HumanControllers(bool home)
        {
            Referee referee = RugbyGame.GetInstance().Referee;
            TeamControllerManager team = (home ? referee.HomeTeam : referee.AwayTeam).TeamControllerManager;
            List<SystemControllerIndex> controllers = new List<SystemControllerIndex>();
            foreach (UserController controller in team.UserControllers)
            {
                if (team.IsHumanControlled && controller.Enabled)
                {
                    controllers.Add(controller.Id);
                }
            }
            return controllers;
        }

        private void IncreaseStat(SystemControllerIndex controller, PlayerStatData.Stats stat, float amount)
        {
            if (!controller.IsValid())
            {
                return;
            }

            stats.IncrementStat(controller, (int)stat, amount);
            AnnounceStat(controller, stat, StatChanged.Change.increase, amount);
        }

        /// <summary>
        /// A longest or most stat: it takes the value when the value beats it.
        /// </summary>
        private void RaiseStat(SystemControllerIndex controller, PlayerStatData.Stats stat, float value)
        {
            if (controller.IsValid() && value > stats.GetStat(controller, (int)stat))
            {
                stats.SetStat(controller, (int)stat, value);
                AnnounceStat(controller, stat, StatChanged.Change.set, value);
            }
        }

        /// <summary>
        /// Tells of a stat just changed: StatChanged with the change (the amount added, or the
        /// value set), AchievementUpdate with the stat's new value.
        /// </summary>
        private void AnnounceStat(SystemControllerIndex controller, PlayerStatData.Stats stat, StatChanged.Change change, float changeValue)
        {
            GameEventManager.Instance.FireEvent(new StatChanged { Stat = stat, Type = change, Value = changeValue });
            GameEventManager.Instance.FireEvent(new AchievementUpdate
            {
                ControllerID = controller.SysIndex,
                Stat = stat,
                Value = stats.GetStat(controller, (int)stat),
                Type = change == StatChanged.Change.increase ? AchievementUpdate.ChangeType.Increase : AchievementUpdate.ChangeType.Replace,
            });

            CheckAchievements(controller);
        }

        private void AddAchievement(IAchievementSystem.AchievementKeys key, PlayerStatData.Stats stat, int value)
        {
            AchievementItem item = new AchievementItem { ID = key.ToString(), Name = key.ToString() };
            item.Conditions.Add(new AchievementItem.AchievementCondition
            {
                AchievementType = AchievementItem.AchievementCondition.Type.GreaterThanOrEqual,
                Track = AchievementItem.AchievementCondition.TrackType.Total,
                Stat = stat,
                Value = value,
            });
            achievements[key] = item;
        }

        /// <summary>
        /// Unlocks each achievement not yet unlocked whose progress the controller's stats bring to
        /// 100%. Achievements belong to the primary user, so only his controller's stats count.
        /// </summary>
        private void CheckAchievements(SystemControllerIndex controller)
        {
            if (achievementSystem == null || controller != GetPrimaryController())
            {
                return;
            }

            float[] controllerStats = stats.GetStatsArray(controller);
            foreach (KeyValuePair<IAchievementSystem.AchievementKeys, AchievementItem> pair in achievements)
            {
                if (!pair.Value.Completed && pair.Value.GetProgress(controllerStats) >= 100.0f)
                {
                    pair.Value.Completed = true;
                    achievementSystem.UpdateProgress(controller, pair.Key);
                }
            }
        }

        private IEnumerator SaveStats()
        {
            saveInProgress = true;
            GameDataManager.WriteUserSettingsToDB(FrontEndDataManager.GetInstance().GetUserName());
            if (GameDataManager.StorageAvailable)
            {
                yield return StartCoroutine(GameDataManager.SaveProfile());
            }
            saveInProgress = false;
        }

        private static SystemControllerIndex GetPrimaryController()
        {
            return UserManager.Exists() ? UserManager.GetInstance().GetPrimaryUser().controllerIndex : new SystemControllerIndex(0);
        }
    }
}
