/*
 * Flies a camera freely inside a fixed box from gamepad input, and also serves replays as an
 * IRecordable. While inputEnabled is set, each Update runs HandleInput to turn stick, trigger,
 * bumper and D-pad values into per-frame deltas. CalculateTransform then converts those deltas
 * into yaw, pitch and a clamped, SmoothDamp-smoothed position and zeroes them.
 * ConfigueDepthOfField pushes focus settings to an EyeFocusController if there is one, and the
 * transform is finally placed at the smoothed position looking at the cursor. Initialize copies an
 * existing camera and derives yaw and pitch from its forward vector.
 */
using UnityEngine;
using InputLib;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;

/// <summary>
/// Implements a free-flight camera chase controller without any collision detection.
/// </summary>
namespace PELRILOR.Rugby
{
    // ---------------------------------------------------------------------------------------------------------------------------

    public class FreeFlightCameraController : MonoBehaviour, IRecordable
    {
        /// <summary>
        /// When false, Update does nothing, leaving the transform to the replay methods or other
        /// callers.
        /// </summary>
        public bool inputEnabled = true;
        public bool leftStickEnabled = true;			// Whether the left stick can control the camera
        /// <summary>
        /// Sets how far ahead Initialize places the cursor; CalculateTransform scales it by the
        /// frame time.
        /// </summary>
        private float distance = 1000;					// Distance from camera to cursor, effectively a gaze distance

        [SerializeField]
        private float yaw = 90.0f;						// Current camera yaw (rotation around Y axis)
        [SerializeField]
        private float pitch = 30.0f;					// Current camera pitch (rotation around X axis)
        public float cameraCeiling = 275;		// Upper height limit
        public float minHeight = 2;			// Lower height limit
        [SerializeField]
        private float speed = 10.0f;					// Movement speed multiplier
        public bool invertX = false;					// Whether to invert X axis input
        public bool invertY = false;					// Whether to invert Y axis input

        // Intertial velocity and cursor position, only used internally
        private Vector3 displayedPosition = Vector3.zero;
        private Vector3 displayedRotation = Vector3.zero;

        private Vector3 cursorPosition;
        private Vector3 cameraPosition;
        private Vector3 smoothCursor;
        private Vector3 smoothPosition;
        private Vector3 cameraVelocity;

        private Vector3 deltaMove;
        private float deltaPitch = 0;
        private float deltaZoom = 0;
        private float deltaYaw = 0;
        private float deltaAscend = 0;

        /// <summary>
        /// These depth-of-field values are sent to EyeFocusController by ConfigueDepthOfField each
        /// frame, and AltHandleInput adjusts them within its clamps.
        /// </summary>
        private float fixedNearDistance = 10;
        private float fixedFarDistance = 40;
        private float focusNearFull = 0.5f;
        private float focusNearEnd = 0.8f;
        private float focusFarStart = 0.2f;
        private float focusFarFull = 0.5f;
        private float sampleStrength = 1;
        private int sampleOffset = 2;

        private bool useAltControls = false;
        private bool increaseSampleOffset = false;

        const float yawSpeed = -90.0f;
        const float pitchSpeed = -60.0f;
        const float scrubSpeed = -150.0f;
        const float zoomSpeed = 2.5f;
        const float speedBoost = 2.0f;
        const float speedSlow = 2.0f;
        const float moveSpeed = 1.25f;
        const float smoothTime = 0.025f;
        const float deadZone = 0.1f;
        const float minFoV = 1;
        const float maxFoV = 179;
        const float fovSpeed = 0.1f;
        const float fixedNearSpeed = 0.5f;
        const float fixedFarSpeed = 0.1f;
        const float focusSpeed = 0.01f;
        const float sampleSpeed = 0.01f;

        /// <summary>
        /// Binds the axis names read by HandleInput and AltHandleInput to logical pad axes; Bumpers
        /// and the two D-pad names are built from button pairs.
        /// </summary>
        public static void OnInitInputMapping()
        {
            GameInput.AddNamedAxis("RightStickX-Axis", LogicalInputs.Axes.AXIS2, 0.2f, 1.0f, false);
            GameInput.AddNamedAxis("RightStickY-Axis", LogicalInputs.Axes.AXIS3, 0.2f, 1.0f, false);

            GameInput.AddNamedAxis("LeftStickX-Axis", LogicalInputs.Axes.AXIS0, 0.2f, 1.0f, false);
            GameInput.AddNamedAxis("LeftStickY-Axis", LogicalInputs.Axes.AXIS1, 0.2f, 1.0f, false);

            GameInput.AddNamedAxis("Bumpers", LogicalInputs.Button.BUTTON4, LogicalInputs.Button.BUTTON5);

            GameInput.AddNamedAxis("Triggers",
                LogicalInputs.Axes.AXIS4, LogicalInputs.Axes.AXIS5,
                0.2f, 1.0f, false,
                0.2f, 1.0f, false);

            GameInput.AddNamedAxis("DPadX-Axis",
                LogicalInputs.Button.BUTTON8, LogicalInputs.Button.BUTTON10);

            GameInput.AddNamedAxis("DPadY-Axis",
                 LogicalInputs.Button.BUTTON9, LogicalInputs.Button.BUTTON11);
        }

        void Awake()
        {
            // Registers the mapping in Awake, before any Update reads the named axes.
            GameInputConfig.RegisterAndExecute(OnInitInputMapping);
        }

        // Set up a new free-flight camera by replacing the currently controlled camera.
        //
        public void Initialize(Camera other)
        {
            Vector3 forward = other.transform.forward;

            // CopyFrom also moves this camera's transform to match other, so the next line reads
            // other's position.
            camera.CopyFrom(other);
            cameraPosition = smoothPosition = camera.transform.position;
            cursorPosition = smoothCursor = cameraPosition + forward * distance;

            // Yaw and pitch are derived to match Quaternion.Euler(pitch, -yaw, 0) in CalculateTransform.
            yaw = Mathf.Atan2(-forward.x, forward.z) * Mathf.Rad2Deg;
            // For forward (-1, 0, 0), yaw = atan2(1, 0) = 90, and Euler(0, -90, 0) turns (0, 0, 1)
            // back into (-1, 0, 0). For forward (0, -0.707, 0.707), pitch = atan2(0.707, 0.707) =
            // 45, which tilts the view down.
            pitch = Mathf.Atan2(-forward.y, new Vector2(forward.x, forward.z).magnitude) * Mathf.Rad2Deg;
        }

        void Update()
        {
            if (inputEnabled)
            {
                HandleInput();
                CalculateTransform();
                ConfigueDepthOfField();
                // Runs after CalculateTransform so the pose uses this frame's smoothed values.
                transform.position = smoothPosition;
                transform.LookAt(smoothCursor);
            }
        }

        public void HandleInput(bool allowCameraMove = true, bool allowCameraZoom = true, bool allowCameraRotate = true)
        {
            Vector2 rightStick = GameInput.GetAxisPairRectangular("RightStickX-Axis", "RightStickY-Axis", deadZone, 0.9f);
			
			
            // A delta that is not allowed keeps the zero CalculateTransform left it at, so that
            // motion adds nothing this frame.
            if (allowCameraRotate)
            {
                deltaYaw = rightStick.x * yawSpeed;
                deltaPitch = rightStick.y * pitchSpeed;
            }

			if (leftStickEnabled && allowCameraMove)
			{
				Vector2 leftStick = GameInput.GetAxisPairRectangular("LeftStickX-Axis", "LeftStickY-Axis", deadZone, 0.9f);
				// Y stays zero here, but CalculateTransform rotates this vector by both yaw and
				// pitch, so pushing forward while looking down also descends.
				deltaMove = new Vector3(leftStick.x, 0, leftStick.y) * moveSpeed;
            }

            if (allowCameraZoom)
            {
                deltaZoom = GameInput.GetAxis("Triggers") * zoomSpeed;
            }

            if (allowCameraMove)
            {
                deltaAscend = GameInput.GetAxis("Bumpers") * moveSpeed;
            }

            // Runs regardless of the allow flags and changes field of view by at most 0.1 degree
            // per frame, not scaled by time, within 1 to 179.
            camera.fieldOfView = Mathf.Clamp(camera.fieldOfView + GameInput.GetAxis("DPadX-Axis") * 0.1f, 1.0f, maxFoV);
        }

        private void AltHandleInput()
        {
            // Near and far distances stay within 0 to 200; the focus percentages are clamped to
            // 0–1 for the near pair and 0–4 for the far pair.
            fixedNearDistance = Mathf.Clamp(fixedNearDistance + GameInput.GetAxis("Triggers") * fixedNearSpeed, 0, 200);
            fixedFarDistance = Mathf.Clamp(fixedFarDistance + GameInput.GetAxis("Bumpers") * fixedFarSpeed, 0, 200);

            focusNearFull = Mathf.Clamp01(focusNearFull + GameInput.GetAxis("LeftStickX-Axis") * focusSpeed);
            focusNearEnd = Mathf.Clamp01(focusNearEnd + GameInput.GetAxis("LeftStickY-Axis") * focusSpeed);
            focusFarStart = Mathf.Clamp(focusFarStart + GameInput.GetAxis("RightStickX-Axis") * focusSpeed, 0, 4);
            focusFarFull = Mathf.Clamp(focusFarFull + GameInput.GetAxis("RightStickY-Axis") * focusSpeed, 0, 4);
            sampleStrength = Mathf.Clamp01(sampleStrength + GameInput.GetAxis("DPadX-Axis") * sampleSpeed);

            Debug.Log(GameInput.GetAxis("DPadY-Axis"));
            // Works as an edge trigger: one D-pad press changes sampleOffset by one step, and it
            // re-arms only once the axis returns to zero. Holding the D-pad from offset 2 gives a
            // single change, and the result stays within 0 to 4.
            if (GameInput.GetAxis("DPadY-Axis").EqualsFloat(0))
            {
                increaseSampleOffset = true;
            }

            if (increaseSampleOffset && !GameInput.GetAxis("DPadY-Axis").EqualsFloat(0))
            {
                sampleOffset = Mathf.Clamp(sampleOffset + (int)GameInput.GetAxis("DPadY-Axis"), 0, 4);
                increaseSampleOffset = false;
            }
        }

        private void ConfigueDepthOfField()
        {
            EyeFocusController eyeFocusController = GetComponent<EyeFocusController>();
            // With no controller, or one that is not ready, the previously applied settings stay
            // in place.
            if (eyeFocusController == null || !eyeFocusController.IsGameReadyForDof())
            {
                return;
            }

            eyeFocusController.BlurStrength = sampleStrength;
            eyeFocusController.BlurSampleDistance = sampleOffset;
            // Packs the values in the order near-full, near-end, far-start, far-full into x, y, z,
            // w.
            eyeFocusController.FocusPercentages = new Vector4(focusNearFull, focusNearEnd, focusFarStart, focusFarFull);
            eyeFocusController.DefaultNearDistance = fixedNearDistance;
            eyeFocusController.DefaultFarDistance = fixedFarDistance;
            eyeFocusController.Unbork();
            eyeFocusController.SetupFocusTargets();
        }

        // Re-calculates the camera for new yaw/pitch input values.
        //
        private void CalculateTransform()
        {
            // Deltas
            float dt = Time.deltaTime;

            // Calc zoom
            deltaZoom *= -1;
            // Turns the negated trigger value into a speed multiplier. Neutral input gives 1. A
            // raw axis of -1 gives 2.5, then (2.5 + 2.4) * 2 = 9.8. A raw axis of 1 gives -2.5,
            // then -5.1, then -2.5 / (2 * -5.1) ≈ 0.245. Just past the dead zone the multiplier
            // jumps, for example 0.2 gives 5.2.
            if (deltaZoom > deadZone)
            {
                deltaZoom += zoomSpeed - deadZone;
                deltaZoom *= speedBoost;
            }
            else if (deltaZoom < -deadZone)
            {
                deltaZoom -= zoomSpeed + deadZone;
                deltaZoom = -zoomSpeed / (speedBoost * deltaZoom);
            }
            else
            {
                deltaZoom = 1;
            }

            // Invert Axises
            if (invertX)
            {
                // Inversion is applied after HandleInput, so it flips both stick directions and
                // any deltas set by callers.
                deltaYaw *= -1;
            }

            if (invertY)
            {
                deltaPitch *= -1;
            }

            // Calc new rotation
            yaw = Mathf.Repeat(yaw + deltaYaw * dt, 360.0f);						// Yaw updated with wraparound to allow for infinite horizontal panning
            pitch = Mathf.Clamp(pitch + deltaPitch * dt, -89.0f, 89.0f);			// Pitch updated and clamped to avoid looking too far up to alter orientation
            Quaternion rotation = Quaternion.Euler(pitch, -yaw, 0);					// Rotation constructed for direction vectors (NOTE: uses rev. yaw!)

            // Calc new positions
            cameraPosition += (rotation) * deltaMove * speed * deltaZoom * dt;
            // Bumper ascent is added along world Y, not the view direction. Both moves scale by
            // speed and the zoom multiplier, so full forward stick at multiplier 1 moves 1.25 * 10
            // = 12.5 units per second before clamping.
            cameraPosition.y += deltaAscend * speed * deltaZoom * dt;

            // Clamp the camera to stay within the field and height limits
            cameraPosition.z = Mathf.Clamp(cameraPosition.z, -74.82f, 74.82f);
            // The target position is boxed to x within ±56.82, z within ±74.82 and y between
            // minHeight and cameraCeiling before smoothing.
            cameraPosition.x = Mathf.Clamp(cameraPosition.x, -56.82f, 56.82f);

            cameraPosition.y = Mathf.Clamp(cameraPosition.y, minHeight, cameraCeiling);
            // cameraVelocity persists between frames so SmoothDamp can ease toward the clamped
            // target over about 0.025 seconds.
            smoothPosition = Vector3.SmoothDamp(smoothPosition, cameraPosition, ref cameraVelocity, smoothTime);

            // Only the direction matters to LookAt in Update; the length is distance times frame
            // time, about 16.7 units at 60 fps.
            smoothCursor = cursorPosition = smoothPosition + rotation * Vector3.forward * distance * dt;

            // Reset deltas
            deltaPitch = 0;
            // Zeroing every delta means a frame without fresh input, or with an allow flag off,
            // adds no motion.
            deltaYaw = 0;
            deltaZoom = 0;
            deltaAscend = 0;
            deltaMove = Vector3.zero;
        }

        // Notifies the controller that it should start recording
        //
        public void StartRecording(int maxNumFrames, bool clear) { }

        // Notifies the controller that it should stop recording
        //
        public void StopRecording() { }

        // Notifies the input controller that it should start playing
        //
        public void StartPlayBack() { }

        // Notifies the controller that it should stop playing
        //
        public void StopPlayBack() { }

        // returns the frame data for the current frame
        public RecordableFrame GetFrameData(float deltaTime)
        {
            // Records only the transform pose and the given deltaTime; field of view, yaw, pitch
            // and the internal positions are not stored.
            RecordableFrame frameData = new RecordableFrame();
            frameData.Position = transform.position;
            frameData.Rotation = transform.rotation;
            frameData.DeltaTime = deltaTime;

            return frameData;
        }

        public void ApplyReplayFrame(RecordableFrame replayFrame)
        {
            // Writes the transform directly without touching yaw, pitch or cameraPosition, so an
            // Update with inputEnabled overwrites this pose on the next frame.
            transform.position = replayFrame.Position;
            transform.rotation = replayFrame.Rotation;
        }

        public void PlaybackUpdate(RecordableFrame replayFrame)
        {
        }

        public void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2)
        {
            // t = 0 gives frame1 and t = 1 gives frame2; rotation uses Slerp so it turns at an
            // even rate between the two.
            transform.position = Vector3.Lerp(frame1.Position, frame2.Position, t);
            transform.rotation = Quaternion.Slerp(frame1.Rotation, frame2.Rotation, t);
        }
    }
    // ---------------------------------------------------------------------------------------------------------------------------
} // namespace PELRILOR.Rugby
