using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Runs a conversion or a penalty kick at goal through its steps (Referee.ConversionState),
    /// moved on by the kicker's PlaceKickPlayerMessage signals and by the goal posts' verdict
    /// (DetectGoalKick). A goal scores 2 for a conversion and 3 for a penalty; after a
    /// conversion, or a penalty goal, the other team kicks off, and a missed penalty is played on.
    /// Each change of step fires ConversionStateChange.
    /// </summary>
    public class PlaceKicks
    {
        public const int PENALTY_GOAL_VALUE = 3;

        public enum PlaceKickSignal
        {
            PositionBall,
            ReadyToKick,
            Kicked,
        }

        private Referee.ConversionState conversionState = Referee.ConversionState.None;
        private bool kickAtGoal;

        public Referee.ConversionState ConversionState
        {
            get { return conversionState; }
            private set
            {
                if (conversionState != value)
                {
                    Referee.ConversionState current = conversionState;
                    conversionState = value;
                    GameEventManager.Instance.FireEvent<ConversionStateChange>(new ConversionStateChange { CurrentState = current, NewState = value });
                }
            }
        }

        private static Referee Referee
        {
            get { return RugbyGame.GetInstance().Referee; }
        }

        public void RegisterEventListeners()
        {
            GameEventManager.Instance.AddEventListener<PlaceKickPlayerMessage>(OnPlaceKickPlayerMessage);
            DetectGoalKick.KickAtGoalDecided += OnKickAtGoalDecided;
        }

        public void RemoveEventListeners()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PlaceKickPlayerMessage>(OnPlaceKickPlayerMessage);
            }
            DetectGoalKick.KickAtGoalDecided -= OnKickAtGoalDecided;
        }

        /// <summary>
        /// After a try the ball goes on the tee at the next action position and the teams line up,
        /// behind a wipe that waits while the try's instant replay plays. The set-up ends the
        /// replay first, as the replay's end puts the ball and players back as they were when it
        /// began. A human team places the ball first (PositionBall); the CPU's kicker places it at
        /// once.
        /// </summary>
        public void EnterConversionState()
        {
            kickAtGoal = false;
            ConversionState = Referee.ConversionState.Init;
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
            {
                ConversionState = Referee.ConversionState.Setup;
                Referee.Ball.SetupForConversion(Referee.NextActionPosition);
                Referee.TeleportToConversionLineup();
                TransitionCamera(CameraTransition.TransitionType.TransitionToConversionSetup);
                if (!Referee.PossessionTeam.IsHumanControlled)
                {
                    ConversionState = Referee.ConversionState.PlaceBall;
                }
                GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
            });
        }

        /// <summary>
        /// A penalty kick at goal is taken from the mark: the teams line up and the kicker is told
        /// to place the ball there.
        /// </summary>
        public void EnterKickAtGoalState()
        {
            kickAtGoal = true;
            ConversionState = Referee.ConversionState.SetupKickAtGoal;
            Referee.Ball.SetupForConversion(Referee.NextActionPosition);
            Referee.TeleportToKickAtGoal(Referee.NextActionPosition);
            TransitionCamera(CameraTransition.TransitionType.TransitionToConversionSetup);
        }

        public void ExitState()
        {
            ConversionState = Referee.ConversionState.None;
        }

        private void OnPlaceKickPlayerMessage(PlaceKickPlayerMessage eventData)
        {
            switch (eventData.PlaceKickStep)
            {
                case PlaceKickSignal.PositionBall:
                    if (conversionState == Referee.ConversionState.Setup || conversionState == Referee.ConversionState.SetupKickAtGoal)
                    {
                        ConversionState = Referee.ConversionState.PlaceBall;
                    }
                    break;
                case PlaceKickSignal.ReadyToKick:
                    if (conversionState == Referee.ConversionState.PlaceBall)
                    {
                        ConversionState = Referee.ConversionState.ReadyToKickBall;
                        TransitionCamera(CameraTransition.TransitionType.TransitionToGoalKick);
                    }
                    break;
                case PlaceKickSignal.Kicked:
                    if (conversionState == Referee.ConversionState.ReadyToKickBall)
                    {
                        ConversionState = Referee.ConversionState.BallIsKicked;
                        TransitionCamera(CameraTransition.TransitionType.TransitionToBallKickedAtGoal);
                    }
                    break;
            }
        }

        /// <summary>
        /// The TV camera frames each step of the kick: the ball being placed, the kick, the flight.
        /// </summary>
        private static void TransitionCamera(CameraTransition.TransitionType type)
        {
            GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition { Type = type });
        }

        private void OnKickAtGoalDecided(bool isGood)
        {
            if (conversionState != Referee.ConversionState.BallIsKicked)
            {
                return;
            }

            Team kickingTeam = Referee.PossessionTeam;
            if (isGood)
            {
                int points = kickAtGoal ? PENALTY_GOAL_VALUE : Referee.CONVERSION_VALUE;
                if (kickingTeam == Referee.HomeTeam)
                {
                    Referee.HomeTeamScore += points;
                }
                else
                {
                    Referee.AwayTeamScore += points;
                }

                Player kicker = Referee.Ball.KickedBy;
                if (kicker != null && kicker.GameStats != null && !(Referee is PracticeReferee))
                {
                    if (kickAtGoal)
                    {
                        kicker.GameStats.NumberOfPenaltyGoalsSucceeded++;
                    }
                    else
                    {
                        kicker.GameStats.NumberOfConversionsSucceeded++;
                    }
                }
                GameEventManager.Instance.FireEvent<ScoreChange>(new ScoreChange { HomeScore = Referee.HomeTeamScore, AwayScore = Referee.AwayTeamScore });
                ConversionState = Referee.ConversionState.KickIsGood;
            }
            else
            {
                ConversionState = Referee.ConversionState.KickFailed;
                if (kickAtGoal)
                {
                    ConversionState = Referee.ConversionState.ReturnToOpenPlay;
                    GameEventManager.Instance.FireEvent<KickAtGoalMissed>(new KickAtGoalMissed());
                    return;
                }
            }

            ConversionState = Referee.ConversionState.ResetToKickOff;
            Referee.ConversionReset();
        }
    }
}
