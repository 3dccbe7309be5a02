/*
 * Builds the AI behaviour nodes a rugby team uses when it is defending, plus the nodes that move
 * players into place at the end of a half or game. Each node pairs a Weight delegate, which scores
 * the node for a player's context and returns 0 when it does not apply, with StartAction, Action
 * and FinalAction delegates and sometimes an Urgency delegate. Some weights return a WeightResult
 * that carries a player or float, which StartAction reads back through args. Players coordinate
 * through the shared Team.Defense state: marks, wall membership and chasers. Parent nodes build
 * their child arrays lazily inside Children lambdas and cache them in fields.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    /// <summary>
    /// Contains data for behaviour trees
    /// </summary>
    public partial class BehaviourTreeData
    {
        #region Initialization

        #region Defense

        /// <summary>
        /// Assigns every defensive node field. ChaseBallCarrier's Children lambda names
        /// ChaseBallCarrierImmediate and ChaseBallCarrierDelayed, which are only assigned further
        /// down; this works because the lambda reads those fields when it is first called, not when
        /// it is created.
        /// </summary>
        public void InitializeDefensiveData()
        {

            // Scores 1.5 for an available player with no mark, not yet in the wall and not waiting
            // on a delayed chase. The player must also be a forward or scrum half by CurrentRole,
            // or no extra marks must be needed.
            JoinDefensiveWall = new BehaviourNode()
            {
                Name = "JoinDefensiveWall",
                Weight = (ctxt) =>
                {
                    // This relies on the numeric order of the role enum, where values below 10
                    // count as forwards or scrum half.
                    var isForwardOrScrumHalf = (int)ctxt.Player.CurrentRole < 10;
                    // This reads Role rather than CurrentRole, so a player whose Role is ScrumHalf
                    // is always excluded from the wall.
                    var losHalf = ctxt.Player.Role == PlayerRole.ScrumHalf;

                    var hasMarkAssigned = ctxt.Team.Defense.HasMark(ctxt.Player);
                    var alreadyInWall = ctxt.Team.Defense.IsPlayerInWall(ctxt.Player);
                    // Counts opposing passline players that no defender is marking yet. For
                    // example, 7 passline players and 4 marks gives 3.
                    var extraMarkNeeded = ctxt.Team.OtherTeam.Passline.PasslineCount - ctxt.Team.Defense.Marks.Count;
                    // A chaser with a positive ChaseDelay and a DelayedChaseTarget is waiting to
                    // chase, so it stays out of the wall.
                    var chaserExcluded = ctxt.Team.Defense.IsAChaser(ctxt.Player) && ctxt.Player.DefensiveLogic.ChaseDelay > 0 && ctxt.Player.DefensiveLogic.DelayedChaseTarget != null;

                    // In formation, one passline player is left unmarked and the count is clamped
                    // at zero: 7 minus 4 becomes 2, and 4 minus 4 becomes -1 and then 0.
                    if (ctxt.Team.Defense.IsInFormation())
                    {
                        //Account for passline player 
                        extraMarkNeeded--;
                        extraMarkNeeded = Mathf.Max(extraMarkNeeded, 0);
                    }
                    // With these rules, backs join the wall only once every passline player that
                    // needs marking is covered, so the wall never takes players MarkUp still
                    // needs.
                    return ctxt.Player.IsAvailable && !losHalf && (isForwardOrScrumHalf || extraMarkNeeded <= 0) && !hasMarkAssigned && !alreadyInWall && !chaserExcluded ? 1.5f : 0f;
                },
                StartAction = (plyr, args) => plyr.DefensiveLogic.JoinDefensiveWall()
            };

            // Applies only to players already in the wall and moves them with it each tick.
            // FinalAction removes the player from the wall when the node ends.
            DefensiveWall = new BehaviourNode()
            {
                Name = "DefensiveWall",
                Weight = (ctxt) =>
                {
                    var alreadyInWall = ctxt.Team.Defense.IsPlayerInWall(ctxt.Player);
                    return ctxt.Player.IsAvailable && alreadyInWall ? 1.5f : 0f;
                },
                Action = (ctxt, args) => ctxt.Player.DefensiveLogic.MoveWithDefensiveWall(),
                Urgency = (ctxt) =>
                {
                    var pos = ctxt.Player.Position;
                    var tgt = ctxt.Player.MovementLogic.Target;
                    var ballPos = ctxt.Ball.Position;

                    // Urgency depends on the player's movement target, current position, the ball
                    // and the ball holder. Guard uses the same helper.
                    return GetBaseDefenseUrgency(tgt, pos, ballPos, ctxt.Player, ctxt.Ball.HoldingPlayer);
                },
                FinalAction = (plyr) => plyr.DefensiveLogic.LeaveWall()
            };

            // Works alongside JoinDefensiveWall: backs take marks while the count of extra marks
            // needed is above zero.
            MarkUp = new BehaviourNode()
            {
                Name = "MarkUp",
                Weight = (ctxt) =>
                {
                    // Roles 10 to 14 inclusive count as backs here; 15 and above are excluded.
                    var backAge = (int)ctxt.Player.CurrentRole >= 10 && (int)ctxt.Player.CurrentRole < 15;
                    var hasMarkAssigned = ctxt.Team.Defense.HasMark(ctxt.Player);
                    var extraMarkNeeded = ctxt.Team.OtherTeam.Passline.PasslineCount - ctxt.Team.Defense.Marks.Count;
                    if (ctxt.Team.Defense.IsInFormation())
                    {
                        //Account for passline player 
                        extraMarkNeeded--;
                        extraMarkNeeded = Mathf.Max(extraMarkNeeded, 0);
                    }
                    if (ctxt.Player.IsAvailable && backAge && !hasMarkAssigned && extraMarkNeeded > 0)
                    {
                        var urgency = 0f;
                        // The flag passed is true only when the defence is not in formation. The
                        // urgency value is filled by reference but not used.
                        var target = ctxt.Team.Defense.GetClosestXUnmarkedOpposingPasslinePlayer(ctxt.Player.Position.x, null, !ctxt.Team.Defense.IsInFormation(), ref urgency);
                        if (target != null)
                        {
                            // The chosen opponent travels in the WeightResult, and StartAction
                            // reads it back with args.GetPlayer() to assign the mark.
                            return WeightResult.GetNewPlayer(1.5f, target);
                        }
                    }
                    // This is reached when the player is not eligible or no unmarked passline
                    // opponent was found.
                    return 0f;
                },
                StartAction = (plyr, args) => plyr.DefensiveLogic.MarkUp(args.GetPlayer())
            };

            // Applies to any available player holding a mark. FinalAction clears the player's
            // target delay when guarding stops.
            Guard = new BehaviourNode()
            {
                Name = "Guard",
                Weight = (ctxt) =>
                {
                    var hasMarkAssigned = ctxt.Team.Defense.HasMark(ctxt.Player);
                    return hasMarkAssigned && ctxt.Player.IsAvailable ? 1.5f : 0f;
                },
                Urgency = (ctxt) =>
                {
                    var pos = ctxt.Player.Position;
                    var tgt = ctxt.Player.MovementLogic.Target;
                    var ballPos = ctxt.Ball.Position;

                    return GetBaseDefenseUrgency(tgt, pos, ballPos, ctxt.Player, ctxt.Ball.HoldingPlayer);
                },
                Action = (ctxt, args) => ctxt.Player.DefensiveLogic.Guard(),
                FinalAction = (plyr) => plyr.ClearTargetDelay()
            };

            // Uninterruptible, and its weight of 100 is above every other literal weight in this
            // file, so a possible tackle on the ball carrier outranks positional defence.
            MakeTackle = new BehaviourNode()
            {
                Name = "MakeTackle",
                Uninterruptible = true,
                Weight = (ctxt) =>
                {
                    // A result of positive infinity means the player cannot reach the carrier,
                    // which zeroes the weight below.
                    var tacklePlayerDelay = ctxt.Player.TackleLogic.TimeUntilTackleIntercept(ctxt.Player, ctxt.Ball.HoldingPlayer);

                    // The tackle is ruled out if the carrier is already being tackled, is in a
                    // ruck, maul, dive or lineout animation, or the referee is running a ruck or
                    // maul. It is also ruled out if the tackler is offside or cannot move.
                    return ctxt.Player.CanMove && tacklePlayerDelay < float.PositiveInfinity && !ctxt.Ball.HoldingPlayer.TackleLogic.IsBeingTackled
                          && ctxt.Ball.HoldingPlayer.State != Player.PlayerState.RuckPlayer
                          && ctxt.Ball.HoldingPlayer.State != Player.PlayerState.MaulPlayer
                          && ctxt.Ball.HoldingPlayer.State != Player.PlayerState.DivingOnBall
                          && ctxt.Referee.State != Referee.GameState.Ruck
                          && ctxt.Referee.State != Referee.GameState.Maul
                          && !ctxt.Player.IsOffside
                          && !ctxt.Ball.HoldingPlayer.Animator.IsInLineoutState() ? 100f : 0;
                },
                Action = (ctxt, args) => ctxt.Player.TackleLogic.MakeTackle(ctxt.Ball.HoldingPlayer),
                FinalAction = (plyr) => plyr.TackleLogic.MakeTackleFinalize()
            };

            // Does the same as MakeTackle, but targets the player's DelayedChaseTarget instead of
            // the current ball holder.
            MakeTackleOnDelayedTarget = new BehaviourNode()
            {
                Name = "MakeTackleOnDelayedTarget",
                Uninterruptible = true,
                Weight = (ctxt) =>
                {
                    // Returns 0 when no delayed chase is pending. It also returns 0 when the
                    // defender was fooled by a dummy pass and its delayed target is the dummy
                    // runner, so it does not tackle the decoy.
                    if ((ctxt.Player.DefensiveLogic.ChaseDelay <= 0 || ctxt.Player.DefensiveLogic.DelayedChaseTarget == null) ||
                        (ctxt.Player.DefensiveLogic.IsFooledByDummyPass && ctxt.Player.DefensiveLogic.DelayedChaseTarget == ctxt.Player.DefensiveLogic.DummyPlayer))
                    {
                        return 0f;
                    }
                    var tacklePlayerDelay = ctxt.Player.TackleLogic.TimeUntilTackleIntercept(ctxt.Player, ctxt.Player.DefensiveLogic.DelayedChaseTarget);
                    return ctxt.Player.CanMove && tacklePlayerDelay < float.PositiveInfinity && !ctxt.Player.DefensiveLogic.DelayedChaseTarget.TackleLogic.IsBeingTackled
                          && ctxt.Player.DefensiveLogic.DelayedChaseTarget.State != Player.PlayerState.RuckPlayer
                          && ctxt.Player.DefensiveLogic.DelayedChaseTarget.State != Player.PlayerState.MaulPlayer
                          && ctxt.Referee.State != Referee.GameState.Ruck
                          && ctxt.Referee.State != Referee.GameState.Maul
                          && !ctxt.Player.IsOffside
                          && !ctxt.Player.DefensiveLogic.DelayedChaseTarget.Animator.IsInLineoutState() ? 100f : 0;
                },
                Action = (ctxt, args) => ctxt.Player.TackleLogic.MakeTackle(ctxt.Player.DefensiveLogic.DelayedChaseTarget),
                FinalAction = (plyr) => plyr.TackleLogic.MakeTackleFinalize()
            };

            // Weight 3. DesperationDiveTackle below scores 6, so a desperation dive outranks a
            // normal dive when both apply.
            DiveTackle = new BehaviourNode()
            {
                Name = "DiveTackle",
                Weight = (ctxt) => ctxt.Player.TackleLogic.ShouldDiveTackle() && !ctxt.Player.IsOffside ? 3f : 0,
                Action = (ctxt, args) => ctxt.Player.TackleLogic.AIDiveTackle()
            };

            DesperationDiveTackle = new BehaviourNode()
            {
                Name = "DesperationDiveTackle",
                Weight = (ctxt) => ctxt.Player.TackleLogic.CanMakeDesperationDive() && !ctxt.Player.IsOffside ? 6f : 0,
                Action = (ctxt, args) => ctxt.Player.TackleLogic.CheckForDesperationDive()
            };

            // The chase weight is returned as both the node weight and a float payload.
            // StartAction passes it to JoinChasers.
            JoinChasers = new BehaviourNode()
            {
                Name = "JoinChasers",
                Weight = (ctxt) =>
                {
                    if (!ctxt.Team.Defense.IsAChaser(ctxt.Player) && !ctxt.Player.IsOffside)
                    {
                        var weight = ctxt.Player.DefensiveLogic.GetChaseWeight();
                        // The weight must exceed both the difficulty tunable minimum and the
                        // team's current GetMinChaserWeight value. For example, with 0.4 and 0.6,
                        // a weight of 0.7 joins but 0.5 scores 0.
                        if (weight > ChaseTunables.GetInstance().GetDifficultyTunables().MinChaseWeightToJoinChasers && weight > ctxt.Team.Defense.GetMinChaserWeight())
                        {
                            return WeightResult.GetNewFloat(weight, weight);
                        }
                    }
                    return 0f;
                },
                StartAction = (plyr, args) => plyr.DefensiveLogic.JoinChasers(args.GetFloat())
            };

            // Scores 6 for a chaser who is offside, or who has no pending delayed chase and whose
            // chase weight has fallen below the separate leave threshold.
            LeaveChasers = new BehaviourNode()
            {
                Name = "LeaveChasers",
                Weight = (ctxt) =>
                {
                    if (ctxt.Team.Defense.IsAChaser(ctxt.Player))
                    {
                        var weight = ctxt.Player.DefensiveLogic.GetChaseWeight();
                        var immediateChaseConditionFalse = ctxt.Player.DefensiveLogic.DelayedChaseTarget == null && ctxt.Player.DefensiveLogic.ChaseDelay <= 0;
                        var remainingConditionsFalse = weight < ChaseTunables.GetInstance().GetDifficultyTunables().MinChaseWeightToLeaveChasers;
                        if (ctxt.Player.IsOffside || (immediateChaseConditionFalse && remainingConditionsFalse))
                        {
                            return 6f;
                        }
                    }
                    return 0f;
                },
                StartAction = (plyr, args) => plyr.DefensiveLogic.LeaveChasers()
            };

            // Takes the weight of its highest-weighted child, so the parent applies whenever
            // either chase variant does.
            ChaseBallCarrier = new BehaviourNode()
            {
                Name = "ChaseBallCarrier",
                Weight = (ctxt) => HighestWeightedChild(ChaseBallCarrier, ctxt),
                Children = (() => ChaseBallCarrierChildren ?? (ChaseBallCarrierChildren = new[] { ChaseBallCarrierImmediate, ChaseBallCarrierDelayed }))
            };

            // Scores 5 for a current chaser. FinalAction calls EndChase when the node stops.
            ChaseBallCarrierImmediate = new BehaviourNode()
            {
                Name = "ChaseBallCarrierImmediate",
                Weight = (ctxt) => ctxt.Team.Defense.IsAChaser(ctxt.Player) ? 5f : 0,
                Action = (ctxt, args) => ctxt.Player.DefensiveLogic.ChaseBallCarrier(),
                FinalAction = (plyr) => plyr.DefensiveLogic.EndChase()

            };

            // Scores 5 while a delayed chase is pending. It calls the same ChaseBallCarrier action
            // but has no EndChase finaliser.
            ChaseBallCarrierDelayed = new BehaviourNode()
            {
                Name = "ChaseBallCarrierDelayed",
                Weight = (ctxt) => ctxt.Player.DefensiveLogic.ChaseDelay > 0 && ctxt.Player.DefensiveLogic.DelayedChaseTarget != null ? 5f : 0,
                Action = (ctxt, args) => ctxt.Player.DefensiveLogic.ChaseBallCarrier()
            };

            // Scores 10 for a player who is offside, or ruck-offside during a ruck, unless that
            // player holds a mark or is in the wall.
            GetOnside = new BehaviourNode()
            {
                Name = "GetOnside",
                Weight = (ctxt) =>
                {
                    if (ctxt.Player.IsOffside || (ctxt.Referee.State == Referee.GameState.Ruck && ctxt.Player.RuckLogic.IsRuckOffside()))
                    {
                        if (!ctxt.Team.Defense.HasMark(ctxt.Player) && !ctxt.Team.Defense.IsPlayerInWall(ctxt.Player))
                        {
                            return 10f;
                        }
                    }
                    return 0f;
                },
                Action = (ctxt, args) => ctxt.Player.MovementLogic.GetOnside()
            };

            InterceptPass = new BehaviourNode()
            {
                Name = "InterceptPass",
                Uninterruptible = true,
                Weight = (ctxt) =>
                {
                    // A kicked ball never counts, even if pass data is present. Otherwise the ball
                    // must be in a pass whose intended catcher is on the other team.
                    var isWaitingForCatch = ctxt.Ball.IsBeingKicked ? false :
                                            ctxt.Ball.IsBeingPassed && ctxt.Ball.PassInfo != null && ctxt.Ball.PassInfo.IntendedCatcher != null && ctxt.Ball.PassInfo.IntendedCatcher.Team != ctxt.Team;

                    // Only the team's IdealInterceptor, before it has decided, can score. Because
                    // of short-circuit evaluation, DecideIfShouldAttemptInterception runs only
                    // after every cheaper check passes.
                    return isWaitingForCatch && ctxt.Team.Defense.IdealInterceptor == ctxt.Player 
                        && !ctxt.Player.PassCatchLogic.HasMadeInterceptionDecision && ctxt.Player.PassCatchLogic.DecideIfShouldAttemptInterception() ? IntoGoalDist : 0f;
                },
                Action = (ctxt, args) => ctxt.Player.PassCatchLogic.InterceptPass(),
                FinalAction = (plyr) => plyr.PassCatchLogic.FinishCatching()
            };

            // The pass-defence subtree scores 1 only when the team lacks possession. Its child
            // array is built once and then reused.
            OpenPlayTreeInPassDefense = new BehaviourNode()
            {
                Name = "OpenPlayTreeInPassDefense",
                Weight = (ctxt) => ctxt.Team.HasPossession ? 0 : 1,
                Children = (() => OpenPlayTreeInPassDefenseChildren ?? (OpenPlayTreeInPassDefenseChildren = new[] {
                InterceptPass,              // 1
                MakeCatch,                  // 2

                MakeTackleOnDelayedTarget,

                JoinDefensiveWall,
                DefensiveWall,

                MarkUp,
                Guard,
                JoinChasers,
                ChaseBallCarrier,         
                
                ScrumHalfOpenPlayAction})) //This should be last child node
            };

            // Also gated on the team lacking possession. Unlike the pass-defence subtree, it adds
            // tackles, standing up, ruck approach and offside handling.
            OpenPlayTreeDefense = new BehaviourNode()
            {
                Name = "OpenPlayTreeDefense",
                Weight = (ctxt) => ctxt.Team.HasPossession ? 0 : 1,
                Children = (() => OpenPlayTreeDefenseChildren ?? (OpenPlayTreeDefenseChildren = new[] {
                MakeTackle,                 // 1
                MakeTackleOnDelayedTarget,  // 2
                DiveTackle,
                DesperationDiveTackle,      // 4
                StandUp,

                JoinDefensiveWall,
                DefensiveWall,

                MarkUp,
                Guard,

                JoinChasers,
                ChaseBallCarrier,

                StayGoalSideOfPendingRuck,
                MoveToRuckGateEarly,
                EnterRuckEarly,
                OpenPlayOffside,            // OffSide
                ScrumHalfOpenPlayAction})) //This should be last child node
        };
        }
        #endregion

        #region Offense
        #region EndOfHalf

        /// <summary>
        /// Builds the end-of-half and end-of-game nodes. EndOfHalfTree nests EndOfGameTree as its
        /// child.
        /// </summary>
        public void InitializeEndOfGameData()
        {
            // While the game is not over, scores IntoGoalDist whenever the player is away from its
            // end-of-half spot or not facing its target direction. FinalAction re-enables
            // pathfinding.
            MoveToEndofHalfPosition = new BehaviourNode()
            {
                Name = "MoveToEndofHalfPosition",
                Weight = (ctxt) =>
                {
                    if (!ctxt.Referee.IsGameOver())
                    {
                        var endOfHalfPos = ctxt.Player.EndOfHalfLogic.EndOfHalfPosition;
                        // A moving player must get within 0.3 of the spot, but a stopped player
                        // only moves again beyond 0.7. A stopped player 0.5 away stays put, while
                        // a moving one 0.5 away keeps going.
                        if ((!ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(endOfHalfPos, .3f))
                            ||
                            (ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(endOfHalfPos, .7f)))
                        {
                            return IntoGoalDist;
                        }
                        // Once in position, the node stays active until the facing direction is
                        // within the fixed radian tolerance of the target facing.
                        if (!ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 0.34906587f))
                        {
                            return IntoGoalDist;
                        }
                    }
                    return 0f;
                },
                Action = (ctxt, args) => ctxt.Player.EndOfHalfLogic.MoveToEndOfHalfPosition(),
                FinalAction = (plyr) => plyr.MovementLogic.EnablePathfinding()
            };

            // Uses the same position and facing rules as the end-of-half node, against
            // EndOfGamePosition.
            MoveToEndofGamePosition = new BehaviourNode()
            {
                Name = "MoveToEndofGamePosition",
                Weight = (ctxt) =>
                {
                    // This reduces to "not winning, or has celebrated", so players on the winning
                    // team celebrate before moving to their end-of-game spot.
                    if((ctxt.Team.IsWinning() && ctxt.Player.CelebrationLogic.HasCelebrated) || !ctxt.Team.IsWinning())
                    {
                        var endOfGamePos = ctxt.Player.EndOfHalfLogic.EndOfGamePosition;
                        if ((!ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(endOfGamePos, .3f))
                            ||
                            (ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(endOfGamePos, .7f)))
                        {
                            return IntoGoalDist;
                        }
                        if (!ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 0.34906587f))
                        {
                            return IntoGoalDist;
                        }
                    }
                    return 0f;
                },
                Action = (ctxt, args) => ctxt.Player.EndOfHalfLogic.MoveToEndOfGamePosition(),
                FinalAction = (plyr) => plyr.MovementLogic.EnablePathfinding()
            };

            // Scores 5 once the game is over.
            EndOfGameTree = new BehaviourNode()
            {
                Name = "EndOfGameTree",
                Weight = (ctxt) => ctxt.Referee.IsGameOver() ? 5f : 0,
                Children = (() => EndOfGameTreeChildren ?? (EndOfGameTreeChildren = new[] {
                MoveToEndofGamePosition,
                CelebrationTree})) //This should be last child node
            };

            // Scores 5 at the end of a half. After the game ends, MoveToEndofHalfPosition scores
            // 0, which leaves the nested EndOfGameTree to drive behaviour.
            EndOfHalfTree = new BehaviourNode()
            {
                Name = "EndOfHalfTree",
                Weight = (ctxt) => ctxt.Referee.IsEndOfHalf ? 5f : 0,
                Children = (() => EndOfHalfTreeChildren ?? (EndOfHalfTreeChildren = new[] {
                MoveToEndofHalfPosition,
                EndOfGameTree})) //This should be last child node
            };
        }
        #endregion
        #endregion

        #endregion
    }
}
