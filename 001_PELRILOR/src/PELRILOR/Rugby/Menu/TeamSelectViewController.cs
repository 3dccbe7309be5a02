/*
 * Sets up a team select screen whose label starts on the first of two category names and whose
 * overlay panel's widget takes the A button. Init checks the label and overlay for null, so either
 * may be left unassigned. The two cycle methods move an index through the categories, wrapping
 * forward and clamping at zero going backward, and rewrite the label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class TeamSelectViewController : ViewController
    {
        public GameObject[] teamButtons;
        public GameObject overlayPanel;
        public GameObject nextPanel;

        public UILabel labelContent;

        private int selectionCategoryCount;
        String[] selectionCategories = { "International", "Aviva Premiership" };

        public override IEnumerator Init()
        {
            selectionCategoryCount = 0;
            if (labelContent != null)
            {
                labelContent.text = selectionCategories[0];
            }

            if (overlayPanel != null)
            {
                overlayPanel.GetComponent<Widget>().RegisterAction(InputType.aButton, ShowTeamDetail);
            }
            
            yield break;
        }

        void ShowTeamDetail(InputData data)
        {
        }

        void CycleTextForward(InputData data)
        {
            selectionCategoryCount = (selectionCategoryCount + 1) % selectionCategories.Length;
            labelContent.text = selectionCategories[selectionCategoryCount];
        }

        /// <summary>
        /// Example: at index 1 this moves to 0. At 0 it goes to -1 and is reset to 0.
        /// </summary>
        void CycleTextBackward(InputData data)
        {
            selectionCategoryCount--;
            if (selectionCategoryCount < 0)
            {
                selectionCategoryCount = 0;
            }
            labelContent.text = selectionCategories[selectionCategoryCount];
        }
    }
}
