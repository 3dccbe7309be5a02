/*
 * Drives the player stats screen, a table of one team's players with a movable row and column
 * highlight. Rows come from the season data manager or, when IsInBackEnd is set, from the live
 * gameplay team's roster. Either way the list is copied and sorted by the highlighted column, then
 * PopulateGrid writes the visible window into a fixed pool of row items and refreshes the
 * highlights and scroll bar. Shoulder buttons cycle teams, stick or d-pad moves the selection
 * behind a hold delay counted down in Update, X flips the sort direction and B closes the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

//****************************************************************************
// PlayerStatsViewController
//****************************************************************************

namespace PELRILOR.Rugby.Menu
{
    public class PlayerStatsViewController : ViewController
    {
        #region Public Members
        const int POINTS_PER_TRY = 5;
        const int POINTS_PER_CONVERSION = 2;
        const int POINTS_PER_PENALTYKICK = 3;
        const int POINTS_PER_DROPKICK = 3;

        /// <summary>
        /// Comparison results returned by the SortingResult overloads and tested in
        /// DoPlayersNeedToSwap.
        /// </summary>
        const int SMALLER = -1;
        const int EQUAL = 0;
        const int GREATER = 1;
        /// <summary>
        /// Position ids above NUM_STARTERS show the primary position when one is known. Ids above
        /// ROSTER_SIZE show "R" instead of a number.
        /// </summary>
        const int NUM_STARTERS = 15;
        const int ROSTER_SIZE = 23;

        /// <summary>
        /// Index into teamList of the team on screen; in the back end it also indexes
        /// gameplayTeamList, so both lists must share one order.
        /// </summary>
        private int currentTeamIndex;
        /// <summary>
        /// Seconds left before held directional input is accepted again; OnDPAD sets it to
        /// SCROLL_TIME_HOLD and Update counts it down.
        /// </summary>
        private float inputScrollTimer = 0.0f;

        public UILabel TeamNameLabel;
        public UITexture[] TeamLogos;
        /// <summary>
        /// Fixed pool of on-screen rows; its length is the page size used by scrolling and the
        /// scroll bar.
        /// </summary>
        public ScrollablePlayerStatsItem[] playerInformation;
        public RugbyScrollBar ScrollBar;
        #endregion

        #region Unity Lifetime Methods

        /// <summary>
        /// Loads the stats of the current team from the season data manager when not in the back end.
        /// </summary>
        public void Start()
        {
            if (IsInBackEnd == false)
            {
                if( SeasonDataManager.Exists() )
                {
                    teamList = SeasonDataManager.GetInstance().GetTeamList();
                    // A currentTeamIndex beyond the season's team list leaves the grid unfilled.
                    // Otherwise the team's stats are fetched by its id, sorted by the current
                    // column and shown.
                    if( currentTeamIndex < teamList.Count )
                    {
                        playersStatsList = SeasonDataManager.GetInstance().GetAllPlayerStatsForTeam(teamList[currentTeamIndex].id);
                        playersStatsList = SortPlayersStats(playersStatsList);
                        PopulateGrid(playersStatsList);
                    }
                }
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Rebuilds playersStatsList from the game roster of the gameplay team at currentTeamIndex.
        /// Failed counts are attempts minus successes, e.g. 5 conversions with 3 made store 3 made
        /// and 2 failed. PrimaryPosition is never set here and stays null, so PopulateGrid shows
        /// these players' roster position. Needs both gameplayTeamList and teamList filled at
        /// currentTeamIndex.
        /// </summary>
        private void CalculateBackendTeamStats()
        {
            playersStatsList.Clear();
            Roster gameRoster = gameplayTeamList[currentTeamIndex].Data.GetGameRoster();

            for( int index = 0; index < gameRoster.Count; index++ )
            {
                FilteredPlayerStats filteredStats = new FilteredPlayerStats();
                filteredStats.FirstName = gameRoster[index].player.PlayerBio.FirstName;
                filteredStats.LastName = gameRoster[index].player.PlayerBio.LastName;
                filteredStats.Position = gameRoster[index].position;
                filteredStats.Tries = gameRoster[index].player.PlayerStats.NumberOfTries;
                filteredStats.SuccessfulConversions = gameRoster[index].player.PlayerStats.NumberOfConversionsSucceeded;
                filteredStats.FailedConversions = gameRoster[index].player.PlayerStats.NumberOfConversions - gameRoster[index].player.PlayerStats.NumberOfConversionsSucceeded;
                filteredStats.SuccessfulPenaltyKicks = gameRoster[index].player.PlayerStats.NumberOfPenaltyGoalsSucceeded;
                filteredStats.FailedPenaltyKicks = gameRoster[index].player.PlayerStats.NumberOfPenaltyGoals - gameRoster[index].player.PlayerStats.NumberOfPenaltyGoalsSucceeded;
                filteredStats.SuccessfulDropGoals = gameRoster[index].player.PlayerStats.NumberOfSuccessfulDropGoals;
                filteredStats.FailedDropGoals = gameRoster[index].player.PlayerStats.NumberOfDropGoals - gameRoster[index].player.PlayerStats.NumberOfSuccessfulDropGoals;
                filteredStats.RedCards = gameRoster[index].player.PlayerStats.NumberOfRedCards;
                filteredStats.YellowCards = gameRoster[index].player.PlayerStats.NumberOfYellowCards;
                // Fields were assigned one by one, so points and goal-kick percentage are derived
                // only now.
                filteredStats.EvaluateCalculatedProperties();
                playersStatsList.Add(filteredStats);
            }

            // Store roster in TeamList array so script knows Ids when loading data
            teamList[currentTeamIndex].Roster = gameRoster;
        }

        /// <summary>
        /// Replaces teamList outright but keeps the earlier gameplay team list when gameplayTeams
        /// is null. In the back end the current team's stats are rebuilt; otherwise whatever
        /// playersStatsList already holds is re-sorted and shown. IsInBackEnd must be set before
        /// this call, as Init does.
        /// </summary>
        public void SetTeamData( List<TeamData> teamDataList, List<Team> gameplayTeams = null )
        {
            this.teamList = teamDataList;
            if( gameplayTeams != null )
            {
                gameplayTeamList = gameplayTeams;
            }

            if( IsInBackEnd )
            {
                CalculateBackendTeamStats();
            }

            playersStatsList = SortPlayersStats(playersStatsList);
            PopulateGrid(playersStatsList);
        }

        /// <summary>
        /// Clears every row focus and column highlight, then lights only rowIndex and columnIndex,
        /// so both indexes must be within their arrays.
        /// </summary>
        private void UpdateHighlights()
        {
            for( int index = 0; index < playerInformation.Length; index++  )
            {
                playerInformation[index].GetComponent<Widget>().InFocus = false;
            }
            playerInformation[rowIndex].GetComponent<Widget>().InFocus = true;

            for( int index = 0; index < columnHighlight.Length; index++ )
            {
                columnHighlight[index].enabled = false;
            }
            columnHighlight[columnIndex].enabled = true;
        }

        /// <summary>
        /// Slider size is the visible fraction and position is scrollCount over the total, e.g. 10
        /// rows and 30 players give size 0.33, and scrollCount 20 gives 0.67. An empty list sets
        /// both to 0 rather than dividing by zero.
        /// </summary>
        private void UpdateScrollBar()
        {
            int totalRecords = playersStatsList.Count;
            int pageSize = playerInformation.Length;
            if( ScrollBar != null )
            {
                if( totalRecords > 0 )
                {
                    ScrollBar.SetSliderSize( (float)pageSize/(float)totalRecords );
                    ScrollBar.SetPercentage((float)scrollCount/(float)totalRecords);
                }
                else
                {
                    ScrollBar.SetSliderSize( 0 );
                    ScrollBar.SetPercentage(0);
                }
            }
        }

        /// <summary>
        /// Populates the grid using the provided list.
        /// </summary>
        /// <param name="list">A filtered list of player stats to populate the grid on the Player Stats screen.</param>
        private void PopulateGrid( List<FilteredPlayerStats> list )
        {
			TeamNameLabel.text = teamList[currentTeamIndex].GetTeamName();
            SetLogo(teamList[currentTeamIndex].AssetName);

            // Row i shows list entry currentPlayerIndex - rowIndex + i, so the selected player
            // lands on the highlighted row; e.g. currentPlayerIndex 12 at rowIndex 9 puts entry 3
            // in the top row. Rows past the end of the list are hidden.
            for( int index = 0; index < playerInformation.Length; index++ )
            {
                if( (currentPlayerIndex+index-rowIndex) < list.Count )
                {
                    FilteredPlayerStats player = list[currentPlayerIndex+index-rowIndex];

                    playerInformation[index].SetConversions( player.SuccessfulConversions.ToString() );
                    playerInformation[index].SetDropGoals( player.SuccessfulDropGoals.ToString() );
                    playerInformation[index].SetGoalKick( player.GoalKickPercentageString );
                    if( player.Position.id > ROSTER_SIZE )
                    {
                        playerInformation[index].SetNumber( "R" );
                    }
                    else
                    {
                        playerInformation[index].SetNumber( player.Position.id.ToString() );
                    }
                    playerInformation[index].SetPens( player.SuccessfulPenaltyKicks.ToString() );
                    playerInformation[index].SetPlayerName( player.GetName() );
                    playerInformation[index].SetPoints( player.Points.ToString() );
                    // Bench players, with ids above 15, show their primary position's name and
                    // colour when one is set.
                    if ( player.Position.id > NUM_STARTERS && player.PrimaryPosition != null )
                    {
                        // change to primary position
                        playerInformation[index].SetPosition( player.PrimaryPosition );
                    }
                    else
                    {
                        playerInformation[index].SetPosition( player.Position );
                    }
                    playerInformation[index].SetRedCards( player.RedCards.ToString() );
                    playerInformation[index].SetTries( player.Tries.ToString() );
                    playerInformation[index].SetYellowCards( player.YellowCards.ToString() );
                    playerInformation[index].SetEnabled( true );
                }
                else
                {
                    playerInformation[index].SetEnabled( false );
                }
            }

            // update GUI
            UpdateHighlights();
            UpdateScrollBar();
        }
		
		/// <summary>
		/// Returns one column's display text for a player, following the ColumnName order; MAX or
		/// any other value gives an empty string. Unlike PopulateGrid, NO shows the raw id with no
		/// "R" and POS always uses Position.
		/// </summary>
		private string GetStatTextForIndex(FilteredPlayerStats playerStats, int index)
		{
			//clear the string
			string columnString = string.Empty;
			
			//table row data
			switch( (ColumnName)index )
			{
			    case ColumnName.DG:
					columnString = playerStats.SuccessfulDropGoals.ToString();
			        break;
				case ColumnName.CONS:
					columnString = playerStats.SuccessfulConversions.ToString();
			        break;
				case ColumnName.GK:
					columnString = playerStats.GoalKickPercentageString;
			        break;
				case ColumnName.NO:
					columnString = playerStats.Position.id.ToString();
			        break;
				case ColumnName.PENS:
					columnString = playerStats.SuccessfulPenaltyKicks.ToString();
			        break;
				case ColumnName.PLAYER:
					columnString = playerStats.GetName();
			        break;
				case ColumnName.POS:
					columnString = playerStats.Position.shortname;
			        break;
				case ColumnName.PTS:
					columnString = playerStats.Points.ToString();
			        break;
				case ColumnName.TRIES:
					columnString = playerStats.Tries.ToString();
			        break;
				case ColumnName.YC:
					columnString = playerStats.YellowCards.ToString();
			        break;
				case ColumnName.RC:
					columnString = playerStats.RedCards.ToString();
			        break;
			}
			return columnString;
		}

        #endregion


        #region Private Members

        /// <summary>
        /// One highlight sprite per column. columnIndex indexes this array and is also cast to
        /// ColumnName for sorting, so the sprites must follow the enum order.
        /// </summary>
        public UISprite[] columnHighlight;

        /// <summary>
        /// Column order of the table. Integer column indexes are cast to these values, so the order
        /// has to match the on-screen columns. MAX is not a column and falls to the default sort.
        /// </summary>
        enum ColumnName
        {
            NO,
            POS,
            PLAYER,
            TRIES,
            CONS,
            PENS,
            GK,
            DG,
            PTS,
            YC,
            RC,
            MAX
        }

        /// <summary>
        /// While false, directional input is ignored until Update's countdown or a fresh tap lets
        /// it through.
        /// </summary>
        private bool isReadyForInput = true;

        /// <summary>
        /// columnIndex is the highlighted and sorting column, rowIndex the highlighted on-screen
        /// row, currentPlayerIndex the selected entry of playersStatsList, and scrollCount the rows
        /// scrolled off the top, fed to the scroll bar.
        /// </summary>
        private int columnIndex;
        private int rowIndex;
        private int currentPlayerIndex;
        private int scrollCount;

        /// <summary>
        /// Starts false, which sorts numeric columns lowest first; OnXButton toggles it.
        /// </summary>
        private bool columnSortingAsc;

        private List<TeamData> teamList = new List<TeamData>();
        private List<FilteredPlayerStats> playersStatsList = new List<FilteredPlayerStats>();
        private List<Team> gameplayTeamList;

        /// <summary>
        /// Chooses the data source: true builds stats from the gameplay roster, false reads the
        /// season data manager.
        /// </summary>
        public bool IsInBackEnd
        {
            get;
            set;
        }

        #endregion


        #region GridMember Methodss

        /// <summary>
        /// Unloads the team logos and clears the team and player stats references.
        /// </summary>
        public void OnDestroy()
        {
            // Logos are unloaded only while the overlay stack exists. All three lists are then
            // emptied and nulled, so nothing that reads them may run after this.
            if( WidgetOverlayStack.Exists() )
            {
                for( int index = 0; index < TeamLogos.Length; index++ )
                {
                    WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo( TeamLogos[index] );
                }
            }
            if( teamList != null )
            {
                for( int index = 0; index < teamList.Count; index++ )
                {
                    teamList[index] = null;
                }
                teamList.Clear();
            }
            teamList = null;

            if( gameplayTeamList != null )
            {
                for ( int index = 0; index < gameplayTeamList.Count; index++ )
                {
                    gameplayTeamList[index] = null;
                }
                gameplayTeamList.Clear();
            }
            gameplayTeamList = null;

            if( playersStatsList != null )
            {
                for( int index = 0; index < playersStatsList.Count; index++ )
                {
                    playersStatsList[index] = null;
                }
                playersStatsList.Clear();
            }
            playersStatsList = null;
        }

        /// <summary>
        /// Registers the input handlers, then consumes the stored screen data once. IsInBackEnd is
        /// copied before SetTeamData because that call branches on it. The stored data is then
        /// cleared so it is not read again. Without stored data the lists stay as Start left them.
        /// The coroutine finishes in one step.
        /// </summary>
        public override IEnumerator Init()
        {
            Widget widget = GetComponent<Widget>();
            widget.RegisterAction( InputType.analogStickOne,OnDPAD );
            widget.RegisterAction( InputType.dPad,OnDPAD );
            widget.RegisterAction( InputType.xButton, OnXButton );
            widget.RegisterAction( InputType.bButton, OnBButton );
            widget.RegisterAction( InputType.l1, OnLButton );
            widget.RegisterAction( InputType.r1, OnRButton );
            
            // get data from front end data manager
            PlayerStatsScreenData screenData = FrontEndDataManager.GetInstance().PlayerStatsData;
            if( screenData != null )
            {
                IsInBackEnd = screenData.IsInBackEnd;
                SetTeamData( screenData.gameplayTeamsInfo, screenData.gameplayTeams );
                FrontEndDataManager.GetInstance().PlayerStatsData = null;
            }
            yield break;
        }


        /// <summary>
        /// teamIndex is a team id, since both callers pass teamList[...].id. The season data
        /// manager is queried by it, while the back-end path ignores it and uses currentTeamIndex.
        /// The new list is sorted by the current column and scrolling restarts at the top.
        /// </summary>
        private void SwitchTeam(int teamIndex)
        {
            if( IsInBackEnd )
            {
                CalculateBackendTeamStats();
            }
            else
            {
                playersStatsList = SeasonDataManager.GetInstance().GetAllPlayerStatsForTeam( teamIndex );
            }
            playersStatsList = SortPlayersStats(playersStatsList);
            scrollCount = 0;

            PopulateGrid( playersStatsList );
        }

        /// <summary>
        /// Steps to the previous team, wrapping from the first to the last. The selected row resets
        /// on every step.
        /// </summary>
        public void OnLButton( InputData data)
        {
            currentTeamIndex--;
            if( currentTeamIndex < 0 )
            {
                // E.g. with four teams, index 0 steps back to 3.
                currentTeamIndex = teamList.Count-1;
                currentPlayerIndex = 0;
                rowIndex = 0;
            }
            else
            {
                currentPlayerIndex = 0;
                rowIndex = 0;
            }

            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle } );
            SwitchTeam( teamList[currentTeamIndex].id );
        }

        /// <summary>
        /// Steps to the next team, wrapping from the last to the first, e.g. 3 back to 0 with four
        /// teams; the selected row resets on every step. The sort column and direction carry over.
        /// </summary>
        public void OnRButton( InputData data )
        {
            currentTeamIndex++;
            if( currentTeamIndex >= teamList.Count )
            {
                currentTeamIndex = 0;
                currentPlayerIndex = 0;
                rowIndex = 0;
            }
            else
            {
                currentPlayerIndex = 0;
                rowIndex = 0;
            }

            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle } );
            SwitchTeam( teamList[currentTeamIndex].id );
        }

        public void OnDPAD( InputData data )
        {
            // When the axis has just changed and the countdown is already under SCROLL_TIME_TAP,
            // input is let through without waiting for the countdown to reach zero.
            if( data.HasAxisChanged() && inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP )
            {
                isReadyForInput = true;
            }

            if( isReadyForInput )
            {
                // The larger axis wins: mostly vertical moves the row, mostly horizontal moves the
                // column. Equal magnitudes, including a centred stick, move nothing but still
                // start the hold delay below.
                if( Mathf.Abs(data.axis.x) < Mathf.Abs(data.axis.y) )
                {
                    if( data.axis.y > 0.0f )
                    {
                        // Moving up from the top row with players above scrolls the window up by
                        // one, never below 0.
                        if( currentPlayerIndex > 0 && rowIndex == 0 )
                        {
                            scrollCount--;
                            if( scrollCount < 0 )
                            {
                                scrollCount = 0;
                            }
                        }

                        // Both indexes move together. The up sound plays only if the selection
                        // really moved, and the row stays at 0 at the top.
                        currentPlayerIndex--;
                        rowIndex--;
                        if( currentPlayerIndex < 0 )
                        {
                            currentPlayerIndex = 0;
                        }
                        else
                        {
                            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuUp } );
                        }

                        if( rowIndex < 0 )
                        {
                            rowIndex = 0;
                        }
                    }
                    else if( data.axis.y < 0.0f )
                    {
                        // Moving past the last player clamps back to it and undoes the row step,
                        // with no sound. An empty list keeps currentPlayerIndex and rowIndex at 0.
                        currentPlayerIndex++;
                        rowIndex++;
                        if( currentPlayerIndex > playersStatsList.Count-1 )
                        {
                            currentPlayerIndex = Mathf.Max( playersStatsList.Count-1, 0 );
                            rowIndex--;
                        }
                        else
                        {
                            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuDown } );
                        }

                        // Moving past the bottom row keeps the highlight there and scrolls by one,
                        // capped at players minus rows, e.g. 30 players and 10 rows cap
                        // scrollCount at 20.
                        if( rowIndex > playerInformation.Length-1 )
                        {
                            rowIndex = playerInformation.Length-1;

                            scrollCount++;
                            if( scrollCount > (playersStatsList.Count-playerInformation.Length) )
                            {
                                scrollCount = (playersStatsList.Count-playerInformation.Length);
                            }
                        }
                    }
                    PopulateGrid( playersStatsList );
                }
                else if( Mathf.Abs(data.axis.x) > Mathf.Abs(data.axis.y) )
                {
                    // Column moves are clamped at both ends and do not re-sort. The new column
                    // takes effect only on the next X press or team switch.
                    if( data.axis.x < 0.0f )
                    {
                        columnIndex--;
                        if( columnIndex < 0 )
                        {
                            columnIndex = 0;
                        }
                        GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuUp } );
                    }
                    else if( data.axis.x > 0.0f )
                    {
                        columnIndex++;
                        if( columnIndex > columnHighlight.Length-1 )
                        {
                            columnIndex = columnHighlight.Length-1;
                        }
                        GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuDown } );
                    }
                    UpdateHighlights();
                    UpdateScrollBar();
                }
                // Any handled input locks further moves for SCROLL_TIME_HOLD seconds, counted down
                // in Update.
                isReadyForInput = false;
                inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;
            }
        }

        /// <summary>
        /// This initiates a column sorting method by the tap of the X Button.
        /// </summary>
        /// <param name="data">The data from the X Button input.</param>
        public void OnXButton(InputData data)
        {
            // Flipping the direction re-sorts by the highlighted column, so moving to a column and
            // pressing X sorts by it. The first press after start gives highest first for numeric
            // columns.
            columnSortingAsc = !columnSortingAsc;
            playersStatsList = SortPlayersStats(playersStatsList);
            PopulateGrid(playersStatsList);
            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle } );
        }

        public void OnBButton(InputData data)
        {
            GameEventManager.Instance.FireEvent( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back } );
            Close();
        }

        public void Close()
        {
            WidgetOverlayStack.GetInstance().PopPanel( RUGBY_SCREENS.Stats );
        }

        /// <summary>
        /// Sorts a copy and leaves the passed list unchanged, using an exchange sort: for each
        /// slot, every later player that DoPlayersNeedToSwap ranks ahead is swapped into it. The
        /// remove-and-insert pair swaps the two entries in place. Removing the higher index first
        /// keeps arrayIndex pointing at the same entry.
        /// </summary>
        private List<FilteredPlayerStats> SortPlayersStats( List<FilteredPlayerStats> playersStats )
        {
            List<FilteredPlayerStats> listToSort = new List<FilteredPlayerStats>();
            for (int index = 0; index < playersStats.Count; index++)
            {
                listToSort.Add(playersStats[index]);
            }

            for (int arrayIndex = 0; arrayIndex < (listToSort.Count) - 1; arrayIndex++)
            {
                for (int index = arrayIndex + 1; index < listToSort.Count; index++)
                {
                    if (DoPlayersNeedToSwap(listToSort[arrayIndex], listToSort[index], columnIndex))
                    {
                        FilteredPlayerStats saveStats = listToSort[arrayIndex];
                        FilteredPlayerStats currentPlayer = listToSort[index];
	
                        listToSort.RemoveAt(index);
	                    listToSort.RemoveAt(arrayIndex);

	                    listToSort.Insert(arrayIndex, currentPlayer);
	                    listToSort.Insert(index, saveStats);
                        
                    }
                }
            }

			return listToSort;
        }

        /// <summary>
        /// Decides whether player2 moves ahead of player1 for the given column. The column's value
        /// is compared first, with the full name as tie-breaker. The default case, MAX or any
        /// unknown index, chains points, tries, conversions and drop goals with no name. With
        /// columnSortingAsc false a swap happens on GREATER, so numbers come out lowest first; true
        /// swaps on SMALLER, giving highest first.
        /// </summary>
        private bool DoPlayersNeedToSwap(FilteredPlayerStats player1, FilteredPlayerStats player2, int columnIndex)
        {
            // Starts at EQUAL, so each case's first comparison always runs and later ones only
            // break ties.
            int result = 0;
            bool retVal = false;

            switch ((ColumnName)columnIndex)
            {
                case ColumnName.TRIES:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.Tries, player2.Tries);                        
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.CONS:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.SuccessfulConversions, player2.SuccessfulConversions);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.DG:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.SuccessfulDropGoals, player2.SuccessfulDropGoals);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.GK:
                    if (result == EQUAL)
                    {
                        // Players without goal kicks hold -1, so they sort below every player with
                        // a real percentage.
                        result = SortingResult(player1.GoalKickPercentage, player2.GoalKickPercentage);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.NO:
                case ColumnName.POS:
                    // Position ids are compared only when both players have a position; otherwise
                    // the name decides.
                    if (result == EQUAL && player1.Position != null)
                    {
                        if (player2.Position != null)
                        {
                            result = SortingResult(player1.Position.id, player2.Position.id);
                        }                        
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.PENS:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.SuccessfulPenaltyKicks, player2.SuccessfulPenaltyKicks);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.PLAYER:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.PTS:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.Points, player2.Points);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.RC:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.RedCards, player2.RedCards);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                case ColumnName.YC:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.YellowCards, player2.YellowCards);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.GetName(), player2.GetName());
                    }
                    break;
                default:
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.Points, player2.Points);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.Tries, player2.Tries);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.SuccessfulConversions, player2.SuccessfulConversions);
                    }
                    if (result == EQUAL)
                    {
                        result = SortingResult(player1.SuccessfulDropGoals, player2.SuccessfulDropGoals);
                    }
                    break;
            }
            
            if (columnSortingAsc == false && result == GREATER)
            {
                retVal = true;
            }
            else if (columnSortingAsc && result == SMALLER)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Returns SMALLER, EQUAL or GREATER as team1Value is below, equal to or above team2Value.
        /// </summary>
        private int SortingResult(int team1Value, int team2Value)
        {
            int result = GREATER;
            if (team1Value < team2Value)
            {
                result = SMALLER;
            }
            else if (team1Value == team2Value)
            {
                result = EQUAL;
            }

            return result;
        }

        private int SortingResult(float team1Value, float team2Value)
        {
            int result = GREATER;
            if (team1Value < team2Value)
            {
                result = SMALLER;
            }
            else if (team1Value == team2Value)
            {
                result = EQUAL;
            }

            return result;
        }

        /// <summary>
        /// Maps a positive string.Compare result, where the first name sorts after the second, to
        /// SMALLER, and a negative one to GREATER; e.g. "Brown" against "Adams" gives SMALLER. So
        /// with columnSortingAsc false names end up Z to A, and with true A to Z.
        /// </summary>
        private int SortingResult(string team1Value, string team2Value)
        {
            int result = GREATER;
            if (string.Compare(team1Value, team2Value) > 0)
            {
                result = SMALLER;
            }
            else if (string.Compare(team1Value, team2Value) == 0)
            {
                result = EQUAL;
            }

            return result;
        }
        #endregion

        #region Implementatation

        /// <summary>
        /// Runs the hold-delay countdown that OnDPAD starts; while input is already accepted it
        /// does nothing.
        /// </summary>
        public void Update()
        {
            float deltaTime = Time.deltaTime;

            if( isReadyForInput == false ) {
                // Count down the time since the last accepted directional input.
                inputScrollTimer -= deltaTime;

                // Once the timer runs out, accept directional input again.
                if( inputScrollTimer < 0.0f ) {
                    isReadyForInput = true;
                }
            }
        }
        #endregion
        /// <summary>
        /// Sets the logo to the images.
        /// </summary>
        /// <param name="assetName">Team asset name used to retrieve images from manager.</param>
        public void SetLogo(string assetName)
        {
            // Loads the same team asset into every logo texture as a left flag; OnDestroy unloads
            // them.
            for( int index = 0; index < TeamLogos.Length; index++ )
            {
                WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(TeamLogos[index], assetName, LogoLoaderAction.LogoType.LeftFlag);
            }
        }
    }
}
