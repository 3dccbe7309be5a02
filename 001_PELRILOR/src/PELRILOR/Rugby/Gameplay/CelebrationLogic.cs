/*
 * Runs one player's try celebration. ShouldCelebrate decides whether the player joins in.
 * Celebrate is a coroutine that waits a random delay, picks an animation variant from the player's
 * facing, position and speed, and triggers it. For the try scorer, Celebrate also halts movement
 * during the diving-try animation, waits until the player is up again, and then clears the
 * referee's WaitForTryCelebration. MoveToCelebrationPosition holds the player in place through the
 * movement system.
 */
using UnityEngine;
using System.Collections;
 
namespace PELRILOR.Rugby.Gameplay
{
    public class CelebrationLogic
    {
        private Player player;

        public CelebrationLogic(Player player) {
            this.player = player;
        }


        
        public Player Player
        {
            get { return this.player; }
        }

        /// <summary>
        /// Set to true by Celebrate as soon as the celebration trigger fires.
        /// </summary>
        public bool HasCelebrated
        {
            get;      set;
        }
        

        public void OnDestroy() {
            this.player = null;
        }

        

        /// <summary>
        /// The target is the player's current position. After the move completes, the coroutine
        /// yields forever, so it never finishes by itself.
        /// </summary>
        public IEnumerator MoveToCelebrationPosition()
        {
            this.Player.MovementLogic.LevelOfPathfinding = 
                MovementLogic.PathfindingLevel.AvoidAll;
            yield return this.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(
                this.GetCelebrationPosition(), this.GetCelebrationPosition());
            while (true)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Returns false only when all three conditions hold: the player is beyond celebration
        /// range from the ball, the random roll exceeds the chance, and the player is not the
        /// scorer. The scorer and nearby players always celebrate.
        /// </summary>
        public bool ShouldCelebrate() {
            
            if (Vector3.Distance(player.Position,player.Ball.Position) > CelebrationTunables.GetInstance().CelebrationRange
                && Random.value > CelebrationTunables.GetInstance().CelebrationChance
                && player != player.Team.TryScorer) {

                return false;
            }
            return true;
        }

        public IEnumerator Celebrate() {
            CelebrationTunables celebrationTunables = CelebrationTunables.GetInstance();
            // The delay loop is skipped entirely for the try scorer, because its condition fails
            // at once.
            float delay = Random.Range(0, celebrationTunables.CelebrationDelay);
            while (delay >= 0f && player.Team.TryScorer != player) {
                delay -= Time.deltaTime;
                yield return null;
            }

            int celebrationChoice = 0;
            // The turn celebration is chosen when the player faces within the tunable angle of its
            // attacking direction and is close to z = 64.15 × TargetGoalDirection. x is copied
            // from the player, so only the z gap counts.
            if (Vector3.Angle(player.Forward, Vector3.forward * player.TargetGoalDirection) < celebrationTunables.ForceTurnCelebrationAngle
                && Vector3.Distance(player.Position,new Vector3(player.Position.x,0f, 64.15f*player.TargetGoalDirection)) < celebrationTunables.ForceTurnCelebrationDistance ) {
                celebrationChoice = celebrationTunables.TurnCelebrationChoice;
            } 
            else if (player.Animator.GetFloat(PlayerAnimator.Speed) > 0.2f){
                // Integer Random.Range excludes its upper bound, so the +1 makes the maximum
                // choice reachable. Animator speed above 0.2 picks from the jogging range,
                // otherwise the walking range.
                celebrationChoice = Random.Range(celebrationTunables.MinJoggingCelebrationChoice, celebrationTunables.MaxJoggingCelebrationChoice + 1);
            } else {
                celebrationChoice = Random.Range(celebrationTunables.MinWalkingCelebrationChoice, celebrationTunables.MaxWalkingCelebrationChoice+1);
            }
            player.Animator.SetInteger(PlayerAnimator.CelebrationChoice, celebrationChoice);
            player.Animator.SetTrigger(PlayerAnimator.Celebrate);
            HasCelebrated = true;

            if (player.Team.TryScorer == player) {
                if (player.Animator.IsInDivingTryState()) {
                    // Zeroes every speed so that the diving try finishes in place.
                    player.Animator.SetFloat(PlayerAnimator.Speed, 0f);
                    player.MovementLogic.ForwardSpeed = 0f;
                    player.MovementLogic.SideSpeed = 0f;
                    player.MovementLogic.DesiredSpeed = 0f;
                }
                while (player.Animator.IsInDivingTryState()) {
                    yield return null;
                }

                // The held-ball override is cleared only after the dive animation has ended. The
                // referee flag is released only once the player is no longer lying down.
                player.Ball.SetHeldOverride(null);
                while (player.IsLyingDown) {
                    yield return null;
                }
                player.Referee.WaitForTryCelebration=false;
            }
            yield break;
        }

        public Vector3 GetCelebrationPosition()
        {
            return this.Player.Position;
        }
    }
}
