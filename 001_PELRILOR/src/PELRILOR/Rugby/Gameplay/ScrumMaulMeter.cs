/*
 * Shows two curved fill meters for a scrum or maul, one per side, at a fixed height. Each bar is
 * filled by rotating its sprite according to an energy value from 0 to 100. The end caps fade out
 * near empty and fade in near full.
 */
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class ScrumMaulMeter : MonoBehaviour
    {
        public UISprite GradientEndsBottomLeft;
        public UISprite GradientEndsBottomRight;
        public UISprite GradientEndsTopLeft;
        public UISprite GradientEndsTopRight;
        
        public UISprite FillMeterLeft;
        public UISprite FillMeterRight;

        private const float rotationDegreeBarFull = 90f;
        private const float rotationDegreeBarEmpty = 180f;
        private const float energyPercentageTop = 90f;
        private const float energyPercentageBottom = 10f;
        private const float meterPositionY = 0.1f;
        
		void Start () 
		{
		    SetEnabled(false);
		}

        public void SetPosition(Vector3 position)
        {
            position.y = meterPositionY;
            transform.localPosition = position;
        }
        
        /// <summary>
        /// Enabling resets all four end caps to full alpha before the object is activated;
        /// disabling leaves their alpha as it is.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled)
            {
                GradientEndsBottomLeft.alpha = 1f;
                GradientEndsTopLeft.alpha = 1f;
                GradientEndsBottomRight.alpha = 1f;
                GradientEndsTopRight.alpha = 1f;
            }

            NGUITools.SetActive(gameObject, enabled);
        }

        public void SetBarPercentage(GameHudViewController.Side side, float energy)
        {
            switch (side)
            {
                case GameHudViewController.Side.LEFT:
                    Vector3 eulerAnglesLeft = Vector3.zero;
                    float percentLeft = 1f - energy / 100f;
                    // The left bar goes from 90 degrees at energy 100 to 180 degrees at energy 0;
                    // for example, energy 50 gives percentLeft 0.5 and 135 degrees.
                    eulerAnglesLeft.z = rotationDegreeBarFull - (percentLeft * ( - rotationDegreeBarFull));
                    FillMeterLeft.transform.localRotation = Quaternion.Euler(eulerAnglesLeft);
                    // The bottom cap fades linearly to zero at energy 10 or below, so energy 5
                    // gives alpha 0.5. The top cap fades in above 90, so energy 95 gives 0.5.
                    // Between 10 and 90 neither alpha changes.
                    if (energy <= energyPercentageBottom)
                    {
                        GradientEndsBottomLeft.alpha = energy / energyPercentageBottom;
                    }
                    else if (energy > energyPercentageTop)
                    {
                        GradientEndsTopLeft.alpha = (energy - energyPercentageTop) / energyPercentageBottom;
                    }
                    break;
                
                case GameHudViewController.Side.RIGHT:
                    Vector3 eulerAnglesRight = Vector3.zero;
                    float percentRight = energy / 100f;
                    // The right bar runs the other way, from -180 degrees at energy 0 up to -90
                    // degrees at energy 100.
                    eulerAnglesRight.z = -rotationDegreeBarEmpty + (percentRight * rotationDegreeBarFull);
                    FillMeterRight.transform.localRotation = Quaternion.Euler(eulerAnglesRight);
                    if (energy <= energyPercentageBottom)
                    {
                        GradientEndsBottomRight.alpha = energy / energyPercentageBottom;
                    }
                    else if (energy > energyPercentageTop)
                    {
                        GradientEndsTopRight.alpha = (energy - energyPercentageTop)/energyPercentageBottom;
                    }
                    break;                
            }
        }
    }
}
