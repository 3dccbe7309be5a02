/*
 * Keeps a vertical list of item GameObjects parented under this object and tracks one selected
 * index, which Scroll moves from axis input. Items are laid out in rows of equal height, shifted
 * by a scroll offset so the selection stays inside the panel's clip region. Changing calls mostly
 * just set the doesUINeedUpdate flag. The next Update then runs UpdateUI once, which repositions
 * every item, refreshes the focus highlight, moves the scrollbar node and, when the first item is
 * selected, recomputes the scroll bounds. The list destroys its items when they are removed, when
 * the list is cleared and when this component is destroyed.
 */
using System;
using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class GenericScrollingList : MonoBehaviour
    {
        /// <summary>
        /// Where an item sits against the panel's vertical clip region. Error is returned when the
        /// list is empty, the index is past the end, or no panel or item is found.
        /// </summary>
        public enum ClippingResult
        {
            InsideClippingArea,
            BelowClippingArea,
            AboveClippingArea,
            Error
        }

        /// <summary>
        /// Dead zone for the vertical axis in Scroll: values from -0.2 to 0.2 leave the selection
        /// where it is.
        /// </summary>
        private const float AXIS_THRESHOLD = 0.2f;

        /// <summary>
        /// Items in display order, with index 0 as the top row.
        /// </summary>
        private List<GameObject> scrollableItems = new List<GameObject>();

        public UISprite SliderBar;
        public UISprite SliderNode;
        public bool LoopInput;
        /// <summary>
        /// Only the y part is used: it is added to the tallest widget height of the first measured
        /// item to give the row pitch.
        /// </summary>
        public Vector3 ItemOffset;

        /// <summary>
        /// Vertical shift applied to every row: item i sits at scrollOffset.y minus i row heights,
        /// so positive values move the rows up.
        /// </summary>
        private Vector3 scrollOffset;
        private float scrollBarPercentage;
        /// <summary>
        /// Row pitch, set only while it is still zero or less, so the first item added decides it.
        /// For example, a 40 unit widget with ItemOffset.y 5 gives rows 45 apart.
        /// </summary>
        private float scrollableItemHeight;
        private int currentlySelectedItemIndex;
        /// <summary>
        /// Limits that ScrollToCurrentIndex clamps scrollOffset.y into. Only SetScrollBounds sets
        /// them, when index 0 is selected.
        /// </summary>
        private float minScrollOffset;
        private float maxScrollOffset;
        /// <summary>
        /// Ensures the panel depth is added to the slider sprites a single time.
        /// </summary>
        private bool IsScrollbarDepthSet;
        /// <summary>
        /// When false, UpdateHighlight leaves every item's focus state alone.
        /// </summary>
        private bool inFocus = true;

        /// <summary>
        /// Starts true so the first Update lays out whatever was added before it.
        /// </summary>
        private bool doesUINeedUpdate = true;
        public bool UINeedsUpdate
        {
            get { return doesUINeedUpdate; }
            set { doesUINeedUpdate = value; }
        }

        public int GetIndex()
        {
            return currentlySelectedItemIndex;
        }

        /// <summary>
        /// No range check is made here. IsItemInClipRange clamps the stored index into the list's
        /// bounds when FocusOnCurrentlySelectedItem calls it.
        /// </summary>
        public void SetIndex(int newIndex)
        {
            currentlySelectedItemIndex = newIndex;
            UINeedsUpdate = true;
            FocusOnCurrentlySelectedItem();
        }

        public GameObject GetCurrentGameObject()
        {
            if (currentlySelectedItemIndex >= 0 && currentlySelectedItemIndex < scrollableItems.Count)
            {
                return scrollableItems[currentlySelectedItemIndex];
            }
            return null;
        }

        /// <summary>
        /// Only the upper bound is checked.
        /// </summary>
        public GameObject GetGameObjectAtIndex(int index)
        {
            if (index < scrollableItems.Count)
            {
                return scrollableItems[index];
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, so changes made through it do not set the update flag.
        /// </summary>
        public List<GameObject> GetListOfScrollingItems()
        {
            return scrollableItems;
        }

        /// <summary>
        /// Destroys the items together with the list.
        /// </summary>
        public void OnDestroy()
        {
            for (int i = 0; i < scrollableItems.Count; i++)
            {
                Destroy(scrollableItems[i]);
            }
            scrollableItems.Clear();
        }

        public void Start()
        {
        }

        /// <summary>
        /// Runs the layout at most once per frame, however many changes set the flag in between.
        /// </summary>
        public void Update()
        {
            if (doesUINeedUpdate)
            {
                UpdateUI();
                doesUINeedUpdate = false;
            }
        }

        public void RemoveItem(int index)
        {
            if (index >= 0 && index < scrollableItems.Count)
            {
                Destroy(scrollableItems[index]);
                scrollableItems.RemoveAt(index);
                doesUINeedUpdate = true;
            }
        }

        public void AddItem(GameObject newScrollableItem)
        {
            // Scale is reset to one after parenting so every row is drawn at this list's scale.
            newScrollableItem.transform.parent = transform;
            newScrollableItem.transform.localScale = Vector3.one;
            scrollableItems.Add(newScrollableItem);
            // Needs a panel on the parent. Its depth is added to each widget in the item so the
            // item draws relative to that panel.
            UIPanel panel = transform.parent.GetComponent<UIPanel>();
            int parentDepth = panel.depth;

            UIWidget[] widgets = newScrollableItem.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgets)
            {
                widget.depth += parentDepth;
            }

            // Row height comes from the tallest widget of the item plus ItemOffset.y.
            if (scrollableItemHeight <= 0)
            {
                UIWidget[] itemsScrollingWidget = newScrollableItem.GetComponentsInChildren<UIWidget>();
                for (int i = 0; i < widgets.Length; i++)
                {
                    if (itemsScrollingWidget[i].height > scrollableItemHeight)
                    {
                        scrollableItemHeight = itemsScrollingWidget[i].height + ItemOffset.y;
                    }
                }
            }
            doesUINeedUpdate = true;
        }

        /// <summary>
        /// Same as AddItem but inserts at the given position. Items from there on move down one
        /// place, and the selected index is not adjusted.
        /// </summary>
        public void AddItemAtIndex(int index, GameObject newScrollableItem)
        {
            newScrollableItem.transform.parent = transform;
            newScrollableItem.transform.localScale = Vector3.one;
            scrollableItems.Insert(index, newScrollableItem);
            UIPanel panel = transform.parent.GetComponent<UIPanel>();
            int parentDepth = panel.depth;

            UIWidget[] widgets = newScrollableItem.GetComponentsInChildren<UIWidget>();
            foreach(UIWidget widget in widgets)
            {
                widget.depth += parentDepth;
            }

            if (scrollableItemHeight <= 0)
            {
                UIWidget[] itemsScrollingWidget = newScrollableItem.GetComponentsInChildren<UIWidget>();
                for (int i = 0; i < itemsScrollingWidget.Length; i++)
                {
                    if (itemsScrollingWidget[i].height > scrollableItemHeight)
                    {
                        scrollableItemHeight = itemsScrollingWidget[i].height + ItemOffset.y;
                    }
                }
            }
            doesUINeedUpdate = true;
        }

        /// <summary>
        /// Places the item at scrollOffset.y minus index row heights, with x and z at zero. With
        /// height 45 and offset 0, item 2 lands at y -90.
        /// </summary>
        private void RepositionItem(int index)
        {
            float offset = scrollOffset.y;
            for (int i = 0; i < index; i++)
            {
                offset -= scrollableItemHeight;
            }
            scrollableItems[index].transform.localPosition = new Vector3(0, offset, 0);
        }

        private void RepositionAllItems()
        {
            for (int i = 0; i < scrollableItems.Count; i++)
            {
                RepositionItem(i);
            }
        }

        /// <summary>
        /// Marks only the selected item's Widget as focused and all others as not. Items without a
        /// Widget are skipped.
        /// </summary>
        private void UpdateHighlight()
        {
            if (!inFocus)
            {
                return;
            }
            for (int i = 0; i < scrollableItems.Count; i++)
            {
                Widget widget = scrollableItems[i].GetComponent<Widget>();
                if (widget != null)
                {
                    widget.InFocus = (i == currentlySelectedItemIndex);
                }
            }
        }

        /// <summary>
        /// Shifts every row up by one row height, which brings an item below the clip area toward
        /// view.
        /// </summary>
        private void MoveItemsUp()
        {
            scrollOffset += new Vector3(0, scrollableItemHeight, 0);
            RepositionAllItems();
        }

        private void MoveItemsDown()
        {
            scrollOffset -= new Vector3(0, scrollableItemHeight, 0);
            RepositionAllItems();
        }

        /// <summary>
        /// Toggle main selection
        /// </summary>
        /// <param name="hide">Show selection when true</param>
        public void HideSelection(bool hide)
        {
            // The flag becomes inFocus. False clears focus on every item and stops UpdateHighlight
            // from restoring it. True re-applies the highlight to the selected item.
            inFocus = hide;
            if (!hide)
            {
                for (int j = 0; j < scrollableItems.Count; j++)
                {
                    Widget widget = scrollableItems[j].GetComponent<Widget>();
                    if (widget != null)
                    {
                        widget.InFocus = false;
                    }
                }
            }
            else
            {
                UpdateHighlight();
            }
        }

        /// <summary>
        /// Steps the offset one row at a time until the selected item is neither above nor below
        /// the clip region. With no items or no panel, the check returns Error and both loops end
        /// at once.
        /// </summary>
        public void FocusOnCurrentlySelectedItem()
        {
            while (IsItemInClipRange() == ClippingResult.AboveClippingArea)
            {
                MoveItemsDown();
            }
            while (IsItemInClipRange() == ClippingResult.BelowClippingArea)
            {
                MoveItemsUp();
            }
        }

        /// <summary>
        /// Scroll the list if possible.
        /// </summary>
        /// <param name="x">Right(+)/Left(-)</param>
        /// <param name="y">Up(+)/Down(-)</param>
        public bool Scroll(float x, float y)
        {
            // Only the vertical axis is read and x is ignored. A y inside the dead zone keeps the
            // index but still returns true and flags a redraw. False comes back only when a move
            // is refused at an end with LoopInput off.
            bool didScroll = true;
            int oldSelectedItemIndex = currentlySelectedItemIndex;
            if (y > AXIS_THRESHOLD)
            {
                currentlySelectedItemIndex--;
                // Moving up from the top wraps to the last item when looping. Otherwise it stays
                // at 0 with no sound.
                if (currentlySelectedItemIndex < 0)
                {
                    if (LoopInput)
                    {
                        currentlySelectedItemIndex = scrollableItems.Count - 1;
                        GameEventManager.Instance.FireEvent(new UISFXEvent
                        {
                            SFXType = UiSfxManager.UIEventType.MenuUp
                        });
                    }
                    else
                    {
                        currentlySelectedItemIndex = 0;
                        didScroll = false;
                    }
                }
                else
                {
                    GameEventManager.Instance.FireEvent(new UISFXEvent
                    {
                        SFXType = UiSfxManager.UIEventType.MenuUp
                    });
                }
            }
            else if (y < -AXIS_THRESHOLD)
            {
                currentlySelectedItemIndex++;
                // Moving down stops at the end of the list, or when the next item is inactive in
                // the hierarchy, so inactive trailing items count as past the end. With LoopInput
                // the selection wraps to 0.
                if (currentlySelectedItemIndex >= scrollableItems.Count ||
                    !scrollableItems[currentlySelectedItemIndex].activeInHierarchy)
                {
                    if (LoopInput)
                    {
                        currentlySelectedItemIndex = 0;
                        GameEventManager.Instance.FireEvent(new UISFXEvent
                        {
                            SFXType = UiSfxManager.UIEventType.MenuDown
                        });
                    }
                    else
                    {
                        // Steps back to the item that was selected before the move.
                        currentlySelectedItemIndex--;
                        didScroll = false;
                    }
                }
                else
                {
                    GameEventManager.Instance.FireEvent(new UISFXEvent
                    {
                        SFXType = UiSfxManager.UIEventType.MenuDown
                    });
                }
            }
            // Adjusts the offset before the redraw flag is set. The new positions are applied in
            // the next UpdateUI.
            ScrollToCurrentIndex(currentlySelectedItemIndex, oldSelectedItemIndex);

            doesUINeedUpdate = true;
            return didScroll;
        }

        /// <summary>
        /// Sets scrolling bounds whenever selected Index is 0, a.k.a. at top of scroll list.
        /// </summary>
        private void SetScrollBounds()
        {
            // Only runs with the first item selected, when the offset sits at its top. It counts
            // active items fully inside the clip region and allows one row of scrolling per item
            // not counted. For example, 10 items with 4 inside and row height 45 give a maximum
            // offset of 270.
            if (currentlySelectedItemIndex == 0)
            {

                minScrollOffset = 0;
                maxScrollOffset = 0;
                int happilyInsideItems = 0;
                for (int i = 0; i < scrollableItems.Count; i++)
                {
                    if (!scrollableItems[i].activeInHierarchy)
                    {
                        continue;
                    }
                    GenericScrollingList.ClippingResult result = IsItemInClipRange(i);
                    if (result == ClippingResult.InsideClippingArea)
                    {
                        happilyInsideItems++;
                    }
                }
                maxScrollOffset = (scrollableItems.Count - happilyInsideItems) * scrollableItemHeight;
            }
        }

        private void ScrollToCurrentIndex(int newIndex, int oldIndex)
        {
            // Tests the newly selected item at its current position. If it is out of view, the
            // offset moves by the index change in rows, so a wrap from the last to the first of 10
            // items moves it by -9 rows before the clamp.
            if (IsItemInClipRange() == ClippingResult.AboveClippingArea
                || IsItemInClipRange() == ClippingResult.BelowClippingArea)
            {
                int dindex = newIndex - oldIndex;
                scrollOffset += dindex * new Vector3(0, scrollableItemHeight, 0);

                if (scrollOffset.y < minScrollOffset)
                {
                    scrollOffset.y = minScrollOffset;
                }
                else if (scrollOffset.y > maxScrollOffset)
                {
                    scrollOffset.y = maxScrollOffset;
                }
            }
        }

        private void UpdateScrollBar()
        {
            // Adds the parent panel's depth to the bar and node, the same adjustment AddItem makes
            // for item widgets.
            if (!IsScrollbarDepthSet)
            {
                UIPanel panel = transform.parent != null ? transform.parent.GetComponent<UIPanel>() : null;
                if (panel != null)
                {
                    int parentDepth = panel.depth;
                    if (SliderBar != null) SliderBar.depth += parentDepth;
                    if (SliderNode != null) SliderNode.depth += parentDepth;
                }
                IsScrollbarDepthSet = true;
            }

            {
                if(scrollableItems.Count <= 0)
                {
                    scrollBarPercentage = 0;
                }
                else if (scrollableItems.Count - 1 > 0)
                {
                    // Fraction of the way down the list the selection is: with 5 items and index 2
                    // this is 0.5. A single item gives 0.
                    scrollBarPercentage = (float)(currentlySelectedItemIndex) / (float)(scrollableItems.Count - 1);
                }
                else
                {
                    scrollBarPercentage = 0;
                }
                // set height
                if (scrollableItems.Count > 0 && SliderBar != null && SliderNode != null)
                {
                    // Node length is the bar length split evenly per item, so a bar of 200 over 5
                    // items gives 40.
                    SliderNode.height = (SliderBar.height) / (scrollableItems.Count);
                }
                if (SliderBar != null && SliderNode != null)
                {
                    float newNodeY = SliderBar.height - SliderNode.height;
                    if (newNodeY == float.NaN)
                    {
                        newNodeY = 0;
                    }
                    if (scrollBarPercentage == float.NaN)
                    {
                        scrollBarPercentage = 0;
                    }
                    if (SliderNode != null)
                    {
                        float x = SliderBar.transform.localPosition.x;
                        // The node starts centred at the top of the bar and moves down by the
                        // percentage of the bar's free length. With bar 200, node 40 and 0.5, it
                        // sits 80 below its top position.
                        float y = SliderBar.transform.localPosition.y + SliderBar.height / 2 -
                                  SliderNode.height / 2 + (-scrollBarPercentage * newNodeY);
                        float z = SliderNode.transform.localPosition.z;
                        SliderNode.transform.localPosition = new Vector3(x, y, z);
                    }
                }
            }
        }

        private ClippingResult IsItemInClipRange()
        {
            return IsItemInClipRange(currentlySelectedItemIndex);
        }

        private ClippingResult IsItemInClipRange(int index)
        {
            // Clamps the stored selection into range on every check, even when another index is
            // asked for. With an empty list the index becomes -1.
            if (currentlySelectedItemIndex < 0)
            {
                currentlySelectedItemIndex = 0;
            }
            if (currentlySelectedItemIndex > scrollableItems.Count - 1)
            {
                currentlySelectedItemIndex = scrollableItems.Count - 1;
            }
            if (scrollableItems.Count == 0 || index >= scrollableItems.Count)
            {
                return ClippingResult.Error;
            }
            GameObject item = scrollableItems[index];
            // Uses the panel on this object if there is one, otherwise the parent's.
            UIPanel panel = transform.GetComponent<UIPanel>();
            if (panel == null)
            {
                panel = transform.parent.GetComponent<UIPanel>();
            }

            if (panel == null || item == null)
            {
                return ClippingResult.Error;
            }

            // The tests treat local y 0 as the top of the view and compare the item's bottom edge
            // only against the clip height w.
            Vector4 clipRegion = panel.finalClipRegion;

            // Distance from the top to the item's bottom edge. An item at y -90 with row 45 gives
            // 135, so it counts as below the view when the clip height is less than 135.
            float checkPosition = -item.transform.localPosition.y + scrollableItemHeight;

            if (checkPosition > clipRegion.w)
            {
                return ClippingResult.BelowClippingArea;
            }
            // Any item above y 0 counts as above the view.
            if (item.transform.localPosition.y > 0)
            {
                return ClippingResult.AboveClippingArea;
            }

            return ClippingResult.InsideClippingArea;
        }

        /// <summary>
        /// Clear the contents of the list and reset the index.
        /// </summary>
        public void ClearList()
        {
            // Unlike RemoveItem, this does not set the update flag, and the row height and scroll
            // bounds are kept.
            for (int i = 0; i < scrollableItems.Count; i++)
            {
                Destroy(scrollableItems[i]);
            }
            scrollableItems.Clear();
            currentlySelectedItemIndex = 0;
            scrollOffset = Vector3.zero;
        }

        /// <summary>
        /// Order matters: items are placed first so the highlight and the clip checks in
        /// SetScrollBounds see the current positions.
        /// </summary>
        public void UpdateUI()
        {
            RepositionAllItems();
            UpdateHighlight();
            UpdateScrollBar();
            SetScrollBounds();
        }
    }
}
