namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// What the input controllers ask about the player a person controls, answered from the
    /// ball and the other logic objects.
    /// </summary>
    public class HumanLogic
    {
        private Player player;

        public HumanLogic(Player player)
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
        /// A kicked ball is in the air, high enough for a high catch, and lands where this player
        /// stands.
        /// </summary>
        public bool IsUnderneathHighKick()
        {
            return !player.HasBall && !player.Ball.IsHeld && player.Ball.KickedBy != null && player.PassCatchLogic.ShouldPerformHighCatch();
        }

        /// <summary>
        /// An opponent carries the ball and this player is lined up on him as an immediate threat,
        /// so he keeps facing the carrier rather than where he runs.
        /// </summary>
        public bool ShouldStaySquareToBallCarrier()
        {
            return !player.HasBall && player.Ball.IsHeld && player.Ball.HoldingPlayer.Team != player.Team
                && !player.Ball.HoldingPlayer.TackleLogic.IsBeingTackled && player.DefensiveLogic.IsThreatToBallcarrier();
        }

        public bool CanDiveOnLooseBall()
        {
            return player.PickupLogic.CanDiveOnBall();
        }
    }
}
