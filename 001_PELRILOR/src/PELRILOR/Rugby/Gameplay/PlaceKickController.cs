using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Base of the place kick pad handlers (a conversion, a penalty kick at goal): while the state
    /// is PositionBall the human of the kicking team moves the ball with OnPositionBall; once the
    /// ball is confirmed (PlaceBall) his kicker places it, and at ReadyToKickBall the left stick
    /// kicks it (OnAimKick).
    /// </summary>
    public abstract class PlaceKickController : InputController
    {
        public enum KickingState
        {
            None,
            PositionBall,
            PlaceBall,
            AimKick,
            Kicked,
        }

        protected UserController userController;
        protected ConversionKickOverlay kickingOverlay;

        protected PlaceKickController()
        {
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
        }

        public KickingState State { get; protected set; }

        protected Referee referee
        {
            get { return refPointer; }
        }

        public override void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
            }
            base.OnDestroy();
        }

        public override void ControllerUpdate(UserController controller)
        {
            userController = controller;
        }

        /// <summary>
        /// The referee's step comes first: a penalty kick at goal starts at PlaceBall, with no ball
        /// to position.
        /// </summary>
        public override void OnHandleInput(UserController controller)
        {
            userController = controller;
            if (!Enabled || controller.Team != referee.PossessionTeam)
            {
                return;
            }
            ControlPromptManager prompts = GameHudViewController.GetInstance().controlPromptManager;
            bool leftSide = GetTeamGUISide(controller.Team) == GameHudViewController.Side.LEFT;
            if (referee.ConversionKickState == Referee.ConversionState.PlaceBall && State != KickingState.PlaceBall)
            {
                State = KickingState.PlaceBall;
                prompts.RemoveAllControlPrompt();
                controller.Player.PlaceBallForConversionKick();
            }
            else if (State == KickingState.PositionBall)
            {
                prompts.AddKicksPlaceBallControls(leftSide);
                OnPositionBall(controller);
            }
            else if (referee.ConversionKickState == Referee.ConversionState.ReadyToKickBall && (State == KickingState.PlaceBall || State == KickingState.AimKick))
            {
                prompts.AddKicksKickBallPart1Controls(leftSide);
                OnAimKick(controller);
            }
        }

        /// <summary>
        /// The kick is over when the game moves on from it: the meter goes.
        /// </summary>
        protected virtual void OnChangeState(GameStateChange eventData)
        {
            if (State == KickingState.Kicked && kickingOverlay != null)
            {
                kickingOverlay.ShowKickingMeter = false;
                State = KickingState.None;
            }
        }

        /// <summary>
        /// The kick meter shows on the team's side of the HUD with the kicker's goal kicking. The
        /// left stick pulled back (down) sets the power, as far back as it has gone (0 to 1);
        /// pushed forward from there it kicks with that power, aimed by its sideways position:
        /// centred at the posts, full left or right GoalKickAimingLimit degrees off line.
        /// </summary>
        private void OnAimKick(UserController controller)
        {
            Player kicker = controller.Player;
            if (State == KickingState.PlaceBall)
            {
                State = KickingState.AimKick;
                kickingOverlay.KickingMeterSide = GetTeamGUISide(controller.Team);
                kickingOverlay.SetKickerAccuracy(kicker.Attributes.GetGoalKicking());
                kickingOverlay.power = 0f;
                kickingOverlay.ShowKickingMeter = true;
            }
            Vector2 stick = GamePad.GetState(controller.Id).GetLeftAnalogV2();
            if (stick.y < 0f)
            {
                kickingOverlay.power = Mathf.Max(kickingOverlay.power, -stick.y);
            }
            else if (stick.y > 0f && kickingOverlay.power > 0f)
            {
                State = KickingState.Kicked;
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                Kick(kicker, kickingOverlay.power, Mathf.Clamp(stick.x, -1f, 1f));
            }
        }

        /// <summary>
        /// The CPU kicker's kick (KickLogic.ConversionKick), its velocity scaled by the power and
        /// turned by the aim: the run-up starts, and the clip's contact kicks the ball.
        /// </summary>
        private void Kick(Player kicker, float power, float aim)
        {
            Vector3 rotation = Vector3.zero, velocity = Vector3.zero, angularVelocity = Vector3.zero;
            Kicking.SetBallRotationAndAngularVelocity(Kicking.KickType.Conversion, ref rotation, ref velocity, ref angularVelocity);
            Vector3 direction = Quaternion.AngleAxis(aim * BallTunables.GetInstance().GoalKickAimingLimit, Vector3.up) *
                (Kicking.GetKickTarget(Kicking.KickType.Conversion, kicker) - kicker.Position).normalized;
            velocity = new Vector3(velocity.x * direction.x, velocity.y, velocity.z * direction.z) * power;
            kicker.KickLogic.StartConversionKickRunup();
            kicker.ConversionKick(velocity, direction);
            kickingOverlay.OnKickDone(aim, power);
        }

        protected void ResetKick()
        {
            State = KickingState.PositionBall;
        }

        protected abstract void OnPositionBall(UserController userController);
    }
}
