using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One playoff game on the season hub: title, team names, score, shoot-out score and the two
    /// team logos.
    /// </summary>
    public class PlayoffsPanel : MonoBehaviour
    {
        public UILabel Title;
        public UILabel HomeTeamName;
        public UILabel AwayTeamName;
        public UILabel ResultGame;
        public UILabel ResultShootout;
        public GameObject HomeTeamLogo;
        public GameObject AwayTeamLogo;

        /// <summary>
        /// Loads both logos and waits until each has arrived.
        /// </summary>
        public IEnumerator SetLogos(string homeAssetName, string awayAssetName)
        {
            if (WidgetOverlayStack.Exists())
            {
                LogoLoader logoLoader = WidgetOverlayStack.GetInstance().LogoLoader;
                yield return StartCoroutine(logoLoader.LoadLogoAsync(HomeTeamLogo.GetComponent<UITexture>(), homeAssetName, LogoLoaderAction.LogoType.LeftFlag));
                yield return StartCoroutine(logoLoader.LoadLogoAsync(AwayTeamLogo.GetComponent<UITexture>(), awayAssetName, LogoLoaderAction.LogoType.RightFlag));
            }
        }
    }
}
