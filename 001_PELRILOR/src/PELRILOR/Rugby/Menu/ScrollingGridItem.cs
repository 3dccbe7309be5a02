/*
 * Holds the state of one grid button: team name, rating, logo, ID and whether the slot is shown.
 * Setters push each value to its label when that label is assigned. The grid reads GetEnabled to
 * keep the cursor off hidden slots, and uses the Button component's InFocus and IsDisabled flags
 * for highlight and selection state.
 */
using UnityEngine;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollingGridItem : MonoBehaviour
    {

        public UISprite smallTeamLogo;
        public UIPanel ButtonContent;

        public UILabel NameOn;

        public UILabel OverallOn;
        public UILabel OverallLabelOn;

        public UISprite Background;

        public UISprite UserIcon;

        private const int DEPTH = 2;

        private int itemID;
        private int teamOverall;
        private string teamName;
        private bool enableGridItem = true;

        /// <summary>
        /// Caches the rating and writes it to the overall label if one is assigned.
        /// </summary>
        public int TeamOverall
        {
            get
            {
                return teamOverall;
            }
            set
            {
                teamOverall = value;
                if ( OverallOn != null )
                {
                    OverallOn.text = teamOverall.ToString( );
                }
            }
        }

        /// <summary>
        /// Only switches the logo when the current atlas contains a sprite of that name; otherwise
        /// the old sprite stays.
        /// </summary>
        public string AssetName
        {
            set
			{
				if( smallTeamLogo.atlas.GetListOfSprites().Contains( value ) ) 
				{
					smallTeamLogo.spriteName = value;
				}
			}
        }
		
		public UIAtlas GetLogoAtlas()
		{
			return smallTeamLogo.atlas;
		}
		
		public void SetLogoAtlas( UIAtlas newAtlas )
		{
			smallTeamLogo.atlas = newAtlas;
		}

        public string TeamName
        {
            get
            {
                return teamName;
            }
            set
            {
                teamName = value;
                if ( NameOn != null )
                {
                    NameOn.text = teamName;
                }
            }
        }

        public int ID
        {
            get { return itemID; }
            set { itemID = value; }
        }

        /// <summary>
        /// Highlight is the Button component's focus flag, which the grid's GetCurrentTeam and
        /// GetCurrentlySelectedGridItem read.
        /// </summary>
        public void OnHover( bool hover )
        {
            Button temp = GetComponent<Button>( );
            temp.InFocus = hover;
        }

        /// <summary>
        /// Position comes from the local transform and size from the background sprite.
        /// </summary>
        public Rect GetSize( )
        {
            return new Rect( transform.localPosition.x, transform.localPosition.y, Background.width, Background.height );
        }

        /// <summary>
        /// Hiding clears focus and the disabled flag first, so a hidden slot never keeps a stale
        /// highlight or greyed state. The cached flag is what the grid checks before moving the
        /// cursor.
        /// </summary>
        public void SetEnabled( bool enabled )
        {
            if ( !enabled )
            {
                Button temp = GetComponent<Button>( );
                temp.InFocus = false;
                temp.IsDisabled = false;
            }
            enableGridItem = enabled;
            gameObject.SetActive( enabled );

        }

        public bool GetEnabled( )
        {
            return enableGridItem;
        }
    }
}
