/*
 * Keeps the custom cup's chosen logo and colour as two indices that wrap around their arrays, and
 * redraws the sprite after each change. GetLogoName and ColourIndex pass the choice on to other
 * code.
 */
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The custom cup's logo panel. While it is edited (IsActive), left and right on its widget
    /// step through the logos and up and down through the colours. Each colour index is also a
    /// goal post pad branding (FriendlyMatchViewController.BrandingIDs.CUSTOM_CUP + index).
    /// </summary>
    public class CustomCupLogoViewController : MonoBehaviour
    {
        public UISprite LogoSprite;
        public string[] LogoNames = { "customcup_logo_0", "customcup_logo_1", "customcup_logo_2", "customcup_logo_3" };
        public Color[] LogoColors = { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };

        private bool isActive;
        private int logoIndex;

        public int ColourIndex { get; private set; }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                // Registering null when editing ends takes the pad back from this widget.
                GetComponent<Widget>().RegisterDirectionAction(value ? (System.Action<InputData>)OnDPad : null);
            }
        }

        public string GetLogoName()
        {
            return LogoNames[logoIndex];
        }

        private void Start()
        {
            UpdateLogo();
        }

        private void OnDPad(InputData data)
        {
            // Frames where the push has not changed, and a centred push, leave the choice as it
            // is.
            if (!data.HasAxisChanged() || data.axis == Vector2.zero)
            {
                return;
            }

            // The larger axis decides what moves; equal magnitudes go to the colour. Down steps
            // forward through the colours and up steps back.
            if (Mathf.Abs(data.axis.x) > Mathf.Abs(data.axis.y))
            {
                logoIndex = Step(logoIndex, data.axis.x > 0f, LogoNames.Length);
            }
            else
            {
                ColourIndex = Step(ColourIndex, data.axis.y < 0f, LogoColors.Length);
            }
            UpdateLogo();
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });
        }

        /// <summary>
        /// Adding count before the modulo keeps the result non-negative. With 4 logos, stepping
        /// back from 0 gives (0 − 1 + 4) % 4 = 3, and stepping forward from 3 gives 0.
        /// </summary>
        private static int Step(int index, bool forward, int count)
        {
            return (index + (forward ? 1 : -1) + count) % count;
        }

        private void UpdateLogo()
        {
            if (LogoSprite != null)
            {
                LogoSprite.spriteName = GetLogoName();
                LogoSprite.color = LogoColors[ColourIndex];
            }
        }
    }
}
