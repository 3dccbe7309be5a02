using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The players' stats (PlayerStatsCollection, one set for each controller) and the
    /// achievements they unlock through the platform's IAchievementSystem. A stat change fires
    /// StatChanged and AchievementUpdate and unlocks every achievement whose conditions it meets.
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

        private static AchievementManager instance = null;
        private static bool saveInProgress = false;

        private PlayerStatsCollection stats = new PlayerStatsCollection();
        private Dictionary<IAchievementSystem.AchievementKeys, AchievementItem> achievements = new Dictionary<IAchievementSystem.AchievementKeys, AchievementItem>();
        private IAchievementSystem achievementSystem = null;
        private FrontendTicker ticker = null;
        private float tickerTimer = 0.0f;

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
            AddAchievement(IAchievementSystem.AchievementKeys.WorldChampions, PlayerStatData.Stats.WonWorldCup, 1);

            GameEventManager.Instance.AddEventListener<SeasonComplete>(OnSeasonComplete);
            GameEventManager.Instance.AddEventListener<MatchComplete>(OnMatchComplete);

            // Steam's Init calls OnAchievementSystemReady, which needs the instance set above.
            achievementSystem = IAchievementSystem.Initialize();
        }

        private void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SeasonComplete>(OnSeasonComplete);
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

        private void OnMatchComplete(MatchComplete e)
        {
            StartCoroutine(SaveStats());
        }

        private void IncreaseStat(SystemControllerIndex controller, PlayerStatData.Stats stat, float amount)
        {
            if (!controller.IsValid())
            {
                return;
            }

            stats.IncrementStat(controller, (int)stat, amount);

            GameEventManager.Instance.FireEvent(new StatChanged { Stat = stat, Type = StatChanged.Change.increase, Value = amount });
            GameEventManager.Instance.FireEvent(new AchievementUpdate
            {
                ControllerID = controller.SysIndex,
                Stat = stat,
                Value = stats.GetStat(controller, (int)stat),
                Type = AchievementUpdate.ChangeType.Increase,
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
