/*
 * Drives a player's part in a scrum as coroutines. The scrum half waits for the prepare animation,
 * shows feed prompts for a human team and then feeds the ball. Packed players update their
 * formation slot each frame while in the scrum state, and on leaving they wait a role-based delay
 * before exiting that slot. Scrum-half positions are computed from the scrum centre, and shared
 * state sits on the Scrum singleton and the team's ScrumTeam, which these coroutines read and set.
 */
using System.Collections;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PELRILOR.Rugby.Gameplay
{
    public class ScrumLogic
    {
        #region variables

        private Player player;

        #endregion

        #region init

        public ScrumLogic(Player player)
        {
            this.player = player;
        }

        public Player Player
        {
            get { return player; }
        }
        
        #endregion

        #region properties

        /// <summary>
        /// True only during the waiting stage of LeaveScrum, before the formation exit starts.
        /// </summary>
        public bool IsLeavingScrum { get; set; }

        public bool IsInScrum
        {
            get { return Player.State == Player.PlayerState.ScrumPlayer; }
        }

        /// <summary>
        /// Gathering is allowed only while this player's team is winning a scrum that is still
        /// Pushing and the scrum allows a scrum-half pick-up.
        /// </summary>
        public bool ScrumCanGatherBall
        {
            get
            {
                return (Scrum.GetInstance().WinningTeam == Player.Team
                        &&
                        Scrum.GetInstance().State == Scrum.ScrumState.Pushing
                        &&
                        Scrum.GetInstance().AllowScrumHalfPickUp);
            }
        }
        #endregion

        #region ai methods

        public void OnDestroy()
        {
            this.player = null;
        }

        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string s)
        {
        }

        /// <summary>
        /// Feeds once: if the scrum already has the ball, it ends at once. An AI team pauses
        /// AIScrumFeedDelay unless the feed is forced. The feed animation then runs until it sets
        /// BallReleased, and the animator is unfrozen whenever it freezes, before the ball is
        /// launched.
        /// </summary>
        public IEnumerator ScrumFeedBallAction()
        {
            if (Scrum.GetInstance().ScrumBallFed == false)
            {
                if (Player.Team.IsHumanControlled == false && Scrum.GetInstance().ForceFeedBall == false)
                {
                    yield return Player.WaitSecondsAction(ScrumTunables.GetInstance().AIScrumFeedDelay);
                }
                // Cleared before playing, so the loop waits for this feed's release and not an
                // earlier one.
                Player.BallReleased = false;
                Player.Animator.Play(PlayerAnimator.ScrumHalfFeedBall);
                while (!Player.BallReleased)
                {
                    if (Player.Animator.IsFrozen)
                    {
                        Player.Animator.Unfreeze();
                    }
                    yield return null;
                }
                Player.Team.ScrumTeam.ScrumFeedBall();

                Player.Referee.Ball.SetHeldOverride(null);
                // The ball travels flat toward the scrum centre. Since y is zeroed after
                // normalising, any height gap lowers the launch speed; e.g. a normalised (0.6,
                // 0.8, 0) leaves 0.6 of ScrumFeedSpeed.
                Vector3 direction = (Scrum.GetInstance().ScrumPosition - Player.Referee.Ball.Position).normalized; //Ball direction
                direction.y = 0;
                Player.Referee.Ball.rigidbody.rotation = Quaternion.Euler(BallTunables.GetInstance().ScrumFeedRotation);
                Player.Referee.Ball.Velocity = direction*ScrumTunables.GetInstance().ScrumFeedSpeed;
                yield return null;
            }
        }

        /// <summary>
        /// Announces the exit, then waits a role-dependent time before the formation slot's Exit
        /// runs, with IsLeavingScrum true during the wait. Back row, locks and front row use the
        /// outside, middle and inside waiting times, each with a random error.
        /// </summary>
        public IEnumerator LeaveScrum()
        {
            GameEventManager.Instance.FireEvent(new GameEvents.PlayerLeavingScrum
            {
                PlayerID = Player.PlayerId
            });

            IsLeavingScrum = true;

            switch (Player.CurrentRole)
            {
                case PlayerRole.BlindsideFlanker:
                case PlayerRole.OpensideFlanker:
                case PlayerRole.NumberEight:

                    // When the other team has the ball and its scrum half is running, the back row
                    // switches to the difficulty's eject playback speed and waits only if that
                    // difficulty's wait is positive.
                    if (Player.Team.OtherTeam.HasPossession &&
                        (Player.Team.OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run ||
                         Player.Team.OtherTeam.ScrumTeam.ScrumHalfAction == Team.ScrumHalfAction.Run))
                    {
                        Player.Animator.PlaybackSpeed =
                            ScrumTunables.GetInstance().GetDifficultyTunables().Number8RunBackRowEjectSpeed;
                        if (ScrumTunables.GetInstance().GetDifficultyTunables().OutsideScrumLineWaitingTimeNumber8Run >
                            0.0f)
                        {
                            yield return
                                Player.WaitSecondsAction(
                                    ScrumTunables.GetInstance().GetDifficultyTunables()
                                        .OutsideScrumLineWaitingTimeNumber8Run);
                        }
                    }
                    else
                    {
                        // Example: a base of 1.0 s and an error of 0.2 s give a random wait
                        // between 0.8 and 1.2 s.
                        yield return
                            Player.WaitSecondsAction(ScrumTunables.GetInstance().OutsideScrumLineWaitingTime +
                                                     Random.Range(-ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime,
                                                         ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime));
                    }
                    break;

                case PlayerRole.Number4Lock:
                case PlayerRole.Number5Lock:
                    yield return
                        Player.WaitSecondsAction(ScrumTunables.GetInstance().MiddleScrumLineWaitingTime +
                                                 Random.Range(-ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime,
                                                     ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime));
                    break;

                case PlayerRole.LooseheadProp:
                case PlayerRole.Hooker:
                case PlayerRole.TightheadProp:
                    yield return
                        Player.WaitSecondsAction(ScrumTunables.GetInstance().InsideScrumLineWaitingTime +
                                                 Random.Range(-ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime,
                                                     ScrumTunables.GetInstance().ScrumLineWaitingTimeErrorTime));
                    break;
            }

            IsLeavingScrum = false;

            // Roles not listed above reach Exit with no wait.
            yield return Player.Team.ScrumTeam.GetPlayerInFormation(Player).Exit();
        }

        /// <summary>
        /// Restores normal animation speed after the eject speed set in LeaveScrum.
        /// </summary>
        public void FinishLeavingScrum()
        {
            Player.Animator.PlaybackSpeed = 1.0f;
        }


        /// <summary>
        /// Updates this player's formation slot every frame until the player leaves the ScrumPlayer
        /// state.
        /// </summary>
        public IEnumerator Scrumming()
        {
            while (Player.State == Player.PlayerState.ScrumPlayer)
            {
                Player.Team.ScrumTeam.GetPlayerInFormation(Player).Update();
                yield return null;
            }
        }

        /// <summary>
        /// Waits for the prepare animation to reach ScrumHalfIdle, then flags the scrum as ready to
        /// be fed. For a human team it shows the A-button prompt at the scrum and adds feed
        /// controls on that team's HUD side: as reported for the home team, mirrored for the other.
        /// </summary>
        public IEnumerator ScrumHalfPrepareToFeedBall()
        {
            Player.Animator.Play(PlayerAnimator.ScrumPrepareToFeedBall);

            while (!Player.Animator.IsInAnimState(PlayerAnimator.ScrumHalfIdle))
            {
                yield return null;
            }
            
            Scrum.GetInstance().ReadyToFeedBall = true;
            bool leftSide = true;
            if (Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == Menu.GameHudViewController.Side.RIGHT)
            {
                leftSide = false;
            }
            if (Player.Team.IsHumanControlled)
            {
                FormationMeterManager.GetInstance().FormationPrompt.SetEnabled(true);
                FormationMeterManager.GetInstance().FormationPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                FormationMeterManager.GetInstance().FormationPrompt.SetPositionFormation(Scrum.GetInstance().ScrumPosition);
                
                if (Player.Team == Player.Referee.HomeTeam)
                {
                    Menu.GameHudViewController.GetInstance().controlPromptManager.AddScrumFeedControls(leftSide);
                }
                else
                {
                    Menu.GameHudViewController.GetInstance().controlPromptManager.AddScrumFeedControls(!leftSide);
                }
            }
        }

        public Vector3 ScrumSHPosition()
        {
            // Scrum centre plus a fixed offset, with the z offset flipped against the attacking
            // direction so it points away from the goal being attacked; e.g. an offset z of 2 with
            // TargetGoalDirection 1 gives centre z - 2.
            Vector3 target = new Vector3(
                Scrum.GetInstance().ScrumPosition.x + FieldConstants.Structures.ScrumHalfScrumPosition.x, 0,
                Scrum.GetInstance().ScrumPosition.z +
                FieldConstants.Structures.ScrumHalfScrumPosition.z*-Player.TargetGoalDirection);
            // The spot may then be moved by AdjustTargetAroundGoalPosts.
            Defense.AdjustTargetAroundGoalPosts(ref target, target);
            return target;
        }

        /// <summary>
        /// Unlike ScrumSHPosition, this offset runs only along x, and no goal-post adjustment is
        /// made.
        /// </summary>
        public Vector3 GetStartingPositionForScrumHalf()
        {
            return new Vector3(
                Scrum.GetInstance().ScrumPosition.x + ScrumTunables.GetInstance().ScrumHalfPositionOffset, 0,
                Scrum.GetInstance().ScrumPosition.z);
        }

        #endregion
    }
}
