/*
 * Fills one row of match results in NGUI. Text setters copy strings into labels, the logo setters
 * load sprites by asset name through the overlay stack's logo loader, and SetEnabled shows or
 * hides all parts of the row together.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class MatchResultsData : MonoBehaviour
    {
        private const float ONE_HUNDRED_PERCENT = 100.0f;

        public UILabel HomeTeam;
        public UILabel AwayTeam;
        public UILabel Result;
        public UISprite HomeLogo;
        public UISprite AwayLogo;
        public UILabel Date;
        public UILabel Pool;

        public void SetResult(string result)
        {
            Result.text = result;
        }

        public void SetHomeTeam(string home)
        {
            HomeTeam.text = home;
        }

        public void SetAwayTeam(string away)
        {
            AwayTeam.text = away;
        }

        /// <summary>
        /// A null or empty asset name leaves the current sprite unchanged instead of loading
        /// anything.
        /// </summary>
        public void SetHomeLogo( string assetName )
        {
            if( !string.IsNullOrEmpty(assetName) )
            {
                WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref HomeLogo, assetName );
            }
        }

        public void SetAwayLogo(string assetName)
        {
            if( !string.IsNullOrEmpty(assetName) )
            {
                WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref AwayLogo, assetName );
            }
        }

        /// <summary>
        /// Sets both the text and its colour, so each call overwrites the colour from the previous
        /// one.
        /// </summary>
        public void SetPool(string text, Color color)
        {
            Pool.text = text;
            Pool.color = color;
        }

        public void SetDate(string text)
        {
            Date.text = text;
        }
        
        /// <summary>
        /// Toggles all seven labels and sprites together; each field must be assigned, since every
        /// one is dereferenced.
        /// </summary>
        public void SetEnabled( bool enabled )
        {
            NGUITools.SetActive( HomeTeam.gameObject, enabled );
            NGUITools.SetActive( AwayTeam.gameObject, enabled );
            NGUITools.SetActive( Result.gameObject, enabled );
            NGUITools.SetActive( HomeLogo.gameObject, enabled );
            NGUITools.SetActive( AwayLogo.gameObject, enabled );
            NGUITools.SetActive( Pool.gameObject, enabled );
            NGUITools.SetActive( Date.gameObject, enabled );
        }
    }
}
