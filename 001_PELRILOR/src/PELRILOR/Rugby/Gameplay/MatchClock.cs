using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Match time in game minutes. A half is 40 game minutes, an extra time or sudden death period
    /// 10, played in the real minutes of the half length setting. When a period's time runs out
    /// the clock goes into extra time (InExtraTime) and play goes on to the next stoppage; the
    /// Referee then enters EndOfHalf, and the clock signals the period's end once with the
    /// Halftime, Fulltime, ExtraTime or SuddenDeath event.
    /// </summary>
    public class MatchClock
    {
        public enum MatchState
        {
            FirstHalf,
            SecondHalf,
            ExtraTime1,
            ExtraTime2,
            SuddenDeath,
        }

        private const float HalfMinutes = 40.0f;
        private const float ExtraPeriodMinutes = 10.0f;

        public MatchState matchState = MatchState.FirstHalf;
        public int suddenDeathCount;

        private float totalSeconds;
        private float periodStartSeconds;
        private float periodLengthSeconds = HalfMinutes * 60.0f;
        private float gameSecondsPerRealSecond = 1.0f;
        private int lastShownSecond = -1;

        public float TotalSeconds
        {
            get { return totalSeconds; }
        }

        public float TotalMinutes
        {
            get { return totalSeconds / 60.0f; }
        }

        public bool IsFirstHalf
        {
            get { return matchState == MatchState.FirstHalf; }
        }

        /// <summary>
        /// True from the moment the current period's time runs out until the next period is set up.
        /// </summary>
        public bool InExtraTime { get; private set; }

        /// <summary>
        /// True once the end of the current period has been signalled.
        /// </summary>
        public bool HalfSignaled { get; private set; }

        /// <summary>
        /// A 40 minute half is played in the real minutes of the setting.
        /// </summary>
        public void SetHalfLengthInRealTime(GameSettings.HalfLength halfLength)
        {
            float realMinutes;
            switch (halfLength)
            {
                case GameSettings.HalfLength.HALF_LENGTH_FIVE_MINUTES:
                    realMinutes = 5.0f;
                    break;
                case GameSettings.HalfLength.HALF_LENGTH_TEN_MINUTES:
                    realMinutes = 10.0f;
                    break;
                case GameSettings.HalfLength.HALF_LENGTH_TWENTY_MINUTES:
                    realMinutes = 20.0f;
                    break;
                case GameSettings.HalfLength.HALF_LENGTH_THIRTY_SECOND:
                    realMinutes = 0.5f;
                    break;
                default:
                    realMinutes = HalfMinutes;
                    break;
            }
            gameSecondsPerRealSecond = HalfMinutes / realMinutes;
        }

        /// <summary>
        /// The clock runs in the states of play; in EndOfHalf it signals the end of the period once
        /// the period's time has run out.
        /// </summary>
        public void UpdateMatchTime(Referee.GameState state)
        {
            switch (state)
            {
                case Referee.GameState.EndOfHalf:
                    if (InExtraTime && !HalfSignaled)
                    {
                        SignalEndOfPeriod();
                    }
                    break;
                case Referee.GameState.None:
                case Referee.GameState.Init:
                case Referee.GameState.PreGame:
                case Referee.GameState.Halftime:
                case Referee.GameState.Fulltime:
                case Referee.GameState.ExtraTime1:
                case Referee.GameState.ExtraTime2:
                case Referee.GameState.SuddenDeath:
                case Referee.GameState.ProcessInjuries:
                case Referee.GameState.DoneProcessingInjuries:
                    break;
                default:
                    Advance(Time.deltaTime);
                    break;
            }
        }

        /// <summary>
        /// During a conversion or a kick at goal the clock runs while the kick is being taken and
        /// stops once it is over.
        /// </summary>
        public void UpdateMatchTime(Referee.ConversionState state)
        {
            switch (state)
            {
                case Referee.ConversionState.None:
                case Referee.ConversionState.KickIsGood:
                case Referee.ConversionState.KickFailed:
                case Referee.ConversionState.ResetToKickOff:
                    break;
                default:
                    Advance(Time.deltaTime);
                    break;
            }
        }

        public void SetupSecondHalf()
        {
            StartPeriod(MatchState.SecondHalf, HalfMinutes, HalfMinutes);
        }

        public void SetupFirstExtraTime()
        {
            StartPeriod(MatchState.ExtraTime1, 2.0f * HalfMinutes, ExtraPeriodMinutes);
        }

        public void SetupSecondExtraTime()
        {
            StartPeriod(MatchState.ExtraTime2, 2.0f * HalfMinutes + ExtraPeriodMinutes, ExtraPeriodMinutes);
        }

        /// <summary>
        /// A sudden death period starts where the period before it was due to end.
        /// </summary>
        public void SetupSuddenDeath()
        {
            StartPeriod(MatchState.SuddenDeath, (periodStartSeconds + periodLengthSeconds) / 60.0f, ExtraPeriodMinutes);
        }

        /// <summary>
        /// Game time as minutes:seconds, as the score clock shows it.
        /// </summary>
        public override string ToString()
        {
            int seconds = (int)totalSeconds;
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        private void StartPeriod(MatchState newState, float startMinutes, float lengthMinutes)
        {
            matchState = newState;
            periodStartSeconds = startMinutes * 60.0f;
            periodLengthSeconds = lengthMinutes * 60.0f;
            totalSeconds = periodStartSeconds;
            InExtraTime = false;
            HalfSignaled = false;
            FireUpdateClock();
        }

        private void Advance(float realSeconds)
        {
            totalSeconds += realSeconds * gameSecondsPerRealSecond;

            if (!InExtraTime && totalSeconds >= periodStartSeconds + periodLengthSeconds)
            {
                InExtraTime = true;
                GameEventManager.Instance.FireEvent<GameEvents.InExtraTime>(new GameEvents.InExtraTime { IsFirstHalf = IsFirstHalf });
            }

            if ((int)totalSeconds != lastShownSecond)
            {
                FireUpdateClock();
            }
        }

        private void FireUpdateClock()
        {
            lastShownSecond = (int)totalSeconds;
            GameEventManager.Instance.FireEvent<UpdateClock>(new UpdateClock { Clock = this });
        }

        private void SignalEndOfPeriod()
        {
            HalfSignaled = true;
            switch (matchState)
            {
                case MatchState.FirstHalf:
                    GameEventManager.Instance.FireEvent<Halftime>(new Halftime());
                    break;
                case MatchState.SecondHalf:
                    GameEventManager.Instance.FireEvent<Fulltime>(new Fulltime());
                    break;
                case MatchState.ExtraTime1:
                    GameEventManager.Instance.FireEvent<ExtraTime>(new ExtraTime { ExtraTimeCount = 1 });
                    break;
                case MatchState.ExtraTime2:
                    GameEventManager.Instance.FireEvent<ExtraTime>(new ExtraTime { ExtraTimeCount = 2 });
                    break;
                case MatchState.SuddenDeath:
                    GameEventManager.Instance.FireEvent<GameEvents.SuddenDeath>(new GameEvents.SuddenDeath { SuddenDeathCount = suddenDeathCount });
                    break;
            }
        }
    }
}
