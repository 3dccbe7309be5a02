using System.Collections;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The Referee of practice mode: the home team trains in one drill at a time, chosen from the
    /// in-match training menu (StartDrill). A drill starts behind a transition and starts again
    /// the same way whenever the play it drills is over. Practice opens with free play.
    /// </summary>
    public class PracticeReferee : Referee
    {
        public enum DrillType
        {
            NONE,
            FREEPLAY,
            RUCK,
            SCRUM,
            LINEOUT,
            MAUL,
            PLACE_KICK,
        }

        /// <summary>
        /// Where the place kick drill puts the ball: in front of the posts, 22 m out.
        /// </summary>
        private const float PlaceKickDistance = 22.0f;

        /// <summary>
        /// Lineout marks lie on the touch line, |x| = 31.82.
        /// </summary>
        private const float TouchLineX = 31.82f;

        public DrillType CurrentDrillType { get; private set; }

        public static bool IsCurrentDrillOfType(DrillType drillType)
        {
            return RugbyGame.Exists() && RugbyGame.GetInstance().PracticeReferee != null &&
                RugbyGame.GetInstance().PracticeReferee.CurrentDrillType == drillType;
        }

        protected override IEnumerator Init()
        {
            CurrentDrillType = DrillType.FREEPLAY;
            GameEventManager.Instance.AddEventListener<StartDrill>(OnStartDrill);
            yield return StartCoroutine(base.Init());
        }

        protected override void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<StartDrill>(OnStartDrill);
            }
            base.OnDestroy();
        }

        protected override void InitMatchRules()
        {
            RulesManager = new PracticeRulesManager();
            RulesManager.Initialize();
        }

        /// <summary>
        /// A drill's play that would go on to the match's own restart starts the drill again
        /// instead; free play goes on as a match.
        /// </summary>
        private bool ResetDrillInsteadOfRestart()
        {
            if (CurrentDrillType == DrillType.FREEPLAY)
            {
                return false;
            }
            ResetCurrentDrillWithTransition();
            return true;
        }

        protected override IEnumerator DelayConversionReset(float delay)
        {
            if (CurrentDrillType == DrillType.FREEPLAY)
            {
                yield return StartCoroutine(base.DelayConversionReset(delay));
            }
            else
            {
                yield return new WaitForSeconds(delay);
                ResetCurrentDrillWithTransition();
            }
        }

        protected override void ScoreTry(Player player)
        {
            if (!ResetDrillInsteadOfRestart())
            {
                base.ScoreTry(player);
            }
        }

        public override void DropGoalDetected(Player player, float distance)
        {
            if (!ResetDrillInsteadOfRestart())
            {
                base.DropGoalDetected(player, distance);
            }
        }

        public override void HandleBallOutOfBounds(bool endHalf)
        {
            if (!ResetDrillInsteadOfRestart())
            {
                // OutOfBoundsHelper leaves the throw to the practice referee: the side it gave possession.
                LineoutTeam = PossessionTeam;
                base.HandleBallOutOfBounds(endHalf);
            }
        }

        protected override void OnBallGroundedInOwnGoal(Player groundingPlayer)
        {
            if (!ResetDrillInsteadOfRestart())
            {
                base.OnBallGroundedInOwnGoal(groundingPlayer);
            }
        }

        public void ResetCurrentDrillWithTransition()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    StartCurrentDrill();
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        private void OnStartDrill(StartDrill eventData)
        {
            CurrentDrillType = eventData.NewDrillType;
            ResetCurrentDrillWithTransition();
        }

        private void StartCurrentDrill()
        {
            ResetTeams();
            RulesManager.ClearInfringements();

            switch (CurrentDrillType)
            {
                case DrillType.RUCK:
                    // The home fly-half runs from the drill's spot into the away defence.
                    PossessionTeam = HomeTeam;
                    HomeTeam.PositionPlayersForRuckDrill(true);
                    AwayTeam.PositionPlayersForRuckDrill(false);
                    Ball.SetHeldOverride(HomeTeam.GetPlayerByOriginalRole(PlayerRole.FlyHalf));
                    State = GameState.OpenPlay;
                    break;
                case DrillType.SCRUM:
                    PossessionTeam = HomeTeam;
                    ResetToScrum();
                    break;
                case DrillType.LINEOUT:
                case DrillType.MAUL:
                    // A maul is drilled from the catch of a lineout.
                    LineoutTeam = HomeTeam;
                    RulesManager.OutOfBoundsHelper.OutOfBoundsPosition = new Vector3(-TouchLineX, 0.0f, 0.0f);
                    ResetToLineout();
                    break;
                case DrillType.PLACE_KICK:
                    // A kick kicked over leaves the state at PenaltyKickForGoal; open play between
                    // kicks, as after a miss, lets the next kick enter it again.
                    State = GameState.OpenPlay;
                    RulesManager.InfringementPosition = new Vector3(0.0f, 0.0f, (FieldConstants.GoalLineZ - PlaceKickDistance) * HomeTeam.TargetDirection);
                    ResetToKickAtGoal(HomeTeam);
                    break;
                default:
                    ResetToKickoff(HomeTeam);
                    break;
            }
        }
    }
}
