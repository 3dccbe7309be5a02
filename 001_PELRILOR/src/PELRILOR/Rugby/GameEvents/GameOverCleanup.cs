/*
 * Field-less event; its nested HideRefereeMessage is a separate Type key from the top-level class
 * of that name.
 */
using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
	public class GameOverCleanup : Event
	{
        public class HideRefereeMessage : Event
        {
            public Rugby.Menu.GameHudViewController.Side Side { get; set; }
            public bool LetTimerFinish = false;
        }
    }
}
