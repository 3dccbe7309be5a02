namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The fly-half's own logic object. His choices (pass, kick, run) come from the behaviour
    /// tree and FlyHalfDecisionTunables, so it only holds the player.
    /// </summary>
    public class FlyHalfLogic
    {
        private Player player;

        public FlyHalfLogic(Player player)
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
    }
}
