/*
 * Sets up a team select screen where each team button takes A, X, L1 and R1, and a label shows one
 * of two selection category names. The shoulder buttons move an index through that category list
 * and rewrite the label.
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
    public class TeamSelectGenericTournamentViewController : ViewController
    {
        public GameObject[] teamButtons;
        public GameObject overlayPanel;
        public GameObject seasonHubPanel;

        public UILabel labelContent;

        private int selectionCategoryCount;
        String[] selectionCategories = { "International", "Aviva Premiership" };

        public override IEnumerator Init()
        {
            selectionCategoryCount = 0;
            labelContent.text = selectionCategories[0];

            // Each entry in teamButtons needs a Widget component, because the GetComponent result
            // is used without a check.
            foreach (GameObject team in teamButtons)
            {
                Widget w = team.GetComponent<Widget>();
                w.RegisterAction(InputType.aButton, ShowTeamDetail);
                w.RegisterAction(InputType.xButton, ShowSeasonHub);
                w.RegisterAction(InputType.l1, CycleTextBackward);
                w.RegisterAction(InputType.r1, CycleTextForward);

            }
			
            yield break;
        }

        void ShowSeasonHub(InputData data)
        {
		    
        }

        void ShowTeamDetail(InputData data)
        {
        }

        /// <summary>
        /// Wraps around with modulo. With two categories, index 1 becomes (1 + 1) % 2 = 0.
        /// </summary>
        void CycleTextForward(InputData data)
        {
            selectionCategoryCount = (selectionCategoryCount + 1) % selectionCategories.Length;
            labelContent.text = selectionCategories[selectionCategoryCount];
        }

        /// <summary>
        /// Unlike the forward step, this does not wrap. From index 0 it decrements to -1 and is
        /// clamped back to 0, so the label stays on the first category.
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
