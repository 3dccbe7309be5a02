/*
 * Runs one player's part in the team's attacking pass line and its support line behind it. It
 * joins or leaves either line at a chosen, prioritised or side-based slot, or by a deferred join
 * that walks the player to the slot first. It also steers the player each frame to keep their
 * place while the line moves. All line state is held by the team's `Passline`; this class only
 * reads slot indices and positions from it and writes movement targets, speeds and delays into the
 * player's `MovementLogic`. `Start` must run before any deferred join, because the scratch list it
 * uses is created there.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class PasslineLogic
    {
        /// <summary>
        /// Side markers. They are added to the head index as a slot offset, passed to the line as
        /// the end to append at, and compared against `PasslinePositioning.Side`.
        /// </summary>
        private const int LeftSide = -1;
        private const int RightSide = 1;
        
        private Player player;

        /// <summary>
        /// Squared distance below which a deferred join completes. It is set when
        /// `JoinPasslineIndexDeferred` starts so the per-frame check can compare squared distances
        /// without a square root.
        /// </summary>
        private float passlineDistCheckSqr;

        /// <summary>
        /// Scratch list that `Passline` fills with the players waiting for the same slot. It is
        /// cleared and reused every frame so the deferred join does not allocate.
        /// </summary>
        private List<Passline.PendingPasslinePlayer> passlineOtherPlayers;

        public PasslineLogic(Player player)
        {
            this.player = player;
        }

        public Player Player { get { return player; } }

        public void Start()
        {
            passlineOtherPlayers = new List<Passline.PendingPasslinePlayer>(15);
        }

        public void OnDestroy()
        {
            player = null;

            if (passlineOtherPlayers != null)
                passlineOtherPlayers.Clear();

            passlineOtherPlayers = null;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the `DEBUGBUILD` symbol is
        /// defined, so call sites cost nothing in other builds.
        /// </summary>
        [Conditional("DEBUGBUILD")]
        public void Log(string s)
        {

        }

        /// <summary>
        /// Does nothing for any role but scrum half. Otherwise it clears the line before making
        /// this player its head, so no slots from an earlier line remain.
        /// </summary>
        public void SetScrumHalfAsPasslineCentre()
        {
            if (Player.Role != PlayerRole.ScrumHalf)
                return;
            Player.Team.Passline.ResetPassline();
            Player.Team.Passline.SetHeadPlayer(Player);   
        }

        /// <summary>
        /// Walks the priority list in order and inserts next to the first listed player who is the
        /// head or already in the line. A `Side` of -1 puts this player before that player's index
        /// and +1 puts them after; for the head it uses `HeadIndex + Side`. For example, a listed
        /// player at index 3 with `Side` 1 gives index 4. If no listed player is found, the player
        /// is appended at the end of the side they stand on.
        /// </summary>
        public void JoinPasslinePriority(List<PasslinePositioning> positioning)
        {
            // Horizontal offset from the head, multiplied by the team's attack direction so that
            // left and right are the same for both teams. An offset of exactly zero counts as the
            // right side.
            float dist = (Player.Position.x - Player.Team.Passline.Head.Position.x) * Player.Team.TargetDirection;
            int side = dist < 0 ? LeftSide : RightSide;
            for (int i = 0; i < positioning.Count; i++)
            {
                PasslinePositioning position = positioning[i];
                if (position.Player == Player.Team.Passline.HeadPlayer)
                {
                    Player.Team.Passline.InsertPasslinePlayer(Player, Player.Team.Passline.HeadIndex + position.Side);
                    return;
                }
                int positionIndex = Player.Team.Passline.GetPasslinePlayerIndex(position.Player);
                if (positionIndex > -1)
                {
                    if (position.Side == LeftSide)
                    {
                        Player.Team.Passline.InsertPasslinePlayer(Player, positionIndex);
                    }
                    else
                    {
                        Player.Team.Passline.InsertPasslinePlayer(Player, positionIndex + 1);
                    }
                    return;
                }
            }
            Player.Team.Passline.AddPasslinePlayerToEnd(Player, side);
        }

        /// <summary>
        /// Does nothing when the line has no head. `Mathf.Sign` returns 1 for zero, so a player
        /// level with the head in x is treated as having the same sign as a positive direction.
        /// </summary>
        public void JoinSupportLine()
        {
            if (Player.Team.Passline.Head != null)
            {
                Vector3 headPosition = Player.Team.Passline.Head.Position;
                int direction = Player.Team.TargetDirection;
                if (Mathf.Sign((Player.Position - headPosition).x) == Mathf.Sign(direction))
                {
                    Player.Team.Passline.AddSupportPlayerToEnd(Player, RightSide);
                }
                else
                {
                    Player.Team.Passline.AddSupportPlayerToEnd(Player, LeftSide);
                }
            }
        }

        public void JoinSupportLineIndex(int index)
        {
            Player.Team.Passline.InsertSupportPlayer(Player, index);
        }

        public void JoinPasslineIndex(int index)
        {
            Player.Team.Passline.InsertPasslinePlayer(Player, index);
        }

        /// <summary>
        /// Safe to call when the player is not in the line: an index of -1 skips the removal.
        /// </summary>
        public void LeavePassline()
        {
            int passlineIndex = Player.Team.Passline.GetPasslinePlayerIndex(Player);
            if (passlineIndex >= 0)
            {
                Player.Team.Passline.RemovePasslinePlayer(passlineIndex);
            }
        }

        public void LeaveSupportLine()
        {
            int supportLineIndex = Player.Team.Passline.GetSupportPlayerIndex(Player);
            if (supportLineIndex >= 0)
            {
                Player.Team.Passline.RemoveSupportPlayer(supportLineIndex);
            }
        }

        /// <summary>
        /// Coroutine that registers the player as pending for `index` and then runs one update per
        /// frame until the player is close enough and has joined. Removing the pending entry before
        /// adding it keeps a restarted join from leaving two entries for the same player.
        /// </summary>
        public IEnumerator JoinPasslineIndexDeferred(int index)
        {
            passlineDistCheckSqr = PasslineTunables.GetInstance().DeferredJoinDistance * PasslineTunables.GetInstance().DeferredJoinDistance;
            Player.Team.Passline.RemovePendingPlayer(Player);
            Player.Team.Passline.AddPendingPlayer(Player, index);

            while (UpdateJoinPasslineIndexDeferred(index))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Per-frame step of the deferred join. It returns true while the player is still walking
        /// to the slot and false once they have joined.
        /// </summary>
        bool UpdateJoinPasslineIndexDeferred(int index)
        {
            PasslineTunables pasTunables = PasslineTunables.GetInstance();
            passlineOtherPlayers.Clear();
            Player.Team.Passline.GetPlayersPendingForSlot(index, ref passlineOtherPlayers);
            // Converts the insertion index into the slot the player should walk to. Indices at or
            // before the head map one lower. For example, with `HeadIndex` 3, an index of 2 walks
            // to slot 1, while an index of 5 walks to slot 5.
            int indexToPlayerSlot = index <= Player.Team.Passline.HeadIndex ? index - 1 : index;
            Vector3 currentSlotPosition = Player.Team.Passline.GetTheoreticalSlotPosition(indexToPlayerSlot);
            float dist = Player.Position.DistXZ(currentSlotPosition);

            // Each other pending player who has higher priority and is not clearly farther from
            // the slot, by less than the threshold, pushes this player's walking slot one further
            // out from the head. Two such players push it two slots out. This only applies once
            // the line has more than one member.
            if (Player.Team.Passline.PasslineCount > 1)
            {
                for (int i = 0; i < passlineOtherPlayers.Count; i++)
                {
                    if (passlineOtherPlayers[i].Player != Player)
                    {
                        if (Player.Team.Passline.DoesOtherPlayerHaveHigherPriority(Player, passlineOtherPlayers[i].Player, index))
                        {
                            float otherPlayerDist = passlineOtherPlayers[i].Player.Position.DistXZ(currentSlotPosition);
                            if (otherPlayerDist - dist < pasTunables.HigherPriorityOtherPlayerDistanceThreshold)
                            {
                                if (index <= Player.Team.Passline.HeadIndex)
                                {
                                    indexToPlayerSlot--;
                                }
                                else
                                {
                                    indexToPlayerSlot++;
                                }
                            }
                        }
                    }
                }
            }

            currentSlotPosition = Player.Team.Passline.GetTheoreticalSlotPosition(indexToPlayerSlot);

            Vector3 nextSlotPosition = currentSlotPosition;
            // When the slot is inside the current line, the walking target is the midpoint between
            // that slot and the slot before it. A slot outside that range is used as it is.
            if (indexToPlayerSlot < Player.Team.Passline.PasslineCount && indexToPlayerSlot > -1)
            {
                Vector3 otherSlotPosition = Player.Team.Passline.GetTheoreticalSlotPosition(indexToPlayerSlot - 1);
                nextSlotPosition = currentSlotPosition + ((otherSlotPosition - currentSlotPosition) / 2.0f);
            }

            // Keeps the walking target inside fixed x and z bounds.
            nextSlotPosition.x = Mathf.Clamp(nextSlotPosition.x, -31.82f, 31.82f);
            nextSlotPosition.z = Mathf.Clamp(nextSlotPosition.z, -64.15f, 64.15f);

            // While the player is still outside the join distance, only the movement target is
            // updated. Inside it, the pending entry is dropped and the player is inserted at the
            // original `index`, not the adjusted slot, which ends the coroutine.
            if (Player.Position.DistXZSqr(nextSlotPosition) > passlineDistCheckSqr)
            {
                Player.MovementLogic.Target = nextSlotPosition;
            }
            else
            {
                Player.Team.Passline.RemovePendingPlayer(Player);
                JoinPasslineIndex(index);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops this player's pending entry without joining. A deferred join that completes on its
        /// own already removes the entry itself.
        /// </summary>
        public void FinishJoinPasslineDeferred() {

            Player.Team.Passline.RemovePendingPlayer(Player);
        }

        /// <summary>
        /// Returns the line's current position for this player's slot. If there is no line, no
        /// head, or the player is not in the line, it returns the zero vector, which callers cannot
        /// tell apart from a real target at the origin.
        /// </summary>
        public Vector3 GetPasslineTarget()
        {
            if (Player.Team.Passline != null && Player.Team.Passline.Head != null)
            {
                int passlineIndex = Player.Team.Passline.GetPasslinePlayerIndex(Player);
                if (passlineIndex != -1)
                {
                    return Player.Team.Passline.GetPlayerPosition(passlineIndex);
                }
            }
            return default(Vector3);
        }

        /// <summary>
        /// Like `GetPasslineTarget`, but returns the theoretical slot position for the player's
        /// index instead of the player position that `Passline` reports for it.
        /// </summary>
        public Vector3 GetPasslineTheoreticalTarget()
        {
            if (Player.Team.Passline != null && Player.Team.Passline.Head != null)
            {
                int passlineIndex = Player.Team.Passline.GetPasslinePlayerIndex(Player);
                if (passlineIndex != -1)
                {
                    return Player.Team.Passline.GetTheoreticalSlotPosition(passlineIndex);
                }
            }
            return default(Vector3);
        }

        public Vector3 GetSupportLineTarget()
        {
            if (Player.Team.Passline != null && Player.Team.Passline.Head != null)
            {
                int supportlineIndex = Player.Team.Passline.GetSupportPlayerIndex(Player);
                if (supportlineIndex != -1)
                {
                    return Player.Team.Passline.GetSupportPlayerPosition(supportlineIndex);
                }
            }
            return default(Vector3);
        }

        /// <summary>
        /// Steers the player toward their line target for one frame by choosing a speed, an
        /// optional delayed target, and the facing. A target behind the player is handled
        /// differently when the head is running forward. New targets can be held back with a timed
        /// delay, during which the player keeps running 5 units along their current heading. Delays
        /// grow with distance from the head.
        /// </summary>
        void OffensiveLineMovementSingleStep(Vector3 offensiveLineTarget, bool stopAtTarget)
        {
            PasslineTunables pasTunables = PasslineTunables.GetInstance();
            // The base speed is that of the player being speed-matched, if there is one; otherwise
            // it is the player's maximum speed.
            float desiredSpeed = Player.MovementLogic.SpeedMatch != null ? Player.MovementLogic.SpeedMatch.MovementLogic.TotalSpeed : Player.Attributes.GetMaxSpeed();

            Vector3 toTarget = offensiveLineTarget - Player.Position;
            // The target counts as behind when it lies more than 90 degrees from the way the
            // player is facing.
            bool behindPlayer = Vector3.Angle(toTarget, Player.Forward) > 90.0f;
            bool headPlayerRunningAhead = 
                Player.Team.Passline.Head != null && 
                Player.Team.Passline.HeadPlayer != null && 
                Player.Team.Passline.HeadPlayer.MovementLogic.MoveVector.z * Player.TargetGoalDirection > 0.0f &&
                Player.Team.Passline.HeadPlayer.MovementLogic.TotalSpeed > 0.2f &&
                !Player.Team.Passline.HeadPlayer.TackleLogic.IsBeingTackled;

            bool headPlayerTackled = Player.Team.Passline.HeadPlayer != null ? Player.Team.Passline.HeadPlayer.TackleLogic.IsBeingTackled : false;

            bool teammateFirstDelay = false;

            // In open play, when the target lies back toward the player's own goal and behind
            // them, the player does not turn and run back.
            if (Player.Referee.State == Referee.GameState.OpenPlay && toTarget.z * Player.TargetGoalDirection < 0.0f && behindPlayer)
            {
                if (Player.Team.Passline.Head != null && Player.Team.Passline.HeadPlayer != null)
                {
                    if (headPlayerRunningAhead)
                    {
                        float headPlayerTotalForwardSpeed = Mathf.Abs(Player.Team.Passline.Head.Player.MovementLogic.ForwardSpeed * Player.Team.Passline.Head.Player.Forward.z);
                        float horizontalDelta = Mathf.Abs(offensiveLineTarget.x - Player.Position.x);
                        teammateFirstDelay = true;
                        // If the player is within 1 unit of the slot sideways and the head is
                        // moving forward faster than 2.5, the player aims 5 units ahead and eases
                        // toward 85% of the head's forward speed. The closer the target depth, the
                        // faster they go. For example, with a depth gap of 4 and a head speed of
                        // 6, the factor is 0.6 and the speed is 0.6 × 5.1 = 3.06. A gap of 10 or
                        // more gives 0, because `Lerp` clamps its factor.
                        if (horizontalDelta < 1.0f && headPlayerTotalForwardSpeed > 2.5f)
                        {
                            offensiveLineTarget.z = Player.Position.z + 5.0f * Player.TargetGoalDirection;
                            desiredSpeed = Mathf.Lerp(0.0f, headPlayerTotalForwardSpeed * 0.85f, (10.0f - Mathf.Abs(toTarget.z)) / 10.0f);
                        }
                        else
                        {
                            // Holds the current depth so the player only moves sideways and is not
                            // pulled backwards.
                            offensiveLineTarget.z = Player.Position.z;
                        }
                    }
                    else
                    {
                        if (headPlayerTackled)
                        {
                            desiredSpeed = 3.0f;
                        }
                        else
                        {
                            desiredSpeed = Player.Attributes.GetMaxSpeed();
                        }
                    }
                }
            }
            else if ((toTarget.z * Player.TargetGoalDirection > 0.0f && toTarget.MagXZ() > 2.5f) ||
                     !headPlayerRunningAhead)
            {
                desiredSpeed = Player.Attributes.GetMaxSpeed();
            }

            // Steering is left alone only when the player is stopped and already within the
            // passline close-enough distance.
            if (!Player.MovementLogic.IsStopped || toTarget.MagXZ() > Player.MovementLogic.CloseEnoughPassline)
            {
                // A delay is already running. `teammateFirstDelay` ignores the interpolation part
                // of the delay so the forward-running case above is not held back by it.
                if (Player.MovementLogic.TargetDelay > 0.0f || (Player.MovementLogic.TargetInterpolationDelay > 0.0f && !teammateFirstDelay))
                {
                    if (Player.Team.Passline.HeadPlayer != null)
                    {
                        // If the old target was ahead of the head and the new one is level with or
                        // behind it, the delay is cancelled and the new target is applied at once.
                        if (
                            Player.MovementLogic.Target.z * Player.Team.TargetDirection > Player.Team.Passline.HeadPlayer.Position.z * Player.Team.TargetDirection && 
                            offensiveLineTarget.z * Player.Team.TargetDirection <= Player.Team.Passline.HeadPlayer.Position.z * Player.Team.TargetDirection)
                        {
                            Player.MovementLogic.TargetDelay = 0;
                            Player.MovementLogic.TargetInterpolationDelay = 0;
                            Player.MovementLogic.Target = offensiveLineTarget;
                        }
                        else
                        {
                            // Otherwise the new target is parked in `DelayedTarget`, and a moving
                            // player aims 5 units along their current heading.
                            Player.MovementLogic.DelayedTarget = offensiveLineTarget;
                            if (!Player.MovementLogic.IsStopped)
                            {
                                Vector3 dir = (Player.MovementLogic.Target - Player.Position).normalized;
                                Player.MovementLogic.Target = Player.Position + (dir * 5.0f);
                            }
                        }
                    }
                    else
                    {
                        Player.MovementLogic.DelayedTarget = offensiveLineTarget;
                        if (!Player.MovementLogic.IsStopped)
                        {
                            Vector3 dir = (Player.MovementLogic.Target - Player.Position).normalized;
                            Player.MovementLogic.Target = Player.Position + (dir * 5.0f);
                        }
                    }
                }
                else if (Player.MovementLogic.TargetDelay < -pasTunables.TargetDelayBeforeNextDelay && 
                         Extensions.DistXZ(offensiveLineTarget, Player.MovementLogic.Target) > pasTunables.TargetDelayDistanceThreshold &&
                         !teammateFirstDelay)
                {
                    float minMulti = 1.0f;
                    float maxMulti = 1.0f;
                    int playerIndex = Player.Team.Passline.GetPasslinePlayerIndex(Player);
                    int headingTowardsLeft = 0;
                    bool playerIsinMainline = false;
                    // For players in the main line, the delay multipliers are applied once for
                    // each slot beyond the first away from the head. For example, 3 slots away
                    // multiplies the min and max times twice. Support players use the index of the
                    // player they support, and the multipliers are applied once per slot.
                    if (playerIndex >= 0)
                    {
                        headingTowardsLeft = System.Math.Abs(Player.Team.Passline.HeadIndex - playerIndex);
                        playerIsinMainline = true;
                        if (headingTowardsLeft > 1)
                        {
                            for (int j = headingTowardsLeft - 1; j > 0; j--)
                            {
                                minMulti *= pasTunables.TargetDelayMinMultiplier;
                                maxMulti *= pasTunables.TargetDelayMaxMultiplier;
                            }
                        }
                    }
                    else
                    {
                        int supportLineIndex = Player.Team.Passline.GetSupportPlayerIndex(Player);
                        if (supportLineIndex >= 0)
                        {
                            playerIndex = Player.Team.Passline.GetSupportPlayerSupportedPlayerIndex(supportLineIndex);
                            if (playerIndex >= 0)
                            {
                                headingTowardsLeft = System.Math.Abs(Player.Team.Passline.HeadIndex - playerIndex);
                                if (headingTowardsLeft >= 1)
                                {
                                    for (int j = headingTowardsLeft; j > 0; j--)
                                    {
                                        minMulti *= pasTunables.TargetDelayMinMultiplier;
                                        maxMulti *= pasTunables.TargetDelayMaxMultiplier;
                                    }
                                }
                            }
                        }
                    }

                    // The player right next to the head, the first passing option, gets the fixed
                    // first-option timings instead of a random delay.
                    if (playerIsinMainline && headingTowardsLeft == 1)
                    {
                        Player.MovementLogic.TargetDelay = pasTunables.FirstOptionTargetDelayTime;
                        Player.MovementLogic.TargetInterpolationDelay = pasTunables.FirstOptionTargetDelayInterpolationTime;
                    }
                    else
                    {
                        // Each random bound is the base time scaled by its multiplier and capped,
                        // so delays stop growing for players far out from the head.
                        float randomLow = Mathf.Min(pasTunables.TargetDelayMinTime * minMulti, pasTunables.TargetDelayMinCap);
                        float randomHigh = Mathf.Min(pasTunables.TargetDelayMaxTime * maxMulti, pasTunables.TargetDelayMaxCap);

                        Player.MovementLogic.TargetDelay = Random.Range(randomLow, randomHigh);
                        Player.MovementLogic.TargetInterpolationDelay = Random.Range(pasTunables.TargetDelayInterpolationMinTime, pasTunables.TargetDelayInterpolationMaxTime);
                    }
                    Player.MovementLogic.DelayedTarget = offensiveLineTarget;
                    if (!Player.MovementLogic.IsStopped)
                    {
                        Vector3 dir = (Player.MovementLogic.Target - Player.Position).normalized;
                        Player.MovementLogic.Target = Player.Position + (dir * 5.0f);
                    }
                }
                else
                {
                    Player.MovementLogic.Target = offensiveLineTarget;
                }
                Player.MovementLogic.StopAtTarget = stopAtTarget;
                Player.MovementLogic.DesiredSpeed = desiredSpeed;
            }

            // Forces a stop once the player is within the passline close-enough distance, even
            // when the caller asked to run through.
            if (Extensions.MagXZ(toTarget) < Player.MovementLogic.CloseEnoughPassline && !Player.MovementLogic.StopAtTarget)
            {
                Player.MovementLogic.StopAtTarget = true;
            }

            // `Atan2(0, ±1)` gives 0 for a direction of +1 and π for -1, so the player faces the
            // way the team attacks.
            Player.MovementLogic.TargetFacingDirectionRadians = Mathf.Atan2(0.0f, (float)Player.Team.TargetDirection);
        }

        /// <summary>
        /// With `lockX` the player's own x replaces the slot's, so only depth is corrected.
        /// </summary>
        void MoveWithPasslineSingleStep(bool stopAtTarget, bool lockX = false)
        {
            Vector3 theoreticalTarget = GetPasslineTarget();
            if (lockX)
                theoreticalTarget.x = Player.Position.x;

            OffensiveLineMovementSingleStep(theoreticalTarget, stopAtTarget);
        }

        void MoveWithSupportLineSingleStep(bool stopAtTarget)
        {
            Vector3 theoreticalTarget = GetSupportLineTarget();
            OffensiveLineMovementSingleStep(theoreticalTarget, stopAtTarget);
        }

        /// <summary>
        /// Coroutine that steers the player in the pass line or support line every frame. It ends
        /// for human-controlled players, except during scrum, maul or ruck, and it ends when the
        /// line has no head.
        /// </summary>
        public IEnumerator MoveWithLine(bool passline, bool lockX = false)
        {
            while (true)
            {
                if (Player.IsHuman && 
                    Player.Referee.State != Referee.GameState.Scrum && 
                    Player.Referee.State != Referee.GameState.Maul && 
                    Player.Referee.State != Referee.GameState.Ruck)
                {
                    yield break;
                }
                if (Player.Team.Passline.HeadPlayer == null)
                {
                    yield break;
                }

                // The player stops at the slot instead of matching the head's speed when the head
                // is stopped or being tackled, during a ruck, or during a scrum-half pass.
                bool shouldStopAtTarget = Player.Team.Passline.HeadPlayer.MovementLogic.IsStopped 
                                        || Player.Team.Passline.HeadPlayer.TackleLogic.IsBeingTackled
                                        || Player.Referee.State == Referee.GameState.Ruck || 
                                        (Player.Ball.PassInfo != null && Player.Ball.PassInfo.IsScrumHalfAction);

                if (shouldStopAtTarget)
                {
                    Player.MovementLogic.SpeedMatch = null;
                }
                else
                {
                    Player.MovementLogic.SpeedMatch = Player.Team.Passline.HeadPlayer;
                }
                Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

                if (passline)
                {
                    MoveWithPasslineSingleStep(shouldStopAtTarget, lockX);
                }
                else
                {
                    MoveWithSupportLineSingleStep(shouldStopAtTarget);
                }
                yield return null;
            }
        }

        /// <summary>
        /// One frame of `MoveWithLine` for a caller that drives the update itself, always without
        /// `lockX`. It returns without acting in the same cases where the coroutine would end.
        /// </summary>
        public void MoveWithLineExternalDriver(bool passline)
        {
            if (Player.IsHuman &&
                Player.Referee.State != Referee.GameState.Scrum &&
                Player.Referee.State != Referee.GameState.Maul &&
                Player.Referee.State != Referee.GameState.Ruck)
            {
                return;
            }
            if (Player.Team.Passline.HeadPlayer == null)
            {
                return;
            }

            bool shouldStopAtTarget = Player.Team.Passline.HeadPlayer.MovementLogic.IsStopped
                                    || Player.Team.Passline.HeadPlayer.TackleLogic.IsBeingTackled
                                    || Player.Referee.State == Referee.GameState.Ruck ||
                                    (Player.Ball.PassInfo != null && Player.Ball.PassInfo.IsScrumHalfAction);

            if (shouldStopAtTarget)
            {
                Player.MovementLogic.SpeedMatch = null;
            }
            else
            {
                Player.MovementLogic.SpeedMatch = Player.Team.Passline.HeadPlayer;
            }
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            if (passline)
            {
                MoveWithPasslineSingleStep(shouldStopAtTarget, false);
            }
            else
            {
                MoveWithSupportLineSingleStep(shouldStopAtTarget);
            }
        }

        /// <summary>
        /// Coroutine for computer-controlled players that always stops at the pass-line slot.
        /// Unlike `MoveWithLine`, it does not change speed matching or the pathfinding level. It
        /// ends for any human-controlled player, whatever the game state.
        /// </summary>
        public IEnumerator MoveWithPasslineAnticipateTarget()
        {
            while (true)
            {
                if (Player.IsHuman)
                {
                    yield break;
                }
                if (Player.Team.Passline.HeadPlayer == null)
                {
                    yield break;
                }

                MoveWithPasslineSingleStep(true);
                yield return null;
            }
        }

        /// <summary>
        /// Entry of the priority list that `JoinPasslinePriority` reads. `Side` is -1 or 1, naming
        /// which side of `Player` to insert at.
        /// </summary>
        public struct PasslinePositioning
        {
            public Player Player;
            public int Side;
        }
    }
}
