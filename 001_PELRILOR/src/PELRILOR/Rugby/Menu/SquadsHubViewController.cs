/*
 * Runs the squads hub menu, which has buttons for editing a player, managing a squad and resetting
 * all squads. Edit and squad management open the team selector. When it closes, the first chosen
 * team is stored in FrontEndDataManager and the next panel is pushed. Reset asks for confirmation,
 * then runs a coroutine that rebuilds the game database, saves the roster when storage is
 * available and reloads it. A set of flags ties this to the primary-user sign-out event: a
 * sign-out during or before the confirmation replaces the reset with a message whose Continue
 * button queues a return to the title state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.SystemEvents;
using UnityEngine;

using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.ApplicationFlow;

namespace PELRILOR.Rugby.Menu
{
	public class SquadsHubViewController : ViewController
	{
		#region Public Data

		public GameObject editPlayerButton;
		public GameObject resetAllSquadsButton;
		public GameObject squadManagementButton;

		#endregion

		#region Private Data

		private List<TeamUIData> teamList = null;
        /// <summary>
        /// Set just before ResetAsync starts and cleared at its end, so a second confirmed reset
        /// cannot start while one is running.
        /// </summary>
        private bool            isDbOpRunning = false;
        /// <summary>
        /// Set by any sign-out, cleared when a new reset flow starts and again once the sign-out
        /// message has been shown.
        /// </summary>
        private bool            signoutOccurred = false;
        /// <summary>
        /// Stops the sign-out popup from being shown twice. It is cleared by OnQuitToTitle or
        /// OnPopupDismissed.
        /// </summary>
        private bool            showingSignoutMessage = false;
        /// <summary>
        /// True only while the reset confirmation is waiting for an answer.
        /// </summary>
        private bool            resetFlow = false;

		#endregion

		#region View Controller

		public override IEnumerator Init ()
		{
			Widget editWidget = editPlayerButton.GetComponent<Widget>();
			Widget resetWidget = resetAllSquadsButton.GetComponent<Widget>();
			Widget squadWidget = squadManagementButton.GetComponent<Widget>();
			
			editWidget.RegisterAction(InputType.aButton, OnEditPlayerButtonPressed);
			resetWidget.RegisterAction(InputType.aButton, OnReset);
			squadWidget.RegisterAction(InputType.aButton, OnSquadManagementButtonPressed);

            // The listener is only added when the manager exists, and OnDestroy removes it under
            // the same check.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.AddEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            }

            

			WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
			if(widgetPanel != null)
			{
				// B closes the hub. The d-pad moves focus to the nearest widget.
				widgetPanel.RegisterAction(InputType.bButton, CloseWindow);
				widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
			}

			yield break;
		}

		public void OnEditPlayerButtonPressed(InputData data)
		{
				// Play a soundfx!
			GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept } );

			TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.REPLACE_TEAM, 
			                                                TeamData.LeagueInformation.INTERNATIONAL,
			                                                new TeamSelectorViewController.OnCloseEvent(this.OnEditPlayer),
			                                                true, false, true);
		}

        public void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            }
        }

        /// <summary>
        /// During a reset confirmation the popup is closed and the message is shown at once. The
        /// flag is still set so ResetTrue and ResetFalse also see the sign-out.
        /// </summary>
        public void OnPrimaryUserSignOut(PrimaryUserSignedOut eventData )
        {
            if (resetFlow)
            {
                GenericPopUpViewController.CloseWindow();
                ShowSignoutMessage();
            }

            signoutOccurred = true;
        }

		public void OnEditPlayer(List<TeamUIData> selectedTeamList)
		{
			
			// check null because the player pressed b
			
			if (selectedTeamList == null)
			{
				return;
			}
			
			// Only the first team in the list is used.
			teamList = selectedTeamList;
			
			if (teamList.Count > 0)
			{
				TeamUIData selectedTeam = (TeamUIData)teamList[0];
				
				FrontEndDataManager pFrontEndDataManager = FrontEndDataManager.GetInstance();
				if (pFrontEndDataManager != null)
				{
					pFrontEndDataManager.SetSelectedTeam(selectedTeam.mData);

					// The roster is loaded from the database only when no half-time menu instance
					// exists.
					if(HalfTimeMenuViewController.GetInstance() == null)
					{
						selectedTeam.mData.LoadRosterFromDB();
					}
					
					// Tells the squad management screen which team to open and that it is in
					// edit-player mode.
					SquadManagementData squadManagmentData = new SquadManagementData();
					squadManagmentData.CurrentTeamID = selectedTeam.mData.id;
					squadManagmentData.ScreenType = SquadManagementViewController.ScreenType.EditPlayer;
					pFrontEndDataManager.squadManagementData = squadManagmentData;
				}
			}
			
			// The panel is pushed even when the list is empty or FrontEndDataManager is null, in
			// which case no team is set here.
			WidgetOverlayStack pWidgetOverlayStack = WidgetOverlayStack.GetInstance();
			pWidgetOverlayStack.StartCoroutine(pWidgetOverlayStack.PushPanel(RUGBY_SCREENS.SquadManagement, null));
		}
					

		/// <summary>
		/// Clears any earlier sign-out so that only a sign-out during this confirmation is counted.
		/// </summary>
		public void OnReset(InputData data)
		{
            resetFlow = true;
            signoutOccurred = false;
			// Play a soundfx!
			GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept } );

			// Popup confirmation here.

			List<PopUpButtonData> buttonData = new List<PopUpButtonData>();
			buttonData.Add(new PopUpButtonData() {ButtonText = "STR_YES", ButtonCallback = this.ResetTrue});
			buttonData.Add(new PopUpButtonData() {ButtonText = "STR_NO", ButtonCallback = this.ResetFalse});

            GenericPopUpViewController.ShowNewPopUp(buttonData, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_RESET_CONFIRMATION", this.ResetFalse);
		}

		/// <summary>
		/// A sign-out takes priority and the reset is skipped. Otherwise the reset starts only if
		/// none is already running.
		/// </summary>
		private void ResetTrue()
		{
            resetFlow = false;
            if (signoutOccurred)
            {
                ShowSignoutMessage();
                signoutOccurred = false;
            }
            else if (!isDbOpRunning)
            {
			    isDbOpRunning = true;
			    StartCoroutine(ResetAsync());
            }
		}

		private void ResetFalse()
		{
            resetFlow = false;
            if (signoutOccurred)
            {
                ShowSignoutMessage();
                signoutOccurred = false;
            }
        }

        /// <summary>
        /// Its only button is Continue on the A button, which sends the game back to the title
        /// state.
        /// </summary>
        private void ShowSignoutMessage()
        {
            if ( !showingSignoutMessage )
            {
                showingSignoutMessage = true;

                // If we're here, we are since being notified by OnPrimaryUserSignOut()
                // The player has tried to reset all squads as thay logged out.
                // We need to have the game do a full reset at this point.
                List<CallOutButtonData> callOutButtonData = new List<CallOutButtonData>();
                CallOutButtonData callOutData = new CallOutButtonData();
                callOutData.ButtonText = "STR_CONTINUE";
                callOutData.InputButton = InputType.aButton;
                callOutData.ButtonCallback = OnQuitToTitle;
                callOutButtonData.Add( callOutData);

                // The key is the prefix followed by the Application.platform name, uppercased, so
                // each platform can have its own text.
                string message = string.Format("STR_POPUP_LEADPROFILESIGNEDOUT_{0}", Application.platform );
                message = message.ToUpper();

                // OnPopupDismissed is passed in so the guard flag is cleared however the popup
                // closes.
                WidgetOverlayStack.ShowDelayedPopup(callOutButtonData, GenericPopUpViewController.ButtonAlignment.Vertical, message, false, OnPopupDismissed );
            }
        }

        public void OnQuitToTitle(InputData obj)
        {
            GenericPopUpViewController.CloseWindow(obj);

            if(Static.ApplicationFlow != null)
            {
                Static.ApplicationFlow.QueueTransitionTo((ApplicationFlow.State)Static.States.titleLoadingState);
            }

            showingSignoutMessage = false;
        }

        public void OnPopupDismissed()
        {
            showingSignoutMessage = false;
        }

		/// <summary>
		/// Focus is taken away and a please-wait screen is shown for the whole rebuild. Focus comes
		/// back only after the roster reload.
		/// </summary>
		private IEnumerator ResetAsync()
		{
			WidgetOverlayStack.GetInstance().GUIControl.SetFocusOnWidget(null);
			
			StaticLoadingScreen.SetVisible(true, StaticLoadingScreen.LoadIconType.PLEASE_WAIT);
			
			// Popup nuke the database.
			bool loadComplete = false;
			
			// The old database is cleaned up before InitGameDatabase recreates it at the game
			// database path. Its completion callback sets loadComplete, which the loop below
			// checks once per frame.
			DatabaseManager.CleanupGameDatabase();
			
			StartCoroutine(DatabaseManager.InitGameDatabase(this, Database.GameDatabasePath, delegate()
			                                                {
				loadComplete = true;
			}));
			
			while(loadComplete == false)
			{
				yield return null;
			}
			
			if(GameDataManager.StorageAvailable == true)
			{
				// Cleared before saving so that a true value left over from an earlier save cannot
				// end the wait loop early.
				FrontEndDataManager.GetInstance().IsDoneSavingRoster = false;
				
				yield return StartCoroutine(GameDataManager.SaveRoster());
				
				while(FrontEndDataManager.GetInstance().IsDoneSavingRoster == false)
				{
					yield return null;
				}
			}
			
			// Reloads the roster from the rebuilt database. The -1 and true arguments are passed
			// as they stand.
			yield return StartCoroutine(FrontEndDataManager.GetInstance().LoadRoster(-1, true));

			// Clears the reset button's selected state before focus goes back to this panel.
			resetAllSquadsButton.GetComponent<Button>().IsSelected = false;

			StaticLoadingScreen.SetVisible(false, StaticLoadingScreen.LoadIconType.PLEASE_WAIT);
			WidgetOverlayStack.GetInstance().GUIControl.SetFocusOnWidget(GetComponent<Widget>());
			isDbOpRunning = false;
		}
		
		public void OnSquadManagementButtonPressed(InputData data)
		{
			// Play a soundfx!
			GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept } );
			TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.REPLACE_TEAM,
			                                                TeamData.LeagueInformation.INTERNATIONAL, 
			                                                new TeamSelectorViewController.OnCloseEvent(this.OnSquadManagement),
			                                                true, false, true);
			
		}
		
		/// <summary>
		/// Like OnEditPlayer, but it only records the first team and opens the mode-select screen.
		/// It does not load the roster or set up squad management data.
		/// </summary>
		public void OnSquadManagement(List<TeamUIData> teamList)
		{
			
			// check null because the player pressed b
			
			if (teamList == null)
			{
				return;
			}
			
			if (teamList.Count > 0)
			{
				FrontEndDataManager pFrontEndDataManager = FrontEndDataManager.GetInstance();
				if (pFrontEndDataManager != null)
				{
					pFrontEndDataManager.SetSelectedTeam(teamList[0].mData);
				}
			}
			
			WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SquadManagementModeSelect, null));
			
		}
		
		/// <summary>
		/// Plays the back sound and pops the hub panel.
		/// </summary>
		public void CloseWindow(InputData data)
		{
			// Play a soundfx!
			GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back } );
			WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.SquadsHub);
		}


		#endregion
	}
}
