/*
 * Drives the screen where the player reviews and edits the teams drawn into each pool of a custom
 * competition before it starts. Start registers the controller handlers and fills poolsTeamsList
 * with random unused teams. PopulatePools then copies the visible part of the selected pool into
 * the row widgets and refreshes focus and scrollbar. League and tournament formats show one column
 * that scrolls via teamOffset, while playoffs split each pool into a left half and a right half
 * listed in reverse. Swaps, replacements and user-team toggles edit this data, and
 * SaveTournamentSettings hands poolsTeamsList to the competition data before the schedule is built
 * and the season hub is pushed.
 */
using PELRILOR.Rugby.GameEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
    public class PoolSelectionViewController : ViewController
    {
		public enum Direction
		{
			LEFT,
            RIGHT,
			INVALID
		}
		/// <summary>
		/// Which of the two playoff columns has focus; the highlight, toggle, swap and replacement
		/// handlers use it to pick the row array that currentlySelectedTeamIndex indexes.
		/// </summary>
		private enum PlayoffsPoolList
		{
			LEFT,
			RIGHT
		}

      		public GameObject SeasonHubPrefab;

		public GameObject ColumnNameBar;
		public GameObject ColumnNameBarPlayoffs;
		/// <summary>
		/// Left playoff rows show the first half of the pool in order, while the right rows show
		/// the second half starting from the last team.
		/// </summary>
		[SerializeField] ScrollableTeamItem[] PlayoffsPoolsListLeft;
		[SerializeField] ScrollableTeamItem[] PlayoffsPoolsListRight;
		/// <summary>
		/// Rows for the league and tournament formats; when a pool has more teams than rows, the
		/// column scrolls by changing teamOffset.
		/// </summary>
		[SerializeField] ScrollableTeamItem[] LeagueAndTournamentPoolsList;

		[SerializeField] GameObject LeftPoolGameObject;
		[SerializeField] GameObject RightPoolGameObject;
		[SerializeField] GameObject LeaguePoolGameObject;

		/// <summary>
		/// Countdown in seconds that Axis uses to space out repeated steps while a direction is
		/// held.
		/// </summary>
		private float inputScrollTimer;
        private int currentlySelectedPoolIndex;
        /// <summary>
        /// Index of the focused row among the visible rows, not within the pool; the pool slot is
        /// this value plus teamOffset.
        /// </summary>
        private int currentlySelectedTeamIndex;

		private int numberOfPools;
		private int numberOfTeamsPerPool;

		/// <summary>
		/// Pool index of the team in the first visible row; only the league/tournament scrolling in
		/// AxisNotPlayOffs raises it, and pool changes reset it to 0, so it stays 0 in playoffs.
		/// </summary>
		private int teamOffset;

		/// <summary>
		/// Team picked by the first A press; null means no swap is pending.
		/// </summary>
		private TeamUIData currentlySelectedTeam = null;
		/// <summary>
		/// One inner list per pool and one entry per team slot; every edit on this screen changes
		/// this structure, and the schedule is later built from it.
		/// </summary>
		private List<List<TeamUIData>> poolsTeamsList = new List<List<TeamUIData>>();
		/// <summary>
		/// Gate for Axis; false while the repeat timer is still running after an accepted step.
		/// </summary>
		private bool isReadyForInput = true;
		private CompetitionData.FormatType competitionType;
		private PlayoffsPoolList currentlySelectedList;

        public UISprite CompetitionLogo;
        public UISprite CompetitionTitleBar;
        public UISprite PoolToggleL;
        public UISprite PoolToggleR;
        public UILabel CompetitionName;
        public UILabel PoolNumber;
        [SerializeField] private RugbyScrollBar Scrollbar;

        /// <summary>
        /// Reads format, name, colour and logo from the competition data, and hides the pool label
        /// and pool toggles when there is only one pool. If the manager or its data is null,
        /// competitionType keeps its default value and the layout switch below still runs with it.
        /// </summary>
        public override IEnumerator Init()
		{			
			// Paired with UnloadLogoAtlases in OnDestroy, so the row logos can be resolved while
			// this screen exists.
			WidgetOverlayStack.GetInstance().LogoLoader.LoadLogoAtlases();
			CompetitionDataManager compDataManager = CompetitionDataManager.GetInstance();

			if ( compDataManager != null )
			{
				CompetitionData competitionData = compDataManager.GetData();
				if ( competitionData != null )
				{
					competitionType = competitionData.format;
			        CompetitionName.text = competitionData.name;
			        CompetitionTitleBar.color = new Color( competitionData.ColourRed, competitionData.ColourGreen, competitionData.ColourBlue );
			        CompetitionLogo.spriteName = competitionData.logo;
			        if ( competitionData.numberOfPools == 1 )
			        {
			        	PoolNumber.text = string.Empty;
			            PoolToggleL.enabled = false;
			            PoolToggleR.enabled = false;
			        }
			        else
			        {
				        SetPoolName();
				        PoolToggleL.enabled = true;
				        PoolToggleR.enabled = true;
				    }
				}
			}

	        // Shows either the single column or the two playoff columns, each with its matching
	        // header bar.
	        switch (competitionType)
	        {
	        	case CompetitionData.FormatType.LEAGUE:
	        	case CompetitionData.FormatType.TOURNAMENT:
        			ColumnNameBarPlayoffs.SetActive( false );
        			ColumnNameBar.SetActive( true );
	        		LeftPoolGameObject.SetActive( false );
	        		RightPoolGameObject.SetActive( false );
	        		LeaguePoolGameObject.SetActive( true );
	        		break;
	        	case CompetitionData.FormatType.PLAYOFFS:
	        		ColumnNameBarPlayoffs.SetActive( true );
					ColumnNameBar.SetActive( false );		        	
					LeftPoolGameObject.SetActive( true );
	        		RightPoolGameObject.SetActive( true );
	        		LeaguePoolGameObject.SetActive( false );
	        		break;
	        }

	        yield break;
		}

        /// <summary>
        /// LoadTeams has to run before PopulatePools, because PopulatePools indexes poolsTeamsList
        /// by currentlySelectedPoolIndex.
        /// </summary>
        public void Start()
        {
        	currentlySelectedTeamIndex = 0;
        	teamOffset = 0;

            Widget panel = GetComponent<Widget>();
            if (panel)
			{
				panel.RegisterAction(InputType.l1, PreviousPool);
				panel.RegisterAction(InputType.r1, NextPool);
                panel.RegisterAction(InputType.analogStickOne, Axis); 
                panel.RegisterAction(InputType.dPad, Axis); 

                panel.RegisterAction(InputType.aButton, OnAButton);

				panel.RegisterAction(InputType.bButton, CloseWindow);

				panel.RegisterAction(InputType.xButton, ToggleUserPlayer);

                panel.RegisterAction(InputType.yButton, ShowTeamReplacementMenu);

                panel.RegisterAction(InputType.startButton, AdvanceToCompetition);
            }

            LoadTeams();
            PopulatePools();
        }

        public void OnDestroy()
        {
        	WidgetOverlayStack.GetInstance().LogoLoader.UnloadLogoAtlases();
		}

        /// <summary>
        /// Rebuilds poolsTeamsList as numberOfPools lists of numberOfTeamsPerPool entries, each
        /// wrapping a team from GetRandomUnusedTeam; for example, 2 pools of 4 teams call it 8
        /// times. If the data is null, the counts from before are reused.
        /// </summary>
        private void LoadTeams()
        {
			CompetitionDataManager instance = CompetitionDataManager.GetInstance();
            if ( instance!=null ) 
			{
				CompetitionData compData = instance.GetData();
				if (compData != null)
				{
					numberOfPools = compData.numberOfPools;
					numberOfTeamsPerPool = compData.teamsPerPool;
				}
			
				poolsTeamsList.Clear();

				for ( int h = 0; h < numberOfPools; ++h )
				{	
					poolsTeamsList.Add(new List<TeamUIData>());
					for ( int i = 0; i < numberOfTeamsPerPool; ++i )
					{
						poolsTeamsList[h].Add (new TeamUIData( instance.GetRandomUnusedTeam() ));
					}
				}
			}
        }

		/// <summary>
		/// Binds rows to the current pool and then refreshes the highlight and scrollbar. In
		/// league/tournament, row i shows team i+teamOffset, so 10 teams in 8 rows at offset 2 show
		/// teams 2 to 9. In playoffs, an 8-team pool puts teams 0 to 3 on the left and 7, 6, 5, 4
		/// on the right.
		/// </summary>
		private void PopulatePools()
		{
			switch (competitionType)
			{
				case CompetitionData.FormatType.LEAGUE:
				case CompetitionData.FormatType.TOURNAMENT:
					for (int i = 0; i < LeagueAndTournamentPoolsList.Length; ++i)
					{
						// Rows past the pool size are hidden. i+teamOffset stays inside the pool
						// because AxisNotPlayOffs only raises teamOffset while the last visible
						// row still maps to an existing team.
						if ( i < poolsTeamsList[currentlySelectedPoolIndex].Count)
						{
							LeagueAndTournamentPoolsList[i].gameObject.SetActive( true );
							SetTeamData(ref LeagueAndTournamentPoolsList[i], currentlySelectedPoolIndex , i+teamOffset);
						}
						else
						{
							LeagueAndTournamentPoolsList[i].gameObject.SetActive( false );
						}
					}
					break;
				case CompetitionData.FormatType.PLAYOFFS:
					for (int i = 0; i < PlayoffsPoolsListLeft.Length; ++i)
					{
						// Each playoff column shows half the pool, rounded down by integer
						// division, so a 7-team pool activates 3 rows per side.
						PlayoffsPoolsListLeft[i].gameObject.SetActive( i < (poolsTeamsList[currentlySelectedPoolIndex].Count)/2 );
					}
					for (int i = 0; i < PlayoffsPoolsListRight.Length; ++i)
					{
						PlayoffsPoolsListRight[i].gameObject.SetActive( i < (poolsTeamsList[currentlySelectedPoolIndex].Count)/2 );
					}
					
					for ( int i = 0; i < numberOfTeamsPerPool/2; ++i )
					{
						SetTeamData(ref PlayoffsPoolsListLeft[i], currentlySelectedPoolIndex, i+teamOffset);
					}
					int j = 0;
					// Walks from the last team down to the midpoint, so right row j holds team
					// numberOfTeamsPerPool-1-j; OnTeamSelectorClose uses the inverse of this
					// mapping.
					for ( int i = numberOfTeamsPerPool - 1; i >= numberOfTeamsPerPool/2; --i )
					{
						SetTeamData(ref PlayoffsPoolsListRight[j], currentlySelectedPoolIndex, i+teamOffset);
						j++;
					}
					break;
			}

			UpdateHighLight();
			UpdateScrollBar();
		}

		/// <summary>
		/// Binds one row to poolsTeamsList[poolIndex][teamIndex] and gives it the matching logo.
		/// </summary>
		private void SetTeamData(ref ScrollableTeamItem  teamUIObject, int poolIndex, int teamIndex)
		{
			teamUIObject.SetTeamUIData( poolsTeamsList[poolIndex][teamIndex] );
			SetTeamLogo(ref teamUIObject, poolIndex, teamIndex);
		}

		/// <summary>
		/// Only the tournament format cycles pools, wrapping from the last pool back to 0 and
		/// updating the label. Every format then resets the scroll offset and repopulates.
		/// </summary>
		private void NextPool(InputData data)
		{
			if (competitionType == CompetitionData.FormatType.TOURNAMENT)
			{
				int originalPoolIndex = currentlySelectedPoolIndex;
				currentlySelectedPoolIndex++;

				if ( currentlySelectedPoolIndex >= poolsTeamsList.Count ) 
				{ 
					currentlySelectedPoolIndex = 0;
				}

				if ( originalPoolIndex != currentlySelectedPoolIndex )
				{
					PopulatePools();
				}

                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });

                SetPoolName();
			}

			teamOffset = 0;
			PopulatePools();
		}

		/// <summary>
		/// Mirror of NextPool for tournaments, wrapping from pool 0 to the last pool.
		/// </summary>
		private void PreviousPool(InputData data)
		{
			if ( competitionType == CompetitionData.FormatType.TOURNAMENT)
			{
				int originalPoolIndex = currentlySelectedPoolIndex;
				currentlySelectedPoolIndex--;

				if ( currentlySelectedPoolIndex < 0 ) 
				{ 
					currentlySelectedPoolIndex = poolsTeamsList.Count - 1;
				}

				if ( originalPoolIndex != currentlySelectedPoolIndex )
				{
					PopulatePools();
				}
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });

                SetPoolName();
			}

			teamOffset = 0;
			PopulatePools();
		}

        /// <summary>
        /// Builds the label by passing the letter that SeasonData returns for the current pool
        /// index into the localized pool string.
        /// </summary>
        private void SetPoolName()
        {
        	PoolNumber.text = LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", SeasonData.GetPoolLetter(currentlySelectedPoolIndex).ToString());
        }

		/// <summary>
		/// Flips user control on the focused row of the active column; AdvanceToCompetition later
		/// counts teams flagged this way.
		/// </summary>
		public void ToggleUserPlayer(InputData data)
		{
			switch ( competitionType )
			{
				case CompetitionData.FormatType.LEAGUE:
				case CompetitionData.FormatType.TOURNAMENT:
					LeagueAndTournamentPoolsList[currentlySelectedTeamIndex].ToggleUserControlledTeam();
					break;
				case CompetitionData.FormatType.PLAYOFFS:
					if (currentlySelectedList == PlayoffsPoolList.LEFT)
					{
						PlayoffsPoolsListLeft[currentlySelectedTeamIndex].ToggleUserControlledTeam();
					}
					else
					{
						PlayoffsPoolsListRight[currentlySelectedTeamIndex].ToggleUserControlledTeam();
					}
					break;
			}
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });
        }

		/// <summary>
		/// Position is the focused team's pool slot divided by the number of entries in the column,
		/// and size is one entry's share. For example, a league pool of 10 teams with row 3 at
		/// offset 2 gives position 0.5 and size 0.1, while an 8-team playoff pool divides by 4. The
		/// bar is enabled only for non-playoff pools that have more teams than rows.
		/// </summary>
		public  void UpdateScrollBar()
		{
			float sliderPos = 0.0f;
			float sliderSize = 0.0f;
			
			if (competitionType == CompetitionData.FormatType.PLAYOFFS)
			{
				// Skips the division for playoff pools with fewer than 2 teams, which leaves
				// position and size at 0.
				if ( poolsTeamsList[currentlySelectedPoolIndex].Count/2 > 0 )
				{
					sliderPos = (float)(currentlySelectedTeamIndex+teamOffset) / ((float)poolsTeamsList[currentlySelectedPoolIndex].Count/2f);
					sliderSize = 1f / ((float)poolsTeamsList[currentlySelectedPoolIndex].Count/2f);
				}
			}
			else
			{
				if ( poolsTeamsList[currentlySelectedPoolIndex].Count > 0 )
				{
					sliderPos = (float)(currentlySelectedTeamIndex+teamOffset) / (float)poolsTeamsList[currentlySelectedPoolIndex].Count;
					sliderSize = 1f / (float)poolsTeamsList[currentlySelectedPoolIndex].Count;
				}
			}
			
			if (Scrollbar != null)
			{
				Scrollbar.SetEnabled(poolsTeamsList[currentlySelectedPoolIndex].Count > LeagueAndTournamentPoolsList.Length && competitionType != CompetitionData.FormatType.PLAYOFFS);
				Scrollbar.SetSliderSize(sliderSize);
				Scrollbar.SetPercentage(sliderPos);				
			}
		}

		/// <summary>
		/// Moves focus within the active playoff column and wraps at half the pool size; negative y
		/// means down. Playoff columns never scroll, so teamOffset is left untouched.
		/// </summary>
		private void AxisPlayOffs(float y)
		{
			if (y < 0.0f)
			{				
				currentlySelectedTeamIndex++;
				if (	currentlySelectedTeamIndex >= poolsTeamsList[currentlySelectedPoolIndex].Count/2 ) 
				{ 
					currentlySelectedTeamIndex = 0;
				}
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
            }
			else if (y > 0.0f)
			{
				currentlySelectedTeamIndex--;
				if (currentlySelectedTeamIndex < 0)
				{ 
					currentlySelectedTeamIndex = poolsTeamsList[currentlySelectedPoolIndex].Count/2-1;
				}
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
            }
		}
		/// <summary>
		/// Negative y means down. If the pool fits in the rows, the index wraps at the pool size.
		/// Otherwise, stepping past the last row keeps focus on that row and raises teamOffset
		/// until the last team is visible, then jumps back to row 0 at offset 0. Stepping above row
		/// 0 jumps to the last row on the final page. Example with 10 teams and 8 rows: going down
		/// from row 7 at offset 0 gives offset 1, then offset 2, then row 0 at offset 0.
		/// </summary>
		private void AxisNotPlayOffs(float y)
		{
			if (y < 0.0f)
			{
				currentlySelectedTeamIndex++;

				if (poolsTeamsList[currentlySelectedPoolIndex].Count > LeagueAndTournamentPoolsList.Length)
				{			
					if(currentlySelectedTeamIndex >= LeagueAndTournamentPoolsList.Length)
					{
						if (currentlySelectedTeamIndex+teamOffset <= poolsTeamsList[currentlySelectedPoolIndex].Count-1)
						{
							currentlySelectedTeamIndex--;
							teamOffset++;
							PopulatePools();
                            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
                        }
						else
						{
							teamOffset = 0;
							currentlySelectedTeamIndex = 0;
							PopulatePools();
						}
					}
				}
				else if ( currentlySelectedTeamIndex >= poolsTeamsList[currentlySelectedPoolIndex].Count )
				{ 
					currentlySelectedTeamIndex = 0;
				}
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
            }
			else if (y > 0.0f)
			{
				currentlySelectedTeamIndex--;
				
				if (currentlySelectedTeamIndex < 0)
				{
					if (poolsTeamsList[currentlySelectedPoolIndex].Count > LeagueAndTournamentPoolsList.Length)
					{
						currentlySelectedTeamIndex = LeagueAndTournamentPoolsList.Length-1;
						// Offset of the final page, so the last row shows the last team (10 teams
						// in 8 rows give offset 2).
						teamOffset = poolsTeamsList[currentlySelectedPoolIndex].Count - LeagueAndTournamentPoolsList.Length;
						PopulatePools();
                        GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
                    }
					else
					{
						currentlySelectedTeamIndex =  poolsTeamsList[currentlySelectedPoolIndex].Count-1;
					}
				}
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
            }
			UpdateHighLight();
		}

        /// <summary>
        /// A fresh axis change made while the timer is below the tap threshold re-arms input at
        /// once. Otherwise a held direction is ignored until the timer, reduced by Time.deltaTime,
        /// drops below zero. Each accepted step resets the timer to the hold interval, so held
        /// input repeats at that rate.
        /// </summary>
        private void Axis(InputData data)
		{
            if ( data.HasAxisChanged() && inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP )
            {
                isReadyForInput = true;
            }

            float deltaTime = Time.deltaTime;
            if ( !isReadyForInput )
            {
                inputScrollTimer -= deltaTime;
                if ( inputScrollTimer < 0 )
                {
                    isReadyForInput = true;
                }
            }

            if ( !isReadyForInput )
            {
                return;
            }
            
            // The larger axis decides the action: vertical movement steps through a column, and
            // horizontal movement only switches the playoff column.
            if( Mathf.Abs( data.axis.x ) < Mathf.Abs( data.axis.y ))
			{
				if ( competitionType == CompetitionData.FormatType.PLAYOFFS )
				{
					AxisPlayOffs(data.axis.y);
				}
				else
				{
					AxisNotPlayOffs(data.axis.y);
				}
			}
			else //Left or Right input
			{
				if ( competitionType == CompetitionData.FormatType.PLAYOFFS )
				{ 
					// currentlySelectedTeamIndex is kept, so focus moves to the same row of the
					// other column.
					if ( data.axis.x < 0.0f )
					{
						currentlySelectedList = PlayoffsPoolList.LEFT;
					}
					else if (data.axis.x > 0.0f)
					{
						currentlySelectedList = PlayoffsPoolList.RIGHT;
					}
                    GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
				}
			}

            isReadyForInput = false;
            inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;

			UpdateHighLight();
			UpdateScrollBar();
		}

		/// <summary>
		/// Stores the current pools in the competition data before opening the team selector in
		/// replace mode, and OnTeamSelectorClose receives the choice. The league filter is
		/// INTERNATIONAL by default and for the one category handled in the switch.
		/// </summary>
		private void ShowTeamReplacementMenu(InputData data)
		{
			TeamData.LeagueInformation requiredTeams = TeamData.LeagueInformation.INTERNATIONAL;

			CompetitionDataManager competitionManager = CompetitionDataManager.GetInstance();

			if ( competitionManager != null )
			{
				CompetitionData.TeamCategoryType competitionCategory = competitionManager.GetData().teamCategory;
				switch ( competitionCategory )
				{				
					case CompetitionData.TeamCategoryType.INTERNATIONAL:
						requiredTeams = TeamData.LeagueInformation.INTERNATIONAL;
						break;
				}
			}
			SaveTournamentSettings();	
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.REPLACE_TEAM, requiredTeams, OnTeamSelectorClose, true, true, true);
            
		}

		/// <summary>
		/// A null list means the selector was closed without a choice. Otherwise only teamList[0]
		/// is used, and it overwrites the pool slot behind the focused row.
		/// </summary>
		private void OnTeamSelectorClose(List<TeamUIData> teamList)
		{
			if ( teamList == null )
			{
				return;
			}

			switch(competitionType)
			{
				case CompetitionData.FormatType.LEAGUE:
				case CompetitionData.FormatType.TOURNAMENT:
					poolsTeamsList[currentlySelectedPoolIndex][currentlySelectedTeamIndex+teamOffset] = teamList[0];
					PopulatePools();
					break;
				case CompetitionData.FormatType.PLAYOFFS:
					if (currentlySelectedList == PlayoffsPoolList.LEFT)
					{
						poolsTeamsList[currentlySelectedPoolIndex][currentlySelectedTeamIndex+teamOffset] = teamList[0];					
					}
					else
					{
						// Inverts the right-column order used by PopulatePools: the slot is
						// Count/2-(row+1)+Count/2, so in an 8-team pool right row 0 maps to team 7
						// and row 3 maps to team 4.
						poolsTeamsList[currentlySelectedPoolIndex][poolsTeamsList[currentlySelectedPoolIndex].Count/2 - (currentlySelectedTeamIndex+1) + poolsTeamsList[currentlySelectedPoolIndex].Count/2 ] = teamList[0];					
					}
					PopulatePools();
					break;
			}
		}

		/// <summary>
		/// Requires at least one user-controlled team, counted across the pool lists and the row
		/// widgets; with none, it shows a popup and stays on this screen. Otherwise it asks for
		/// confirmation when storage is available and a save file exists, and goes straight to
		/// SetupForTransitionToHub when there is no save.
		/// </summary>
		private void AdvanceToCompetition(InputData data)
        {
        	int humanTeamCount = 0;

        	//Count human controlled teams
			for ( int h = 0; h < poolsTeamsList.Count; ++h )
			{	
				for ( int i = 0; i < poolsTeamsList[h].Count; ++i )
				{
					if (poolsTeamsList[h][i].mIsUserTeam)
					{
						humanTeamCount++;
					}
				}
			}

			for ( int i = 0; i < LeagueAndTournamentPoolsList.Length; ++i )
			{
				if (LeagueAndTournamentPoolsList[i].GetTeamUIData() != null)
				{
					if (LeagueAndTournamentPoolsList[i].GetTeamUIData().mIsUserTeam)
					{
						humanTeamCount++;
					}
				}
			}

			for ( int i = 0; i < PlayoffsPoolsListLeft.Length; ++i )
			{
				if (PlayoffsPoolsListLeft[i].GetTeamUIData() != null)
				{
					if (PlayoffsPoolsListLeft[i].GetTeamUIData().mIsUserTeam)
					{
						humanTeamCount++;
					}
				}
			}

			for ( int i = 0; i < PlayoffsPoolsListRight.Length; ++i )
			{
				if (PlayoffsPoolsListRight[i].GetTeamUIData() != null)
				{
					if (PlayoffsPoolsListRight[i].GetTeamUIData().mIsUserTeam)
					{
						humanTeamCount++;
					}
				}
			}

			if (humanTeamCount < 1)
			{
				List<CallOutButtonData> prompts = new List<CallOutButtonData>();
				prompts.Add(new CallOutButtonData(){ButtonText = "STR_OK", InputButton = InputType.aButton, ButtonCallback = OnOkNoTeamSelectedPopup});

				GenericPopUpViewController.ShowNewPopUp( prompts, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_TOURNTEAMSELECT_NOHUMANTEAM");
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Warning });
			}
			else
			{
				bool doesSaveExist = false;
				// The save file is only checked when storage is available; without storage the
				// flow never warns about overwriting.
				if ( GameDataManager.StorageAvailable )
				{
					doesSaveExist = FrontEndDataManager.GetInstance().DoesFileExist;
				}
				
				if ( doesSaveExist )
				{
					List<CallOutButtonData> prompts = new List<CallOutButtonData>();
					prompts.Add(new CallOutButtonData(){ButtonText = "STR_CONTINUE", InputButton = InputType.aButton, ButtonCallback = OnAllowSaveOverwrite});
					prompts.Add(new CallOutButtonData(){ButtonText = "STR_BACK", InputButton = InputType.bButton, ButtonCallback = OnDenySaveOverwrite});			
				
					GenericPopUpViewController.ShowNewPopUp( prompts, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_SAVEGAME_WARNING");
                    GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Warning });
                }
				else
				{
                    GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
                    StartCoroutine(SetupForTransitionToHub());
				}
			}
		}

		/// <summary>
		/// Coroutine that shows the loading screen, stores pools and playoff settings, writes user
		/// settings and, when storage is available, saves the profile and waits for it. Each yield
		/// return on StartCoroutine waits for that coroutine, so the schedule is complete before
		/// players go into the stats table and before the hub is pushed.
		/// </summary>
		private IEnumerator SetupForTransitionToHub()
		{
			StaticLoadingScreen.SetVisible(true);

			SaveTournamentSettings();

			GameDataManager.WriteUserSettingsToDB(FrontEndDataManager.GetInstance().GetUserName() );

			if (GameDataManager.StorageAvailable)
			{
				// Clears the flag before saving so the wait loop below cannot pass on a value left
				// over from an earlier save.
				FrontEndDataManager.GetInstance().IsDoneSavingProfile = false;
				yield return StartCoroutine(GameDataManager.SaveProfile());

				//Saving could have queued in the background so wait here until we know it's saved
				while (FrontEndDataManager.GetInstance().IsDoneSavingProfile == false)
				{
					yield return null;
				}

				// After the save completes, the coroutine also waits until any IO error has been
				// marked as handled before continuing.
				while ( FrontEndDataManager.GetInstance().IOErrorHandled == false )
				{
					yield return null;
				}
				// Leaves the flag cleared for the next save.
				FrontEndDataManager.GetInstance().IsDoneSavingProfile = false;
			}

			// Create the schedule
			SeasonDataManager instance = SeasonDataManager.GetInstance();
			if ( instance != null )
			{
				yield return StartCoroutine(instance.CreateSchedule(poolsTeamsList));
			}

			SeasonDataManager.GetInstance().InsertPlayersIntoStatsTable();

			TransitionToSeasonHub();
		}
		private void OnOkNoTeamSelectedPopup(InputData obj)
		{
			GenericPopUpViewController.CloseWindow(obj);
		}

		/// <summary>
		/// The confirmed overwrite closes the popup and then takes the same path as the case with
		/// no save file.
		/// </summary>
		private void OnAllowSaveOverwrite(InputData obj)
		{
			GenericPopUpViewController.CloseWindow(obj);
			StartCoroutine(SetupForTransitionToHub());
		}

		/// <summary>
		/// Declining only closes the popup, so the player stays on this screen with the pools
		/// unchanged.
		/// </summary>
		private void OnDenySaveOverwrite(InputData obj)
		{
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            GenericPopUpViewController.CloseWindow(obj);
		}

		/// <summary>
		/// The push runs on the overlay's coroutine runner rather than on this component.
		/// </summary>
		private void TransitionToSeasonHub()
		{
			WidgetOverlayStack overlay = WidgetOverlayStack.GetInstance();
            overlay.StartCoroutine(overlay.PushPanel(RUGBY_SCREENS.SeasonHub));
        }

		/// <summary>
		/// Gives the competition data the poolsTeamsList object itself, since assigning a List
		/// copies the reference, so later edits on this screen are also visible there. The playoff
		/// settings from the competition data are then passed on to the season manager.
		/// </summary>
		private void SaveTournamentSettings()
		{
			CompetitionDataManager instance = CompetitionDataManager.GetInstance();
			if ( instance != null )
			{
				CompetitionData compData = instance.GetData();
				compData.pools = poolsTeamsList;

				SeasonDataManager seasonManager = SeasonDataManager.GetInstance();
				if ( seasonManager != null )
				{
					seasonManager.SetSettings(compData.playoffPlaces, compData.playoffLegs, compData.playoffQualify, compData.playoffTieBreak, compData.hasBronzeFinal);
				}
			}
		}

		/// <summary>
		/// Two-press swap: the first press remembers the focused team. The second press takes the
		/// team now focused, which can be in another pool, swaps the two across all slots,
		/// repopulates and clears the pending pick. Pressing twice on the same team leaves the
		/// pools unchanged.
		/// </summary>
		private void OnAButton(InputData data)
		{
			if (currentlySelectedTeam == null)
			{
				switch(competitionType)
				{
					case CompetitionData.FormatType.LEAGUE:
					case CompetitionData.FormatType.TOURNAMENT:
						currentlySelectedTeam = LeagueAndTournamentPoolsList[currentlySelectedTeamIndex].GetTeamUIData();
						break;
					case CompetitionData.FormatType.PLAYOFFS:
						if (currentlySelectedList == PlayoffsPoolList.LEFT)
						{
							currentlySelectedTeam = PlayoffsPoolsListLeft[currentlySelectedTeamIndex].GetTeamUIData();
						}
						else
						{
							currentlySelectedTeam = PlayoffsPoolsListRight[currentlySelectedTeamIndex].GetTeamUIData();
						}
						break;
				}
			}
			else
			{
				// Placeholder that every format in the switch overwrites.
				TeamUIData newCurrentlySelectedTeam = new TeamUIData(null); 

				switch(competitionType)
				{
					case CompetitionData.FormatType.LEAGUE:
					case CompetitionData.FormatType.TOURNAMENT:
						newCurrentlySelectedTeam = LeagueAndTournamentPoolsList[currentlySelectedTeamIndex].GetTeamUIData();
						break;
					case CompetitionData.FormatType.PLAYOFFS:
						if (currentlySelectedList == PlayoffsPoolList.LEFT)
						{
							newCurrentlySelectedTeam = PlayoffsPoolsListLeft[currentlySelectedTeamIndex].GetTeamUIData();
						}
						else
						{
							newCurrentlySelectedTeam = PlayoffsPoolsListRight[currentlySelectedTeamIndex].GetTeamUIData();
						}
						break;
				}

				for ( int poolIndex = 0; poolIndex < numberOfPools; ++poolIndex )
				{	
					for ( int teamIndex = 0; teamIndex < numberOfTeamsPerPool; ++teamIndex )
					{
						// Each slot holding one of the two teams receives the other; the else-if
						// stops a slot that was just written from being swapped back in the same
						// pass.
						if (poolsTeamsList[poolIndex][teamIndex] == newCurrentlySelectedTeam)
						{
							poolsTeamsList[poolIndex][teamIndex] = currentlySelectedTeam;
						}
						else if (poolsTeamsList[poolIndex][teamIndex] == currentlySelectedTeam)
						{
							poolsTeamsList[poolIndex][teamIndex] = newCurrentlySelectedTeam;
						}
					}
				}

				PopulatePools();
				currentlySelectedTeam = null;
			}
		}

		/// <summary>
		/// Resets the teams in the competition manager, which discards this draw, and then pops
		/// this panel.
		/// </summary>
		private void CloseWindow(InputData data)
		{
			//Reset Team Data
            CompetitionDataManager competitionManager = CompetitionDataManager.GetInstance();
            if (competitionManager != null)
            {
                competitionManager.ResetTeams();
            }
            

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.PoolSelect);
		}

		/// <summary>
		/// Sets every logo sprite on the row to the asset name of the team in the given pool slot.
		/// </summary>
		private void SetTeamLogo(ref  ScrollableTeamItem currentItem, int poolIndex, int teamIndex)
		{
			for (int i = 0; i < currentItem.teamLogos.Length; i++)
			{
				WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref currentItem.teamLogos[i], poolsTeamsList[poolIndex][teamIndex].GetAssetName());
			}
		}

        /// <summary>
        /// Gives focus to the selected row only. In playoffs it also clears every row of the
        /// inactive column, so only one row across both columns is focused.
        /// </summary>
        private void UpdateHighLight()
		{
			switch (competitionType)
			{
				case CompetitionData.FormatType.LEAGUE:
				case CompetitionData.FormatType.TOURNAMENT:
					for ( int j = 0; j < LeagueAndTournamentPoolsList.Length; ++j )
					{
				        LeagueAndTournamentPoolsList[j].GetComponent<Button>().InFocus = ( j == currentlySelectedTeamIndex );
					}
					break;
				case CompetitionData.FormatType.PLAYOFFS:
					if (currentlySelectedList == PlayoffsPoolList.LEFT)
					{
						for ( int j = 0; j < PlayoffsPoolsListLeft.Length; ++j )
						{
					        PlayoffsPoolsListLeft[j].GetComponent<Button>().InFocus = ( j == currentlySelectedTeamIndex );
						}
						for ( int j = 0; j < PlayoffsPoolsListRight.Length; ++j )
						{
					        PlayoffsPoolsListRight[j].GetComponent<Button>().InFocus = false;
						}
					}
					else
					{
						for ( int j = 0; j < PlayoffsPoolsListRight.Length; ++j )
						{
					        PlayoffsPoolsListRight[j].GetComponent<Button>().InFocus = ( j == currentlySelectedTeamIndex );
						}
						for ( int j = 0; j < PlayoffsPoolsListLeft.Length; ++j )
						{
					        PlayoffsPoolsListLeft[j].GetComponent<Button>().InFocus = false;
						}
					}
					break;
			}
		}
    }
}
