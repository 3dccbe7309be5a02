/*
 * A menu row that takes one of four forms, chosen by BarType: a name/value row, a check box, a
 * toggle that steps through a list of strings, or a percentage slider that drives up to two
 * PercentageBar views. The BarType setter only changes which sprite groups and value labels are
 * visible, and Start reapplies the serialized type so the row starts in that layout. Input arrives
 * through Activate, which flips a check box, and OnDPAD, which moves a toggle or a slider; the
 * other forms ignore it. Each public property setter writes its private field and then pushes the
 * value to every matching label, icon or bar.
 */
namespace PELRILOR.Rugby.Menu
{
    using PELRILOR.Rugby.Audio;
    using PELRILOR.Rugby.GameEvents;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class EditableBar : MonoBehaviour
    {
        /// <summary>
        /// Kinds of row. MAX is also the serialized default; as a BarType it changes no visibility,
        /// so a row left at MAX keeps whatever the scene set up.
        /// </summary>
        public enum EditableBarType
        {
            Name = 0,
            CheckBox,
            Toggle,
            Percentage,
            MAX,
        }

        private const float ONE_PERCENT = 0.01f;
        private const float ONE_HUNDRED_PERCENT = 1f;
        /// <summary>
        /// Cap on the hold bonus, so the slider moves at most (1 + 40) × 1% = 41% of its range per
        /// second.
        /// </summary>
        private const float MAX_PERCENTAGE_INERTIA = 40f;
        /// <summary>
        /// Rate at which the hold bonus grows, in bonus units per second of continuous input; the
        /// cap of 40 is reached after about 1.33 seconds.
        /// </summary>
        private const float PERCENTAGE_BAR_FILL_SPEED = 30f;

        public UILabel[] NameLabels;
        private string nameText;

        public UILabel[] ValueLabels;
        private string valueText;

        public UISprite[] CheckIcons;
        public GameObject CheckBoxSprites;
        private bool boxChecked;
        /// <summary>
        /// Choices for a Toggle row. SetStrings replaces this reference with the caller's list
        /// rather than copying it, so several rows can share one list.
        /// </summary>
        private List<string> stringValues = new List<string>();

        public PercentageBar StatisticBar;
        public PercentageBar StatisticBarHighlight;
        public GameObject PercentageSprites;
        private float percentage;
        /// <summary>
        /// Bonus added to the base slider speed while a direction is held; it is reset to zero
        /// whenever the input axis changes.
        /// </summary>
        private float percentageHoldDuration;

        /// <summary>
        /// Position in stringValues shown by a Toggle row. It may lie outside the list, and
        /// UpdateString then leaves the labels unchanged.
        /// </summary>
        private int stringValuesIndex;

        public GameObject ToggleSprites;

        [SerializeField]
        private EditableBarType type = EditableBarType.MAX;

        /// <summary>
        /// Integer key that SettingsVisualViewController compares with its VisualSettings values to
        /// find the row for a setting.
        /// </summary>
        public int Stat;
        public bool Editable;
        public bool LoopValues = true;

        /// <summary>
        /// Runs the BarType setter on the serialized value so that visibility matches the type at
        /// startup.
        /// </summary>
        public void Start()
        {
            this.BarType = this.type;
        }

        public EditableBarType BarType
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;

                switch (this.type)
                {
                    case EditableBarType.Name:
                        if (ToggleSprites != null) ToggleSprites.SetActive(false);
                        if (PercentageSprites != null) PercentageSprites.SetActive(false);
                        if (CheckBoxSprites != null) CheckBoxSprites.SetActive(false);
                        // ValueLabels is walked without a null check, so it must be assigned,
                        // though it may be empty, before any type change.
                        for (int i = 0; i < this.ValueLabels.Length; i++)
                        {
                            this.ValueLabels[i].gameObject.SetActive(true);
                        }
                        break;
                    case EditableBarType.CheckBox:
                        if (ToggleSprites != null) ToggleSprites.SetActive(false);
                        if (PercentageSprites != null) PercentageSprites.SetActive(false);
                        if (CheckBoxSprites != null) CheckBoxSprites.SetActive(true);
                        for (int i = 0; i < this.ValueLabels.Length; i++)
                        {
                            this.ValueLabels[i].gameObject.SetActive(false);
                        }
                        break;
                    case EditableBarType.Toggle:
                        if (ToggleSprites != null) ToggleSprites.SetActive(true);
                        if (PercentageSprites != null) PercentageSprites.SetActive(false);
                        if (CheckBoxSprites != null) CheckBoxSprites.SetActive(false);
                        for (int i = 0; i < this.ValueLabels.Length; i++)
                        {
                            this.ValueLabels[i].gameObject.SetActive(true);
                        }
                        break;
                    case EditableBarType.Percentage:
                        if (ToggleSprites != null) ToggleSprites.SetActive(false);
                        if (PercentageSprites != null) PercentageSprites.SetActive(true);
                        if (CheckBoxSprites != null) CheckBoxSprites.SetActive(false);
                        for (int i = 0; i < this.ValueLabels.Length; i++)
                        {
                            this.ValueLabels[i].gameObject.SetActive(false);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only a CheckBox row responds. Flipping BoxChecked shows or hides every check icon.
        /// </summary>
        public void Activate()
        {
            switch (this.type)
            {
                case EditableBarType.CheckBox:
                    this.BoxChecked = !this.BoxChecked;
                    break;
                case EditableBarType.Name:
                default:
                    break;
            }
        }

        /// <summary>
        /// Virtual so a derived row can handle input itself. Here Percentage rows slide and Toggle
        /// rows step, while Name and CheckBox rows ignore directional input.
        /// </summary>
        public virtual void OnDPAD(InputData data)
        {
            switch (this.type)
            {
                case EditableBarType.Percentage:
                    this.OnDPADStats(data);
                    break;
                case EditableBarType.Toggle:
                    this.OnDPADToggle(data);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves one entry per call by the sign of axis.x, or not at all when it is zero, then
        /// wraps or clamps. With three strings and looping on, stepping left from 0 gives 2 and
        /// stepping right from 2 gives 0; with looping off the index stays at 0 and at 2. On an
        /// empty list the looping path leaves the index at -1 and the clamping path leaves it at 0,
        /// and UpdateString then changes nothing. The Toggle sound fires even when the index did
        /// not move.
        /// </summary>
        public void OnDPADToggle(InputData data)
        {
            if (data.axis.x < 0)
            {
                this.stringValuesIndex--;
            }
            else if (data.axis.x > 0)
            {
                this.stringValuesIndex++;
            }

            if (this.LoopValues)
            {
                if (this.stringValuesIndex < 0)
                {
                    this.stringValuesIndex = this.stringValues.Count - 1;
                }
                else if (this.stringValuesIndex >= this.stringValues.Count)
                {
                    this.stringValuesIndex = 0;
                }
            }
            else
            {
                if (this.stringValuesIndex < 0)
                {
                    this.stringValuesIndex = 0;
                }
                else if (this.stringValuesIndex >= this.stringValues.Count)
                {
                    this.stringValuesIndex = this.stringValues.Count - 1;
                }
            }

            this.UpdateString();

            GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
        }

        /// <summary>
        /// Called once per frame of held input, changing the value by (1 + hold) × 0.01 ×
        /// deltaTime. On the first frame after the axis changes the bonus is 0, so the slider moves
        /// at 1% per second; after about 1.33 seconds held the bonus reaches 40 and the slider
        /// moves at 41% per second. The result is clamped to 0..1 before it is pushed to both bars.
        /// </summary>
        private void OnDPADStats(InputData data)
        {
            if (data.HasAxisChanged())
            {
                percentageHoldDuration = 0f;
            }
            else
            {
                this.percentageHoldDuration += Time.deltaTime * PERCENTAGE_BAR_FILL_SPEED;
                if (this.percentageHoldDuration > MAX_PERCENTAGE_INERTIA)
                {
                    this.percentageHoldDuration = MAX_PERCENTAGE_INERTIA;
                }
            }

            if (data.axis.x < 0)
            {
                this.percentage -= (ONE_HUNDRED_PERCENT + this.percentageHoldDuration) * ONE_PERCENT * Time.deltaTime;
            }
            else if (data.axis.x > 0)
            {
                this.percentage += (ONE_HUNDRED_PERCENT + this.percentageHoldDuration) * ONE_PERCENT * Time.deltaTime;
            }

            if (this.percentage < 0)
            {
                this.percentage = 0;
            }
            else if (this.percentage > 1.0f)
            {
                this.percentage = 1.0f;
            }

            if (this.StatisticBar != null)
            {
                this.StatisticBar.Percentage = this.percentage;
            }

            if (this.StatisticBarHighlight != null)
            {
                this.StatisticBarHighlight.Percentage = this.percentage;
            }
        }

        /// <summary>
        /// Keeps the current index, so the row at once shows the entry at that position in the new
        /// list, if one exists.
        /// </summary>
        public void SetStrings(List<string> newStrings)
        {
            this.stringValues = newStrings;
            this.UpdateString();
        }

        public void UpdateString()
        {
            if (this.stringValuesIndex >= 0 && this.stringValuesIndex < this.stringValues.Count)
            {
                for (int i = 0; i < this.ValueLabels.Length; i++)
                {
                    this.ValueLabels[i].text = this.stringValues[this.stringValuesIndex];
                }
            }
        }

        /// <summary>
        /// The setter does not range-check. An out-of-range index is stored and UpdateString skips
        /// the labels.
        /// </summary>
        public int Index
        {
            get
            {
                return this.stringValuesIndex;
            }
            set
            {
                this.stringValuesIndex = value;
                this.UpdateString();
            }
        }

        public bool BoxChecked
        {
            get
            {
                return this.boxChecked;
            }
            set
            {
                this.boxChecked = value;
                for (int i = 0; i < this.CheckIcons.Length; i++)
                {
                    this.CheckIcons[i].gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Writes the labels directly and leaves stringValues alone, so the next UpdateString on a
        /// Toggle row overwrites this text.
        /// </summary>
        public string ValueText
        {
            get
            {
                return this.valueText;
            }
            set
            {
                this.valueText = value;
                for (int i = 0; i < this.ValueLabels.Length; i++)
                {
                    this.ValueLabels[i].text = value;
                }
            }
        }

        public string NameText
        {
            get
            {
                return this.nameText;
            }
            set
            {
                this.nameText = value;
                for (int i = 0; i < this.NameLabels.Length; i++)
                {
                    this.NameLabels[i].text = value;
                }
            }
        }

        /// <summary>
        /// Unlike slider input, this setter does not clamp; the value must stay in 0..1 for the
        /// bars to draw within their range.
        /// </summary>
        public float Percentage
        {
            get
            {
                return this.percentage;
            }
            set
            {
                this.percentage = value;
                if (this.StatisticBar != null)
                {
                    this.StatisticBar.Percentage = value;
                }

                if (this.StatisticBarHighlight != null)
                {
                    this.StatisticBarHighlight.Percentage = value;
                }
            }
        }
    }
}
