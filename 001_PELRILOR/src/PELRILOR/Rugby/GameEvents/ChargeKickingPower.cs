using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A kicker is charging a kick from a stoppage; BallTarget is where it is aimed.
    /// </summary>
    public class ChargeKickingPower : Event
    {
        public Vector3 BallTarget { get; set; }
    }
}
