/*
 * A menu row that edits one value in one of four modes: a name/value label, a check box, a cycled
 * list of strings, or a 0..1 percentage shown on two bars. BarType picks which sprite group is
 * visible, and Start re-applies the serialized type through it. Activate and OnDPAD then route
 * confirm and d-pad input by that same type. The string list, its index and the percentage live
 * here and are pushed to the labels and bars on each change. SetEditable and OnButtonStateChange
 * move the value label between two reference x positions.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    public class SquadManagementEditableBar : MonoBehaviour
    {
        private const float ONE_PERCENT    = 0.01f;
        private const float ONE_HUNDRED_PERCENT = 1.0f;
        /// <summary>
        /// Cap for percentageHoldDuration; at the cap a held d-pad moves the percentage 41 times
        /// faster than at the start (1 + 40 against 1 + 0).
        /// </summary>
        private const float MAX_PERCENTAGE_INERTIA = 40.0f;
        /// <summary>
        /// Rate per second at which percentageHoldDuration grows while the axis stays unchanged, so
        /// the cap of 40 is reached after about 1.33 seconds.
        /// </summary>
        private const float PERCENTAGE_BAR_FILL_SPEED = 30.0f;
        private const float ONE_HUNDRED = 100.0f;
        /// <summary>
        /// When true, stepping past either end of the string list wraps to the other end; when
        /// false the index stops at the first or last entry.
        /// </summary>
        public bool LoopValues = true;

        public UILabel[] NameLabels;											// what each value represents
        private string nameText;

        public UILabel ValueLabel;												// for percentages or words if string list has been provided
        private string valueText;

        public UISprite[] CheckIcons; 										// for check box options
        public GameObject CheckBoxSprites;										// parent for check box sprites
        private bool boxChecked = false;

        public PercentageBar StatisticBar;										// for rating stats 0-100
        public PercentageBar StatisticBarHighlight;								// percentage bars highlight variant
        public GameObject PercentageSprites;									// parent for percentage sprites
        private float percentage = 0.0f;
        /// <summary>
        /// Grows while the d-pad is held unchanged and resets when the axis changes; it speeds up
        /// percentage edits and sets the slider sound volume.
        /// </summary>
        private float percentageHoldDuration = 0.0f;

        public GameObject ToggleSprites;										// parent for cycled options
        private List<string> stringValues = new List<string>();				// a list of associated strings
        /// <summary>
        /// Not range-checked when stored; only UpdateString reads it for display, and it ignores an
        /// index outside stringValues.
        /// </summary>
        private int stringValuesIndex = 0;

        [SerializeField]
        private UIWidget[] EditingSprites;										// various editing parts of the bar to switch off and on
        [SerializeField]
        private EditableBar.EditableBarType type = EditableBar.EditableBarType.MAX;		// determine the type of bar, so we know which data to update
        [SerializeField]
        private GameObject ValueTextHighlightPosition;							// positional references for values text when highlighted
        [SerializeField]
        private GameObject ValueTextRegularPosition;							// positional references for values text when not highlighted
        private bool Editable = true;											// are we editing the bar?

        public int Stat;

        /// <summary>
        /// Runs the BarType setter with the serialized type so the matching sprite groups are shown
        /// once the object starts.
        /// </summary>
        public void Start()
        {
            BarType = type;
        }

        /// <summary>
        /// Setting the type shows one of the toggle, percentage and check box sprite groups and
        /// shows the value label only for Name and Toggle. Any other type, such as MAX, leaves
        /// every object as it was. Each reference is null-checked, so a bar may omit groups it does
        /// not use.
        /// </summary>
        public EditableBar.EditableBarType BarType
        {
            get { return type; }
            set
            {
                type = value;
                switch (type)
                {
                    case EditableBar.EditableBarType.Name:
                    {
                        if (ToggleSprites != null)
                        {
                            ToggleSprites.SetActive(false);
                        }

                        if (PercentageSprites != null)
                        {
                            PercentageSprites.SetActive(false);
                        }

                        if (CheckBoxSprites != null)
                        {
                            CheckBoxSprites.SetActive(false);
                        }

                        if (ValueLabel != null)
                        {
                            ValueLabel.gameObject.SetActive(true);
                        }
                        break;
                    }
                    case EditableBar.EditableBarType.CheckBox:
                    {
                        if (ToggleSprites != null)
                        {
                            ToggleSprites.SetActive(false);
                        }

                        if (PercentageSprites != null)
                        {
                            PercentageSprites.SetActive(false);
                        }

                        if (CheckBoxSprites != null)
                        {
                            CheckBoxSprites.SetActive(true);
                        }

                        if (ValueLabel != null)
                        {
                            ValueLabel.gameObject.SetActive(false);
                        }
                        break;
                    }
                    case EditableBar.EditableBarType.Toggle:
                    {
                        if (ToggleSprites != null)
                        {
                            ToggleSprites.SetActive(true);
                        }

                        if (PercentageSprites != null)
                        {
                            PercentageSprites.SetActive(false);
                        }

                        if (CheckBoxSprites != null)
                        {
                            CheckBoxSprites.SetActive(false);
                        }

                        if (ValueLabel != null)
                        {
                            ValueLabel.gameObject.SetActive(true);
                        }
                        break;
                    }
                    case EditableBar.EditableBarType.Percentage:
                    {
                        if (ToggleSprites != null)
                        {
                            ToggleSprites.SetActive(false);
                        }

                        if (PercentageSprites != null)
                        {
                            PercentageSprites.SetActive(true);
                        }

                        if (CheckBoxSprites != null)
                        {
                            CheckBoxSprites.SetActive(false);
                        }

                        if (ValueLabel != null)
                        {
                            ValueLabel.gameObject.SetActive(false);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only a CheckBox bar reacts, by flipping BoxChecked, which also shows or hides the check
        /// icons.
        /// </summary>
        public void Activate()
        {
            switch (type)
            {
                case EditableBar.EditableBarType.Name:
                    break;
                case EditableBar.EditableBarType.CheckBox:
                    BoxChecked = !BoxChecked;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Percentage and Toggle bars consume d-pad input; Name and CheckBox bars ignore it.
        /// </summary>
        public virtual void OnDPAD(InputData data)
        {
            switch (type)
            {
                case EditableBar.EditableBarType.Percentage:
                    OnDPADStats(data);
                    break;
                case EditableBar.EditableBarType.Toggle:
                    OnDPADToggle(data);
                    break;
                default:
                    break;
            }
        }

        public void OnDPADToggle(InputData data)
        {
            // Any negative x steps back one entry and any positive x steps forward one, whatever
            // the magnitude; zero keeps the index but still refreshes the label and plays the
            // toggle sound.
            if (data.axis.x < 0.0f)
            {
                stringValuesIndex--;
            }
            else if (data.axis.x > 0.0f)
            {
                stringValuesIndex++;
            }

            // Handle looping from first to last
            if(LoopValues)
            {
                // With three strings, index 0 stepped left becomes -1 and wraps to 2, and index 2
                // stepped right becomes 3 and wraps to 0. With an empty list a left step leaves
                // the index at -1, which UpdateString skips.
                if (stringValuesIndex < 0)
                {
                    stringValuesIndex = stringValues.Count - 1;
                }
                else if (stringValuesIndex >= stringValues.Count)
                {
                    stringValuesIndex = 0;
                }
            }
            else
            {
                // Handle reaching the end of the list
                if(stringValuesIndex < 0)
                {
                    // With three strings, a left step at 0 stays at 0 and a right step at 2 stays
                    // at 2; an empty list can leave the index at -1 here too.
                    stringValuesIndex = 0;
                }
                else if(stringValuesIndex >= stringValues.Count)
                {
                    stringValuesIndex = stringValues.Count - 1;
                }
            }
            UpdateString();

            // the move sfx - when we dpad on a toggle bar
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
        }

        private void OnDPADStats(InputData data)
        {
            if (data.HasAxisChanged())
            {
                // A changed axis restarts acceleration from zero; an unchanged one adds 30 per
                // second of frame time, up to 40.
                percentageHoldDuration = 0.0f;
            } else {
                percentageHoldDuration += Time.deltaTime * PERCENTAGE_BAR_FILL_SPEED;
                if (percentageHoldDuration > MAX_PERCENTAGE_INERTIA)
                {
                    percentageHoldDuration = MAX_PERCENTAGE_INERTIA;
                }
            }

            if (data.axis.x < 0.0f)
            {
                // Each frame moves (1 + hold) / 100 of the range per second: at hold 0 a 60 fps
                // frame (deltaTime about 0.0167) moves about 0.000167, which is 1% per second; at
                // hold 40 the rate is 41% per second.
                percentage -= (ONE_HUNDRED_PERCENT + percentageHoldDuration) * ONE_PERCENT * Time.deltaTime;
            }
            else if (data.axis.x > 0.0f)
            {
                percentage += (ONE_HUNDRED_PERCENT + percentageHoldDuration) * ONE_PERCENT * Time.deltaTime;
            }

            // Holding past either end stops at empty or full.
            if (percentage < 0.0f)
            {
                percentage = 0.0f;
            }
            else if (percentage > ONE_HUNDRED_PERCENT)
            {
                percentage = ONE_HUNDRED_PERCENT;
            }

            // the inc/dec sfx - when we change a value of a percentile
            if(StatisticBar != null && (int)(ONE_HUNDRED * StatisticBar.Percentage) != (int) (ONE_HUNDRED * percentage))
            {
                // StatisticBar is compared before it is assigned below, so the sound plays only
                // when the whole-percent figure changes. From 0.504 to 0.507 both give 50 and stay
                // silent, while 0.507 to 0.511 gives 51 and plays. Volume is hold/40 clamped to
                // 0.5..1, so hold 10 plays at 0.5 and hold 30 at 0.75.
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Slider, Volume = Mathf.Clamp( percentageHoldDuration / MAX_PERCENTAGE_INERTIA ,0.5f, 1.0f) });
            }

            if (StatisticBar != null)
            {
                StatisticBar.Percentage = percentage;
            }
            if(StatisticBarHighlight != null)
            {
                StatisticBarHighlight.Percentage = percentage;
            }
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy and does not reset the index; if the
        /// index is outside the new list, the label keeps its old text.
        /// </summary>
        public void SetStrings(List<string> newStrings)
        {
            stringValues = newStrings;
            UpdateString();
        }

        public void UpdateString()
        {
            if (stringValuesIndex >= 0 && stringValuesIndex < stringValues.Count)
            {
                ValueLabel.text = stringValues[stringValuesIndex];
            }
        }

        /// <summary>
        /// Stored without range checks; an out-of-range index is kept but shown only once it
        /// becomes valid.
        /// </summary>
        public int Index
        {
            get { return stringValuesIndex; }
            set
            {
                stringValuesIndex = value;
                UpdateString();
            }
        }

        /// <summary>
        /// Shows every check icon when true and hides them all when false; CheckIcons must be
        /// assigned.
        /// </summary>
        public bool BoxChecked
        {
            get { return boxChecked; }
            set
            {
                boxChecked = value;
                for (int i = 0; i < CheckIcons.Length; i++)
                {
                    CheckIcons[i].gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Writes the label directly; the next UpdateString call with a valid index replaces this
        /// text with the indexed string.
        /// </summary>
        public string ValueText
        {
            get { return valueText; }
            set
            {
                valueText = value;
                ValueLabel.text = value;
            }
        }

        public string NameText
        {
            get { return nameText; }
            set
            {
                nameText = value;
                for(int i = 0; i < NameLabels.Length; i++)
                {
                    NameLabels[i].text = value;
                }
            }
        }

        /// <summary>
        /// Stores the value as given, without the 0..1 clamp that d-pad edits apply, and copies it
        /// to both bars.
        /// </summary>
        public float Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                if (StatisticBar != null)
                {
                    StatisticBar.Percentage = value;
                }
                if(StatisticBarHighlight != null)
                {
                    StatisticBarHighlight.Percentage = value;
                }
            }
        }

        /// <summary>
        /// StatisticBar is dereferenced directly here, so it must be assigned on any bar that calls
        /// this.
        /// </summary>
        public void SetEditable(bool editable)
        {
            Editable = editable;
            for (int i = 0; i < EditingSprites.Length; i++)
            {
                EditingSprites[i].gameObject.SetActive(editable);
            }
            OnButtonStateChange();

            StatisticBar.EnableArrows(editable);
        }

        /// <summary>
        /// Only the label's x changes; y and z are kept. The highlight x applies only when the bar
        /// is editable, its Button is HIGHLIGHTED and the type is not Name; every other case uses
        /// the regular x. A Button component must be on the same object.
        /// </summary>
        public void OnButtonStateChange()
        {
            Button selection = this.GetComponent<Button>();
            Vector3 valueTextPosition = ValueLabel.transform.localPosition;
            if (!Editable)
            {
                valueTextPosition.x = ValueTextRegularPosition.transform.localPosition.x;
            }
            else if (selection.State == Button.BUTTON_STATE.HIGHLIGHTED && type != EditableBar.EditableBarType.Name)
            {
                valueTextPosition.x = ValueTextHighlightPosition.transform.localPosition.x;
            }
            else
            {
                valueTextPosition.x = ValueTextRegularPosition.transform.localPosition.x;
            }
            ValueLabel.transform.localPosition = valueTextPosition;
        }
    }
}
