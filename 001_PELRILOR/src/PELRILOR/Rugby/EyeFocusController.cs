/*
 * Drives a depth-of-field material from the positions of tracked gameplay objects.
 * SetupFocusTargets fills a reused list with ball, goal-post and player targets once the game is
 * loaded. Each Update then asks every target for its distance from the active camera and keeps the
 * nearest and farthest accepted distances. It can cap the far end near a clamp target, then turns
 * that span into four focus distances written as shader properties. Targets outside the bounds
 * box, behind the camera, too far away or too far off-axis are skipped, and if none remain the
 * default near and far distances are used.
 */
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby {
    public class EyeFocusController : UnityEngine.MonoBehaviour {
        /// <summary>
        /// Only the starting capacity of the target list; the list still grows if more targets are
        /// added.
        /// </summary>
        private const int MaxFocusTargets = 32;
        /// <summary>
        /// GetForwardDistance rejects any target farther than this from the camera.
        /// </summary>
        private const float FocusMaxDistance = 200.0f;
        /// <summary>
        /// GetForwardDistance rejects a target when its distance divided by the forward component
        /// exceeds this value.
        /// </summary>
        private const float FocusMaxComponentRatio = 2.0f;

        /// <summary>
        /// Share of the span beyond FocusRangeMax that shifts all four field values outward: a span
        /// of 80 with FocusRangeMax 60 and a value of 0.5 adds 10 to each.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float FocusNearPreference;
        // Attempt to focus on these object.
        public bool TrackBall;
        public bool TrackPlayers;
        public bool TrackGoalPost;
        // These are just here as a backup in case the camera manager has crashed.
        public Material DepthOfFieldMaterial;
        public PostCameraEffect CameraEffect;

        // List of current targets.
        private List<FocusTarget> focusTargets = new List<FocusTarget>(MaxFocusTargets);

        // Focus Preferences.
        public Vector4 FocusPercentages = new Vector4(0.5f, 0.8f, 0.2f, 0.9f);

        // Using preset camera properties.
        public float FocusRangeMax = 60.0f;
        /// <summary>
        /// Minimum in-focus span, blended from the narrow to the wide value as the camera field of
        /// view moves from FieldOfViewNarrow to FieldOfViewWide and clamped outside that range; a
        /// 20 degree view with these defaults gives 15.
        /// </summary>
        public float FocusRangeMinNarrow = 10.0f;
        public float FocusRangeMinWide = 20.0f;
        public float FieldOfViewNarrow = 10.0f;
        public float FieldOfViewWide = 30.0f;

        /// <summary>
        /// Used as the nearest and farthest distances in any frame where no target is accepted.
        /// </summary>
        public float DefaultNearDistance = 5.0f;
        public float DefaultFarDistance = 100.0f;

        // Shader properties.
        [Range(0, 4)]
        public int BlurSampleDistance = 2;
        [Range(0.0f, 1.0f)]
        public float BlurStrength = 1.0f;

        // Clamp focus distance for clamp targets (players and ball).
        public bool ClampTracking = true;
        /// <summary>
        /// Added to the clamp target's distance to give the farthest distance the far end may
        /// reach. It is also the margin by which a later clamp target must be nearer to move that
        /// limit.
        /// </summary>
        public float ClampBuffer = 10.0f;

        /// <summary>
        /// Base for the target types, holding the flag that makes a target's distance cap the far
        /// end in Update; in SetupFocusTargets only the goal-post point sets it.
        /// </summary>
        public class ClampFocusTarget {
            public bool IsClamp = false;

            public bool IsClampTarget() { return this.IsClamp; }
        }

        /// <summary>
        /// Fixed world point, used exactly as stored until it is reassigned.
        /// </summary>
        public class PointFocusTarget : ClampFocusTarget, FocusTarget {
            public Vector3 Target;

            public bool GetDistanceFrom(Vector3 source, Vector3 forward, bool clamp, out float distance) {
                return EyeFocusController.GetForwardDistance(this.Target, source, forward, clamp, out distance);
            }

            /// <summary>
            /// The interface method forwards to the base class flag, as in the other target types.
            /// </summary>
            bool FocusTarget.IsClampTarget() { return this.IsClampTarget(); }
        }

        /// <summary>
        /// Reads the Transform's current position each time a distance is requested, so the target
        /// follows the object.
        /// </summary>
        public class TransformFocusTarget : ClampFocusTarget, FocusTarget {
            public Transform Target;

            public bool GetDistanceFrom(Vector3 source, Vector3 forward, bool clamp, out float distance) {
                Vector3 point = this.Target.position;
                return EyeFocusController.GetForwardDistance(point, source, forward, clamp, out distance);
            }

            bool FocusTarget.IsClampTarget() { return this.IsClampTarget(); }
        }

        public class PlayerFocusTarget : ClampFocusTarget, FocusTarget {
            public Player Target;

            public bool GetDistanceFrom(Vector3 source, Vector3 forward, bool clamp, out float distance) {
                // A suspended player is reported as not accepted, so it adds nothing to the
                // near/far span.
                if (this.Target.IsSuspended) {
                    distance = 0;
                    return false;
                }

                Vector3 point = this.Target.Position;
                return EyeFocusController.GetForwardDistance(point, source, forward, clamp, out distance);
            }

            bool FocusTarget.IsClampTarget() { return this.IsClampTarget(); }
        }

        public class BallFocusTarget : ClampFocusTarget, FocusTarget {
            public Ball Target;

            public bool GetDistanceFrom(Vector3 source, Vector3 forward, bool clamp, out float distance) {
                Vector3 point = this.Target.Position;
                return EyeFocusController.GetForwardDistance(point, source, forward, clamp, out distance);
            }

            bool FocusTarget.IsClampTarget() { return this.IsClampTarget(); }
        }

        /// <summary>
        /// Contract used by Update: returning false skips the target, otherwise the out parameter
        /// carries its distance; IsClampTarget decides whether that distance also sets the far cap.
        /// </summary>
        public interface FocusTarget {
            bool GetDistanceFrom(Vector3 source, Vector3 forward, bool clamp, out float distance);
            bool IsClampTarget();
        }

        protected void Start() {
        }

        protected void OnDestroy() {
            this.ReleaseResouces();
        }

        /// <summary>
        /// Empties the target list and drops both material references; Update then keeps returning
        /// early until DepthOfFieldMaterial or CameraEffect is set again.
        /// </summary>
        public void ReleaseResouces() {
            this.focusTargets.Clear();
            this.DepthOfFieldMaterial = null;
            this.CameraEffect = null;
        }

        protected void Update() {
            Camera activeCamera = CameraManager.GetInstance().ActiveCamera;

            // Nothing is written this frame when the material or camera is missing; a material
            // recovered from CameraEffect here is only used from the next Update on.
            if (this.DepthOfFieldMaterial == null || activeCamera == null || this.focusTargets == null) {
                // Try to get a missing material.
                if (this.CameraEffect != null && this.CameraEffect.Algorithm != null) {
                    this.DepthOfFieldMaterial = this.CameraEffect.Algorithm;
                }
                return;
            }

            // Get world vectors.
            Vector3 sourcePosition = activeCamera.transform.position;
            Vector3 sourceForward = activeCamera.transform.forward;

            // isValid records that at least one target was accepted; isClamped records that a
            // clamp target has set clampDistance.
            bool isClamped = false;
            bool isValid = false;
            float clampDistance = 0.0f;
            float minDistance = 0.0f;
            float maxDistance = 0.0f;
            // Update near plane sliders.
            for (int i = 0; i < this.focusTargets.Count; i++) {
                float distance = 0.0f;
                if (!this.focusTargets[i].GetDistanceFrom(sourcePosition, sourceForward, this.ClampTracking, out distance)) {
                    continue;
                }

                if (isValid) {
                    // Combine trackers.
                    if (distance < minDistance) {
                        minDistance = distance;
                    }

                    if (distance > maxDistance) {
                        // The cliping has already occured for player tracking.
                        if (isClamped && distance > clampDistance) {
                            maxDistance = clampDistance;
                        }
                        else {
                            maxDistance = distance;
                        }
                    }
                }
                else {
                    isValid = true;
                    minDistance = distance;
                    maxDistance = distance;
                }

                // Player tracking clip.
                if (this.focusTargets[i].IsClampTarget() && this.ClampTracking) {
                    // clampDistance only moves nearer. The first clamp target sets it, and a later
                    // one replaces it only when more than ClampBuffer closer: with ClampBuffer 10,
                    // a clamp target at 30 sets 40, one at 35 leaves 40, and one at 20 sets 30.
                    if (!isClamped || distance < clampDistance - this.ClampBuffer) {
                        clampDistance = distance + this.ClampBuffer;
                    }

                    // Also trims a maxDistance taken from targets processed before this clamp
                    // target, so list order does not decide whether the cap applies.
                    if (maxDistance > clampDistance) {
                        maxDistance = clampDistance;
                    }

                    isClamped = true;
                }
            }

            // Nothing can be seen by the DoF, just resort to defaults.
            if (!isValid) {
                minDistance = this.DefaultNearDistance;
                maxDistance = this.DefaultFarDistance;
            }

            // Normalize the focus target so it matches the camera properties.
            float minRange = Mathf.Lerp(this.FocusRangeMinNarrow, this.FocusRangeMinWide, Mathf.Clamp01((activeCamera.fieldOfView - this.FieldOfViewNarrow) / (this.FieldOfViewWide - this.FieldOfViewNarrow)));

            // Filed has three sections, near, mid and far.
            float focusRange = maxDistance - minDistance;
            // Worked case: min 10 and max 90 give a span of 80. Because that exceeds FocusRangeMax
            // 60, nearRange becomes 60, farRange becomes 20 times FocusNearPreference, and the
            // span used below becomes 60. A span under minRange only widens nearRange and leaves
            // focusRange unchanged.
            float nearRange = focusRange;
            float farRange = 0.0f;

            if (focusRange > this.FocusRangeMax) {
                // Fix max range, adjust farplane.
                nearRange = this.FocusRangeMax;
                farRange = (focusRange - this.FocusRangeMax) * this.FocusNearPreference;

                // Use to generate the mid range.
                focusRange = nearRange;
            }
            else if (focusRange < minRange) {
                nearRange = minRange;
            }

            // Calculate the filed values.
            Vector4 field = new Vector4(
                minDistance * this.FocusPercentages.x + farRange,
                minDistance * this.FocusPercentages.y + farRange,
                nearRange * this.FocusPercentages.z + farRange + minDistance + focusRange,
                nearRange * this.FocusPercentages.w + farRange + minDistance + focusRange);

            // With min 10, nearRange and span 60, farRange 10 and the default percentages, the
            // four values come out as 15, 18, 92 and 134, so they rise in order. The near pair is
            // only written when GraphicsSettings.DofHasNearPlane() returns true.
            if (GraphicsSettings.DofHasNearPlane()) {
                this.DepthOfFieldMaterial.SetFloat("_DepthNearClose", field.x);
                this.DepthOfFieldMaterial.SetFloat("_DepthNearFar", field.y);
            }

            this.DepthOfFieldMaterial.SetFloat("_DepthFarClose", field.z);
            this.DepthOfFieldMaterial.SetFloat("_DepthFarFar", field.w);
            this.DepthOfFieldMaterial.SetFloat("_BlendStrength", this.BlurStrength);
            this.DepthOfFieldMaterial.SetFloat("_BlurSampleDistance", (float)this.BlurSampleDistance);
        }

        /// <summary>
        /// Puts inspector values back in order by lowering the smaller value of each pair to 0.0001
        /// below its partner: y is capped at 1, x is kept below y, z below w, and the default near
        /// distance below the far one. For y 1.2 and x 1, y becomes 1 and x becomes 0.9999.
        /// </summary>
        public void Unbork() {
            // Fix any changes to the editor variables.
            if (this.FocusPercentages.y > 1) {
                this.FocusPercentages.y = 1;
            }
            if (this.FocusPercentages.x >= this.FocusPercentages.y) {
                this.FocusPercentages.x = this.FocusPercentages.y - 0.0001f;
            }
            if (this.FocusPercentages.z >= this.FocusPercentages.w) {
                this.FocusPercentages.z = this.FocusPercentages.w - 0.0001f;
            }
            if (this.DefaultNearDistance >= this.DefaultFarDistance) {
                this.DefaultNearDistance = this.DefaultFarDistance - 0.0001f;
            }
        }

        /// <summary>
        /// True only when a RugbyGame exists with a referee and the GameManager reports the game
        /// loaded.
        /// </summary>
        public bool IsGameReadyForDof() {
            // Something has died and there is nothing for us to track (probably a quit game).
            if (!RugbyGame.Exists()) {
                return false;
            }

            Referee referee = RugbyGame.GetInstance().Referee;
            if (referee == null) {
                return false;
            }

            // Make sure we only activate when the game is ready.
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager == null || !gameManager.IsGameLoaded) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the target list in the order ball, goal post, away players, home players. The
        /// list is cleared first, so a call before the game is ready leaves it empty and Update
        /// falls back to the defaults.
        /// </summary>
        public void SetupFocusTargets() {
            // Cancel any list, because we should reuse the allocated vector.
            this.focusTargets.Clear();

            // Check the game is loaded and wjich all the objects we need.
            if (!this.IsGameReadyForDof()) {
                return;
            }

            Referee referee = RugbyGame.GetInstance().Referee;
            if (referee == null) {
                return;
            }

            if (this.TrackBall) {
                EyeFocusController.BallFocusTarget ball = new EyeFocusController.BallFocusTarget();
                ball.Target = referee.Ball;
                this.focusTargets.Add(ball);
            }

            if (this.TrackGoalPost) {
                EyeFocusController.PointFocusTarget goalPost = new EyeFocusController.PointFocusTarget();
                // The goal-post z is computed once from the possessing team's direction and stays
                // fixed until SetupFocusTargets runs again.
                goalPost.Target = new Vector3(0.0f, 0.0f, referee.PossessionTeam.TargetDirection * FieldConstants.GoalLineZ);
                goalPost.IsClamp = true;
                this.focusTargets.Add(goalPost);
            }

            if (this.TrackPlayers) {
                // Assume player list is static, doesn't change during gameplay.
                for (int i = 0; i < referee.AwayTeam.Players.Length; i++) {
                    Player player = referee.AwayTeam.Players[i];
                    EyeFocusController.PlayerFocusTarget playerFocus = new EyeFocusController.PlayerFocusTarget();
                    playerFocus.Target = player;
                    this.focusTargets.Add(playerFocus);
                }

                for (int i = 0; i < referee.HomeTeam.Players.Length; i++) {
                    Player player = referee.HomeTeam.Players[i];
                    EyeFocusController.PlayerFocusTarget playerFocus = new EyeFocusController.PlayerFocusTarget();
                    playerFocus.Target = player;
                    this.focusTargets.Add(playerFocus);
                }
            }
        }

        // Special case if a point is ignored if it is outside a bounded plane.
        public static bool IgnoreFocusForPosition(Vector3 position) {
            // Checked on the unclamped target, so a point outside this box is skipped even when
            // clamping is on.
            if (Mathf.Abs(position.x) > 128.30f || Mathf.Abs(position.y) > 128.30f || Mathf.Abs(position.z) > 128.30f) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the straight-line distance from source to the target, after optional clamping
        /// into the box below, not the depth along forward. It returns false in four cases: the
        /// target lies outside IgnoreFocusForPosition's box; the Util.VectorComponent value of
        /// delta against forward is at most 0.0001, which also keeps the later division off zero;
        /// the distance exceeds 200; or the distance divided by that value exceeds 2.
        /// </summary>
        public static bool GetForwardDistance(Vector3 target, Vector3 source, Vector3 forward, bool clamp, out float distance) {
            distance = 0.0f;

            if (EyeFocusController.IgnoreFocusForPosition(target)) {
                return false;
            }

            if (clamp) {
                // -32m to 32m in width.
                // -64m to 64m on length.
                // 0m to 10m in height.
                target = new Vector3(
                    Mathf.Clamp(target.x, -31.82f, 31.82f),
                    Mathf.Clamp(target.y, 0.0f, 10.0f),
                    Mathf.Clamp(target.z, -64.15f, 64.15f));
            }

            // Make sure the world point is infront of the camera.
            Vector3 delta = target - source;
            distance = delta.magnitude;

            // Normalize the normal by the forward direction.
            float cosDeltaSource = Util.VectorComponent(delta, forward);
            // Use the generic algo for all normalized values, Fix any Div0.
            if (cosDeltaSource <= 0.0001f || distance > EyeFocusController.FocusMaxDistance || distance / cosDeltaSource > EyeFocusController.FocusMaxComponentRatio) {
                return false;
            }

            return true;
        }
    }
}
