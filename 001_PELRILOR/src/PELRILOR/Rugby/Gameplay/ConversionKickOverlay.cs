/*
 * Drives the scene's KickMeter during a conversion kick, passing it power, distance to goal,
 * kicker accuracy and kick results. The meter is looked up lazily and again in every LateUpdate
 * until it is found, so each call checks for it first. While the kicking meter is shown,
 * LateUpdate pushes the public power and distance fields to the meter each frame, so callers only
 * need to write those fields. ExecuteInEditMode makes these callbacks run in the editor as well.
 */
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay 
{
    [ExecuteInEditMode]
    public class ConversionKickOverlay : MonoBehaviour 
    {
        public Vector2 size = new Vector2(64,64);

        public float windAngle;
        public float windSpeed;
        public float distanceToGoal;

        private KickMeter kickMeterPrefab;

        public GameHudViewController.Side KickingMeterSide { get; set; }

        private bool showKickingMeter;
        /// <summary>
        /// The setter reapplies every meter setting on each assignment, even when the value is
        /// unchanged. It also hides the player info bar on the side opposite the meter, so a LEFT
        /// meter hides the right bar.
        /// </summary>
        public bool ShowKickingMeter
        {
            get {
                return showKickingMeter;
            }
            set {
                showKickingMeter = value;
                if (kickMeterPrefab)
                {
                    kickMeterPrefab.SetSide(KickingMeterSide);
                    kickMeterPrefab.SetKickPowerPercentage(power);
                    kickMeterPrefab.SetKickDistanceToGoal(distanceToGoal);
                    kickMeterPrefab.SetEnabled(value);
                    kickMeterPrefab.KickMechanic.gameObject.SetActive(value);
                    
                    if (KickingMeterSide == GameHudViewController.Side.LEFT)
                    {
                        GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetEnabled(!value);
                    }
                    else if (KickingMeterSide == GameHudViewController.Side.RIGHT)
                    {
                        GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetEnabled(!value);
                    }
                }
            }
        }

        private bool showDistanceToGoal;
        /// <summary>
        /// Acts only on a change. Showing just the distance hides the kick mechanic and enables the
        /// meter; clearing it reactivates the mechanic and disables the meter.
        /// </summary>
        public bool ShowJustDistancetoGoal
        {
            get {
                return showDistanceToGoal;
            }
            set {
                if (showDistanceToGoal != value)
				{
					showDistanceToGoal = value;
	                if (kickMeterPrefab)
	                {
	                    kickMeterPrefab.KickMechanic.gameObject.SetActive(!value);
	                    kickMeterPrefab.SetKickDistanceToGoal(distanceToGoal);
	                    kickMeterPrefab.SetEnabled(value);
	                }
				}
            }
        }
        
        public float power;
        
        public void Start()
        {
            FindKickMeter ();
            Reset();
        }
        
        public void OnDestroy()
        {
            kickMeterPrefab = null;
        }
        
        public void FindKickMeter ()
        {
            if (kickMeterPrefab == null)
            {
                kickMeterPrefab = FindObjectOfType<KickMeter>();
            }
        }
        
        /// <summary>
        /// Writes the backing field and not ShowKickingMeter, so the info bars and the kick
        /// mechanic object stay as they are; only the meter itself is disabled.
        /// </summary>
        public void Reset()
        {
            power = 0.0f;
            showKickingMeter = false;
            windAngle = 0.0f;
            if (kickMeterPrefab)
            {
                kickMeterPrefab.SetEnabled(false);
            }
        }
        
        public void SetKickerAccuracy(float accuracy)
        {
            if (kickMeterPrefab)
            {
                kickMeterPrefab.SetKickerAccuracy(accuracy);
            }
        }
        
        public void SetDistanceToGoal(float distance)
        {
            distanceToGoal = distance;
            
            if (kickMeterPrefab)
            {
                kickMeterPrefab.SetKickDistanceToGoal(distance);
            }    
        }

        public void LateUpdate()
        {
            // Retries the lookup here so that a KickMeter which appears after Start is still
            // picked up.
            FindKickMeter ();
            if (showKickingMeter && kickMeterPrefab)
            {
                kickMeterPrefab.SetKickPowerPercentage(power);
                kickMeterPrefab.SetKickDistanceToGoal(distanceToGoal);
            }
        }
        
        public void OnKickDone (float x, float y)
        {
            if (kickMeterPrefab)
            {
                kickMeterPrefab.OnKickMeterDone(x,y);
            }
        }
    }

}
