/*
 * Shows the match wind on a HUD widget as a km/h number and an arrow that turns with the camera.
 * Start copies the wind speed from the game settings. Each Update then eases the shown speed
 * toward the settings value, turns the arrow to the wind direction as seen from the active camera,
 * and adds a small random wobble scaled by wind strength. The label is rewritten only when the
 * rounded value moves enough. SetPosition and SetEnabled reattach the widget to one of two anchors
 * and show or hide it.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class WindMeter : MonoBehaviour
    {
        private const float METER_PER_SECOND_TO_KM_PER_HOUR_CONVERTER = 3.6f;

        public Transform defaultAnchor;
        public Transform reverseAnchor;

        public Vector3 defaultOffset = new Vector3(2.979218f, 0.0f, 1.0f);
        public Vector3 reverseOffset = new Vector3(0.0f, 0.0f, 1.0f);

        public UILabel windSpeed;
        public UISprite windArrow;

        private bool mEnabled = true;

        private bool mReverted;
        /// <summary>
        /// -999 marks that nothing has been shown yet, which forces the first label write.
        /// </summary>
        private int mLastWindSpeed = -999;
        private float mWindPower;
        private float mWindDirection;
        /// <summary>
        /// Current arrow wobble in degrees, eased each frame toward a fresh random target within
        /// plus or minus mNoiseCoefficient.
        /// </summary>
        private float mNoise;
        private float mNoiseCoefficient = 10.0f;
        private float mNoiseSmoothing = 0.5f;
        private Vector3 mDirectionAngle = Vector3.zero;

        private void Start()
        {
            GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
            // Starting at the target value means the first Update does not ease in from zero.
            mWindPower = gameSettings.WindSpeed;
        }

        public void SetPosition(bool reverted)
        {
            mReverted = reverted;
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (mReverted)
            {
                transform.parent = defaultAnchor;
                transform.localPosition = defaultOffset;
            }
            else
            {
                transform.parent = reverseAnchor;
                transform.localPosition = reverseOffset;
            }
        }

        public bool IsEnabled
        {
            get { return mEnabled; }
            set { SetEnabled(value); }
        }

        public void SetEnabled(bool enabled)
        {
            // Calls with the current value do nothing, so no repositioning or second coroutine
            // runs.
            if (enabled != mEnabled)
            {
                mEnabled = enabled;
                if(mEnabled)
                {
                    UpdatePosition();
                }
                if (mEnabled)
                {
                    NGUITools.SetActive(gameObject, true);
                }
                else
                {
                    // Hiding waits for the end of the frame through the coroutine, while showing
                    // happens at once.
                    StartCoroutine(DeactivateUI());
                }
            }
        }

        private System.Collections.IEnumerator DeactivateUI()
        {
            yield return new WaitForEndOfFrame();
            NGUITools.SetActive(gameObject, false);
            yield return null;
        }

        public void Update()
        {
            if (mEnabled)
            {
                Vector3 cameraForward = Vector3.forward;

                if (CameraManager.IsValid())
                {
                    // The forward vector is flattened and normalized, so camera pitch does not
                    // change the angle; without a camera manager the world forward is used.
                    cameraForward = CameraManager.GetInstance().ActiveCamera.transform.forward.Flattened().normalized;
                }

                float cameraForwardAngle = Util.GetAngleOfVector(cameraForward);

                GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();

                // Interpolate wind power.
                {
                    float dt = Time.deltaTime;
                    // Speed moves toward the setting at one unit per second. Example: shown 2,
                    // target 4, dt 0.02 gives +0.02 per frame, arriving after about 2 s. A target
                    // of 10 differs by more than 5 and is taken at once, and a gap smaller than dt
                    // is closed directly so it never overshoots.
                    float diff = Mathf.Abs(mWindPower - gameSettings.WindSpeed);
                    if (diff > 5f)
                    {
                        mWindPower = gameSettings.WindSpeed;
                    }
                    else if (diff < dt)
                    {
                        mWindPower = gameSettings.WindSpeed;
                    }
                    else if (mWindPower < gameSettings.WindSpeed)
                    {
                        mWindPower += dt;
                    }
                    else
                    {
                        mWindPower -= dt;
                    }
                }

                // Angles are in radians until Rad2Deg. Example: a camera angle of 0 and a wind
                // direction of 0 give 180 degrees.
                mWindDirection = (cameraForwardAngle + Mathf.PI - gameSettings.WindDirection) * Mathf.Rad2Deg;

                if (windSpeed)
                {
                    // Example: 5 units times 3.6 rounds to 18.
                    int kmh = Mathf.RoundToInt(mWindPower * METER_PER_SECOND_TO_KM_PER_HOUR_CONVERTER);

                    // The label changes only on a move of at least 3 km/h. Example: after showing
                    // 18, the values 19 and 20 are skipped and 21 is written.
                    if (Mathf.Abs(mLastWindSpeed - kmh) >= 3 || mLastWindSpeed < 0)
                    {
                        mLastWindSpeed = kmh;
                        string strSpeed = mLastWindSpeed.ToString("#0");

                        if (strSpeed.Length == 0)
                        {
                            strSpeed = "0";
                        }

                        windSpeed.text = strSpeed;
                    }
                }

                if (windArrow)
                {
                    float noiseTarget = UnityEngine.Random.Range(-mNoiseCoefficient, mNoiseCoefficient);
                    // The lerp weight is power times 0.5 times dt, so stronger wind makes the
                    // arrow jitter faster. Example: power 10 at dt 0.02 gives 0.1; at zero wind
                    // the noise stays where it is.
                    mNoise = Mathf.Lerp(mNoise, noiseTarget, mWindPower * mNoiseSmoothing * Time.deltaTime);

                    // Only z is set, which turns the arrow within the widget plane.
                    mDirectionAngle.z = mWindDirection + mNoise;
                    windArrow.transform.localRotation = Quaternion.Euler(mDirectionAngle);
                }
            }
        }
    }
}
