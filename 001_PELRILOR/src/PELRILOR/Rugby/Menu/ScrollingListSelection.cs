/*
 * Collects the child objects of itemContainer and the scroll bar found on selectButton when
 * InitScroll runs, and keeps a running time in Update. InitScroll has to run before the item list
 * and scroll bar hold anything.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollingListSelection : MonoBehaviour
    {
        public GameObject selectButton;
        public GameObject itemContainer;

        GameObject verticalScrollBar;
        List<GameObject> items;
        UIScrollBar verticalScroll;
        float scrollTime;
        float scrollDelay;
        int itemIndex;

        /// <summary>
        /// scrollTime grows every frame while the component is active, and InitScroll sets it back
        /// to zero.
        /// </summary>
        void Update()
        {
            scrollTime += Time.deltaTime;
        }

        void Start()
        {
        }

        public void InitScroll()
        {
            items = new List<GameObject>();

            itemIndex = 0;
            scrollTime = 0;
            scrollDelay = 0.1f;

            verticalScrollBar = selectButton;

            verticalScroll = verticalScrollBar.GetComponent<UIScrollBar>();

            // Only direct children are collected, in transform order.
            foreach (Transform item in itemContainer.transform)
            {
                items.Add(item.gameObject);
            }
        }

        public int GetItemIndex()
        {
            return itemIndex;
        }

        public void MoveScrollBar(GameObject currentCell)
        {
        }
    }
}
