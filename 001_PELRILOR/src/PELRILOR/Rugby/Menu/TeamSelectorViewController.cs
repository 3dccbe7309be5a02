/*
 * Runs a team-picker screen that lists the teams of one league at a time in a scrolling grid and
 * reports the choice to a caller through a callback. A caller sets static configuration and the
 * callback with ShowTeamSelectScreen, which pushes the panel; Init then reads those statics to
 * bind controller inputs and fill the starting league, and other leagues are fetched lazily by
 * LoadTeams as the shoulder buttons cycle through them. In select mode the player toggles
 * user-controlled teams and advances, which returns the whole league list; in replace mode picking
 * a team returns a one-item list at once. Backing out calls the callback with null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu {
    public class TeamSelectorViewController : ViewController {
        /// <summary>
        /// LoadTeams shows both scroll arrows only when a league has more than this many teams.
        /// </summary>
        private const int TEAMS_ON_SCREEN = 12;

        public delegate void OnCloseEvent(List<TeamUIData> teamList);
        /// <summary>
        /// Static so a caller can set it before the panel exists; Advance and OnBButton clear it
        /// after calling it, and ReplaceTeam clears it only when the screen closes.
        /// </summary>
        static OnCloseEvent callBack = null;

        public ScrollingGrid ScrollingGridPrefab = null;

        [SerializeField] UISprite AvivaBanner = null;
        [SerializeField] GameObject[] TeamReplaceButtonCalloutSprites;
        [SerializeField] GameObject[] TeamSelectButtonCalloutSprites;
        [SerializeField] GameObject LeftArrow = null;
        [SerializeField] GameObject RightArrow = null;

        /// <summary>
        /// One cached list per league, indexed by the enum cast to int; an empty slot tells
        /// LoadTeams to fetch that league.
        /// </summary>
        static List<TeamUIData>[] teamsList = new List<TeamUIData>[(int)TeamData.LeagueInformation.END];
        public ScrollingGrid mGrid;
        /// <summary>
        /// mInputScrollTimer and mIsReadyForInput throttle stick and d-pad input: Axis clears the
        /// flag after one scroll and Update sets it again once the timer passes
        /// WidgetPanel.SCROLL_TIME_TAP.
        /// </summary>
        public float mInputScrollTimer = 0.0f;
        public bool mIsReadyForInput = true;
        /// <summary>
        /// Set while Advance handles a selection; it blocks grid scrolling until
        /// OnDismissNoTeamSelectedPopup clears it.
        /// </summary>
        private bool isTeamSelected = false;
        private int currentLeagueIndex = (int)TeamData.LeagueInformation.REGIONALPREM;


        public enum TeamSelectorType {
            SELECT_TEAMS,
            REPLACE_TEAM,
            INVALID,
        }

        /// <summary>
        /// Static setup written by ShowTeamSelectScreen and read by Init and the input handlers of
        /// the screen instance that the push creates.
        /// </summary>
        static TeamSelectorType teamSelectorType = TeamSelectorType.INVALID;

        static TeamData.LeagueInformation startingLeague = TeamData.LeagueInformation.INTERNATIONAL;
        static bool canToggleLeagues = true;
        static bool closeWhenComplete = true;
        static bool removeRepeatTeams = false;

        public override System.Collections.IEnumerator Init() {
            var formatReceiver = GetComponent<Widget>();
            if( formatReceiver ) {
                // Both modes share these bindings; the A, X and Start bindings below depend on the
                // mode.
                formatReceiver.RegisterAction( InputType.l1, PreviousLeague );
                formatReceiver.RegisterAction( InputType.r1, NextLeague );
                formatReceiver.RegisterAction( InputType.analogStickOne, Axis );
                formatReceiver.RegisterAction( InputType.dPad, Axis );
                formatReceiver.RegisterAction( InputType.bButton, OnBButton );

                // Select mode toggles teams with X and confirms with A, while replace mode picks
                // with A and routes Start to Advance, which does nothing in that mode.
                if( teamSelectorType == TeamSelectorType.SELECT_TEAMS ) {
                    formatReceiver.RegisterAction( InputType.xButton, SwitchTeam );
                    formatReceiver.RegisterAction( InputType.aButton, Advance );
                }
                else {
                    formatReceiver.RegisterAction( InputType.aButton, SwitchTeam );
                    formatReceiver.RegisterAction( InputType.startButton, Advance );
                }
            }
            // The array is static, so every slot is emptied to drop lists left from an earlier
            // screen.
            for( var i = 0; i < teamsList.Length; i++ ) {
                teamsList[i] = new List<TeamUIData>();
            }

            var manager = FrontEndDataManager.GetInstance();
            if( manager != null ) {
                var teamDataList = manager.GetTeamDataListForLeague( startingLeague );

                var teamUIDataList = new List<TeamUIData>();
                for( int i = 0; i < teamDataList.Count; i++ ) {
                    teamUIDataList.Add( new TeamUIData( teamDataList[i] ) );
                }

                // Only the starting league is loaded here; the rest wait for LoadTeams.
                teamsList[(int)startingLeague] = teamUIDataList;
            }

            if( teamSelectorType == TeamSelectorType.SELECT_TEAMS ) {
                ShowTeamReplacementButtonCallOut( false );
            }
            else {
                ShowTeamReplacementButtonCallOut( true );
            }

            currentLeagueIndex = (int)startingLeague;

            // The grid reports its scroll direction to AnimateArrows.
            mGrid.ScrollCallback = AnimateArrows;
            yield break;
        }

        public override System.Collections.IEnumerator OnEnter( ScreenTransitionData screenTransitionData ) {
            yield return WidgetOverlayStack.GetInstance().StartCoroutine( base.OnEnter( screenTransitionData ) );

            // When the panel is shown again by a pop rather than pushed fresh, the grid re-reads
            // its data.
            if( screenTransitionData.actionType == PanelAction.ActionType.POP ) {
                mGrid.RefreshData();
            }
            yield return null;
        }

        void OnDestroy() {
            // Removes the sign-out listener PrepareForPopup may have added, so it does not outlive
            // the screen.
            DismissPopup();
        }

        /// <summary>
        /// Stores the configuration and callback in static fields before pushing the panel, because
        /// the screen instance is only created by the push and reads these fields in Init.
        /// </summary>
        public static void ShowTeamSelectScreen( TeamSelectorType type, TeamData.LeagueInformation league, OnCloseEvent callBackFunction, bool canToggleLeague = true, bool closeScreenWhenComplete = true, bool removeRepeats = false ) {
            canToggleLeagues = canToggleLeague;
            closeWhenComplete = closeScreenWhenComplete;
            removeRepeatTeams = removeRepeats;
            callBack = callBackFunction;
            teamSelectorType = type;
            startingLeague = league;
            canToggleLeagues = false;
            startingLeague = TeamData.LeagueInformation.INTERNATIONAL;
            WidgetOverlayStack.GetInstance().StartCoroutine( WidgetOverlayStack.GetInstance().PushPanel( RUGBY_SCREENS.TeamSelector, null ) );
        }

        public void Start() {
            // Fills the grid from the cached list of the current league.
            PopulateGrid();
        }

        public void ShowTeamReplacementButtonCallOut( bool show ) {
            // true shows the replace callouts and hides the select callouts; false does the
            // reverse.
            if( show ) {
                for( int i = 0; i < TeamSelectButtonCalloutSprites.Length; i++ ) {
                    TeamSelectButtonCalloutSprites[i].gameObject.SetActive( false );
                }

                for( int i = 0; i < TeamReplaceButtonCalloutSprites.Length; i++ ) {
                    TeamReplaceButtonCalloutSprites[i].gameObject.SetActive( true );
                }
            }
            else {
                for( int i = 0; i < TeamReplaceButtonCalloutSprites.Length; i++ ) {
                    TeamReplaceButtonCalloutSprites[i].gameObject.SetActive( false );
                }

                for( int i = 0; i < TeamSelectButtonCalloutSprites.Length; i++ ) {
                    TeamSelectButtonCalloutSprites[i].gameObject.SetActive( true );
                }
            }
        }
        /// <summary>
        /// Wraps the current league's cached teams in a PoolUIData for the grid.
        /// </summary>
        void PopulateGrid() {
            //add count to the container
            var poole = new PoolUIData();
            for( int i = 0; i < teamsList[currentLeagueIndex].Count; i++ ) {
                poole.AddTeam( teamsList[currentLeagueIndex][i] );
            }
            mGrid.PopulateGrid( poole );

            // Moves the panel's selection and highlight onto the grid's selected item so both
            // point at the same team.
            var formatReceiver = GetComponent<WidgetPanel>();
            formatReceiver.CurrentSelected = mGrid.GetCurrentlySelectedGridItem();

            if( formatReceiver.HighLightBox != null ) {
                formatReceiver.HighLightBox.GetComponent<UIHighlight>().SetTarget( formatReceiver.CurrentSelected.gameObject );
            }
        }

        public void Update() {
            float deltaTime = Time.deltaTime;

            if( !mIsReadyForInput ) {
                // Subtracting the tap time instead of zeroing keeps the overshoot: with a tap time
                // of 0.2 and a timer that reaches 0.25, the next wait starts from 0.05.
                mInputScrollTimer += deltaTime;
                if( mInputScrollTimer > WidgetPanel.SCROLL_TIME_TAP ) {
                    mInputScrollTimer -= WidgetPanel.SCROLL_TIME_TAP;
                    mIsReadyForInput = true;
                }
            }
        }

        void Axis( InputData data ) {
            // One scroll per throttle period, and nothing moves while a selection is being
            // confirmed.
            if( !mIsReadyForInput || isTeamSelected ) {
                return;
            }
            float x = data.axis.x;
            float y = data.axis.y;

            mGrid.Scroll( x, y );

            mIsReadyForInput = false;

            // After the grid scrolls, the panel's selection and highlight follow the grid's new
            // item.
            var formatReceiver = GetComponent<WidgetPanel>();
            formatReceiver.CurrentSelected = mGrid.GetCurrentlySelectedGridItem();

            if( formatReceiver.HighLightBox != null ) {
                formatReceiver.HighLightBox.GetComponent<UIHighlight>().SetTarget( formatReceiver.CurrentSelected.gameObject );
            }
        }

        void AnimateArrows( float direction ) {
            // A negative direction restarts the left arrow's tweens from the beginning; zero or
            // positive restarts the right arrow's.
            if( direction < 0 ) {
                UITweener[] tweeners = LeftArrow.GetComponentsInChildren<UITweener>();
                for( int i = 0; i < tweeners.Length; i++ ) {
                    tweeners[i].ResetToBeginning();
                    tweeners[i].Play( true );
                }
            }
            else {
                UITweener[] tweeners = RightArrow.GetComponentsInChildren<UITweener>();
                for( int i = 0; i < tweeners.Length; i++ ) {
                    tweeners[i].ResetToBeginning();
                    tweeners[i].Play( true );
                }
            }
        }

        void PreviousLeague( InputData data ) {
            // When canToggleLeagues is false, L1 does nothing.
            if( canToggleLeagues ) {
                currentLeagueIndex--;
                // Stepping below REGIONALPREM wraps round to INTERNATIONAL.
                if( currentLeagueIndex < (int)TeamData.LeagueInformation.REGIONALPREM ) {
                    // we skip 0 which is the player
                    currentLeagueIndex = (int)TeamData.LeagueInformation.INTERNATIONAL;
                }

                // When removeRepeatTeams is set, ENGLAND_TEAMS and WALES_TEAMS are stepped over in
                // the same direction.
                if( removeRepeatTeams ) {
                    while( currentLeagueIndex == (int)TeamData.LeagueInformation.ENGLAND_TEAMS
                        || currentLeagueIndex == (int)TeamData.LeagueInformation.WALES_TEAMS ) {
                        currentLeagueIndex--;
                    }
                }

                GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Toggle } );

                LoadTeams();
            }
        }

        void NextLeague( InputData data ) {
            if( canToggleLeagues ) {
                currentLeagueIndex++;
                // Stepping past the last league, at END, wraps round to REGIONALPREM.
                if( currentLeagueIndex >= (int)TeamData.LeagueInformation.END ) {
                    // we skip 0 which is the player
                    currentLeagueIndex = (int)TeamData.LeagueInformation.REGIONALPREM;
                }

                if( removeRepeatTeams ) {
                    while( currentLeagueIndex == (int)TeamData.LeagueInformation.ENGLAND_TEAMS
                        || currentLeagueIndex == (int)TeamData.LeagueInformation.WALES_TEAMS ) {
                        currentLeagueIndex++;
                    }
                }

                GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Toggle } );

                LoadTeams();
            }
        }

        void LoadTeams() {
            // An empty slot means not yet fetched; a league whose fetch returns no teams stays
            // empty and is fetched again on every visit.
            if( teamsList[currentLeagueIndex].Count == 0 ) {
                var manager = FrontEndDataManager.GetInstance();
                if( manager != null ) {
                    var teamDataList = manager.GetTeamDataListForLeague( (TeamData.LeagueInformation)currentLeagueIndex );

                    var teamUIDataList = new List<TeamUIData>();
                    for( int i = 0; i < teamDataList.Count; i++ ) {
                        teamUIDataList.Add( new TeamUIData( teamDataList[i] ) );
                    }

                    teamsList[currentLeagueIndex] = teamUIDataList;
                }
            }

            // For example, a league of 13 teams shows both arrows and one of 12 hides them.
            LeftArrow.SetActive( teamsList[currentLeagueIndex].Count > TEAMS_ON_SCREEN );
            RightArrow.SetActive( teamsList[currentLeagueIndex].Count > TEAMS_ON_SCREEN );

            PopulateGrid();
        }

        void Advance( InputData data ) {
            switch( teamSelectorType ) {
                // Replace mode confirms through SwitchTeam instead, so Advance does nothing there.
                case TeamSelectorType.REPLACE_TEAM:
                    break;
                case TeamSelectorType.SELECT_TEAMS:
                    isTeamSelected = true;
                    // if we have a user there, back out now
                    int humanTeamCount = 0;
                    for( int i = 0; i < teamsList[currentLeagueIndex].Count; i++ ) {
                        if( teamsList[currentLeagueIndex][i].mIsUserTeam ) {
                            humanTeamCount++;
                        }
                    }

                    if( humanTeamCount > 0 ) {
                        if( callBack != null ) {
                            // Hands back the whole league list rather than just the chosen teams,
                            // so the receiver tells them apart by mIsUserTeam; clearing the
                            // callback keeps it from firing twice.
                            callBack( teamsList[currentLeagueIndex] );
                            callBack = null;
                        }
                        if( closeWhenComplete ) {
                            CloseWindow( data );
                        }
                        GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Accept } );
                    }
                    else {
                        // The sign-out listener is added before the popup so a sign-out can close
                        // it; OnDismissNoTeamSelectedPopup removes it again.
                        PrepareForPopup();
                        List<CallOutButtonData> buttons = new List<CallOutButtonData>();
                        buttons.Add( new CallOutButtonData() { ButtonText = "STR_OK", InputButton = InputType.aButton, ButtonCallback = GenericPopUpViewController.CloseWindow } );

                        GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Warning } );

                        GenericPopUpViewController.ShowNewPopUp( buttons, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_TOURNTEAMSELECT_NOHUMANTEAM", OnDismissNoTeamSelectedPopup );
                    }
                    break;
            }

        }

        /// <summary>
        /// On dismissal the sign-out listener is dropped, scrolling is unblocked, and the back
        /// sound plays if the event manager still exists.
        /// </summary>
        void OnDismissNoTeamSelectedPopup() {
            DismissPopup();
            isTeamSelected = false;
            if( GameEventManager.Exists() ) {
                GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Back } );
            }
        }

        void OnOkNoTeamSelectedPopup( InputData obj ) {
            OnDismissNoTeamSelectedPopup();
        }

        void OnPrimaryUserSignOut( SystemEvents.PrimaryUserSignedOut eventInfo ) {
            // Closes any generic popup still showing when the primary user signs out.
            if( GenericPopUpViewController.IsPopupShowing() ) {
                GenericPopUpViewController.CloseWindow();
            }
        }

        void DismissPopup() {
            if( GameEventManager.Exists() ) {
                GameEventManager.Instance.RemoveEventListener<SystemEvents.PrimaryUserSignedOut>( OnPrimaryUserSignOut );
            }
        }

        void PrepareForPopup() {
            if( GameEventManager.Exists() ) {
                GameEventManager.Instance.AddEventListener<SystemEvents.PrimaryUserSignedOut>( OnPrimaryUserSignOut );
            }
        }

        void OnBButton( InputData data ) {
            // A null list tells the caller the screen was left without a choice; the callback is
            // cleared so it runs only once.
            if( callBack != null ) {
                callBack( null );
                callBack = null;
            }
            GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Back } );
            this.CloseWindow( data );
        }

        void SwitchTeam( InputData data ) {
            // Presses on a disabled grid item are ignored.
            if( this.mGrid.isCurrentTeamEnabled() ) {
                switch( teamSelectorType ) {
                    case TeamSelectorType.REPLACE_TEAM:

                        var fdm = FrontEndDataManager.GetInstance();
                        // In practice mode the controller that made the pick becomes the lead
                        // controller before the team is handed back.
                        if( fdm != null && fdm.GameMode == FrontEndDataManager.GameModes.PRACTICE ) {
                            fdm.LeadController = new SystemControllerIndex( data.controllerId );
                        }

                        ReplaceTeam( data );

                        break;
                    case TeamSelectorType.SELECT_TEAMS:
                        SelectTeam( data );
                        break;
                    // Any other mode, including INVALID, toggles the team as select mode does.
                    default:
                        SelectTeam( data );
                        break;
                }
            }

        }

        private void SelectTeam( InputData data ) {
            // Toggles the user flag on the grid's current team, then redraws the grid so the
            // change shows.
            mGrid.GetCurrentTeam().ToggleUserControlledTeam();
            mGrid.UpdateUI();
            GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Toggle } );
        }

        void CloseWindow( InputData data ) {
            WidgetOverlayStack.GetInstance().PopPanel( RUGBY_SCREENS.TeamSelector );
        }

        void ReplaceTeam( InputData data ) {
            // Wraps the grid's current TeamData in a new TeamUIData with its own instance ID and
            // returns it as a one-item list.
            var teamData = mGrid.GetCurrentTeamData();

            var teamList = new List<TeamUIData>();
            teamList.Add( new TeamUIData( teamData ) );

            GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Accept } );

            if( callBack != null ) {
                callBack( teamList );
            }

            // While the screen stays open the callback is kept, so every further pick calls it
            // again.
            if( closeWhenComplete ) {
                CloseWindow( data );
                callBack = null;

            }
        }
    }
}
