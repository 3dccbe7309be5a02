/*
 * Event carrying a player's ID, role and world position as they join a ruck.
 */
using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;

    public class PlayerEnteredRuck : Event
    {
        public int PlayerId { get; set; }
        public PlayerRole PlayerPositionId { get; set; }
        public Vector3 Position { get; set; }
    }
}
