/*
 * Holds references for a results list view: a grid, row prefab, select button, qualification popup
 * and table text. Init ends at once without waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class ResultsListViewController : ViewController
    {
        public UIGrid grid;
        public GameObject rowPrefab;
        public GameObject selectButton;
        public GameObject qualificationPopup;
        public string tableText;

        public override IEnumerator Init()
        {
            yield break;
        }

        private void SetUpQualificationPopup(InputData data)
        {
        }

        private void ReturnToHubView(InputData data)
        {
        }
    }
}
