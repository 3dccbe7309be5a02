/*
 * Opens and closes the in-game overlay menus by pushing screens onto the shared WidgetOverlayStack
 * as coroutines and popping them again. Squad screens get their setup from FrontEndDataManager's
 * squadManagementData, which is written before the push so the screen can read it on load. Penalty
 * and free-kick pop-ups are configured in a load callback that reads the team, side, range and
 * pop-up type stored in fields by SpawnPenaltyChoicePopUp just before it pushes.
 */
using System;
using System.Collections.Generic;

using PELRILOR.Rugby.Menu;
using UnityEngine;


namespace PELRILOR.Rugby.Gameplay
{
    public class InGameMenuManager : MonoBehaviour
    {
        #region MembersStagnant

        /// <summary>
        /// Screens that CloseAllPauseMenus pops, in this order.
        /// </summary>
        private RUGBY_SCREENS[] pauseScreens = {
                                                  RUGBY_SCREENS.SquadManagement,
                                                  RUGBY_SCREENS.SquadManagementModeSelect,
                                                  RUGBY_SCREENS.Controls,
                                                  RUGBY_SCREENS.Settings,
                                                  RUGBY_SCREENS.Pause,
                                                  RUGBY_SCREENS.SelectSides,

                                              };

        #endregion MembersStagnant

        #region Members

        /// <summary>
        /// Camera made active through CameraManager whenever a penalty or free-kick pop-up is
        /// spawned.
        /// </summary>
        public UnityEngine.Camera CameraToUse;

        /// <summary>
        /// mTeam, mSide, mIsInRangeForKick and mPenaltyType hold the arguments of the last
        /// SpawnPenaltyChoicePopUp call until OnPenaltyChoiceLoadComplete reads them.
        /// </summary>
        private Team mTeam;
        private int mControllerId;
        private bool mIsInjury;
        private GameHudViewController.Side mSide;
        private bool mIsInRangeForKick = false;
        private PenaltyChoiceViewController.PenaltyPopUpType mPenaltyType;

        public HalfTimeMenuViewController.HalfTimeScreenMode mode;

        #endregion Members

        /// <summary>
        /// Looked up on every access, so it follows whatever referee the current RugbyGame holds.
        /// </summary>
        public Referee RefereePointer
        {
            get
            {
                return RugbyGame.GetInstance ().Referee;
            }
        }

        /// <summary>
        /// The scrim and help bar are pushed only when absent, so repeated calls do not stack
        /// copies of them, but the pause screen itself is pushed on every call.
        /// </summary>
        public void SpawnPauseMenu (HalfTimeMenuViewController.HalfTimeScreenMode newmode)
        {
            if (AchievementManager.Exists ())
            {
                AchievementManager.GetInstance ().ShouldUpdateTicker = true;
            }
            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.BackEndScrim))
                StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.BackEndScrim));

            // push on help if it isn't already there
            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.HelpBar))
                StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
            mode = newmode;

            // Practice sessions get the training menu instead of the normal pause screen, and the
            // pause prompt is removed from the HUD first.
            if (RefereePointer is PracticeReferee)
            {
                GameHudViewController.GetInstance ().controlPromptManager.RemovePausePrompt ();
                StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.TrainingInGameMenu));
            }
            else
            {
                StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Pause));
            }
        }

        public void SpawnTeamSelect ()
        {
            StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SelectSides));
        }

        /// <summary>
        /// The data is stored before the push so the squad screen finds it when it loads.
        /// </summary>
        public void SpawnSquadManagementMenu (int teamID, int controllerId, bool isInjury = false)
        {
			SquadManagementData data = new SquadManagementData ();
			data.CurrentTeamID = teamID;
			data.ControllerID = controllerId;
			data.IsInjury = isInjury;
			data.IsInBackEnd = true;
			data.ScreenType = SquadManagementViewController.ScreenType.SquadManagement;
			FrontEndDataManager.GetInstance().squadManagementData = data;

            StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SquadManagement));
        }

        /// <summary>
        /// Same hand-off as SpawnSquadManagementMenu, but ScreenType and IsInjury are not set, so
        /// they keep SquadManagementData's defaults; input locks are applied after the panel loads.
        /// </summary>
        public void SpawnSquadManagementModeSelectMenu (int teamID, int controllerId)
        {
            SquadManagementData data = new SquadManagementData();
			data.CurrentTeamID = teamID;
			data.ControllerID = controllerId;
			data.IsInBackEnd = true;
			FrontEndDataManager.GetInstance().squadManagementData = data;

            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SquadManagementModeSelect, OnSquadManagementModeSelectLoadComplete));
        }

        /// <summary>
        /// Locks the screen's input to the controllers assigned to the side whose squad is being
        /// managed; if anything throws while gathering them, the exception is caught and no locks
        /// are set.
        /// </summary>
        private void OnSquadManagementModeSelectLoadComplete (Widget menu)
        {
            SquadManagementModeSelectViewController modeSelect = menu.GetComponent<SquadManagementModeSelectViewController>();
            if (modeSelect == null) { return; }

            try
            {
                GameSettings.ControllerSettings[] status = GameManager.GetInstance().GetGameSettings().GetControllerStatus();
                // The team counts as home when its ID matches the referee's home team; any other
                // ID is treated as away.
                GameSettings.ControllerSettings compareControllerSetting =
                    FrontEndDataManager.GetInstance().squadManagementData.CurrentTeamID == RefereePointer.HomeTeam.Data.id ? 
                        GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY;
                List<int> playerIDsToLock = new List<int>();
                // Example: status {HOME, AWAY, HOME} while managing the home team adds the system
                // indices mapped from game indices 0 and 2.
                for (int i = 0; i < status.Length; ++i)
                {
                    if (status[i] == compareControllerSetting)
                    {
                        SystemControllerIndex sysIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(new GameControllerIndex(i));
                        playerIDsToLock.Add(sysIndex.SysIndex);
                    }
                }
                
                modeSelect.SetInputLocks(playerIDsToLock);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Switches camera and stores the arguments for the load callback before choosing a panel.
        /// </summary>
        public void SpawnPenaltyChoicePopUp (PenaltyChoiceViewController.PenaltyPopUpType type, Team team, GameHudViewController.Side side, bool IsInRangeForKick = true)
        {
            mSide = side;
            CameraManager.GetInstance ().SwitchCamera (CameraToUse);
            mTeam = team;
            mIsInRangeForKick = IsInRangeForKick;
            mPenaltyType = type;

            switch (type)
            {
            case PenaltyChoiceViewController.PenaltyPopUpType.Penalty:
                if (IsInRangeForKick)
                {
                    // A spawned panel is found by its instance name, so a second call while the
                    // pop-up is open pushes nothing.
                    if (GameObject.Find ("PenaltyChoice(Clone)") == null)
                        StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.PenaltyChoice, OnPenaltyChoiceLoadComplete));
                }
                else
                {
                    // A penalty out of kicking range reuses the free-kick panel; the load callback
                    // then retitles it as a penalty.
                    if (GameObject.Find ("FreeKickChoice(Clone)") == null)
                        StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.FreeKickChoice, OnPenaltyChoiceLoadComplete));
                }
                break;

            case PenaltyChoiceViewController.PenaltyPopUpType.FreeKick:
                if(GameObject.Find ("FreeKickChoice(Clone)") == null)
                    StartCoroutine (WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.FreeKickChoice, OnPenaltyChoiceLoadComplete));
                break;
            }
        }

        /// <summary>
        /// Each listed screen found in the stack is popped and absent ones are skipped, so with no
        /// pause menu open the call does nothing.
        /// </summary>
        public void CloseAllPauseMenus()
        {
            WidgetOverlayStack stack = WidgetOverlayStack.GetInstance();
            for (int i = 0; i < pauseScreens.Length; ++i)
            {
                if (stack.IsPanelInStack(pauseScreens[i]))
                {
                    stack.PopPanel(pauseScreens[i]);
                }
            }
        }

        public void OnPenaltyChoiceLoadComplete(Widget menu)
        {
            PenaltyChoiceViewController penaltyChoicePopUp = menu.GetComponent<PenaltyChoiceViewController>();
            penaltyChoicePopUp.CurrentTeam = mTeam;
            penaltyChoicePopUp.SetSide(mSide);

            // Only the out-of-range penalty, which loaded the free-kick panel, needs the penalty
            // title.
            if (!mIsInRangeForKick && mPenaltyType == PenaltyChoiceViewController.PenaltyPopUpType.Penalty)
            {
                penaltyChoicePopUp.SetTitle("STR_REF_TITLE_PENALTY");
            }
        }

        public void OnDestroy()
        {
            CameraToUse = null;
            mTeam = null;
        }
    }
}
