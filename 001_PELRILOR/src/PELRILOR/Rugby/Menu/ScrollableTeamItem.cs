/*
 * Displays one team entry on a team list. SetTeamUIData stores the team data, then writes its
 * name, rating and user-controlled flag into every matching label or icon, because each is kept as
 * an array of widgets. ToggleUserControlledTeam flips the flag on the stored data and refreshes
 * the icons, so the data must be set first. The logo methods change the atlas on every logo
 * sprite, or pick a sprite in it by name.
 */
using System;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Individual widget representing a team on the team select screen.
    /// Allows user to on whether team should be user controlled.
    /// </summary>
    public class ScrollableTeamItem : MonoBehaviour
    {
        private TeamUIData teamUIData;

        [SerializeField]
        private UILabel[] NameLabels;
        [SerializeField]
        private UILabel[] OVRLabels;
        [SerializeField]
        private UISprite[] PlayerControlledIcons;
        [SerializeField]
        public UISprite[] teamLogos;

        public void SetTeamUIData(TeamUIData data)
        {
            this.teamUIData = data;

            SetName(teamUIData.GetTeamName());

            SetOVR(teamUIData.GetRating());

            RefreshUserControlledTeam();
        }

        public void ToggleUserControlledTeam()
        {
            teamUIData.ToggleUserControlledTeam();

            RefreshUserControlledTeam();
        }

        /// <summary>
        /// Shows or hides every icon based on mIsUserTeam of the stored data. If no data has been
        /// set yet, reading teamUIData throws.
        /// </summary>
        public void RefreshUserControlledTeam()
        {
            for (int i = 0; i < PlayerControlledIcons.Length; ++i)
            {
                PlayerControlledIcons[i].gameObject.SetActive(teamUIData.mIsUserTeam);
            }
        }

        public void SetName(string name)
        {
            for (int i = 0; i < NameLabels.Length; ++i)
            {
                NameLabels[i].text = name;
            }
        }

        public TeamUIData GetTeamUIData()
        {
            return teamUIData;
        }

        public void SetOVR(int ovr)
        {
            for (int i = 0; i < OVRLabels.Length; ++i)
            {
                OVRLabels[i].text = ovr.ToString();
            }
        }

        /// <summary>
        /// Reads the atlas from the first logo only, so teamLogos must hold at least one sprite.
        /// </summary>
        public UIAtlas GetLogoAtlas()
        {
            return teamLogos[0].atlas;
        }

        public void SetLogoAtlas(UIAtlas newAtlas)
        {
            for (int i = 0; i < teamLogos.Length; i++)
            {
                teamLogos[i].atlas = newAtlas;
            }
        }

        /// <summary>
        /// Only logos whose current atlas lists assetName get the new sprite; the rest keep their
        /// old one. When the atlas changes, it has to be set before the name is looked up in it.
        /// </summary>
        public void SetLogo(string assetName)
        {
            for (int i = 0; i < teamLogos.Length; i++)
            {
                if (teamLogos[i].atlas.GetListOfSprites().Contains(assetName))
                {
                    teamLogos[i].spriteName = assetName;
                }
            }
        }
    }
}
