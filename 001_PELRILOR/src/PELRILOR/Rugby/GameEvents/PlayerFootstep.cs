using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
	/// <summary>
	/// Public fields, not properties; all default to zero when unset.
	/// </summary>
	public class PlayerFootstep : Event
	{
        public Vector3 FootPosition;	// The world space position of this foot.
        public float FootAngle;			// The angle of this foot, in world space.
        public float PlayerSpeed;
	}
}
