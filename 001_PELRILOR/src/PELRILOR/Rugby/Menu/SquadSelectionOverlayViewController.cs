/*
 * View controller whose Init coroutine scales its transform to 1.5 on every axis and ends
 * immediately without waiting a frame.
 */
using UnityEngine;
using System.Collections;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    public class SquadSelectionOverlayViewController : ViewController
    {
        public GameObject playerSelectButton;

        public override IEnumerator Init()
        {
            transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

            yield break;
        }
    }
}
