/*
 * One row of the player stats table. Every setter writes the same text to a plain label and its
 * highlight twin, so both copies always match. PlayerStatsViewController fills rows through these
 * setters and hides unused rows with SetEnabled.
 */
using UnityEngine;

using PELRILOR.Rugby;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollablePlayerStatsItem : MonoBehaviour
	{
        #region Labels

        public UILabel Number;
        public UILabel Position;
        public UILabel PlayerName;
        public UILabel Tries;
        public UILabel Conversions;
        public UILabel Pens;
        public UILabel GoalKick;
        public UILabel DropGoals;
        public UILabel Points;
        public UILabel YellowCards;
        public UILabel RedCards;

        /// <summary>
        /// Highlight copies of the labels above; each setter keeps them in step with their plain
        /// labels.
        /// </summary>
        public UILabel NumberHighlight;
        public UILabel PositionHighlight;
        public UILabel PlayerNameHighlight;
        public UILabel TriesHighlight;
        public UILabel ConversionsHighlight;
        public UILabel PensHighlight;
        public UILabel GoalKickHighlight;
        public UILabel DropGoalsHighlight;
        public UILabel PointsHighlight;
        public UILabel YellowCardsHighlight;
        public UILabel RedCardsHighlight;

        /// <summary>
        /// Tinted by SetPosition with the position's colour.
        /// </summary>
        public UISprite PositionColor;
        #endregion

        #region Set Values

        public void SetNumber( string value )
        {
            Number.text = value;
            NumberHighlight.text = value;
        }

        /// <summary>
        /// Shows the short name and scales the position's 0–255 channels to 0–1, e.g. 255, 128, 0
        /// becomes 1, about 0.5, 0. Alpha stays at 1.
        /// </summary>
        public void SetPosition( Position value )
        {
            Position.text = value.shortname;
            PositionHighlight.text = value.shortname;
            PositionColor.color = new Color( value.red/255.0f, value.green/255.0f, value.blue/255.0f );
        }

        public void SetPlayerName( string value )
        {
            PlayerName.text = value;
            PlayerNameHighlight.text = value;
        }

        public void SetTries( string value )
        {
            Tries.text = value;
            TriesHighlight.text = value;
        }

        public void SetConversions( string value )
        {
            Conversions.text = value;
            ConversionsHighlight.text = value;
        }

        public void SetPens( string value )
        {
            Pens.text = value;
            PensHighlight.text = value;
        }

        public void SetGoalKick( string value )
        {
            GoalKick.text = value;
            GoalKickHighlight.text = value;
        }

        public void SetDropGoals( string value )
        {
            DropGoals.text = value;
            DropGoalsHighlight.text = value;
        }

        public void SetPoints( string value )
        {
            Points.text = value;
            PointsHighlight.text = value;
        }

        public void SetYellowCards( string value )
        {
            YellowCards.text = value;
            YellowCardsHighlight.text = value;
        }

        public void SetRedCards( string value )
        {
            RedCards.text = value;
            RedCardsHighlight.text = value;
        }

        public void SetEnabled( bool enabled )
        {
            // Activates or deactivates the whole row object through NGUITools; the controller
            // hides rows past the end of the list.
            NGUITools.SetActive( gameObject, enabled );
        }
		#endregion
	}
}
