using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A widget that holds the selection among its widgets: the active widgets below it with no
    /// other widget object in between, less disabled buttons. SelectClosestWidget moves the
    /// selection with the stick or pad, and the selected widget is the one in focus.
    /// </summary>
    public class WidgetPanel : Widget
    {
        /// <summary>
        /// Seconds before a new push of the stick or pad is taken again.
        /// </summary>
        public const float SCROLL_TIME_TAP = 0.2f;
        /// <summary>
        /// Seconds a held push waits before it repeats.
        /// </summary>
        public const float SCROLL_TIME_HOLD = 0.4f;

        /// <summary>
        /// Below this the stick counts as centred.
        /// </summary>
        private const float AXIS_DEAD_ZONE = 0.5f;

        /// <summary>
        /// Moved onto the selected widget with its UIHighlight, when set.
        /// </summary>
        public GameObject HighLightBox;

        /// <summary>
        /// When true a move only reaches widgets that lie along the pushed direction (within 45
        /// degrees of it); when false, any widget on that side.
        /// </summary>
        public bool UseRayCastWidgetSelector = true;

        private Widget currentSelected;
        private float lastMoveTime = float.MinValue;
        private float holdStartTime;

        public Widget CurrentSelected
        {
            get { return currentSelected; }
            set { currentSelected = value; }
        }

        /// <summary>
        /// The widgets the selection moves among, in hierarchy order.
        /// </summary>
        public List<Widget> GetSelectableWidgets()
        {
            List<Widget> result = new List<Widget>();
            foreach (Widget widget in GetComponentsInChildren<Widget>())
            {
                if (widget.gameObject == gameObject || !widget.gameObject.activeInHierarchy)
                {
                    continue;
                }

                Button button = widget as Button;
                if (button != null && button.IsDisabled)
                {
                    continue;
                }

                // Only the nearest widget object counts, so the buttons inside a selectable panel
                // belong to that panel.
                Transform parent = widget.transform.parent;
                while (parent != null && parent != transform && parent.GetComponent<Widget>() == null)
                {
                    parent = parent.parent;
                }

                if (parent == transform && !result.Contains(widget))
                {
                    result.Add(widget);
                }
            }
            return result;
        }

        /// <summary>
        /// Selects the first selectable widget when nothing (or a widget gone since) is selected.
        /// </summary>
        public void SelectDefaultWidget()
        {
            if (currentSelected == null)
            {
                List<Widget> widgets = GetSelectableWidgets();
                if (widgets.Count > 0)
                {
                    Select(widgets[0]);
                }
            }
        }

        /// <summary>
        /// Moves the selection to the nearest selectable widget in the direction of the input's
        /// axis. A fresh push moves at once; a held one after SCROLL_TIME_HOLD, then every
        /// SCROLL_TIME_TAP.
        /// </summary>
        public void SelectClosestWidget(InputData data)
        {
            Vector2 direction = data.axis;
            if (direction.magnitude < AXIS_DEAD_ZONE)
            {
                return;
            }

            float now = Time.realtimeSinceStartup;
            bool freshPush = data.oldAxis.magnitude < AXIS_DEAD_ZONE;
            if (freshPush)
            {
                holdStartTime = now;
            }
            else if (now - holdStartTime < SCROLL_TIME_HOLD || now - lastMoveTime < SCROLL_TIME_TAP)
            {
                return;
            }
            lastMoveTime = now;

            if (currentSelected == null)
            {
                SelectDefaultWidget();
                return;
            }

            direction = direction.normalized;
            Vector3 from = currentSelected.transform.position;
            Widget closest = null;
            float closestScore = float.MaxValue;

            foreach (Widget widget in GetSelectableWidgets())
            {
                if (widget == currentSelected)
                {
                    continue;
                }

                Vector2 offset = widget.transform.position - from;
                float along = offset.x * direction.x + offset.y * direction.y;
                if (along <= 0f)
                {
                    continue;
                }

                float across = Mathf.Abs(offset.x * direction.y - offset.y * direction.x);
                if (UseRayCastWidgetSelector && across > along)
                {
                    continue;
                }

                float score = along + across * 2f;
                if (score < closestScore)
                {
                    closestScore = score;
                    closest = widget;
                }
            }

            if (closest != null)
            {
                Select(closest);
            }
        }

        private void Select(Widget widget)
        {
            if (currentSelected != null)
            {
                currentSelected.InFocus = false;
            }

            currentSelected = widget;
            currentSelected.InFocus = true;

            if (HighLightBox != null && HighLightBox.GetComponent<UIHighlight>() != null)
            {
                HighLightBox.GetComponent<UIHighlight>().SetTarget(currentSelected.gameObject);
            }
        }
    }
}
