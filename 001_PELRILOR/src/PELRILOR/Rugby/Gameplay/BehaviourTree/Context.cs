/*
 * Bundles the player, team and ball that node delegates read; Referee is fetched live from the
 * game instance, and ReleaseReferences clears only the other three.
 */
namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public class Context
    {
        public Context(Player player, Team team, Ball ball)
        {
            Player = player;
            Team = team;
            Ball = ball;
        }

        public void ReleaseReferences()
        {
            Player = null;
            Team = null;
            Ball = null;
        }

        public Player Player { get; set; }
        public Team Team { get; set; }
        public Referee Referee { get { return RugbyGame.GetInstance().Referee; } }
        public Ball Ball { get; set; }
    }
}
