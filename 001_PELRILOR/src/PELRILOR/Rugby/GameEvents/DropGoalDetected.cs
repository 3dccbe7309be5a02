/*
 * Event naming the Player whose drop goal was detected, for subscribers.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class DropGoalDetected : Event
    {
        public Player Player { get; set; }
    }
}
