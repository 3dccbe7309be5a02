using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Picks the idle a standing player plays: IdleChoice blends the controller's idles, 0 to 1
    /// in NumIdles even steps, the last one being the tired idle. While the player stands still
    /// a new idle is chosen every MinIdleTime to MaxIdleTime seconds; a player whose energy has
    /// fallen to the forced-substitution level may choose the tired one.
    /// </summary>
    public class IdleLogic
    {
        private const int NumIdles = 4;
        private const float MinIdleTime = 3f;
        private const float MaxIdleTime = 6f;

        private Player player;
        private float timeUntilNextIdle;

        public IdleLogic(Player player)
        {
            this.player = player;
        }

        public Player Player
        {
            get { return player; }
        }

        public void OnDestroy()
        {
            player = null;
        }

        /// <summary>
        /// A random idle as its IdleChoice value; the tired idle only when allowTired.
        /// </summary>
        public float ChooseIdle(bool allowTired)
        {
            int choices = allowTired ? NumIdles : NumIdles - 1;
            return Random.Range(0, choices) / (float)(NumIdles - 1);
        }

        /// <summary>
        /// Runs on the frames the player stands still.
        /// </summary>
        public void UpdateIdle()
        {
            timeUntilNextIdle -= player.DeltaTime;
            if (timeUntilNextIdle > 0f)
            {
                return;
            }
            bool tired = player.Attributes.Energy <= SubstitutionTunables.GetInstance().EnergyThresholdToForceSub;
            player.Animator.SetFloat(PlayerAnimator.IdleChoice, ChooseIdle(tired));
            timeUntilNextIdle = Random.Range(MinIdleTime, MaxIdleTime);
        }
    }
}
