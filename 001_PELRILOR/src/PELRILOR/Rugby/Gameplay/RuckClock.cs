/*
 * Shows a radial ruck countdown that faces the camera. Its fill is the ratio of the remaining time
 * to a full duration read from the ruck tunables. SetEnabled resets that duration and colour and
 * either faces the panel to the main camera or hides it off screen. The owner then calls
 * SetPosition and SetRuckRemainingTime. A settings change only raises a flag, and the camera
 * reorientation waits until the game is unpaused.
 */
using UnityEngine;

using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
    public class RuckClock : MonoBehaviour
    {
        private const float positionY = 3.0f;
        private const float farSideFieldPositionY = 2.5f;
        /// <summary>
        /// Clock positions with x below this value count as near the far sideline and use the lower
        /// height, farSideFieldPositionY.
        /// </summary>
        private const float closeToFarSideLine = -30f;
        /// <summary>
        /// The fraction of the full time at or below which the fill turns red.
        /// </summary>
        private const float RuckHurryUpTime = 0.25f;

        public UISprite ClockFill;

        private Color clockFillColor = new Color(0.03f, 0.88f, 0.777f, 0.703f);
        private Color clockFillHurryColor = new Color(1f, 0f, 0f, 0.703f);

        private UIPanel clockPanel;

        /// <summary>
        /// Moving the clock to this position, together with zero alpha, is how SetEnabled hides it.
        /// </summary>
        Vector3 offScreen = new Vector3(-1000f, -1000f, -1000f);

        /// <summary>
        /// The full duration that remainingTime is measured against. IncreaseRuckTimer can stretch
        /// it.
        /// </summary>
        private float currentTime;
        private float remainingTime;

        // The distance from field is not linear so we have a created this
        // variable and have tweaked from testing.
        public float objectScalar = 0.03f;

        private bool updateTransforms;

        private Vector3 initialScale;

        // Use this for initialization
        void Start()
        {
            clockPanel = GetComponent<UIPanel>();

            // This runs before initialScale is read, and the hide branch changes position only, so
            // the scale taken here is the one from the scene.
            SetEnabled(false);
            initialScale = transform.localScale;

            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChanged);
            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
        }

        private void OnDestroy()
        {
            ClockFill = null;
            clockPanel = null;

            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChanged);
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
            }
        }

        public void SetPosition(Vector3 position)
        {
            // For example, x = -35 puts the clock at height 2.5, and x = 0 puts it at height 3.0.
            // Any y passed in is replaced.
            if (position.x < closeToFarSideLine)
            {
                position.y = farSideFieldPositionY;
            }
            else
            {
                position.y = positionY;
            }
            transform.localPosition = position;

            SetScale();
        }

        public void SetEnabled(bool enabled)
        {
            if (RuckTunables.GetInstance() != null)
            {
                // Each call restarts the full duration from the tunables, when they exist, and
                // resets the fill colour, so a red fill from the last ruck goes away.
                currentTime = RuckTunables.GetInstance().GetDifficultyTunables().ReleaseTimePenalty;
            }

            ClockFill.color = clockFillColor;
            if (enabled == true)
            {
                transform.up = UnityEngine.Camera.main.transform.up;
                transform.forward = UnityEngine.Camera.main.transform.forward;
                clockPanel.alpha = 1;
            }
            else
            {
                clockPanel.alpha = 0;
                transform.localPosition = offScreen;
            }
        }

        private void SetScale()
        {
            // Scale is distance-based only with the side-on camera. Otherwise the last scale
            // is kept. For example, a distance of 20 with a scalar of 0.03 gives 0.6 times the
            // initial scale.
            if (GameManager.Exists() && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.SIDE_ON)
            {
                UnityEngine.Plane camPlane = new UnityEngine.Plane(UnityEngine.Camera.main.transform.forward, UnityEngine.Camera.main.transform.position);
                float distanceToClosestPlayer = camPlane.GetDistanceToPoint(transform.localPosition);

                transform.localScale = initialScale * distanceToClosestPlayer * objectScalar;
            }
        }

        public void SetRuckRemainingTime(float time)
        {
            remainingTime = time;

            // For example, a full time of 8 with 2 remaining gives a fill of 0.25, which turns the
            // colour red. The colour does not turn back when more time is added. Only SetEnabled
            // resets it.
            float timePercent = remainingTime / currentTime;
            ClockFill.fillAmount = timePercent;

            if (timePercent <= RuckHurryUpTime)
            {
                ClockFill.color = clockFillHurryColor;
            }
        }

        /// <summary>
        /// Keeps the current fill unchanged by stretching the full duration. With 2 remaining of 8
        /// (0.25), adding 2 makes the full time (2 + 2) / 0.25 = 16. The next update of 4 remaining
        /// then still shows 0.25.
        /// </summary>
        public void IncreaseRuckTimer(float time)
        {
            float timePercent = remainingTime / currentTime;
            currentTime = (remainingTime + time) / timePercent;
        }

        private void OnSettingsChanged(GameEvents.SettingsChanged eventData)
        {
            updateTransforms = true;
        }

        private void OnPauseChange(GameEvents.GamePauseChange eventData)
        {
            // The flag is cleared only after a reorientation on unpause, so several settings
            // changes during a pause cause a single update.
            if ((!eventData.Paused) && (updateTransforms == true))
            {
                ForceTransformUpdate();
                updateTransforms = false;
            }
        }

        public void ForceTransformUpdate()
        {
            transform.up = UnityEngine.Camera.main.transform.up;
            transform.forward = UnityEngine.Camera.main.transform.forward;
        }
    }
}
