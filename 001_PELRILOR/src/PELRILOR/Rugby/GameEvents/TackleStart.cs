/*
 * Event carrying tackler and tacklee IDs and roles plus world position; its base is the same
 * PELRILOR.Event written in full.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    using UnityEngine;

    public class TackleStart : PELRILOR.Event
    {
        public int TacklerId { get; set; }
        public PlayerRole TacklerPositionId { get; set; }
        public int TackleeId { get; set; }
        public PlayerRole TackleePositionId { get; set; }
        public Vector3 Position{ get; set; }
    }
}
