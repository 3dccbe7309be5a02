/*
 * Header panel of the squad manager's player list. It shows the team name, logo and column labels,
 * and loads the team logo through the overlay stack's logo loader. ShowOVR switches the header
 * between the OVR and stamina labels and the role label, and sends the same choice to each player
 * row in the scrolling list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu
{
    public class SquadManagerPlayerListTopPanel : MonoBehaviour
    {
        public UILabel UILabelTeamName;
        public UILabel UILabelOVR;
        public UILabel UILabelRole;
        public UILabel UILabelStamina;

        public UITexture UITextureTeamLogo;
        public GenericScrollingList PlayerItemList;

        private Vector3 logoOriginalPosition;
        private string teamname;

        #region Initialization
        public void Awake()
        {
            logoOriginalPosition = UITextureTeamLogo.transform.localPosition;
        }

        public void OnDestroy()
        {
            // The logo is unloaded only while the overlay stack still exists, so destroying this
            // panel after the stack is gone skips the unload.
            if (WidgetOverlayStack.Exists())
            {
                WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(UITextureTeamLogo);
            }
        }
        #endregion

        public void ShowOVR(bool show)
        {
            UILabelOVR.enabled = show;
            UILabelStamina.enabled = show;
            // Role is shown exactly when OVR and stamina are hidden, and hidden when they are
            // shown.
            UILabelRole.enabled = !show;

            List<GameObject> listOfObjects = PlayerItemList.GetListOfScrollingItems();
            for (int i = 0; i < listOfObjects.Count; i++)
            {
                ScrollablePlayerItem item = listOfObjects[i].GetComponent<ScrollablePlayerItem>();
                // Scrolling items without a ScrollablePlayerItem component are skipped rather than
                // failing the loop.
                if (item != null)
                {
                    item.ShowOVR(show);
                }
            }
        }
        
        public void SetTeam(string teamname)
        {
            this.teamname = teamname;
            // The logo texture is swapped in place; the name is also kept in the teamname field.
            WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(UITextureTeamLogo, teamname, LogoLoaderAction.LogoType.LeftFlag, null);
        }
    }
}
