/*
 * Holds inspector-tunable camera settings for a rugby game, one serializable class per situation:
 * side-on and end-on open play, stoppage kicks, goal kicks and conversions, depth of field, and
 * scripted pans before the game, at half time and at game over. Apart from field defaults, only
 * CameraPan has behaviour: it times when its cut-scene overlay is shown and hidden through
 * CutSceneOverlayViewController. Fields without SerializeField hold per-run state that the
 * inspector does not save.
 */
using UnityEngine;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.CameraParams
{
    /// <summary>
    /// Side-on open-play settings; SerializeField exposes these internal fields to the inspector
    /// and saves their values.
    /// </summary>
    [System.Serializable]
    class GamePlay
    {
        [SerializeField]
        internal float smoothRotation = 0;
        [SerializeField]
        internal float cameraDistance = -30f;
        [SerializeField]
        internal float elevation = 22f;
        [SerializeField]
        internal float sideLineFarLimit = 13f;
        [SerializeField]
        internal float sideLineNearLimit = 54f;
        [SerializeField]
        internal float ballNearLimit = 24f;
        [SerializeField]
        internal float ballFarLimit = -17f;
        [SerializeField]
        internal float minElevation = 45f;
        [SerializeField]
        internal float endZoneLimit = 18f;
        [SerializeField]
        internal float ballTopLimit = 1.25f;
        [SerializeField]
        internal float smoothMovement = 2.65f;
        [SerializeField]
        internal float fieldOfView = 27f;
    }
    /// <summary>
    /// Stoppage kick settings given as minimum and maximum pairs for camera position and look-at
    /// point, with expansion limits beside them.
    /// </summary>
    [System.Serializable]
    class StoppageKick
    {
        [SerializeField]
        internal float minExpansion = 21f;
        [SerializeField]
        internal float maxExpansion = 50f;
        [SerializeField]
        internal Vector3 minCameraPosition = new Vector3(45f, 26f, 10f);
        [SerializeField]
        internal Vector3 maxCameraPosition = new Vector3(66f, 41f, 24f);
        [SerializeField]
        internal Vector3 minLookAt = new Vector3(5f, 0f, 10f);
        [SerializeField]
        internal Vector3 maxLookAt = new Vector3(5.5f, 0f, 24f);
        [SerializeField]
        internal float fieldOfView = 27f;
    }
    /// <summary>
    /// End-on open-play settings, with separate distance and elevation values for kick-offs plus a
    /// rotation duration and pause delay.
    /// </summary>
    [System.Serializable]
    class GamePlayEndOn
    {
        [SerializeField]
        internal float cameraDistance = -30f;
        [SerializeField]
        internal float cameraAtKickOff = -30f;
        [SerializeField]
        internal float elevation = 18f;
        [SerializeField]
        internal float elevationAtKickOff = 13.5f;
        [SerializeField]
        internal float ballLowerLimit = 0f;
        [SerializeField]
        internal float ballUpperLimit = 1.25f;
        [SerializeField]
        internal float lineOutLimit = 28f;
        [SerializeField]
        internal float sideLineLimit = 28f;
        [SerializeField]
        internal float ballFarLimit = 64.5f;
        [SerializeField]
        internal float ballNearLimit = 50f;
        [SerializeField]
        internal float fieldOfView = 32f;
        [SerializeField]
        internal float rotationDuration = 0.9f;
        [SerializeField]
        internal float pauseDelay = 0f;
    }
    /// <summary>
    /// Same fields and defaults as ConversionSetup; as a separate type, each can be tuned on its
    /// own in the inspector.
    /// </summary>
    [System.Serializable]
    class GoalKick
    {
        [SerializeField]
        internal float cameraDistance = -16f;
        [SerializeField]
        internal float cameraElevation = 3f;
        [SerializeField]
        internal float targetElevation = 3f;
        [SerializeField]
        internal float fieldOfView = 32f;
        [SerializeField]
        internal float conversionFovLowGraphicsEndOn = 28f;
        [SerializeField]
        internal float zoomFarFov = 5f;
        [SerializeField]
        internal float zoomCloseFov = 18f;
    }
    [System.Serializable]
    class ConversionSetup
    {
        [SerializeField]
        internal float cameraDistance = -16f;
        [SerializeField]
        internal float cameraElevation = 3f;
        [SerializeField]
        internal float targetElevation = 3f;
        [SerializeField]
        internal float fieldOfView = 32f;
        [SerializeField]
        internal float conversionFovLowGraphicsEndOn = 28f;
        [SerializeField]
        internal float zoomFarFov = 5f;
        [SerializeField]
        internal float zoomCloseFov = 18f;
    }
    /// <summary>
    /// Side-on conversion settings: four camera positions for the near and far, top and bottom
    /// cases, plus matching look-at limits.
    /// </summary>
    [System.Serializable]
    class ConversionSetupSideOn
    {
        [SerializeField]
        internal Vector3 bottomNear = new Vector3(63f, 26f, 35f);
        [SerializeField]
        internal Vector3 topNear = new Vector3(41f, 26f, 35f);
        [SerializeField]
        internal Vector3 bottomFar = new Vector3(79f, 48f, 15f);
        [SerializeField]
        internal Vector3 topFar = new Vector3(65.5f, 48f, 25f);
        [SerializeField]
        internal float cameraDistance = -50f;
        [SerializeField]
        internal float lookAtTopNearLimit = -2f;
        [SerializeField]
        internal float lookAtBottomNearLimit = 15f;
        [SerializeField]
        internal float lookAtTopFarLimit = 4f;
        [SerializeField]
        internal float lookAtBottomFarLimit = 12f;
        [SerializeField]
        internal float ballTopLimit = 1.25f;
    }
    /// <summary>
    /// Range attributes only bound the inspector sliders; values set from code are not clamped.
    /// </summary>
    [System.Serializable]
    class DepthOfFieldSetup
    {
        [SerializeField]
        internal bool trackPlayers = false;
        [SerializeField]
        internal bool trackBall = false;
        [SerializeField]
        internal bool trackGoalpost = false;
        [SerializeField]
        internal bool clampTracking = false;
        [SerializeField]
        internal float fixedNearDistance = 10f;
        [SerializeField]
        internal float fixedFarDistance = 40f;
        [SerializeField]
        internal float variableMinRange = 10f;
        [SerializeField]
        internal float variableMaxRange = 60f;
        [SerializeField]
        [Range(0f, 1f)]
        internal float focusNearFull = 0.5f;
        [SerializeField]
        [Range(0f, 1f)]
        internal float focusNearEnd = 0.8f;
        [SerializeField]
        [Range(0f, 4f)]
        internal float focusFarStart = 0.2f;
        [SerializeField]
        [Range(0f, 4f)]
        internal float focusFarFull = 0.5f;
        [SerializeField]
        [Range(0f, 1f)]
        internal float sampleStrength = 1f;
        /// <summary>
        /// On an int field, Range gives a whole-number slider from 0 to 4.
        /// </summary>
        [SerializeField]
        [Range(0f, 4f)]
        internal int sampleOffset = 2;
    }

    /// <summary>
    /// One scripted camera move, holding start and end rotation and position, a duration, its own
    /// field of view and depth of field, and an overlay with show and hide times.
    /// </summary>
    [System.Serializable]
    class CameraPan
    {
        [SerializeField]
        internal float panDuration = 20f;
        [SerializeField]
        internal Vector3 startRotation = Vector3.zero;
        [SerializeField]
        internal Vector3 endRotation = Vector3.zero;
        [SerializeField]
        internal Vector3 startPosition = Vector3.zero;
        [SerializeField]
        internal Vector3 endPosition = Vector3.zero;
        [SerializeField]
        internal float fieldOfView = 32f;
        [SerializeField]
        internal DepthOfFieldSetup depthOfField = new DepthOfFieldSetup();
        [SerializeField]
        internal CutSceneOverlayViewController.CutSceneOverlayType overlay;
        [SerializeField]
        internal float overlayShowTime = 3f;
        [SerializeField]
        internal float overlayHideTime = 6f;

        /// <summary>
        /// Runtime overlay state, not saved by the inspector; Reset must clear it before the pan
        /// plays again.
        /// </summary>
        internal float OverlayTimer = 0f;
        internal bool OverlayDisplayed = false;
        internal bool OverlayDismissed = false;

        /// <summary>
        /// update overlay timers and display/hide when required
        /// </summary>
        internal void UpdateOverlays()
        {
            // Example: with show time 3 and hide time 6, the overlay appears on the first call
            // after the timer passes 3 seconds and is hidden on the first call after it passes 6;
            // later calls only add time.
            OverlayTimer += Time.deltaTime;
            if (!OverlayDisplayed)
            { // show overlay?
                if (OverlayTimer > overlayShowTime)
                {
                    CutSceneOverlayViewController.ShowOverlay(overlay);
                    OverlayDisplayed = true;
                }
            }
            else if (!OverlayDismissed)
            { // dismiss overlay?
                // Reached only once the overlay is shown, so if overlayHideTime is not above
                // overlayShowTime the overlay is hidden on the very next call.
                if (OverlayTimer > overlayHideTime)
                {
                    CutSceneOverlayViewController.HideOverlay(overlay);
                    OverlayDismissed = true;
                }
            }
        }

        /// <summary>
        /// reset the overlay as pan being played for a second time
        /// </summary>
        internal void Reset()
        {
            // Without this, both flags stay set from the last run and the overlay would neither
            // show nor hide again.
            OverlayTimer = 0;
            OverlayDisplayed = false;
            OverlayDismissed = false;
        }

        /// <summary>
        /// hide the currently active overlay assigned to this pan
        /// </summary>
        internal void HideOverlay()
        {
            // Marks the overlay dismissed so UpdateOverlays does not hide it a second time; if
            // called before it was shown, OverlayDisplayed stays false and UpdateOverlays can
            // still show it later.
            CutSceneOverlayViewController.HideOverlay(overlay);
            OverlayDismissed = true;
        }
    }
    /// <summary>
    /// Pre-game pan sequence: panTime, currentPan, rotation and position are per-run values for the
    /// pan in progress, and cameraPans holds the pans.
    /// </summary>
    [System.Serializable]
    class PreGame
    {
        /// <summary>
        /// Static, so one count is shared by all instances of this class.
        /// </summary>
        [SerializeField]
        internal static int numberOfPans = 3;
        internal float panTime = 0;
        internal int currentPan = 0;
        internal Vector3 rotation = Vector3.zero;
        internal Vector3 position = Vector3.zero;
        [SerializeField]
        internal CameraPan[] cameraPans = new CameraPan[numberOfPans];
    }
    /// <summary>
    /// Same layout as PreGame plus timeTillMenuSpawn; this class has its own static pan count.
    /// </summary>
    [System.Serializable]
    class EndOfHalf
    {
        [SerializeField]
        internal static int numberOfPans = 3;
        internal float panTime = 0;
        internal int currentPan = 0;
        internal Vector3 rotation = Vector3.zero;
        internal Vector3 position = Vector3.zero;
        [SerializeField]
        internal float timeTillMenuSpawn = 8f;
        [SerializeField]
        internal CameraPan[] cameraPans = new CameraPan[numberOfPans];
    }
    /// <summary>
    /// Same layout as EndOfHalf, with its own static pan count.
    /// </summary>
    [System.Serializable]
    class GameOver
    {
        [SerializeField]
        internal static int numberOfPans = 3;
        internal float panTime = 0;
        internal int currentPan = 0;
        internal Vector3 rotation = Vector3.zero;
        internal Vector3 position = Vector3.zero;
        [SerializeField]
        internal float timeTillMenuSpawn = 8f;
        [SerializeField]
        internal CameraPan[] cameraPans = new CameraPan[numberOfPans];
    }
}
