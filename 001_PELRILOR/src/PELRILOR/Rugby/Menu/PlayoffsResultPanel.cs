using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The season winner on the season hub: team name, logo and the trophy of the competition
    /// played.
    /// </summary>
    public class PlayoffsResultPanel : MonoBehaviour
    {
        public UILabel TeamName;
        public GameObject TeamLogo;
        public UISprite Trophy;

        /// <summary>
        /// Shows the trophy of the current game mode, e.g. "trophy_world_cup".
        /// </summary>
        public void SetTrophy()
        {
            if (Trophy != null && FrontEndDataManager.GetInstance() != null)
            {
                Trophy.spriteName = "trophy_" + FrontEndDataManager.GetInstance().GameMode.ToString().ToLower();
                Trophy.enabled = true;
            }
        }
    }
}
