/*
 * Gives each player two random destinations, one for the end of a half and one for the end of the
 * game, chosen once at construction from tunable ranges. Home and away teams use separate z
 * ranges. The coroutines release the ball, switch the animator to casual motion and walk the
 * player to the chosen spot.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class EndOfHalfLogic
    {
        /// <summary>
        /// Both positions are fixed for the player's lifetime. A readonly Vector3 field can have
        /// its components set only in the constructor, and y stays 0.
        /// </summary>
        readonly Vector3 endOfHalfPosition;
        readonly Vector3 endOfGamePosition;
        private Player player;

        public EndOfHalfLogic(Player player)
        {
            this.player = player;

            EndOfHalfTunables tunables = EndOfHalfTunables.GetInstance();

            endOfHalfPosition.x = Random.Range(tunables.EndOfHalfPositionMinX, tunables.EndOfHalfPositionMaxX);
            // Home status is checked through the referee's HomeTeam, so every player on a team
            // draws from the same z range.
            if (player.Team == player.Referee.HomeTeam)
            {
                endOfHalfPosition.z = Random.Range(tunables.HomeEndOfHalfPositionMinZ, tunables.HomeEndOfHalfPositionMaxZ);
            }
            else
            {
                endOfHalfPosition.z = Random.Range(tunables.AwayEndOfHalfPositionMinZ, tunables.AwayEndOfHalfPositionMaxZ);
            }

            endOfGamePosition.x = Random.Range(tunables.EndOfGamePositionMinX, tunables.EndOfGamePositionMaxX);
            if (player.Team == player.Referee.HomeTeam)
            {
                endOfGamePosition.z = Random.Range(tunables.HomeEndOfGamePositionMinZ, tunables.HomeEndOfGamePositionMaxZ);
            }
            else
            {
                endOfGamePosition.z = Random.Range(tunables.AwayEndOfGamePositionMinZ, tunables.AwayEndOfGamePositionMaxZ);
            }
        }

        public Vector3 EndOfHalfPosition
        {
            get { return endOfHalfPosition; }
        }

        public Vector3 EndOfGamePosition
        {
            get { return endOfGamePosition; }
        }

        public Player Player
        {
            get { return this.player; }
        }

        public void OnDestroy()
        {
            this.player = null;
        }

        /// <summary>
        /// After arriving, the coroutine yields forever. It never completes, so its owner has to
        /// stop it.
        /// </summary>
        public IEnumerator MoveToEndOfHalfPosition()
        {
            player.Animator.SetBool(PlayerAnimator.CasualMotion, true);
            player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            player.ReleaseBall();
            yield return player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(endOfHalfPosition, endOfHalfPosition);
            while (true)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Same sequence as the end-of-half walk, but toward the end-of-game spot.
        /// </summary>
        public IEnumerator MoveToEndOfGamePosition()
        {
            player.Animator.SetBool(PlayerAnimator.CasualMotion, true);
            player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            player.ReleaseBall();
            yield return player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(endOfGamePosition, endOfGamePosition);
            while (true)
            {
                yield return null;
            }
        }
    }
}
