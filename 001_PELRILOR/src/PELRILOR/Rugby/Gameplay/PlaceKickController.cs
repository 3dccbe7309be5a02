using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Base of the place kick pad handlers: while the state is PositionBall the human of the
    /// kicking team moves the ball with OnPositionBall; the kick itself is the kicker's own.
    /// </summary>
    public abstract class PlaceKickController : InputController
    {
        public enum KickingState
        {
            None,
            PositionBall,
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

        public override void OnHandleInput(UserController controller)
        {
            userController = controller;
            if (Enabled && State == KickingState.PositionBall && controller.Team == referee.PossessionTeam)
            {
                OnPositionBall(controller);
            }
        }

        protected virtual void OnChangeState(GameStateChange eventData)
        {
        }

        protected void ResetKick()
        {
            State = KickingState.PositionBall;
        }

        protected abstract void OnPositionBall(UserController userController);
    }
}
