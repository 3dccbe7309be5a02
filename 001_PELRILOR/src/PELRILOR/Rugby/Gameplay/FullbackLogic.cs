using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The full back's positioning behaviours. Each re-aims every frame while the player is not
    /// under human control, as the positions move with the ball.
    /// </summary>
    public class FullbackLogic
    {
        private Player player;

        public FullbackLogic(Player player)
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
        /// Hangs back behind the ball at the team's full-back position (Team.GetFullbackDefaultPosition),
        /// facing the ball.
        /// </summary>
        public IEnumerator FullbackDefault()
        {
            StartPositioning();
            while (!Player.IsHuman)
            {
                MoveTo(Player.Team.GetFullbackDefaultPosition());
                yield return null;
            }
        }

        /// <summary>
        /// With his side in possession close to its own try line, he stands on that line level
        /// with the ball, ready to take a clearance or the ball back.
        /// </summary>
        public IEnumerator FullbackOffensiveGoalLineStand()
        {
            StartPositioning();
            while (!Player.IsHuman)
            {
                MoveTo(LevelWithBall(-FieldConstants.GoalLineZ * Player.Team.TargetDirection));
                yield return null;
            }
        }

        /// <summary>
        /// Against a maul he keeps FullbackDefenseOffset behind his side's offside line, level
        /// with the maul, to take a breakaway from it.
        /// </summary>
        public IEnumerator FullbackMaulDefense()
        {
            StartPositioning();
            while (!Player.IsHuman)
            {
                MoveTo(LevelWithBall(Mathf.Clamp(Player.Team.OffsideLine + DefensiveTunables.GetInstance().FullbackDefenseOffset * Player.Team.TargetDirection, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ)));
                yield return null;
            }
        }

        private void StartPositioning()
        {
            Player.MovementLogic.UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            Player.MovementLogic.StopAtTarget = true;
        }

        // On the line at z, across from the ball but not nearer touch than 1 m.
        private Vector3 LevelWithBall(float z)
        {
            return new Vector3(Mathf.Clamp(Player.Ball.Position.x, -30.82f, 30.82f), 0f, z);
        }

        private void MoveTo(Vector3 target)
        {
            Player.MovementLogic.DetermineValidTarget(ref target, -1f, 1f, -1f, 1f);
            Player.MovementLogic.Target = target;
            Player.MovementLogic.SetFaceTarget(Player.Ball.Position);
        }
    }
}
