/*
 * Keeps a vertical column of cloned list items in step with a PoolUIData. Clones are matched to
 * teams by instance ID. A change to the data only sets mDoesUINeedUpdate, and Update then calls
 * UpdateUI, which destroys clones for removed teams, inserts clones for new ones at their list
 * position, and lays everything out. Each item sits at the scroll offset minus its index times the
 * panel height. Scroll moves the pool cursor and nudges that offset by one panel height when the
 * current item leaves the panel's clip region. The slider node tracks the cursor as a fraction of
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollingList : MonoBehaviour
    {
        public ScrollingListItem ListItem;
        /// <summary>
        /// Spacing added to each item's base image height to give the row pitch.
        /// </summary>
        public Vector3 mItemOffset = new Vector3( 0.0f, 10.0f, 0.0f );

        public UISprite SliderBar;
        public UISprite SliderNode;

        public UISprite GreyOut;
        public UISprite TitleBar;

        /// <summary>
        /// Starts true so the first Update builds the list.
        /// </summary>
        private bool mDoesUINeedUpdate = true;

        private const int LIST_ITEM_HEIGHT = 10;
        private const float AXIS_THRESHOLD = 0.2f;

        /// <summary>
        /// Vertical offset applied to the whole column. Scroll changes it by whole row heights.
        /// </summary>
        private Vector3 mScrollOffSet;
        private float mPercentage;
        /// <summary>
        /// Row pitch in local units, set in Start. Example: a 40-high base image plus a 10 offset
        /// gives 50.
        /// </summary>
        private float mPanelHeight;
        private int mNumberOfTeamsPerPool;
        private bool mIsActive;

        private List<ScrollingListItem> mPoolButtons = new List<ScrollingListItem>( );
        private PoolUIData mPoolData;

        public enum ClippingResult
        {
            InsideClippingArea = 0,
            BelowClippingArea,
            AboveClippingArea,
            Error
        }

        // Clean up
        public void OnDestroy()
        {
            foreach ( ScrollingListItem item in mPoolButtons )
	        {
                Destroy( item.gameObject );
	        }

            mPoolButtons.Clear( );
            mPoolData = null;
        }

        public bool UINeedsUpdate
        {
            get { return mDoesUINeedUpdate; }
            set { mDoesUINeedUpdate = value; }
        }

        public PoolUIData PoolData
        {
            get { return mPoolData; }
            set { mPoolData = value; }
        }

        public void Start()
        {
            mPanelHeight = ( ListItem.baseImage.height + mItemOffset.y );
        }

        public void Update()
        {
            if ( mDoesUINeedUpdate == true )
            {
                UpdateUI( );
                mDoesUINeedUpdate = false;
            }
        }

        /// <summary>
        /// The grey overlay shows while the list is inactive, and UpdateHighlight only highlights
        /// the cursor row while the list is active.
        /// </summary>
        public void SetActive( bool isActive )
        {
            mIsActive = isActive;
            if ( GreyOut != null )
            {
                GreyOut.enabled = !isActive;
            }

            mDoesUINeedUpdate = true;
        }

        public int GetCurrentTeamIndex()
        {
            return mPoolData.Index;
        }

        public void SetCurrentTeamIndex( int index )
        {
            mPoolData.Index = index;     
        }

        public TeamUIData GetCurrentTeam()
        {
            return mPoolData.GetCurrentTeam();
        }

        public TeamUIData GetTeam( int index )
        {
            return mPoolData.GetTeam( index );
        }

        public void RemoveItem( int index )
        {
            mPoolData.RemoveTeam( index );
            mDoesUINeedUpdate = true;
        }

        public void AddItem( TeamUIData newData )
        {
            mPoolData.AddTeam( newData );
            mDoesUINeedUpdate = true;
        }

        public void AddItem( TeamUIData newData, int index )
        {
            mPoolData.AddTeam( newData, index );
            mDoesUINeedUpdate = true;
        }

        /// <summary>
        /// Lays rows out top down. Example: offset y 0 and pitch 50 put index 3 at y = -150.
        /// </summary>
        private void RepositionItem( int index )
        {
            float yOffSet;

            yOffSet = mScrollOffSet.y;

            for ( int i = 0; i < index; ++i )
            {
                yOffSet -= mPanelHeight;
            }

            mPoolButtons[ index ].transform.localPosition = new Vector3( 0.0f, yOffSet, 0.0f );
        }

        private void RepositionAllItems()
        {
            for ( int i = 0; i < mPoolButtons.Count; ++i )
            {
                RepositionItem( i );
            }
        }

        /// <summary>
        /// The cursor row is highlighted only when mIsActive is true.
        /// </summary>
        private void UpdateHighlight( )
        {
            bool isFocused = true;

            int index = 0;
            foreach ( ScrollingListItem item in mPoolButtons )
            {
                item.OnHover( ( index == mPoolData.Index && mIsActive == isFocused ) );
                index++;
            }
        }

        public void RemoveItem()
        {
            mPoolData.RemoveTeam( );
            mDoesUINeedUpdate = true;
        }

        private void MoveItemsUp()
        {
            mScrollOffSet += new Vector3( 0.0f, mPanelHeight, 0.0f );
            RepositionAllItems( );
        }

        private void MoveItemsDown()
        {
            mScrollOffSet -= new Vector3( 0.0f, mPanelHeight, 0.0f );
            RepositionAllItems( );
        }

        /// <summary>
        /// Down (y below -0.2) advances the pool cursor and up moves it back. The clip check runs
        /// against positions from the last layout, before the new offset is applied on the next
        /// UpdateUI. The offset only changes when that item sits outside the clip region.
        /// </summary>
        public void Scroll( float x, float y )
        {
            bool returnVal = false;
            if ( y < -AXIS_THRESHOLD )
            {
                returnVal = mPoolData.NextTeam( );

                if ( IsItemInClipRange( ) == ClippingResult.BelowClippingArea )
                {
                    mScrollOffSet += new Vector3( 0.0f, mPanelHeight, 0.0f );
                }
            }
            else if ( y > AXIS_THRESHOLD )
            {
                returnVal = mPoolData.PreviousTeam( );

                if ( IsItemInClipRange( ) == ClippingResult.AboveClippingArea )
                {
                    mScrollOffSet -= new Vector3( 0.0f, mPanelHeight, 0.0f );
                }
            }

            if ( returnVal )
            {
                mDoesUINeedUpdate = true;
            }
        }

        /// <summary>
        /// The fraction is cursor index over last index. Example: index 2 of 5 items gives 0.5, and
        /// the node then sits at -0.5 times the bar height minus the node height. Empty and
        /// single-item lists give 0.
        /// </summary>
        private void UpdateScrollBar( )
        {
            if ( mPoolButtons.Count <= 0 )
            {
                mPercentage = 0.0f;
            }
            else if ( mPoolButtons.Count - 1 > 0 )
            {
                mPercentage = mPoolData.Index / (float)( mPoolButtons.Count - 1 );
            }
            else
            {
                mPercentage = 0;
            }

            if ( SliderBar != null && SliderNode != null )
            {
                float maxPosition = SliderBar.height - SliderNode.height;
                if ( maxPosition == float.NaN ) { maxPosition = 0.0f; }
                if ( mPercentage == float.NaN ) { mPercentage = 0.0f; }

                if ( SliderNode != null )
                {
                    SliderNode.transform.localPosition = new Vector3( SliderNode.transform.localPosition.x, -mPercentage * maxPosition, SliderNode.transform.localPosition.z );
                }
            }
        }

        /// <summary>
        /// Builds a fresh pool of teamsPerPool random unused teams. If the data is missing, the
        /// count from the previous call is reused. A missing manager leaves the pool empty.
        /// </summary>
        public void PopulateWithRandomTeams()
        {
            mPoolData = new PoolUIData();

            CompetitionDataManager dataManager = CompetitionDataManager.GetInstance();

			if ( dataManager != null )
			{
				CompetitionData data = dataManager.GetData();
				if( data != null ) 
				{
                	mNumberOfTeamsPerPool = data.teamsPerPool;
				}

                for ( int i = 0; i < mNumberOfTeamsPerPool; ++i )
                {
                    mPoolData.AddTeam( new TeamUIData( dataManager.GetRandomUnusedTeam() ) );
                }
			}

            LoadFromPoolData(mPoolData);

        }

        /// <summary>
        /// Resolves each team ID through the manager in order. Without a manager the pool stays
        /// empty.
        /// </summary>
        public void PopulateWithTeams( PoolData data )
        {
            mPoolData = new PoolUIData( );

            CompetitionDataManager manager = CompetitionDataManager.GetInstance( );

            if ( manager != null )
            {
                for ( int i = 0; i < data.TeamIDs.Count; ++i )
                {
                    mPoolData.AddTeam( new TeamUIData( manager.GetTeam( data.TeamIDs[ i ] ) ) );
                }
            }

            LoadFromPoolData( mPoolData );
        }


        private ClippingResult IsItemInClipRange()
        {
            return IsItemInClipRange( mPoolData.Index );
        }

        /// <summary>
        /// First clamps the pool cursor to the item range; with no items this leaves Index at -1.
        /// Error means no items, an index past the end, or a missing panel. Below uses the item's
        /// depth plus twice its image height against the clip height w. Example: y -150 and height
        /// 40 give 230, which is below a 200 clip.
        /// </summary>
        private ClippingResult IsItemInClipRange(int index)
        {
            if ( mPoolData.Index < 0 )
            {
                mPoolData.Index = 0;
            }

            if ( mPoolData.Index > mPoolButtons.Count - 1 )
            {
                mPoolData.Index = mPoolButtons.Count - 1;
            }

            if ( mPoolButtons.Count == 0 || index >= mPoolButtons.Count ) { return ClippingResult.Error; }

            ScrollingListItem item = mPoolButtons[ index ];

            UIPanel panel = transform.GetComponent<UIPanel>( );

            if ( panel == null || item == null ) { return ClippingResult.Error; }

            Vector4 clippingRange = panel.finalClipRegion;

            float localAbsoluteTop = -item.transform.localPosition.y + 2 * item.baseImage.height;
            
            if( localAbsoluteTop > clippingRange.w )
            {
                return ClippingResult.BelowClippingArea;
            }
            
            if( item.transform.localPosition.y > 0.0f )
            {
                return ClippingResult.AboveClippingArea;
            }
            
            return ClippingResult.InsideClippingArea;
        }


        public void CheckCursorInBounds()
        {
            if ( mPoolData != null )
            {
                mPoolData.KeepIndexInBounds( );
                mDoesUINeedUpdate = true;
            }
        }

        /// <summary>
        /// Destroys every clone and drops the data, so the next UpdateUI recreates all items.
        /// </summary>
        public void ClearList()
        {
            mPoolData = null;
            foreach ( ScrollingListItem button in mPoolButtons )
            {
                Destroy( button.gameObject );
            }

            mPoolButtons.Clear();
        }

        /// <summary>
        /// Clears old clones before taking the new data, so no item from a previous pool survives.
        /// </summary>
        public void LoadFromPoolData( PoolUIData data )
        {
            ClearList();
            mPoolData = data;

            mDoesUINeedUpdate = true;
        }

        /// <summary>
        /// Inserting each new clone at its team's index keeps mPoolButtons in the same order as the
        /// team list. UpdateUserIcons and the highlight rely on that order. New clones are parented
        /// with unit scale before being placed.
        /// </summary>
        public void UpdateUI( )
        {
            List<ScrollingListItem> toRemove = new List<ScrollingListItem>( );

            // Resolve if item was removed
            foreach ( ScrollingListItem item in mPoolButtons )
            {
                bool found = false;
                foreach ( TeamUIData team in mPoolData.GetTeamList( ) )
                {
                    if ( item.InstanceID == team.mInstanceID )
                    {
                        found = true;
                    }
                }
                if ( !found )
                {
                    toRemove.Add( item );
                }
            }

            foreach ( ScrollingListItem item in toRemove )
            {
                Destroy( item.gameObject );
                mPoolButtons.Remove( item );
            }

            int index = 0;
            // Resolve if item was added
            
            foreach ( TeamUIData team in mPoolData.GetTeamList( ) )
            {
                bool found = false;
                foreach ( ScrollingListItem item in mPoolButtons )
                {
                    if ( item.InstanceID == team.mInstanceID )
                    {
                        found = true;
                    }
                }

                if ( !found )
                {
                    ScrollingListItem newItem = Instantiate( ListItem ) as ScrollingListItem;
                    newItem.InstanceID = team.mInstanceID;
                    newItem.Text = team.GetTeamName();
                    newItem.Rating = team.GetRating();
                    newItem.transform.position = Vector3.zero;
                    newItem.transform.parent = transform;
                    newItem.transform.localScale = Vector3.one;
                    mPoolButtons.Insert( index, newItem );
                    RepositionItem( index );
                }
                index++;
            }

            RepositionAllItems( );
            UpdateHighlight();

            UpdateScrollBar();

            UpdateUserIcons();

            
        }

        public void ToggleUserPlayer()
        {
            mPoolData.ToggleUserPlayer( mPoolData.Index );
        }

        public void ToggleUserPlayer( int index )
        {
            mPoolData.ToggleUserPlayer( index );
            mDoesUINeedUpdate = true;
        }

        /// <summary>
        /// Pairs teams and buttons by position, which holds only after the reconciliation in
        /// UpdateUI.
        /// </summary>
        private void UpdateUserIcons()
        {
            int i = 0;
            foreach ( TeamUIData team in mPoolData.GetTeamList( ) )
            {
                mPoolButtons[ i ].SetPlayer( team.mIsUserTeam );
                i++;
            }
        }

        /// <summary>
        /// Copies the team IDs in list order into a new PoolData.
        /// </summary>
        public PoolData GetPoolData()
        {
            PoolData data = new PoolData();
            foreach ( TeamUIData team in mPoolData.GetTeamList() )
            {
                data.AddTeam( team.GetTeamID() );
            }

            return data;
        }
    }
}
