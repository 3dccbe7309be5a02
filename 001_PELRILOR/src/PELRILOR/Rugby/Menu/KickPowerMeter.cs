using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A kicker's power bar on the HUD. The power (0 to 1) fills the bar; a timer, when set, hides
    /// the meter again once it runs out.
    /// </summary>
    public class KickPowerMeter : MonoBehaviour
    {
        public UISprite PowerBar;

        private float hideTimer;

        public bool Enabled { get; private set; }

        public void SetPower(float power)
        {
            if (PowerBar != null)
            {
                PowerBar.fillAmount = Mathf.Clamp01(power);
            }
        }

        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
            hideTimer = 0f;
            foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
            {
                widget.enabled = enabled;
            }
        }

        /// <summary>
        /// Hides the meter after this many seconds.
        /// </summary>
        public void SetTimer(float seconds)
        {
            hideTimer = seconds;
        }

        private void Update()
        {
            if (hideTimer > 0f)
            {
                hideTimer -= Time.deltaTime;
                if (hideTimer <= 0f)
                {
                    SetEnabled(false);
                }
            }
        }
    }
}
