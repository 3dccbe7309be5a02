using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The base of every menu element: a screen, a panel of buttons or a single button. A widget
    /// keeps one action for each menu input registered on it; GUIControl hands a menu input to the
    /// widgets of the screen in focus, and the first one that has an action for it runs it.
    /// </summary>
    public class Widget : MonoBehaviour
    {
        /// <summary>
        /// Where an input this widget has no action for goes next.
        /// </summary>
        public Widget parentWidget;

        private readonly Dictionary<InputType, Action<InputData>> inputActions = new Dictionary<InputType, Action<InputData>>();
        private bool inFocus;
        private bool isSelected;

        public virtual bool InFocus
        {
            get { return inFocus; }
            set { inFocus = value; }
        }

        public virtual bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        /// <summary>
        /// Run once on a new instance, before the screen is entered.
        /// </summary>
        public virtual IEnumerator Init()
        {
            yield break;
        }

        public virtual IEnumerator AnimateIn()
        {
            yield break;
        }

        public virtual IEnumerator AnimateOut()
        {
            yield break;
        }

        /// <summary>
        /// Shows or hides the widget through the alpha of the panels below it.
        /// </summary>
        public virtual void SetVisible(bool visible)
        {
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
            {
                panel.alpha = visible ? 1f : 0f;
            }
        }

        /// <summary>
        /// Raises every panel below the widget by depth, keeping their order.
        /// </summary>
        public virtual void SetDepth(int depth)
        {
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
            {
                panel.depth += depth;
            }
        }

        /// <summary>
        /// The depth of the highest panel below the widget, 0 when it has none.
        /// </summary>
        public virtual int GetDepth()
        {
            UIPanel[] panels = GetComponentsInChildren<UIPanel>();
            int highest = 0;
            for (int i = 0; i < panels.Length; i++)
            {
                if (i == 0 || panels[i].depth > highest)
                {
                    highest = panels[i].depth;
                }
            }
            return highest;
        }

        /// <summary>
        /// Replaces the action registered for the input type, if any; a null action removes it.
        /// </summary>
        public void RegisterAction(InputType type, Action<InputData> action)
        {
            if (action == null)
            {
                inputActions.Remove(type);
            }
            else
            {
                inputActions[type] = action;
            }
        }

        /// <summary>
        /// RegisterAction for both the pad and the first stick.
        /// </summary>
        public void RegisterDirectionAction(Action<InputData> action)
        {
            RegisterAction(InputType.dPad, action);
            RegisterAction(InputType.analogStickOne, action);
        }

        public void ClearInputActions()
        {
            inputActions.Clear();
        }

        public bool HasInputActions
        {
            get { return inputActions.Count > 0; }
        }

        /// <summary>
        /// Runs the action registered for the input's type; false when there is none.
        /// </summary>
        public bool HandleInput(InputData data)
        {
            Action<InputData> action;
            if (inputActions.TryGetValue(data.type, out action))
            {
                action(data);
                return true;
            }
            return false;
        }
    }
}
