/*
 * A list view controller whose Init builds the view straight away through LoadDataForView and
 * BuildView, then ends without waiting a frame. It holds grid, row prefab and select button
 * references.
 */
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class ListViewController : ViewController
    {
        public UIGrid grid;
        public GameObject rowPrefab;
        public GameObject selectButton;
        public string tableText;

        public override IEnumerator Init()
        {
            LoadDataForView();
            yield break;
        }

        public void LoadDataForView()
        {
            BuildView();
        }

        private void BuildView()
        {
        }
    }
}
