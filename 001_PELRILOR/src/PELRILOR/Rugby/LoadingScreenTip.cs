using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The tip on the loading screen: title, description, picture and the button icons.
    /// </summary>
    public class LoadingScreenTip : MonoBehaviour
    {
        public UILabel TitleLabel;
        public UILabel DescriptionLabel;
        public UITexture Image;
        /// <summary>
        /// One icon per button the tip names; icons beyond the tip's buttons are hidden.
        /// </summary>
        public UISprite[] InputIcons = new UISprite[0];

        public IEnumerator SetData(LoadIngScreenTipData data)
        {
            if (TitleLabel != null)
            {
                TitleLabel.text = LocalizedTextObject.GetLocalizedText(data.Title);
            }
            if (DescriptionLabel != null)
            {
                DescriptionLabel.text = LocalizedTextObject.GetLocalizedText(data.Description);
            }

            for (int i = 0; i < InputIcons.Length; i++)
            {
                bool used = data.Inputs != null && i < data.Inputs.Count;
                InputIcons[i].enabled = used;
                if (used)
                {
                    InputIcons[i].spriteName = data.Inputs[i].ToString();
                }
            }

            ResourceRequest request = Resources.LoadAsync(data.ImagePath, typeof(Texture2D));
            while (!request.isDone)
            {
                yield return null;
            }
            if (Image != null)
            {
                Image.mainTexture = request.asset as Texture2D;
            }
        }
    }
}
