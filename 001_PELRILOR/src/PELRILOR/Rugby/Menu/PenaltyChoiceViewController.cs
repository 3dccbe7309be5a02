using System.Collections;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The choice a human team makes when awarded a penalty or free kick: kick at goal (penalty in
    /// range only), kick to touch, tap and run, or scrum. The choice is handed to the referee as the
    /// computer's choice is (Team.ChoosePenaltyAction) and the popup closes.
    /// </summary>
    public class PenaltyChoiceViewController : ViewController
    {
        public enum PenaltyPopUpType
        {
            Penalty,
            FreeKick
        }

        /// <summary>
        /// The free kick popup has no kick at goal button.
        /// </summary>
        public Widget KickAtGoalButton;
        public Widget PuntButton;
        public Widget RunButton;
        public Widget ScrumButton;
        public LocalizedTextObject Title;
        /// <summary>
        /// Where the popup sits for the team on the left or right of the HUD.
        /// </summary>
        public Transform LeftPosition;
        public Transform RightPosition;

        private bool chosen;
        private RUGBY_SCREENS screen = RUGBY_SCREENS.PenaltyChoice;

        public Team CurrentTeam { get; set; }

        public override IEnumerator Init()
        {
            Register(KickAtGoalButton, Team.PenaltyChoice.KickAtGoal);
            Register(PuntButton, Team.PenaltyChoice.Punt);
            Register(RunButton, Team.PenaltyChoice.Run);
            Register(ScrumButton, Team.PenaltyChoice.Scrum);

            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }
            yield break;
        }

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            screen = transitionData.newScreenID;
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));
        }

        public void SetSide(GameHudViewController.Side side)
        {
            Transform position = side == GameHudViewController.Side.LEFT ? LeftPosition : side == GameHudViewController.Side.RIGHT ? RightPosition : null;
            if (position != null)
            {
                transform.position = position.position;
            }
        }

        public void SetTitle(string titleId)
        {
            if (Title != null)
            {
                Title.SetLocalizedString(titleId);
            }
        }

        private void Register(Widget button, Team.PenaltyChoice choice)
        {
            if (button != null)
            {
                button.RegisterAction(InputType.aButton, data => Choose(choice));
            }
        }

        private void Choose(Team.PenaltyChoice choice)
        {
            if (chosen || CurrentTeam == null)
            {
                return;
            }
            chosen = true;

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            WidgetOverlayStack.GetInstance().PopPanel(screen);

            Referee referee = CurrentTeam.Referee;
            switch (choice)
            {
                case Team.PenaltyChoice.KickAtGoal:
                    referee.ResetToKickAtGoal(CurrentTeam);
                    break;
                case Team.PenaltyChoice.Punt:
                    referee.ResetToPunt(CurrentTeam);
                    break;
                case Team.PenaltyChoice.Scrum:
                    Scrum.GetInstance().SetupScrum(referee.RulesManager.InfringementPosition, CurrentTeam);
                    break;
                default:
                    referee.ResetToRun(CurrentTeam);
                    break;
            }
        }
    }
}
