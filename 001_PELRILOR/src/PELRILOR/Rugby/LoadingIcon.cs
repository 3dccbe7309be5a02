/*
 * Shows or hides a loading indicator with a localized caption and a disc sprite that spins every
 * frame.
 */
using UnityEngine;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby
{
    public class LoadingIcon : MonoBehaviour
    {
        [SerializeField]
        UILabel LoadingText;

        [SerializeField]
        GameObject SpinningDiscSprite;

        [SerializeField]
        float SpinningDiscRotationSpeed;

        public void SetLoadingIconText( string text )
        {
            if( LoadingText != null )
            {
                // The text is used as a localization key; with no label assigned, nothing happens.
                LoadingText.text = LocalizedTextObject.GetLocalizedText( text );
            }
        }

        public void ShowLoadingIcon( bool show )
        {
            this.gameObject.SetActive( show );
        }

        void Update()
        {
            // Spins about z at SpinningDiscRotationSpeed degrees per second, scaled by frame time;
            // hiding the object stops Update and so the spin.
            SpinningDiscSprite.transform.Rotate( new Vector3(0,0,-SpinningDiscRotationSpeed)*Time.deltaTime );
        }
    }
}
