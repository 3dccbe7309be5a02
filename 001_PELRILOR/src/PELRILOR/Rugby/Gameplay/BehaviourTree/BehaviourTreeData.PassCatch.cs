/*
 * Builds and tears down the pass-and-catch part of a player behaviour tree, stored as
 * BehaviourNode fields on BehaviourTreeData. Each node scores the current Context through its
 * Weight lambda and hands the work to the player's PassCatchLogic or MovementLogic through Action
 * and FinalAction. Parent nodes build their child arrays lazily and cache them in *Children
 * fields, so they can name nodes that are created later in the same method. PassTree does not use
 * child weights: its Selector picks one of six pass nodes directly, or falls back to RunTree.
 * ReleasePassCatchData dereferences every node field, so it has to run before
 * NullifyPassCatchData; the static helpers at the end turn role, passline slot and defensive
 * position into bonuses and urgencies.
 */
using PELRILOR.HBDebug;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public partial class BehaviourTreeData
    {
        /// <summary>
        /// Assigns all 26 node fields that ReleasePassCatchData and NullifyPassCatchData later
        /// walk. The child arrays are built inside lambdas that run only when Children is first
        /// called, so the order of assignments below does not matter for them.
        /// </summary>
        public void InitializePassCatchData()
        {
            /*
             ** RUN TREE - PASS CATCH **
             */

            // Intended Catcher
            IntendedCatcher = new BehaviourNode
            {
                Name = "IntendedCatcher",
                Weight = (Context ctxt) =>
                {
                    // A kicked ball shuts off the whole intended-catcher branch, whatever
                    // PassCatchLogic reports.
                    if (ctxt.Ball.IsBeingKicked)
                        return 0.0f;

                    return ctxt.Player.PassCatchLogic.IsIntendedCatcher() ? IntoGoalDist : 0.0f;
                },
                Children = () => IntendedCatcherChildren ?? (IntendedCatcherChildren = new[]
                {
                    CatcherPreCatch,
                    CatcherMoveToCatch,
                })
            };

            // Catcher Pre-Catch
            CatcherPreCatch = new BehaviourNode
            {
                Name = "CatcherPreCatch",
                Weight = (Context ctxt) =>
                {
                    // Scores only while the player's team still holds the ball, which is before it
                    // is released; CatcherMoveToCatch covers the time it is in the air.
                    return ctxt.Team.IsHoldingBall() ? 4.0f : 0.0f;
                },
                Children = () => CatcherPreCatchChildren ?? (CatcherPreCatchChildren = new[]
                {
                    CatcherStabilize,
                    CatcherPreCatchDefault,
                    ScrumHalfActionCatcherRunOntoBall,
                    CatcherRunOntoBall,
                    OffloadCatcherRunOntoBall,
                    CatcherWaitForBall,
                })
            };

            // Has a fixed 4.15, which sits below the 4.25 and 4.3 that CatcherStabilize and
            // OffloadCatcherRunOntoBall return when their conditions hold, and above the zero
            // every sibling returns otherwise.
            CatcherPreCatchDefault = new BehaviourNode
            {
                Name = "CatcherPreCatchDefault",
                Weight = (Context ctxt) => 4.15f,
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherPreCatch(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            // IsIntendedCatcher gets down to the last steps,
            // here we will use the know the ball context to decide
            // if the intended catcher should move to catch the ball
            CatcherStabilize = new BehaviourNode
            {
                Name = "CatcherStabilize",
                Weight = (Context ctxt) =>
                {
                    // Requires all four conditions together: an ordinary pass (no scrum-half
                    // action), a passer still moving, a catcher wanting more than 3 units of
                    // speed, and no run-onto-ball flag. PassInfo is read here without the null
                    // test that the run-onto-ball siblings make.
                    if (!ctxt.Ball.PassInfo.IsScrumHalfAction &&
                        !ctxt.Ball.PassInfo.Passer.MovementLogic.IsStopped &&
                        ctxt.Player.MovementLogic.DesiredSpeed > 3.0f &&
                        (!ctxt.Ball.PassInfo.RunOntoBall))
                    {
                        return 4.25f;
                    }

                    return 0.0f;
                },
                Children = () => CatcherStabilizeChildren ?? (CatcherStabilizeChildren = new[]
                {
                    CatcherStabilizeMovement,
                    CatcherStabilizeMovementFollowBallCarrier,
                })
            };

            // Scores 4.25 only while the catcher can keep pace without passing the ball; otherwise
            // the fixed 4.2 of CatcherStabilizeMovementFollowBallCarrier is the higher of the two
            // children.
            CatcherStabilizeMovement = new BehaviourNode
            {
                Name = "CatcherStabilizeMovement",
                Weight = (Context ctxt) =>
                {
                    // Move vector forward towards our target goal?
                    var moveVector = ctxt.Player.MoveVector;
                    // Flips z when it points away from the team's attack direction. For example,
                    // with TargetDirection -1 and z 2 the product is -2, so z becomes -2. The
                    // forward-of-ball test then always sees forward movement.
                    if (moveVector.z * ctxt.Team.TargetDirection < 0)
                        moveVector.z *= -1;

                    // Will we move forward of the ball
                    var willRunForwardOfBall = ctxt.Player.PassCatchLogic.WillRunForwardOfBall(moveVector);

                    // Uses measured average speed, where CatcherStabilize checked desired speed. A
                    // player who wants to run fast but has not yet reached 3 falls to the
                    // follow-ball-carrier child.
                    if (ctxt.Player.ActualAverageSpeed > 3.0f &&
                        !willRunForwardOfBall)
                    {
                        return 4.25f;
                    }

                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherStabilizeMovement(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            // Has a constant 4.2, so it wins inside CatcherStabilize whenever
            // CatcherStabilizeMovement returns zero.
            CatcherStabilizeMovementFollowBallCarrier = new BehaviourNode
            {
                Name = "CatcherStabilizeMovementFollowBallCarrier",
                Weight = (Context ctxt) => 4.2f,
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherStabilizeMovementFollowBallCarrier(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            ScrumHalfActionCatcherRunOntoBall = new BehaviourNode
            {
                Name = "ScrumHalfActionCatcherRunOntoBall",
                Weight = (Context ctxt) =>
                {
                    // When PassInfo is set and RunOntoBall is true, this and CatcherRunOntoBall
                    // test opposite conditions, so at most one of them returns IntoGoalDist. With
                    // IsScrumHalfAction true the || short-circuits and HoldingPlayer is not read.
                    if (ctxt.Ball.PassInfo != null &&
                        ctxt.Ball.PassInfo.RunOntoBall &&
                        (ctxt.Ball.PassInfo.IsScrumHalfAction ||
                        ctxt.Ball.HoldingPlayer.State == Player.PlayerState.PostLineoutScrumHalf))
                    {
                        return IntoGoalDist;
                    }

                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.ScrumHalfActionIntendedCatcherRunOntoBall(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            CatcherRunOntoBall = new BehaviourNode
            {
                Name = "CatcherRunOntoBall",
                Weight = (Context ctxt) =>
                {
                    // Complement of ScrumHalfActionCatcherRunOntoBall. It needs both an ordinary
                    // pass and a holder outside PostLineoutScrumHalf, and in that case
                    // HoldingPlayer.State is always read.
                    if (ctxt.Ball.PassInfo != null &&
                        ctxt.Ball.PassInfo.RunOntoBall &&
                        (!ctxt.Ball.PassInfo.IsScrumHalfAction &&
                        ctxt.Ball.HoldingPlayer.State != Player.PlayerState.PostLineoutScrumHalf))
                    {
                        return IntoGoalDist;
                    }

                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherRunOntoBall(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            // Applies to team-mates of the intended catcher, not the catcher. Its action makes
            // them run alongside.
            NonCatcherFollowCatcherRunningOntoBall = new BehaviourNode
            {
                Name = "NonCatcherFollowCatcherRunningOntoBall",
                Weight = (Context ctxt) =>
                {
                    if (ctxt.Ball.IsBeingKicked)
                        return 0.0f;

                    if (ctxt.Ball.PassInfo != null)
                    {
                        // Needs all of the following: the ball held by this team for at least 0.1
                        // seconds, and a pass flagged as both scrum-half action and run-onto-ball.
                        // A pickup shorter than 0.1 seconds scores zero.
                        bool ballCarrierRunningOntoBall = ctxt.Ball.IsHeld && ctxt.Ball.TimeHeld >= 0.1f &&
                            ctxt.Ball.HoldingPlayer.Team == ctxt.Team && ctxt.Ball.PassInfo.IsScrumHalfAction &&
                            ctxt.Ball.PassInfo.RunOntoBall;

                        // Both this player and the intended catcher must be in the passline. The
                        // != excludes the catcher, who is handled by
                        // ScrumHalfActionCatcherRunOntoBall instead.
                        bool supportingTheRunner = ctxt.Team.Passline.IsIncluded(ctxt.Player) &&
                            ctxt.Team.Passline.IsIncluded(ctxt.Ball.PassInfo.IntendedCatcher) &&
                            ctxt.Player != ctxt.Ball.PassInfo.IntendedCatcher;

                        if (ballCarrierRunningOntoBall && supportingTheRunner)
                        {
                            return IntoGoalDist;
                        }
                    }

                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.NonCatcherRunWithCatcher(),
            };

            OffloadCatcherRunOntoBall = new BehaviourNode
            {
                Name = "OffloadCatcherRunOntoBall",
                Weight = (Context ctxt) =>
                {
                    // Returns 4.3, the highest fixed value among the pre-catch children, whenever
                    // the pass started as an offload.
                    if (ctxt.Ball.PassInfo.StartedAsOffload)
                    {
                        return 4.3f;
                    }
                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedOffloadCatcherRunOntoBall(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            CatcherWaitForBall = new BehaviourNode
            {
                Name = "CatcherWaitForBall",
                Weight = (Context ctxt) =>
                {
                    // Move vector forward towards our target goal?
                    var moveVector = ctxt.Player.MoveVector;
                    // Same backward-z flip as CatcherStabilizeMovement, so both nodes judge
                    // WillRunForwardOfBall on the same forward-facing vector.
                    if (moveVector.z * ctxt.Team.TargetDirection < 0)
                        moveVector.z *= -1;

                    // Will we move forward of the ball
                    var willRunForwardOfBall = ctxt.Player.PassCatchLogic.WillRunForwardOfBall(moveVector);

                    // For scrum-half actions without run-onto-ball, this is the inverse of
                    // CatcherStabilizeMovement's speed test. A catcher at or below 3 units, or one
                    // about to pass the ball, waits instead of easing forward.
                    if (ctxt.Ball.PassInfo.IsScrumHalfAction &&
                        (ctxt.Player.ActualAverageSpeed <= 3.0f || willRunForwardOfBall) && !ctxt.Ball.PassInfo.RunOntoBall)
                    {
                        return 4.25f;
                    }

                    return 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherWaitForBall(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            // Uninterruptible keeps the catch action running once it starts, even if other weights
            // change while the ball is in flight.
            CatcherMoveToCatch = new BehaviourNode
            {
                Name = "CatcherMoveToCatch",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    return ctxt.Ball.IsBeingPassed ? IntoGoalDist : 0.0f;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.IntendedCatcherDoCatch(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatching(),
            };

            // Scores 4 when this player should receive the kick or is the team's named kick
            // receiver, and only if the ball has a kicker. The ?: covers the whole && expression.
            MoveToReceiveKick = new BehaviourNode
            {
                Name = "MoveToReceiveKick",
                Weight = (Context ctxt) => (ctxt.Player.PassCatchLogic.ShouldReceiveKick() || ctxt.Player == ctxt.Team.KickReceiver) && ctxt.Ball.KickedBy != null ? 4f : 0,
                Children = () => MoveToReceiveKickChildren ?? (MoveToReceiveKickChildren = new[]
                {
                    CatchHighBall,
                    MoveToCatchPosition,
                    BreakOffMoveToCatch,
                })
            };

            // Scissor runners score 5 and take their urgency from a tunable rather than from
            // distance.
            MoveForScissor = new BehaviourNode
            {
                Name = "MoveForScissor",
                Weight = (Context ctxt) => ctxt.Player.IsPerformingScissor ? 5f : 0f,
                Urgency = (Context ctxt) => OffTheBallTunables.GetInstance().MaxUrgencyForScissorRunner,
                Action = (Context ctxt, WeightResult args) => ctxt.Player.MovementLogic.MoveForScissor(),
            };

            // The base weight of 2 drops to zero only when the ball seems to be going out and its
            // next bounce is not within QuickLineoutValidBallRange of x 31.82 inside |z| <
            // GoalLineZ. In that case BreakOffMoveToCatch, at weight 1, remains.
            MoveToCatchPosition = new BehaviourNode
            {
                Name = "MoveToCatchPosition",
                Weight = (Context ctxt) =>
                {
                    float useWeight;
                    // GetNextBounce is called separately for x and for z, so both calls must
                    // report the same bounce for the test to hold together.
                    if (!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() ||
                        (Mathf.Abs(ctxt.Ball.GetNextBounce().x - 31.82f) < RulesTunables.GetInstance().QuickLineoutValidBallRange &&
                        Mathf.Abs(ctxt.Ball.GetNextBounce().z) < FieldConstants.GoalLineZ))
                    {
                        useWeight = 2f;
                    }
                    else
                    {
                        useWeight = 0f;
                    }

                    return useWeight;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.RunForHighCatch(),
            };

            // Scores 6.5, the highest value under MoveToReceiveKick. It needs the named kick
            // receiver, a high catch that PassCatchLogic approves, and the same in-bounds or
            // quick-lineout bounce test as MoveToCatchPosition.
            CatchHighBall = new BehaviourNode
            {
                Name = "CatchHighBall",
                Weight = (Context ctxt) =>
                {
                    float weight;
                    if (ctxt.Player == ctxt.Team.KickReceiver &&
                        ctxt.Player.PassCatchLogic.ShouldPerformHighCatch() &&
                        (!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() ||
                        (Mathf.Abs(ctxt.Ball.GetNextBounce().x - 31.82f) < RulesTunables.GetInstance().QuickLineoutValidBallRange &&
                        Mathf.Abs(ctxt.Ball.GetNextBounce().z) < FieldConstants.GoalLineZ)))
                    {
                        weight = 6.5f;
                    }
                    else
                    {
                        weight = 0;
                    }
                    return weight;
                },
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.CatchHighBall(),
                FinalAction = (Player plyr) => plyr.PassCatchLogic.FinishCatchHighBall(),
            };

            // Fixed weight 1 is the fallback under MoveToReceiveKick. Urgency is drawn fresh on
            // each evaluation between the two tunables; Unity's float Random.Range includes both
            // ends.
            BreakOffMoveToCatch = new BehaviourNode
            {
                Name = "BreakOffMoveToCatch",
                Weight = (Context ctxt) => 1f,
                Urgency = (Context ctxt) => Random.Range(MovementTunables.GetInstance().SlowToStopMinUrgency, MovementTunables.GetInstance().SlowToStopMaxUrgency),
                Action = (Context ctxt, WeightResult args) => ctxt.Player.MovementLogic.SlowToStopAndWait()
            };

            // CanCatchBall is called with false on each evaluation; when it holds, the weight is
            // 6.
            MakeCatch = new BehaviourNode
            {
                Name = "MakeCatch",
                Weight = (Context ctxt) => ctxt.Player.PassCatchLogic.CanCatchBall(false) ? 6f : 0f,
                Action = (Context ctxt, WeightResult args) => ctxt.Player.PassCatchLogic.MakeCatchAction()
            };

            // Scores 4.1 only for a free player in open play who is neither tackling nor being
            // tackled and is still in the masked passing state. Uninterruptible lets the pass
            // animation finish before other nodes take over.
            PostPassWaitForAnim = new BehaviourNode
            {
                Name = "PostPassWaitForAnim",
                Uninterruptible = true,
                Weight = (Context ctxt) => (ctxt.Player.State == Player.PlayerState.Free && ctxt.Referee.State == Referee.GameState.OpenPlay &&
                        !ctxt.Player.TackleLogic.IsTackling && !ctxt.Player.TackleLogic.IsBeingTackled && ctxt.Player.IsInMaskedPassingState()) ? 4.1f : 0.0f,
                Action = (Context ctxt, WeightResult args) => ctxt.Player.ContinueMovementUntilPassAnimationCompletes()
            };

            /*
             ** PASS TREE **
             */
            PassLeftShort = new BehaviourNode
            {
                Name = "PassLeftShort",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    // Each pass node carries weight 0. The WeightResult it returns only packages
                    // the candidate, pass type and direction for PassBallActionWrapper, since
                    // PassTree's Selector returns these nodes directly.
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            PassLeftMiss = new BehaviourNode
            {
                Name = "PassLeftMiss",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            PassLeftDoubleMiss = new BehaviourNode
            {
                Name = "PassLeftDoubleMiss",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Left);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Left);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            PassRightShort = new BehaviourNode
            {
                Name = "PassRightShort",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            PassRightMiss = new BehaviourNode
            {
                Name = "PassRightMiss",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Right);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Right);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            PassRightDoubleMiss = new BehaviourNode
            {
                Name = "PassRightDoubleMiss",
                Uninterruptible = true,
                Weight = (Context ctxt) =>
                {
                    var candidate = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Right);
                    return WeightResult.GetNewPlayerPass(0, candidate, PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Right);
                },
                Action = BehaviourTreeActions.PassBallActionWrapper,
            };

            // Scores 1 only when the player has the ball. The Selector then returns either a pass
            // node or RunTree, so a ball carrier never ends up without a subtree.
            PassTree = new BehaviourNode
            {
                Name = "PassTree",
                Weight = (Context ctxt) => ctxt.Player.HasBall ? 1f : 0,
                Selector = (Context ctxt) =>
                {
                    float desireToPassWeight = ctxt.Player.PassCatchLogic.GetDesireToPassWeight();
                    float bestPassOptionSuitability = 0;
                    int bestPassOptionIndex = -1;
                    // Fills bestPassOptionSuitability and bestPassOptionIndex through ref. The
                    // index stays -1 unless the call writes it, and the check below turns that
                    // case into RunTree.
                    var bestPassOption = ctxt.Player.PassCatchLogic.FindMostSuitablePassOption(ref bestPassOptionSuitability, ref bestPassOptionIndex);

                    // Blends desire and suitability. For example, desire 0.5 × multiplier 1 plus
                    // suitability 0.6 × multiplier 2 gives 1.7, which must reach
                    // PassWeightingThreshold.
                    float passWeighting = desireToPassWeight * PassTunables.GetInstance().WeightingDesireToPassMultiplier +
                        bestPassOptionSuitability * PassTunables.GetInstance().WeightingSuitabilityMultiplier;

                    var passingAbility = ctxt.Player.Attributes.GetPassing();

                    if (bestPassOption != null &&
                        bestPassOptionSuitability >= PassTunables.GetInstance().MinSuitabilityThreshold &&
                        bestPassOptionIndex >= 0 &&
                        passWeighting >= PassTunables.GetInstance().PassWeightingThreshold)
                    {
                        // The sign of the distance from the passline head picks the side. Best
                        // index 2 with HeadIndex 5 gives -3, which goes left. A difference of zero
                        // goes right.
                        int indexDiff = bestPassOptionIndex - ctxt.Team.Passline.HeadIndex;
                        if (indexDiff < 0)
                        {
                            var shortOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left);
                            // On the left side a short or long option counts as valid when its
                            // standard suitability reaches MinSuitabilityThreshold.
                            bool shortOptionValid = shortOption != null && shortOption.PassCatchLogic.GetSuitabilityAsPassOptionStandard() >= PassTunables.GetInstance().MinSuitabilityThreshold;

                            var longOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left);
                            bool longOptionValid = longOption != null && longOption.PassCatchLogic.GetSuitabilityAsPassOptionStandard() >= PassTunables.GetInstance().MinSuitabilityThreshold;

                            // Tries the longest pass first. Only a difference of 3 or more slots
                            // and enough passing ability allow a double miss, and each tier that
                            // fails falls through to the shorter one below.
                            if (indexDiff <= -3 && passingAbility >= PassTunables.GetInstance().DoubleMissPassAbilityThreshold)
                            {
                                var doubleMissOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Left);
                                bool doubleMissOptionValid = doubleMissOption != null && doubleMissOption.PassCatchLogic.GetSuitabilityAsPassOptionStandard() >= PassTunables.GetInstance().MinSuitabilityThreshold;
                                float randomRoll = Random.value;
                                // Random.value lies in [0, 1], so DoubleMissChance acts as a
                                // probability. If neither the long nor the short option is valid,
                                // the double miss is taken whenever it is valid, without regard to
                                // the roll.
                                if (doubleMissOptionValid && (randomRoll < PassTunables.GetInstance().DoubleMissChance || (!longOptionValid && !shortOptionValid)))
                                {
                                    return PassLeftDoubleMiss;
                                }
                            }

                            // A difference of -3 that did not lead to a double miss still reaches
                            // this tier, and it makes a separate roll against MissChance.
                            if (indexDiff <= -2 && passingAbility >= PassTunables.GetInstance().MissPassAbilityThreshold)
                            {
                                float randomRoll = Random.value;
                                if (longOptionValid && (randomRoll < PassTunables.GetInstance().MissChance || !shortOptionValid))
                                {
                                    return PassLeftMiss;
                                }
                            }

                            // If none of the three left options is valid, control leaves both
                            // branches and the Selector returns RunTree.
                            if (shortOptionValid)
                                return PassLeftShort;
                        }
                        else
                        {
                            var shortOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right);
                            // On the right side short and long validity is judged by position, not
                            // suitability. The option's x offset from the ball, times
                            // TargetDirection, must be zero or more.
                            bool shortOptionValid = shortOption != null && (shortOption.Position.x - ctxt.Ball.Position.x) * ctxt.Team.TargetDirection >= 0;

                            var longOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Right);
                            bool longOptionValid = longOption != null && (longOption.Position.x - ctxt.Ball.Position.x) * ctxt.Team.TargetDirection >= 0;

                            if (indexDiff >= 3 && passingAbility >= PassTunables.GetInstance().DoubleMissPassAbilityThreshold)
                            {
                                var doubleMissOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.DoubleLong, PassCatchLogic.PassDirection.Right);
                                // The right-side double miss still uses the suitability threshold,
                                // unlike its short and long siblings.
                                bool doubleMissOptionValid = doubleMissOption != null && doubleMissOption.PassCatchLogic.GetSuitabilityAsPassOptionStandard() >= PassTunables.GetInstance().MinSuitabilityThreshold;
                                float randomRoll = Random.value;
                                // Mirrors the left rule: a valid double miss is taken on a roll
                                // below DoubleMissChance, or whenever neither nearer right option
                                // passes its position test.
                                if (doubleMissOptionValid && (randomRoll < PassTunables.GetInstance().DoubleMissChance || (!longOptionValid && !shortOptionValid)))
                                {
                                    return PassRightDoubleMiss;
                                }
                            }

                            if (indexDiff >= 2 && passingAbility >= PassTunables.GetInstance().MissPassAbilityThreshold)
                            {
                                float randomRoll = Random.value;
                                if (longOptionValid && (randomRoll < PassTunables.GetInstance().MissChance || !shortOptionValid))
                                {
                                    return PassRightMiss;
                                }
                            }

                            if (shortOptionValid)
                                return PassRightShort;
                        }
                    }

                    // Reached when no candidate passes the thresholds or when no option on the
                    // chosen side is valid.
                    return RunTree;
                }
            };
        }

        /// <summary>
        /// Clears only the four cached child arrays. The next Children call rebuilds each array
        /// from whatever the node fields then hold.
        /// </summary>
        public void NullifyPassCatchChildren()
        {
            IntendedCatcherChildren = null;
            CatcherPreCatchChildren = null;
            MoveToReceiveKickChildren = null;
            CatcherStabilizeChildren = null;
        }

        /// <summary>
        /// Calls Release on each of the 26 nodes that InitializePassCatchData creates. Every field
        /// is dereferenced, so this must run after initialization and before NullifyPassCatchData.
        /// </summary>
        public void ReleasePassCatchData()
        {
            IntendedCatcher.Release();
            CatcherPreCatch.Release();
            CatcherPreCatchDefault.Release();
            CatcherStabilize.Release();
            CatcherStabilizeMovement.Release();
            CatcherStabilizeMovementFollowBallCarrier.Release();
            CatcherRunOntoBall.Release();
            ScrumHalfActionCatcherRunOntoBall.Release();
            NonCatcherFollowCatcherRunningOntoBall.Release();
            OffloadCatcherRunOntoBall.Release();
            CatcherWaitForBall.Release();
            CatcherMoveToCatch.Release();
            MoveToReceiveKick.Release();
            MoveForScissor.Release();
            MoveToCatchPosition.Release();
            CatchHighBall.Release();
            BreakOffMoveToCatch.Release();
            MakeCatch.Release();

            PassTree.Release();
            PostPassWaitForAnim.Release();
            PassLeftShort.Release();
            PassLeftMiss.Release();
            PassLeftDoubleMiss.Release();
            PassRightShort.Release();
            PassRightMiss.Release();
            PassRightDoubleMiss.Release();
        }

        /// <summary>
        /// Drops the references to the same 26 nodes. Calling ReleasePassCatchData after this would
        /// hit null fields.
        /// </summary>
        public void NullifyPassCatchData()
        {
            IntendedCatcher = null;
            CatcherPreCatch = null;
            CatcherPreCatchDefault = null;
            CatcherStabilize = null;
            CatcherStabilizeMovement = null;
            CatcherStabilizeMovementFollowBallCarrier = null;
            CatcherRunOntoBall = null;
            ScrumHalfActionCatcherRunOntoBall = null;
            NonCatcherFollowCatcherRunningOntoBall = null;
            OffloadCatcherRunOntoBall = null;
            CatcherWaitForBall = null;
            CatcherMoveToCatch = null;
            MoveToReceiveKick = null;
            MoveForScissor = null;
            MoveToCatchPosition = null;
            CatchHighBall = null;
            BreakOffMoveToCatch = null;
            MakeCatch = null;

            PassTree = null;
            PostPassWaitForAnim = null;
            PassLeftShort = null;
            PassLeftMiss = null;
            PassLeftDoubleMiss = null;
            PassRightShort = null;
            PassRightMiss = null;
            PassRightDoubleMiss = null;
        }

        /// <summary>
        /// Gives a fixed passline bonus by role: BaseDistance for the fly-half, 9, 5 and 12 for the
        /// centres and wings, and 0 for any other role.
        /// </summary>
        private static float GetIdealPosPasslineBonus(Player player)
        {
            switch (player.Role)
            {
                case PlayerRole.FlyHalf:
                    return BaseDistance;
                case PlayerRole.InsideCentre:
                    return 9f;
                case PlayerRole.OutsideCentre:
                    return 5f;
                case PlayerRole.LeftWing:
                    return 12f;
                case PlayerRole.RightWing:
                    return 12f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Computes urgency as distance over BaseDistance, scaled by closeness to the passline head
        /// and clamped to [0, 1].
        /// </summary>
        private static float GetBasePasslineUrgency(int slot, int headIndex, Vector3 target, Vector3 position)
        {
            float multiplier = 1f;
            // A negative slot keeps the multiplier at 1. Otherwise it becomes 3 minus the slot
            // distance, held at least 1: distance 0 gives 3, 1 gives 2, and 2 or more gives 1.
            if (slot >= 0)
            {
                int slotDiff = Mathf.Abs(headIndex - slot);
                if (multiplier < 3f)
                {
                    multiplier = 3 - slotDiff;
                }
                multiplier = Mathf.Clamp(multiplier, 1f, 10f);
            }

            float distance = Extensions.DistXZ(target, position);
            float distanceRatio = distance / BaseDistance;
            // Example: a player half of BaseDistance from the target at the head slot gets 0.5 × 3
            // = 1.5, which clamps to 1. The same player three slots away gets 0.5.
            float urgency = distanceRatio * multiplier;
            urgency = Mathf.Clamp(urgency, 0f, 1f);
            return urgency;
        }

        /// <summary>
        /// Starts at full urgency and lowers it only for players several slots from the head when
        /// the carrier has got past every available defender.
        /// </summary>
        public float GetOpenPlayUrgency(int slot, int headIndex, Player ballCarrier = null, Player player = null)
        {
            float urgency = 1f;
            // A slot distance of -1 marks a player with no slot, and it never passes the > 1 test
            // below.
            int slotDiff = -1;
            if (slot >= 0)
            {
                slotDiff = Mathf.Abs(headIndex - slot);
            }

            // A carrier who is being tackled, or no carrier at all, leaves urgency at 1.
            if (ballCarrier != null && !ballCarrier.TackleLogic.IsBeingTackled)
            {
                Team defendingTeam = ballCarrier.Team.OtherTeam;
                Player fullBack = defendingTeam.GetPlayerByCurrentRole(PlayerRole.FullBack);
                // Starts from the full-back's z, then keeps the position of any available defender
                // who lies further toward the carrier's target goal. Multiplying by
                // TargetGoalDirection makes the comparison work for either attacking direction.
                float lastDefenderZ = fullBack.Position.z;
                for (int i = 0; i < Team.NumPlayers; i++)
                {
                    Player defender = defendingTeam.GetPlayerByIndex(i);
                    if (defender.IsAvailable &&
                        defender.Position.z * ballCarrier.TargetGoalDirection > lastDefenderZ * ballCarrier.TargetGoalDirection)
                    {
                        lastDefenderZ = defender.Position.z;
                    }
                }

                // The carrier counts as clear only when strictly beyond the deepest defender
                // found. The debug line is drawn green in that case and red otherwise, across x
                // ±31.82.
                if (ballCarrier.Position.z * ballCarrier.TargetGoalDirection > lastDefenderZ * ballCarrier.TargetGoalDirection)
                {
                    DebugGraphics.DrawLine(new Vector3(-31.82f, 0.1f, lastDefenderZ), new Vector3(31.82f, 0.1f, lastDefenderZ), Color.green, true);
                    if (slotDiff > 1)
                    {
                        // Example: with 0.2 per slot, a slot distance of 3 gives 1 − 0.6 = 0.4,
                        // which OffenseMinGiveUpMultiplier then bounds from below.
                        float giveUpMultiplier = 1f - slotDiff * MovementTunables.GetInstance().OffenseGiveUpMultiplierPerSlot;
                        giveUpMultiplier = Mathf.Max(giveUpMultiplier, MovementTunables.GetInstance().OffenseMinGiveUpMultiplier);
                        urgency *= giveUpMultiplier;
                    }
                }
                else
                {
                    DebugGraphics.DrawLine(new Vector3(-31.82f, 0.1f, lastDefenderZ), new Vector3(31.82f, 0.1f, lastDefenderZ), Color.red, true);
                }
            }

            return urgency;
        }
    }
}
