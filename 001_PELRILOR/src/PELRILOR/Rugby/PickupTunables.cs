/*
 * Holds the distance, height, speed, turn-rate and timing limits for picking up the ball and for
 * diving on a loose ball, each described by its Inspector tooltip. The shared instance is reached
 * through TunablesManager.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class PickupTunables : MonoBehaviour
    {
        /// <summary>
        /// Defaults nest the distances: a pickup may start within 50, a standing pickup within 1.0,
        /// and holding the ball needs 1.5 or less.
        /// </summary>
        [Tooltip("This is the distance to the ball the player must be within to start a pickup")]
        public float PickupStartThreshold = 50.0f;

        [Tooltip("This is the distance to the ball the player must be within to start a standing pickup")]
        public float PickupStandingThreshold = 1.0f;

        [Tooltip("This is the angle at which a player will break out of a pickup (currently disabled)")]
        public float PickupAngleThresholdDegrees = 75.0f;

        [Tooltip("This is the distance a player must be from the ball to be able to hold it")]
        public float PickupHoldThreshold = 1.5f;

        /// <summary>
        /// Same 0.5 default as DiveOnBallMaxHeight, but the two are separate fields, so changing
        /// one leaves the other alone.
        /// </summary>
        [Tooltip("This is the max height that ball can be off of the ground for a pickup to occur")]
        public float PickupBallLevel = 0.5f;

        [Tooltip("This is the max speed at which we consider the player to be standing")]
        public float PickupStandingMaxSpeed = 0.2f;

        /// <summary>
        /// At the default 700 degrees per second, a 180 degree turn takes about 0.26 seconds.
        /// </summary>
        [Tooltip("This is the max speed at which a player can turn during a pickup, in degrees/sec")]
        public float PickupTurningMaxRate = 700.0f;

        [Tooltip("This is the time used to crossfade back into the movement state")]
        public float PickupTransitionOutTimeSeconds = 0.35f;

        /// <summary>
        /// Each of the four dive variants pairs an offset with a contact time. All four offsets
        /// share the same default vector, so by default only the contact times differ: 1.1, 0.95,
        /// 0.96 and 0.901.
        /// </summary>
        [Tooltip("This is the offset from the player's current position to the position where they will gain possession of the ball")]
        public Vector3 DiveOnBallForRuckOffset = new Vector3(0.5f, 0.0f, 5.5f);

        [Tooltip("This is the time into the animation where the player will gain possession of the ball")]
        public float DiveOnBallForRuckContactTime = 1.1f;

        [Tooltip("This is the offset from the player's current position to the position where they will gain possession of the ball")]
        public Vector3 DiveOnBallForTryGenericOffset = new Vector3(0.5f, 0.0f, 5.5f);

        [Tooltip("This is the time into the animation where the player will gain possession of the ball")]
        public float DiveOnBallForTryGenericContactTime = 0.95f;

        [Tooltip("This is the offset from the player's current position to the position where they will gain possession of the ball")]
        public Vector3 DiveOnBallForTryGetUpOffset = new Vector3(0.5f, 0.0f, 5.5f);

        [Tooltip("This is the time into the animation where the player will gain possession of the ball")]
        public float DiveOnBallForTryGetUpContactTime = 0.96f;

        [Tooltip("This is the offset from the player's current position to the position where they will gain possession of the ball")]
        public Vector3 DiveOnBallForTryCelebrateOffset = new Vector3(0.5f, 0.0f, 5.5f);

        [Tooltip("This is the time into the animation where the player will gain possession of the ball")]
        public float DiveOnBallForTryCelebrateContactTime = 0.901f;

        [Tooltip("This is the maximum distance that the player can be from the predicted target position of the ball")]
        public float DiveOnBallMaxDistance = 7.0f;

        [Tooltip("This is the maximum height that the ball can be for the player to dive on it")]
        public float DiveOnBallMaxHeight = 0.5f;

        /// <summary>
        /// The defensive-zone and open-field threat distances are separate fields that both default
        /// to 10.
        /// </summary>
        [Tooltip("This is the distance an opponent must be from to be considered a threat while in the defensive zone")]
        public float DiveOnBallDefensiveMinThreatDistance = 10.0f;

        [Tooltip("This is the distance an opponent must be from to be considered a threat while in open field")]
        public float DiveOnBallForRuckMinThreatDistance = 10.0f;

        /// <summary>
        /// For example, a ball velocity of 4 becomes 3 at the default 0.75.
        /// </summary>
        [Tooltip("This is the value used to scale the velocity of the ball when predicting where the ball where be for a dive.")]
        public float DiveOnBallVelocityScalar = 0.75f;
        
        [Tooltip("This is the maximum velocity that the ball can be moving across the field at which the player can still dive on it.")]
        public float DiveOnBallMaxHorizontalVelocity = 5.0f;
        
        /// <summary>
        /// Reads the Pickup reference from the TunablesManager instance.
        /// </summary>
        public static PickupTunables GetInstance()
        {
            return TunablesManager.GetInstance().Pickup;
        }
	}
}
