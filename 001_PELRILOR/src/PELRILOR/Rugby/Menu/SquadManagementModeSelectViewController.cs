using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Chooses how to manage the selected team's squad: squad management (positions and swaps) or
    /// captain and kickers. The choice goes into FrontEndDataManager's squadManagementData and the
    /// squad management screen opens. In a match, only the pads of the team being edited may use it
    /// (SetInputLocks).
    /// </summary>
    public class SquadManagementModeSelectViewController : ViewController
    {
        public Widget SquadManagementButton;
        public Widget CaptainsAndKickersButton;
        public UILabel TeamName;

        private List<int> allowedControllers = new List<int>();

        public override IEnumerator Init()
        {
            if (SquadManagementButton != null)
            {
                SquadManagementButton.RegisterAction(InputType.aButton, data => OpenSquadManagement(data, SquadManagementViewController.ScreenType.SquadManagement));
            }
            if (CaptainsAndKickersButton != null)
            {
                CaptainsAndKickersButton.RegisterAction(InputType.aButton, data => OpenSquadManagement(data, SquadManagementViewController.ScreenType.CaptainsAndKickers));
            }

            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.dPad, data => { if (!IsLocked(data)) widgetPanel.SelectClosestWidget(data); });
            }
            RegisterAction(InputType.bButton, OnBack);
            yield break;
        }

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            SetTeamData(FrontEndDataManager.GetInstance().squadManagementData.CurrentTeamID);
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));
        }

        /// <summary>
        /// Shows the team and makes it the one the squad screens edit.
        /// </summary>
        public void SetTeamData(int teamId)
        {
            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            SquadManagementData data = frontEndDataManager.squadManagementData;
            data.CurrentTeamID = teamId;
            frontEndDataManager.squadManagementData = data;

            TeamData team = frontEndDataManager.GetTeamData(teamId);
            if (team != null && TeamName != null)
            {
                TeamName.text = team.GetTeamName();
            }
        }

        /// <summary>
        /// Only these system controller indices are listened to; an empty list lets every pad in.
        /// </summary>
        public void SetInputLocks(List<int> controllerIds)
        {
            allowedControllers = new List<int>(controllerIds);
        }

        private bool IsLocked(InputData data)
        {
            return allowedControllers.Count > 0 && !allowedControllers.Contains(data.controllerId);
        }

        private void OpenSquadManagement(InputData input, SquadManagementViewController.ScreenType screenType)
        {
            if (IsLocked(input))
            {
                return;
            }

            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            SquadManagementData data = frontEndDataManager.squadManagementData;
            data.ScreenType = screenType;
            frontEndDataManager.squadManagementData = data;

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SquadManagement));
        }

        private void OnBack(InputData data)
        {
            if (IsLocked(data))
            {
                return;
            }

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.SquadManagementModeSelect);
        }
    }
}
