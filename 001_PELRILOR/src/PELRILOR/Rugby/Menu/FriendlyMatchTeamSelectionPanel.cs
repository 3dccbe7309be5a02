/*
 * Writes the match set-up's team details into NGUI widgets for each side, and every setter skips a
 * widget that is not assigned. The kit colour toggles flip the team's UseAwayKitColors and then
 * repaint from GetTeamColor. SetLogo is a coroutine that runs the shared logo loader and does
 * nothing when no WidgetOverlayStack exists.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The two teams of the match set-up: names, rankings, kit colours and logos, with the arrows
    /// that show which side can change its team.
    /// </summary>
    public class FriendlyMatchTeamSelectionPanel : MonoBehaviour
    {
        public UILabel HomeTeamNameLabel;
        public UILabel AwayTeamNameLabel;
        public UILabel HomeTeamRankingLabel;
        public UILabel AwayTeamRankingLabel;
        public UISprite HomeKitColor;
        public UISprite AwayKitColor;
        public UITexture HomeLogo;
        public UITexture AwayLogo;
        public GameObject CategoryLogo;

        /// <summary>
        /// Left (previous team) and right (next team) arrow of each side.
        /// </summary>
        public GameObject HomeLeftArrow;
        public GameObject HomeRightArrow;
        public GameObject AwayLeftArrow;
        public GameObject AwayRightArrow;

        /// <summary>
        /// These properties are write-only: the panel keeps no copy of what it shows, so a caller
        /// sets a value again to change it.
        /// </summary>
        public string HomeTeamName
        {
            set { SetText(HomeTeamNameLabel, value); }
        }

        public string AwayTeamName
        {
            set { SetText(AwayTeamNameLabel, value); }
        }

        public int HomeTeamRanking
        {
            set { SetText(HomeTeamRankingLabel, value.ToString()); }
        }

        public int AwayTeamRanking
        {
            set { SetText(AwayTeamRankingLabel, value.ToString()); }
        }

        public Color HomeTeamKitColor
        {
            set { SetColor(HomeKitColor, value); }
        }

        public Color AwayTeamKitColor
        {
            set { SetColor(AwayKitColor, value); }
        }

        /// <summary>
        /// Sides other than HOME and AWAY change no arrows.
        /// </summary>
        public void ShowTeamSelectArrow(GameSettings.ControllerSettings side, bool show)
        {
            if (side == GameSettings.ControllerSettings.HOME)
            {
                NGUITools.SetActive(HomeLeftArrow, show);
                NGUITools.SetActive(HomeRightArrow, show);
            }
            else if (side == GameSettings.ControllerSettings.AWAY)
            {
                NGUITools.SetActive(AwayLeftArrow, show);
                NGUITools.SetActive(AwayRightArrow, show);
            }
        }

        public void ShowCategoryLogo(bool show)
        {
            NGUITools.SetActive(CategoryLogo, show);
        }

        /// <summary>
        /// Plays the tween of the arrow pointing the way the team changed.
        /// </summary>
        public void AnimateArrow(bool home, bool forward)
        {
            // Picks one of four arrows: home and forward gives HomeRightArrow, and away and
            // backward gives AwayLeftArrow.
            GameObject arrow = home ? (forward ? HomeRightArrow : HomeLeftArrow) : (forward ? AwayRightArrow : AwayLeftArrow);
            // An unassigned arrow, or one without a UITweener, is not animated.
            UITweener tween = arrow != null ? arrow.GetComponent<UITweener>() : null;
            if (tween != null)
            {
                // Resetting first makes a repeated change replay the tween from its start, even if
                // it is still running.
                tween.ResetToBeginning(true);
                tween.PlayForward();
            }
        }

        /// <summary>
        /// Because of ref, the flip lands in the caller's variable even if TeamData is a struct;
        /// the colour shown is read after the flip.
        /// </summary>
        public void ToggleHomeTeamKitColor(ref TeamData team)
        {
            team.UseAwayKitColors = !team.UseAwayKitColors;
            HomeTeamKitColor = team.GetTeamColor();
        }

        /// <summary>
        /// Works like the home toggle, but paints the away swatch.
        /// </summary>
        public void ToggleAwayTeamKitColor(ref TeamData team)
        {
            team.UseAwayKitColors = !team.UseAwayKitColors;
            AwayTeamKitColor = team.GetTeamColor();
        }

        /// <summary>
        /// Loads the team's logo on its side and waits until it has arrived.
        /// </summary>
        public IEnumerator SetLogo(GameSettings.ControllerSettings side, string assetName)
        {
            if (WidgetOverlayStack.Exists())
            {
                bool home = side == GameSettings.ControllerSettings.HOME;
                // Any side other than HOME, not only AWAY, loads into AwayLogo as a RightFlag.
                yield return StartCoroutine(WidgetOverlayStack.GetInstance().LogoLoader.LoadLogoAsync(home ? HomeLogo : AwayLogo, assetName,
                    home ? LogoLoaderAction.LogoType.LeftFlag : LogoLoaderAction.LogoType.RightFlag));
            }
        }

        /// <summary>
        /// Shared null guards for the setters above, so a panel with some widgets unassigned still
        /// works.
        /// </summary>
        private static void SetText(UILabel label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        private static void SetColor(UISprite sprite, Color color)
        {
            if (sprite != null)
            {
                sprite.color = color;
            }
        }
    }
}
