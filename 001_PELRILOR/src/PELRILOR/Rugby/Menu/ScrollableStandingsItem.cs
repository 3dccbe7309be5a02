/*
 * Fills one row of a standings table: position, team name, logos and ten stat columns, each with a
 * normal label and a highlight label that always get the same text. Awake puts the column labels
 * into two arrays in the same order as eColumns, so an enum value cast to int indexes both arrays.
 * HideColumns turns columns off and slides the columns to their left one slot to the right, so the
 * hidden column leaves no gap. Rows are turned on or off as a whole by SetEnabled.
 */
using UnityEngine;


namespace PELRILOR.Rugby.Menu
{
	public class ScrollableStandingsItem : MonoBehaviour 
	{
		private const float ONE_HUNDRED_PERCENT = 100.0f;

        /// <summary>
        /// The order of these values must match the arrays built in Awake, because SetColumn and
        /// HideColumns use the int value as an array index.
        /// </summary>
        public enum eColumns { GamesPlayed, Wins, Draws, Losses, GoalsFor, GoalsAgainst, Differential, TieBonusPoins, LBonusPoints, Points };

		#region data

		public UILabel Position;
		
		public UILabel TeamName;
		
		public UILabel GamePlayed;

		public UILabel Wins;

		public UILabel Draws;

		public UILabel Losses;

		public UILabel GoalsFor;

		public UILabel GoalsAgainst;

		public UILabel Differencial;

		public UILabel TieBonusPoints;
		
		public UILabel LBonusPoints;

		public UILabel Points;

		public UILabel PositionHighlight;
		
		public UILabel TeamNameHighlight;
		
		public UILabel GamePlayedHighlight;
		
		public UILabel WinsHighlight;
		
		public UILabel DrawsHighlight;
		
		public UILabel LossesHighlight;
		
		public UILabel GoalsForHighlight;
		
		public UILabel GoalsAgainstHighlight;
		
		public UILabel DifferencialHighlight;
		
		public UILabel TieBonusPointsHighlight;
		
		public UILabel LBonusPointsHighlight;
		
		public UILabel PointsHighlight;

		public UISprite[] TeamLogos;

        private System.Collections.Generic.List<eColumns> ColumnOrder = new System.Collections.Generic.List<eColumns> { eColumns.GamesPlayed, eColumns.Wins, eColumns.Draws, eColumns.Losses,
                                                                                eColumns.GoalsFor, eColumns.GoalsAgainst, eColumns.Differential, eColumns.TieBonusPoins, 
                                                                                eColumns.LBonusPoints, eColumns.Points };

        /// <summary>
        /// Filled in Awake, so HideColumns and every column setter need Awake to have run first.
        /// </summary>
        private UILabel[] Columns, ColumnHighlights;

        #endregion data

        #region method

        private void Awake()
        {
            Columns = new UILabel[] { GamePlayed, Wins, Draws, Losses, GoalsFor, GoalsAgainst, Differencial, TieBonusPoints, LBonusPoints, Points };
            ColumnHighlights = new UILabel[] { GamePlayedHighlight, WinsHighlight, DrawsHighlight, LossesHighlight, GoalsForHighlight, GoalsAgainstHighlight, DifferencialHighlight, TieBonusPointsHighlight, LBonusPointsHighlight, PointsHighlight };
        }

        /// <summary>
        /// Each hidden column is deactivated, then columns 0 up to that index each take the
        /// position of the column to their right. For example, hiding TieBonusPoins (7) moves
        /// columns 0..7 one slot right, and then hiding LBonusPoints (8) moves columns 0..8 one
        /// more slot, so the visible ones close up against Points. Hiding column 0 moves nothing. A
        /// repeated entry shifts the columns again.
        /// </summary>
        public void HideColumns( eColumns[] columnEnums )
        {
            foreach (eColumns columnIdx in columnEnums)
            {
                int IntColumnIdx = (int)columnIdx;

                Columns[IntColumnIdx].gameObject.SetActive( false );
                ColumnHighlights[IntColumnIdx].gameObject.SetActive( false );

                if (IntColumnIdx > 0)
                {
                    // The cap at Length - 2 keeps RepositionColumn from reading past the last
                    // column, because it reads index + 1.
                    RepositionColumn(0, Mathf.Min(IntColumnIdx, Columns.Length - 2));
                }
            }

        }

        /// <summary>
        /// Works recursively from columnIdx to columnMax. Each step copies the next column's
        /// current position, and because it runs left to right, each column takes a position its
        /// right neighbour has not yet changed in this pass.
        /// </summary>
        private void RepositionColumn( int columnIdx, int columnMax )
        {
            Columns[columnIdx].transform.localPosition = Columns[columnIdx + 1].transform.localPosition;
            ColumnHighlights[columnIdx].transform.localPosition = ColumnHighlights[columnIdx + 1].transform.localPosition;

            if (columnIdx < columnMax)
            {
                RepositionColumn(columnIdx + 1, columnMax);
            }
        }

        public void SetPosition( string value )
        {
            Position.text = value;
            PositionHighlight.text = value;
        }

        public void SetTeamName( string value )
        {
            TeamName.text = value;
            TeamNameHighlight.text = value;
        }

        /// <summary>
        /// Every sprite in TeamLogos gets the same asset. The ref argument lets the loader replace
        /// the array entry itself.
        /// </summary>
        public void SetTeamLogo( string assetName )
        {
            for(int i = 0; i < TeamLogos.Length; ++i)
            {
                WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref TeamLogos[i], assetName);
            }
        }

        /// <summary>
        /// Writes the same text to the normal and highlight label, so the row reads the same
        /// whether or not it is focused.
        /// </summary>
        private void SetColumn( eColumns columnEnum, string value )
        {
            Columns[(int)columnEnum].text = value;
            ColumnHighlights[(int)columnEnum].text = value;
        }

        public void SetGamePlayed(string value)
        {
            SetColumn(eColumns.GamesPlayed, value);
        }

        public void SetWins( string value )
        {
            SetColumn(eColumns.Wins, value);
        }
        
        public void SetDraws( string value )
        {
            SetColumn(eColumns.Draws, value);
        }
        
        public void SetLosses( string value )
        {
            SetColumn(eColumns.Losses, value);
        }
        
        public void SetGoalsFor( string value )
        {
            SetColumn(eColumns.GoalsFor, value);
        }
        
        public void SetGoalsAgainst( string value )
        {
            SetColumn(eColumns.GoalsAgainst, value);
        }
        
        public void SetDifferencial( string value )
        {
            SetColumn(eColumns.Differential, value);
        }
        
        public void SetTieBonusPoints( string value )
        {
            SetColumn(eColumns.TieBonusPoins, value);
        }
        
        public void SetLBonusPoints( string value )
        {
            SetColumn(eColumns.LBonusPoints, value);
        }
        
        public void SetPoints( string value )
        {
            SetColumn(eColumns.Points, value);
        }

		/// <summary>
		/// Turns the row's whole GameObject on or off through NGUITools rather than just hiding its
		/// labels.
		/// </summary>
		public void SetEnabled( bool enabled )
		{
			NGUITools.SetActive(gameObject, enabled);
		}

        #endregion method
    }
}
