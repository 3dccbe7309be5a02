/*
 * A settings-menu button that steps through a list of localized option strings, each tied to an
 * enum value. Left and right input moves the index with wraparound and redraws the value labels.
 * SetValue and the CurrentValue property convert between enum values and list positions. The on
 * and highlight labels are switched by SetEnabled and SetHighlightEnabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class MatchSettingsButtonString
    {
        //Strings should be set up to fit the ID you use as well (i.e. the first item in the list should be of EnumID == 0).
        public string LocalizationID;
        /// <summary>
        /// Defaults to 0, which is also what GetValue returns for an index outside the list.
        /// </summary>
        public int EnumID = 0;
    }

    public class MatchSettingsButton : MonoBehaviour 
    {
        public UILabel NameOn;
        public UILabel ValueOn;

        public UILabel NameOff;

        public UILabel NameHighlight;
        public UILabel ValueHighlight;

        public UIWidget[] Highlights;

        public GameSettings.SettingsTypes settingsType;

        public GameSettings.SettingsTypes SettingsType
        {
            get
            {
                return settingsType;
            }

            set
            {
                settingsType = value;
            }
        }

        private List<MatchSettingsButtonString> strings = new List<MatchSettingsButtonString>();
        /// <summary>
        /// This is a position in strings, not an enum value; the CurrentIndex setter neither checks
        /// the range nor redraws, so call UpdateText after setting it.
        /// </summary>
        private int currentIndex = 0;

        private bool isActive = true;

        public int CurrentIndex   
        {
            get
            {
                return (currentIndex);
            }
            set
            {
                currentIndex = value;
            }
        }

        /// <summary>
        /// Reading gives the enum ID at the current position; writing searches for an enum ID
        /// through SetValue.
        /// </summary>
        public int CurrentValue
        {
            get
            {
                return (GetValue(currentIndex));
            }
            set
            {
                SetValue(value);
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        /// <summary>
        /// Out-of-range indices, including any index into an empty list, leave the labels
        /// unchanged. Both value labels need a LocalizedTextObject component.
        /// </summary>
        public void UpdateText()
        {
            if (CurrentIndex >= 0 && CurrentIndex < strings.Count)
            {
                ValueOn.GetComponent<LocalizedTextObject>().SetLocalizedString(strings[(int)CurrentIndex].LocalizationID);
                ValueHighlight.GetComponent<LocalizedTextObject>().SetLocalizedString(strings[(int)CurrentIndex].LocalizationID);
            }
        }

        /// <summary>
        /// Enable or disable the text widgets for this button.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetEnabled( bool enabled )
        {
            // NameOff and the highlight labels are not changed here.
            isActive = enabled;

            if ( NameOn != null )
                NameOn.enabled = enabled;

            if ( ValueOn != null )
                ValueOn.enabled = enabled;
        }

        public void SetHighlightEnabled( bool enabled )
        {
            if ( NameHighlight != null )
                NameHighlight.enabled = enabled;

            if ( ValueHighlight != null )
                ValueHighlight.enabled = enabled;

            // Highlights must be assigned, though null entries inside it are skipped.
            foreach (UIWidget widget in Highlights )
            {
                if (widget != null)
                    widget.enabled = enabled;
            }
        }

        public void IncrementIndex()
        {
            // Wraps to 0 past the end: with 3 strings, index 2 becomes 0. With an empty list the
            // index goes back to 0.
            currentIndex++;
            if (currentIndex >= strings.Count)
            {
                currentIndex = 0;
            }
            UpdateText();
        }

        public void DecrementIndex()
        {
            // Wraps to the last entry: with 3 strings, index 0 becomes 2. With an empty list this
            // gives -1, which UpdateText ignores.
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = strings.Count - 1;
            }
            UpdateText();
        }

        public void AddString(MatchSettingsButtonString newString)
        {
            strings.Add(newString);
            // Redraws after each add, so the first string added shows at once at index 0.
            UpdateText();
        }

        /// <summary>
        /// The labels keep their old text until the next UpdateText.
        /// </summary>
        public void ClearStringList()
        {
            currentIndex = 0;
            strings.Clear();
        }

        public void MoveController(InputData data)
        {
            // Only a mostly horizontal push counts: axis (0.3, 0.8) is ignored, while (-0.6, 0.2)
            // steps back one entry.
            bool hitLeftOrRight = Mathf.Abs(data.axis.x) > Mathf.Abs(data.axis.y);
            if (hitLeftOrRight)
            {
                if (data.axis.x < 0)
                {
                    DecrementIndex();
                }
                else if (data.axis.x > 0)
                {
                    IncrementIndex();
                }
            }
        }

        public void SetValue(int newID)
        {
            // An unknown ID falls back to index 0. When IDs repeat, the last match wins because
            // the loop does not stop early.
            currentIndex = 0;
            for (int i = 0; i < strings.Count; ++i)
            {
                if (strings[i].EnumID == newID)
                {
                    currentIndex = i;
                }
            }
            UpdateText();
        }

        public int GetValue(int index)
        {
            if (index >= 0 && index < strings.Count)
            {
                return strings[index].EnumID;
            }
            return 0;
        }
    }
}
