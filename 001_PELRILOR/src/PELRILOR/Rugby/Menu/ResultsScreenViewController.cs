/*
 * Sets up the results screen so stick and d-pad input scroll a generic list. Init points both
 * inputs at one handler and finishes in a single step.
 */
using UnityEngine;
using System.Collections;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

//****************************************************************************
// ResultsScreenViewController
//****************************************************************************

namespace PELRILOR.Rugby.Menu
{
    public class ResultsScreenViewController : ViewController
    {
        public GameObject ScrollableItem;
        public GenericScrollingList ScrollingList;

        public override IEnumerator Init()
        {
            Widget widget = GetComponent<Widget>();
            widget.RegisterAction(InputType.analogStickOne, OnDPAD);
            widget.RegisterAction(InputType.dPad, OnDPAD);

            yield break;
        }

        public void OnDPAD( InputData data )
        {
            // Passes both axis values through as they are; the list decides how to scroll.
            ScrollingList.Scroll( data.axis.x, data.axis.y );
        }
    }
}
