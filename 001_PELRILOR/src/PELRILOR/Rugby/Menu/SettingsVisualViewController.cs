/*
 * Manages a column of on/off EditableBar rows for visual options. Vertical input moves focus
 * between rows with wraparound, horizontal input goes to the focused row, and settings are read
 * and written by matching each row's Stat to a VisualSettings value. Every row shows the same two
 * localized strings, so a row's Index of 0 means on and 1 means off.
 */
namespace PELRILOR.Rugby.Menu
{
    using PELRILOR.Rugby.Audio;
    using PELRILOR.Rugby.GameEvents;
    using System.Collections.Generic;
    using UnityEngine;

    public class SettingsVisualViewController : MonoBehaviour
    {
        /// <summary>
        /// Indices into the string list built in Start, where entry 0 is the on text and entry 1 is
        /// the off text.
        /// </summary>
        private const int ON = 0;
        private const int OFF = 1;

        [SerializeField] private GameObject[] buttons;
        private int buttonIndex;

        private void Start()
        {
            // One list is shared by all rows. If SetValue has already run, each row's stored index
            // is shown as soon as the strings arrive.
            var list = new List<string>();
            list.Add(LocalizedTextObject.GetLocalizedText("STR_ON"));
            list.Add(LocalizedTextObject.GetLocalizedText("STR_OFF"));

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].GetComponent<EditableBar>().SetStrings(list);
            }
        }

        /// <summary>
        /// Focuses only the current row when active; passing false clears focus on every row.
        /// buttonIndex is kept, so reopening returns to the same row.
        /// </summary>
        public void SetActive(bool active)
        {
            bool trueBool = true;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].GetComponent<Button>().InFocus = (i == buttonIndex && active == trueBool);
            }
        }

        public void UpdateHighlight()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].GetComponent<Button>().InFocus = (i == buttonIndex);
            }
        }

        public void OnDpad(InputData data)
        {
            if (Mathf.Abs(data.axis.y) > Mathf.Abs(data.axis.x))
            {
                if (data.axis.y > 0f)
                {
                    buttonIndex--;
                    if (buttonIndex < 0)
                    {
                        buttonIndex = buttons.Length - 1;
                    }

                    GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuUp });

                    UpdateHighlight();
                }
                else
                {
                    if (data.axis.y < 0f)
                    {
                        buttonIndex++;
                        if (buttonIndex >= buttons.Length)
                        {
                            buttonIndex = 0;
                        }

                        GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuDown });

                        UpdateHighlight();
                    }
                }
                // A row hidden through EnableButton is skipped by repeating the same move from it.
                // For example, with rows 0 to 3 and row 2 hidden, moving down from row 1 lands on
                // row 3.
                if (!buttons[buttonIndex].gameObject.activeInHierarchy)
                {
                    OnDpad(data);
                }
            }
            else
            {
                buttons[buttonIndex].GetComponent<EditableBar>().OnDPAD(data);
            }
        }

        /// <summary>
        /// Uses the first row whose Stat matches and returns true only when that row shows index 0.
        /// If no row matches it returns false.
        /// </summary>
        public bool GetValue(SettingsVisualViewController.VisualSettings visualSettings)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<EditableBar>().Stat == (int)visualSettings)
                {
                    return (buttons[i].GetComponent<EditableBar>().Index == ON);
                }
            }
            return false;
        }

        /// <summary>
        /// Applies to every row with a matching Stat; if none matches, all rows stay unchanged.
        /// </summary>
        public void SetValue(SettingsVisualViewController.VisualSettings visualSettings, bool enabled)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<EditableBar>().Stat == (int)visualSettings)
                {
                    if (enabled)
                    {
                        buttons[i].GetComponent<EditableBar>().Index = 0;
                    }
                    else
                    {
                        buttons[i].GetComponent<EditableBar>().Index = 1;
                    }
                }
            }
        }

        public void EnableButton(SettingsVisualViewController.VisualSettings visualSettings, bool enabled)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<EditableBar>().Stat == (int)visualSettings)
                {
                    buttons[i].gameObject.SetActive(enabled);
                }
            }
        }

        public enum VisualSettings
        {
            OFFSIDE_MARKER,
            PLAYER_INFO_BARS,
            CONTROL_HELP_PROMPTS,
            RADAR,
            VIBRATION
        }
    }
}
