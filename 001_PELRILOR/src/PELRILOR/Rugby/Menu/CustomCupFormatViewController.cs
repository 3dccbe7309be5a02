using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The custom cup's format panel. While it is edited (IsActive), left and right on its widget
    /// step through league, playoffs and tournament; the choice goes to
    /// CustomCupViewController.CompetitionFormat and CustomCupSettingsUpdate tells the settings
    /// panel.
    /// </summary>
    public class CustomCupFormatViewController : MonoBehaviour
    {
        public UILabel FormatLabel;

        private bool isActive;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                // The panel's widget takes the pad only while editing, so the screen's panel moves
                // the selection otherwise.
                GetComponent<Widget>().RegisterDirectionAction(value ? (System.Action<InputData>)OnDPad : null);
            }
        }

        private void Start()
        {
            UpdateLabel();
        }

        private void OnDPad(InputData data)
        {
            if (!data.HasAxisChanged() || Mathf.Abs(data.axis.x) <= Mathf.Abs(data.axis.y) || data.axis.x == 0f)
            {
                return;
            }

            int count = System.Enum.GetValues(typeof(CompetitionData.FormatType)).Length;
            int format = (int)CustomCupViewController.CompetitionFormat + (data.axis.x > 0f ? 1 : -1);
            CustomCupViewController.CompetitionFormat = (CompetitionData.FormatType)((format + count) % count);
            UpdateLabel();

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });
            GameEventManager.Instance.FireEvent(new CustomCupSettingsUpdate());
        }

        private void UpdateLabel()
        {
            if (FormatLabel != null)
            {
                FormatLabel.text = LocalizedTextObject.GetLocalizedText("STR_" + CustomCupViewController.CompetitionFormat);
            }
        }
    }
}
