/*
 * Derives the button's state with a fixed priority, disabled over selected over focus, and
 * recomputes it each time IsDisabled or InFocus is set.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A selectable menu widget. Its state follows from being disabled, selected or in focus, and
    /// shows through its roll-over widgets, which are on while it is highlighted or selected.
    /// </summary>
    public class Button : Widget
    {
        public enum BUTTON_STATE
        {
            NORMAL,
            HIGHLIGHTED,
            SELECTED,
            DISABLED
        }

        /// <summary>
        /// The roll-overs are switched by enabling their widgets, not by activating their objects.
        /// </summary>
        [SerializeField]
        private UIWidget[] rollOvers = new UIWidget[0];

        private bool isDisabled;
        /// <summary>
        /// Starts as NORMAL and changes only in UpdateButtonState.
        /// </summary>
        private BUTTON_STATE state = BUTTON_STATE.NORMAL;

        public BUTTON_STATE State
        {
            get { return state; }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                isDisabled = value;
                UpdateButtonState();
            }
        }

        public override bool InFocus
        {
            get { return base.InFocus; }
            set
            {
                base.InFocus = value;
                UpdateButtonState();
            }
        }

        /// <summary>
        /// Example: a button that is disabled, selected and in focus reads DISABLED, so its
        /// roll-overs go off; re-enabling it gives SELECTED and lights them again.
        /// </summary>
        public void UpdateButtonState()
        {
            if (isDisabled)
            {
                state = BUTTON_STATE.DISABLED;
            }
            else if (IsSelected)
            {
                state = BUTTON_STATE.SELECTED;
            }
            else if (InFocus)
            {
                state = BUTTON_STATE.HIGHLIGHTED;
            }
            else
            {
                state = BUTTON_STATE.NORMAL;
            }

            bool lit = state == BUTTON_STATE.HIGHLIGHTED || state == BUTTON_STATE.SELECTED;
            for (int i = 0; i < rollOvers.Length; i++)
            {
                // Null slots in the serialized array are skipped.
                if (rollOvers[i] != null)
                {
                    rollOvers[i].enabled = lit;
                }
            }
        }
    }
}
