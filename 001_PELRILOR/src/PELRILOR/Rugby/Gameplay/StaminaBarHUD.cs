/*
 * Eases a player's energy and health bars toward target percentages and draws them by narrowing
 * each sprite's width. Start caches each sprite's full width and fills both bars. Callers then set
 * targets and call UpdateStaminaHUD with the frame's delta time to move the displayed values. A
 * percentage is a fraction of the cached width, with 1 meaning full.
 */
using PELRILOR.Rugby.Audio;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELRILOR.Rugby.Gameplay
{
    public class StaminaBarHUD : MonoBehaviour
    {
        public UISprite EnergyBar;

        public UISprite HealthBar;

        /// <summary>
        /// Full widths taken in Start, used as the reference for every resize.
        /// </summary>
        private int energyWidth;
        private int healthWidth;

        private bool initialEnergySet = false;

        private float currentHealthPercentage;
        private float currentEnergyPercentage;
        private float targetHealthPercentage;
        private float targetEnergyPercentage;

        public void Start()
        {
            // The guard stops the full widths from being captured again after the bars have
            // already been narrowed.
            if (initialEnergySet == false)
            {
                if (EnergyBar != null)
                {
                    energyWidth = EnergyBar.width;
                }
                if (HealthBar != null)
                {
                    healthWidth = HealthBar.width;
                }
                initialEnergySet = true;
            }
            SetHealthPrecentage(1.0f);
            SetEnergyPercentage(1.0f);
            SetTargetHealthPercentage(1.0f);
            SetTargetEnergyPercentage(1.0f);
        }

        public void Init()
        {
        }

        public void UpdateStaminaHUD(float deltaTime)
        {
            {
                float percentage = targetEnergyPercentage - currentEnergyPercentage;
                if (percentage != 0.0f)
                {
                    float percentageToAdd = currentEnergyPercentage + HealthTunables.GetInstance().UpdateSpeed * deltaTime * percentage;

                    // Let's make sure that we round off the value when 
                    // its close to the target value
                    if (percentage > 0.0f && percentageToAdd > targetEnergyPercentage)
                    {
                        percentageToAdd = targetEnergyPercentage;
                    }
                    if (percentage < 0.0f && percentageToAdd < targetEnergyPercentage)
                    {
                        percentageToAdd = targetEnergyPercentage;
                    }
                    SetEnergyPercentage(percentageToAdd);
               }
            }

            {
                float percentage = targetHealthPercentage - currentHealthPercentage;
                if (percentage != 0.0f)
                {
                    // Uses the same easing as energy, with the same UpdateSpeed tunable.
                    float percentageToAdd = currentHealthPercentage + HealthTunables.GetInstance().UpdateSpeed * deltaTime * percentage;

                    // Let's make sure that we round off the value when 
                    // its close to the target value
                    if (percentage > 0.0f && percentageToAdd > targetHealthPercentage)
                    {
                        percentageToAdd = targetHealthPercentage;
                    }
                    if (percentageToAdd < 0.0f && percentageToAdd < targetHealthPercentage)
                    {
                        percentageToAdd = targetHealthPercentage;
                    }
                    SetHealthPrecentage(percentageToAdd);
                }
            }
        }

        private void UpdateUI()
        {
            // Nothing is drawn until Start has cached the full widths, because a zero width would
            // collapse the bars.
            if (initialEnergySet == false)
            {
                return;
            }

            // The cast truncates toward zero, so 0.6 of a 200 pixel bar gives 120.
            int currentEnergyWidth = (int)(currentEnergyPercentage * energyWidth);
            int currentHealthWidth = (int)(currentHealthPercentage * healthWidth);

            // ReferenceEquals tests only whether a sprite was assigned, and bypasses Unity's
            // destroyed-object comparison.
            if (!ReferenceEquals(EnergyBar, null) && EnergyBar.width != currentEnergyWidth)
            {
                EnergyBar.width = currentEnergyWidth;
            }

            if (!ReferenceEquals(HealthBar, null) && HealthBar.width != currentHealthWidth)
            {
                HealthBar.width = currentHealthWidth;
            }
        }

        private void SetHealthPrecentage(float percent)
        {
            currentHealthPercentage = percent;
            UpdateUI();
        }

        private void SetEnergyPercentage(float percent)
        {
            currentEnergyPercentage = percent;
            UpdateUI();
        }
        
        /// <summary>
        /// Only stores the target; the bar moves on later UpdateStaminaHUD calls.
        /// </summary>
        public void SetTargetHealthPercentage(float percent)
        {
            targetHealthPercentage = percent;
        }
        
        public void SetTargetEnergyPercentage(float percent)
        {
            targetEnergyPercentage = percent;
        }
    }
}
