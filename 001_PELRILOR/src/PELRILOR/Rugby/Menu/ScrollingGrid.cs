/*
 * Shows a fixed set of team buttons as a grid of 3 rows and 5 columns over a longer team list, and
 * lets a controller stick move a cursor through it and page it sideways. Buttons are filled in
 * column-major order: a button's slot index divided by 3 gives its column and the remainder gives
 * its row. Its team is at slot + scrollCountX * 3 in the list, so each sideways scroll shifts the
 * view by one column. Cursor moves write poolData.Index straight away, but scrolls and data
 * changes only set doesUINeedUpdate, and Update rebuilds the buttons on the next frame. Teams
 * already placed in a competition pool are collected in Awake, and their buttons are shown as
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollingGrid : MonoBehaviour
    {
        /// <summary>
        /// Grid slots in column-major order. Slot i shows the team at i + scrollCountX * 3 in the
        /// team list.
        /// </summary>
        public ScrollingGridItem[] TeamButtons;
        private const float AXIS_THRESHOLD = 0.2f;
        private const float LEFT = -1.0f;
        private const float RIGHT = 1.0f;
        /// <summary>
        /// IDs of teams already placed in any competition pool, gathered once in Awake. UpdateUI
        /// disables their buttons and isCurrentTeamEnabled reports false for them.
        /// </summary>
        private List<int> alreadySelectedTeamIDs = new List<int>( );
        /// <summary>
        /// Slot indices whose buttons UpdateUI marked disabled, cleared at the start of each
        /// UpdateUI pass.
        /// </summary>
        private List<int> disabledButtons = new List<int>( );

        /// <summary>
        /// x is the number of visible columns and y the number of rows. Every index sum casts y to
        /// int, so a step of one column is 3 list entries.
        /// </summary>
        private Vector2 gridSize = new Vector2(5, 3);
        private PoolUIData poolData = new PoolUIData( );
        /// <summary>
        /// Copy of the pool's team list taken in the last UpdateUI. GetCurrentTeam and
        /// MoveItemsRight read this copy, not the live pool.
        /// </summary>
        private List<TeamUIData> teamList = new List<TeamUIData>( );
        private bool doesUINeedUpdate = false;

        public System.Action<float> ScrollCallback = null;
        /// <summary>
        /// Number of columns the view has scrolled right, starting from the first team.
        /// </summary>
        private int scrollCountX = 0;

        /// <summary>
        /// Walks every team in every pool of the competition data and records its ID. A missing
        /// manager, data or pool list leaves the set empty, so no button is disabled.
        /// </summary>
        public void Awake( )
        {
            CompetitionDataManager dataManager = CompetitionDataManager.GetInstance( );
            if ( dataManager != null )
            {
                CompetitionData data = dataManager.GetData( );
                if ( data != null && data.pools != null )
                {
                    for ( int i = 0; i < data.pools.Count; ++i )
                    {
                        for ( int j = 0; j < data.pools[i].Count; ++j )
                        {
                            alreadySelectedTeamIDs.Add( data.pools[i][j].GetTeamID( ) );
                        }
                    }
                }
            }
        }


        public PoolUIData PoolData
        {
            get { return poolData; }
            set { poolData = value; }
        }

        /// <summary>
        /// Applies a pending rebuild once per frame, so several changes in one frame cause only one
        /// UpdateUI call.
        /// </summary>
        public void Update( )
        {
            if ( doesUINeedUpdate == true )
            {
                UpdateUI( );
                doesUINeedUpdate = false;
            }
        }


        public void RefreshData()
        {
            doesUINeedUpdate = true;
        }

        /// <summary>
        /// Prefers the button that has focus and falls back to the cursor index when none does.
        /// Example: slot 4 with scrollCountX 2 gives list entry 4 + 2 * 3 = 10.
        /// </summary>
        public TeamUIData GetCurrentTeam( )
        {
            for ( int i = 0; i < TeamButtons.Length; ++i )
            {
                if ( TeamButtons[ i ].GetComponent<Button>( ).InFocus )
                {
                    return teamList[ i + scrollCountX * (int)gridSize.y ];
                }
            }

            return poolData.GetTeam( poolData.Index + scrollCountX * (int)gridSize.y );
        }

        private void UpdateHighlight( )
        {
            for ( int i = 0; i < TeamButtons.Length; ++i )
            {
                TeamButtons[ i ].OnHover( i == poolData.Index );
            }
        }

        /// <summary>
        /// Invokes the callback even when the view is already at the first column. The return value
        /// reports whether the view actually shifted.
        /// </summary>
        private bool MoveItemsLeft( )
        {
            if ( ScrollCallback != null )
            {
                ScrollCallback( LEFT );
            }

            if ( scrollCountX > 0 )
            {
                scrollCountX--;
                doesUINeedUpdate = true;
                GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent( ) { SFXType = Audio.UiSfxManager.UIEventType.MenuDown } );
                return true;
            }
            return false;
        }

        /// <summary>
        /// The limit is count / 3 minus 4 columns. Example: with 20 teams the limit is 20 / 3 - 4 ≈
        /// 2.67, so the scroll can reach 3. After scrolling, a cursor that would point past the
        /// last team is pulled back onto it. Example: at scroll 3 with 20 teams the cursor slot
        /// becomes 20 - 1 - 9 = 10.
        /// </summary>
        private bool MoveItemsRight( )
        {
            if ( ScrollCallback != null )
            {
                ScrollCallback( RIGHT );
            }

            if ( scrollCountX < ( (float)poolData.GetTeamList( ).Count / gridSize.y ) - ( gridSize.x - 1 ) )
            {
                scrollCountX++;
                doesUINeedUpdate = true;

                int p = poolData.Index + scrollCountX * (int)gridSize.y;
                if ( p >= teamList.Count )
                {
                    poolData.Index = teamList.Count - 1 - scrollCountX * (int)gridSize.y;
                }

                GameEventManager.Instance.FireEvent( new GameEvents.UISFXEvent( ) { SFXType = Audio.UiSfxManager.UIEventType.MenuDown } );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whichever axis is larger wins, and values within ±0.2 are ignored. Moving left from the
        /// first column (index &lt; 3) pages the items, and any other left move shifts the cursor
        /// by one column.
        /// </summary>
        public void Scroll( float x, float y )
        {
            bool returnVal = false;
            if ( Mathf.Abs( y ) > Mathf.Abs( x ) )
            {
                if ( y < -AXIS_THRESHOLD )
                {
                    MoveIndexDown( );
                }
                else if ( y > AXIS_THRESHOLD )
                {
                    MoveIndexUp( );
                }
            }
            else if ( x < -AXIS_THRESHOLD )
            {
                if ( poolData.Index < gridSize.y )
                {
                    returnVal = MoveItemsLeft( );
                }
                else
                {
                    MoveIndexLeft( );
                }
            }
            else if ( x > AXIS_THRESHOLD )
            {
                returnVal = MoveIndexRight( );
            }

            if ( returnVal )
            {
                doesUINeedUpdate = true;
            }
        }

        /// <summary>
        /// Resets the scroll so a newly assigned pool always starts at its first column.
        /// </summary>
        public void PopulateGrid( PoolUIData data )
        {
            poolData = data;
            scrollCountX = 0;
            doesUINeedUpdate = true;
        }

        /// <summary>
        /// Moves up one row, but not past the top of the column (index % 3 == 0). A hidden target
        /// button blocks the move.
        /// </summary>
        private void MoveIndexUp( )
        {
            int temp = poolData.Index;
            if ( temp % (int)gridSize.y > 0 )
            {
                temp--;
                if ( TeamButtons[ temp ].GetEnabled( ) )
                {
                    poolData.Index = temp;
                    UpdateHighlight( );
                }
            }
        }

        /// <summary>
        /// Moves down one row, but not past row 2 of the column. A hidden target button blocks the
        /// move.
        /// </summary>
        private void MoveIndexDown( )
        {
            int temp = poolData.Index;
            if ( temp % (int)gridSize.y < (int)gridSize.y - 1 )
            {
                temp++;
                if ( TeamButtons[ temp ].GetEnabled( ) )
                {
                    poolData.Index = temp;
                    UpdateHighlight( );
                }
            }
        }

        /// <summary>
        /// Moves back one column (3 slots) unless the cursor is in column 0. The callback is
        /// invoked whether or not the cursor moved.
        /// </summary>
        private void MoveIndexLeft( )
        {
            int temp = poolData.Index;
            if ( temp / (int)gridSize.y > 0 )
            {
                temp -= (int)gridSize.y;

                if ( TeamButtons[ temp ].GetEnabled( ) )
                {
                    poolData.Index = temp;
                    UpdateHighlight( );
                }

            }

            if ( ScrollCallback != null )
            {
                ScrollCallback( LEFT );
            }
        }

        /// <summary>
        /// Below the last visible column, the cursor moves forward by 3 slots if that button is
        /// shown. In the last column it pages the items instead, and returns true whenever the
        /// current button is enabled, which makes Scroll flag a rebuild.
        /// </summary>
        private bool MoveIndexRight( )
        {
            int temp = poolData.Index;

            if ( temp < ( TeamButtons.Length - gridSize.y ) )
            {
                temp += (int)gridSize.y;

                if ( TeamButtons[ temp ].GetEnabled( ) )
                {
                    poolData.Index = temp;
                    UpdateHighlight( );
                }

            }
            else
            {
                if ( TeamButtons[ temp ].GetEnabled( ) )
                {
                    MoveItemsRight( );
                    return true;
                }
            }

            if ( ScrollCallback != null )
            {
                ScrollCallback( RIGHT );
            }

            return false;
        }

        /// <summary>
        /// Slots whose list entry is past the end or negative are hidden. Each visible slot gets
        /// its team's ID, name, rating, logo and user marker, and is disabled when its ID is in
        /// alreadySelectedTeamIDs. The ID is converted through decimal before the int cast.
        /// </summary>
        public void UpdateUI( )
        {
            disabledButtons.Clear( );
            teamList = poolData.GetTeamList( );
            int listIndex = 0;

            for ( int i = 0; i < TeamButtons.Length; ++i )
            {
                listIndex = i + scrollCountX * (int)gridSize.y;

                if ( listIndex >= teamList.Count || listIndex < 0 )
                {
                    TeamButtons[ i ].SetEnabled( false );
                    continue;
                }

                TeamButtons[ i ].SetEnabled( true );

                TeamButtons[ i ].ID = (int)System.Convert.ToDecimal( teamList[ listIndex ].mData.id );
                TeamButtons[ i ].TeamName = teamList[ listIndex ].GetTeamName( );
                TeamButtons[ i ].TeamOverall = teamList[ listIndex ].GetRating( );
				WidgetOverlayStack.GetInstance().LogoLoader.SetSprite( ref TeamButtons[i].smallTeamLogo, teamList[ listIndex ].GetAssetName( ) );
                TeamButtons[ i ].UserIcon.enabled = teamList[ listIndex ].mIsUserTeam;

                if ( alreadySelectedTeamIDs.Contains( TeamButtons[ i ].ID ) )
                {
                    TeamButtons[ i ].GetComponent<Button>( ).IsDisabled = true;
                    disabledButtons.Add( i );
                }
                else
                {
                    TeamButtons[ i ].GetComponent<Button>( ).IsDisabled = false;
                }

            }

        }

        /// <summary>
        /// Uses the cursor index plus the scroll offset and ignores button focus, unlike
        /// GetCurrentTeam.
        /// </summary>
        public int GetCurrentTeamID( )
        {
            return (int)System.Convert.ToDecimal( poolData.GetTeam( poolData.Index + scrollCountX * (int)gridSize.y ).mData.id );
        }

        
        public TeamData GetCurrentTeamData( )
        {
            return poolData.GetTeam( poolData.Index + scrollCountX * (int)gridSize.y ).mData;
        }

        public bool isCurrentTeamEnabled( )
        {
            return !alreadySelectedTeamIDs.Contains( GetCurrentTeamID( ) );
        }

        /// <summary>
        /// Returns the focused Button if one exists, or otherwise the widget at the cursor slot.
        /// </summary>
        public Widget GetCurrentlySelectedGridItem( )
        {
            for ( int i = 0; i < TeamButtons.Length; ++i )
            {
                Button b = TeamButtons[ i ].GetComponent<Button>( );
                if ( b.InFocus )
                {
                    return b;
                }
            }

            return TeamButtons[ poolData.Index ].GetComponent<Widget>( );
        }
    }
}
