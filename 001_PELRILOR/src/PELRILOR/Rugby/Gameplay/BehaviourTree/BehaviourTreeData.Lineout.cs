/*
 * Builds the behaviour nodes that drive players during a standard lineout and a quick lineout, and
 * wires them into two subtrees: LineOutTree, active in the Lineout referee state, and
 * QuickLineOutTree, active in the QuickLineout state. Each node pairs a Weight lambda, which
 * scores the node for the current context, with an Action, StartAction or Selector that the tree
 * runs when the node is picked. Leaf nodes are built first and the grouping nodes list them as
 * children. Because every lambda reads the node fields only when it runs, the nodes can refer to
 * each other, and to nodes set up outside this method, no matter in which order they are assigned.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public partial class BehaviourTreeData
    {
        /// <summary>
        /// Sets every lineout node field on this instance. It must run before any of these nodes is
        /// evaluated, because a Weight, Selector or Children lambda that runs first would read
        /// fields that are still unset.
        /// </summary>
        public void InitializeLineOutData()
        {
        // These three throw leaves carry a fixed weight of 5 and are uninterruptible, so a started
        // throw is not cut short. They are reached through the Selector lambdas below, which
        // return one of them. The three leaves differ only in the LineoutThrowTarget passed to
        // AILineOutThrow.
        LineoutThrowBack = new BehaviourNode()
            {
                Name = "LineoutThrowBack",
                Uninterruptible = true,
                Weight = (ctxt) => 5f,
                Action = (ctxt, args) => ctxt.Player.LineoutLogic.AILineOutThrow(LineoutTeam.LineoutThrowTarget.Back)
            };
            LineoutThrowMiddle = new BehaviourNode()
            {
                Name = "LineoutThrowMiddle",
                Uninterruptible = true,
                Weight = (ctxt) => 5f,
                Action = (ctxt, args) => ctxt.Player.LineoutLogic.AILineOutThrow(LineoutTeam.LineoutThrowTarget.Middle)
            };
            LineoutThrowFront = new BehaviourNode()
            {
                Name = "LineoutThrowFront",
                Uninterruptible = true,
                Weight = (ctxt) => 5f,
                Action = (ctxt, args) => ctxt.Player.LineoutLogic.AILineOutThrow(LineoutTeam.LineoutThrowTarget.Front)
            };
            // Scores 5 only for a thrower in the middle of the pitch whose team plays the Forwards
            // tactic. The Selector then draws one target at random.
            LineoutThrowMiddleOfPitchForwards = new BehaviourNode()
            {
                Name = "LineoutThrowMiddleOfPitchForwards",
                Weight = (ctxt) => ctxt.Player.IsInMiddleOfPitch() && ctxt.Team.TeamTactic == Team.Tactics.Forwards ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    // UnityEngine.Random.value lies in [0, 1]. The bands give back 10%, middle 25%
                    // (0.10 up to 0.35) and front 65%. For example, 0.2 gives Middle and 0.5 gives
                    // Front. An exact 1.0 also falls through to Front.
                    float random = UnityEngine.Random.value;

                    if (random < 0.10f)
                        return LineoutThrowBack;
                    else if (random >= 0.10f && random < 0.35f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            LineoutThrowInOpposition22Forwards = new BehaviourNode()
            {
                Name = "LineoutThrowInOpposition22Forwards",
                Weight = (ctxt) => ctxt.Player.IsInOpponent22() && ctxt.Team.TeamTactic == Team.Tactics.Forwards ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    float random = UnityEngine.Random.value;
                    // The back band ends at UrgencyScaleFactor and the middle band runs from there
                    // to 0.40, so the middle share is 0.40 minus that factor. If the factor is
                    // 0.40 or more, Middle is never returned and every draw at or above the factor
                    // picks Front.
                    if (random < UrgencyScaleFactor)
                        return LineoutThrowBack;
                    else if (random >= UrgencyScaleFactor && random < 0.40f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            LineoutThrowMiddleOfPitchBacks = new BehaviourNode()
            {
                Name = "LineoutThrowMiddleOfPitchBacks",
                Weight = (ctxt) => ctxt.Player.IsInMiddleOfPitch() && ctxt.Team.TeamTactic == Team.Tactics.Backs ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    // Backs tactic, middle of the pitch: back 10%, middle 75% (0.10 up to 0.85),
                    // front 15%. A draw of 0.5 picks Middle.
                    float random = UnityEngine.Random.value;

                    if (random < 0.10f)
                        return LineoutThrowBack;
                    else if (random >= 0.10f && random < 0.85f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            LineoutThrowInOpposition22Backs = new BehaviourNode()
            {
                Name = "LineoutThrowInOpposition22Backs",
                Weight = (ctxt) => ctxt.Player.IsInOpponent22() && ctxt.Team.TeamTactic == Team.Tactics.Backs ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    float random = UnityEngine.Random.value;
                    // Backs tactic, opponent 22: back 25%, middle 65% (0.25 up to 0.90), front
                    // 10%. A draw of 0.95 picks Front.
                    if (random < 0.25f)
                        return LineoutThrowBack;
                    else if (random >= 0.25f && random < 0.90f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            LineoutThrowMiddleOfPitchBalanced = new BehaviourNode()
            {
                Name = "LineoutThrowMiddleOfPitchBalanced",
                Weight = (ctxt) => ctxt.Player.IsInMiddleOfPitch() && ctxt.Team.TeamTactic == Team.Tactics.Balanced ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    float random = UnityEngine.Random.value;

                    // Balanced tactic, middle of the pitch: back 10%, middle 55% (0.10 up to
                    // 0.65), front 35%.
                    if (random < 0.10f)
                        return LineoutThrowBack;
                    else if (random >= 0.10f && random < 0.65f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            LineoutThrowInOpposition22Balanced = new BehaviourNode()
            {
                Name = "LineoutThrowInOpposition22Balanced",
                Weight = (ctxt) => ctxt.Player.IsInOpponent22() && ctxt.Team.TeamTactic == Team.Tactics.Balanced ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    float random = UnityEngine.Random.value;
                    // As in the Forwards opponent-22 node, the back share comes from
                    // UrgencyScaleFactor. Here Middle runs up to 0.65 instead of 0.40, so Front
                    // always keeps 35%.
                    if (random < UrgencyScaleFactor)
                        return LineoutThrowBack;
                    else if (random >= UrgencyScaleFactor && random < 0.65f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
            // The own-22 node ignores team tactic and never returns LineoutThrowBack. It gives
            // middle 30% and front 70%, so a draw of 0.3 already picks Front.
            LineoutThrowInOwn22 = new BehaviourNode()
            {
                Name = "LineoutThrowInOwn22",
                Weight = (ctxt) => ctxt.Player.IsInOwn22() ? 5f : 0f,
                Selector = (ctxt) =>
                {
                    float random = UnityEngine.Random.value;

                    if (random < 0.30f)
                        return LineoutThrowMiddle;
                    else return LineoutThrowFront;
                }
            };
			
            // Scores 6 only for an AI-controlled team whose player holds the ball and whose
            // LineoutTeam allows the AI throw. The children array is built on the first call to
            // Children and cached in LineoutThrowTreeChildren, so later calls return the same
            // array.
            LineoutThrowTree = new BehaviourNode()
            {
                Name = "LineoutThrowTree",
                Weight = (ctxt) => !ctxt.Team.IsHumanControlled && ctxt.Player.HasBall && ctxt.Team.LineoutTeam.AllowAIThrow ? 6f : 0f,
                Children = () => LineoutThrowTreeChildren != null
                    ? LineoutThrowTreeChildren
                    : LineoutThrowTreeChildren = new[]
                    {
						LineoutThrowInOwn22,
                        LineoutThrowInOpposition22Balanced, LineoutThrowMiddleOfPitchBalanced,
                        LineoutThrowInOpposition22Backs, LineoutThrowMiddleOfPitchBacks,
                        LineoutThrowInOpposition22Forwards, LineoutThrowMiddleOfPitchForwards
                    }
            };

            // All five conditions must hold: the scrum half role, a tapped ball, empty hands, and
            // a pass aimed at this player. The PassInfo null test comes before IntendedCatcher, so
            // short-circuit evaluation keeps IntendedCatcher from being read on a null PassInfo.
            LineoutScrumHalfCatch = new BehaviourNode()
            {
                Name = "LineoutScrumHalfCatch",
                Weight = (ctxt) => ctxt.Player.CurrentRole == PlayerRole.ScrumHalf && 
                ctxt.Team.LineoutTeam.TappedBall && 
                !ctxt.Player.HasBall && 
                ctxt.Ball.PassInfo != null && 
                ctxt.Ball.PassInfo.IntendedCatcher == ctxt.Player ? 6f : 0f,
                Action = (ctxt, args) => ctxt.Player.LineoutLogic.DoLineoutScrumHalfCatch()
            };
            // Only the two locks and the number eight can score here. They also need a ball that
            // nobody holds and approval from CanDoLineoutCatch. The catch starts once through
            // StartAction and is uninterruptible.
            LineoutCatch = new BehaviourNode()
            {
                Name = "LineoutCatch",
                Uninterruptible = true,
                Weight = (ctxt) => (ctxt.Player.CurrentRole == PlayerRole.Number4Lock ||
                    ctxt.Player.CurrentRole == PlayerRole.Number5Lock ||
                    ctxt.Player.CurrentRole == PlayerRole.NumberEight) &&
                                    !ctxt.Ball.IsHeld &&
                                    ctxt.Player.LineoutLogic.CanDoLineoutCatch() ? 6f : 0f,
                StartAction = (plyr, args) => plyr.LineoutLogic.DoLineoutCatch()
            };
            // This is the human-controlled counterpart of LineoutThrowTree. It waits until the
            // referee reports players in position within CloseEnough, then its StartAction moves
            // the thrower into position.
            LineOutHumanThrow = new BehaviourNode()
            {
                Name = "LineOutHumanThrow",
                Uninterruptible = true,
                Weight = (ctxt) => ctxt.Team.IsHumanControlled && ctxt.Player.HasBall && ctxt.Referee.ArePlayersInPosition(CloseEnough) ? 6f : 0f,
                StartAction = (plyr, args) => plyr.LineoutLogic.LineOutMoveToPosition()
            };
            // The weight is 1 for any player without the ball who has a support-line index. An
            // index of -1 means the player is not on that line and scores 0.
            MoveWithSupportLineLineout = new BehaviourNode()
            {
                Name = "MoveWithSupportLineLineout",
                Weight = (ctxt) =>
                {
                    if (ctxt.Player.HasBall)
                        return 0f;

                    int supportLineIndex = ctxt.Team.Passline.GetSupportPlayerIndex(ctxt.Player);
                    if (supportLineIndex == -1)
                        return 0f;
                    else
                        return 1f;
                },
                Action = (ctxt, args) => ctxt.Player.PasslineLogic.MoveWithLine(false, false)
            };
            // Same rule as the support-line node, but it checks the player's index in the passline
            // itself.
            MoveWithPasslineLineout = new BehaviourNode()
            {
                Name = "MoveWithPasslineLineout",
                Weight = (ctxt) =>
                {
                    if (ctxt.Player.HasBall)
                        return 0f;

                    int passlineIndex = ctxt.Team.Passline.GetPasslinePlayerIndex(ctxt.Player);
                    if (passlineIndex == -1)
                        return 0f;
                    else
                        return 1f;
                },
                Action = (ctxt, args) => ctxt.Player.PasslineLogic.MoveWithPasslineAnticipateTarget()
            };
            // Any player in the FullBack role scores 2, with no other condition. The node is
            // flagged Adjustable.
            FullbackLineoutDefense = new BehaviourNode()
            {
                Name = "FullbackLineoutDefense",
                Adjustable = true,
                Weight = (ctxt) => ctxt.Player.CurrentRole == PlayerRole.FullBack ? 2f : 0f,
                Action = FullbackActions.MoveToFullbackLineoutPositionAction
            };
            // The gate is the lineout catch-pass animation state. The action itself only makes the
            // carrier wait while that state plays.
            LineoutPassToScrumHalf = new BehaviourNode()
            {
                Name = "LineoutPasstoScrumHalf",
                Weight = (ctxt) => ctxt.Player.HasBall && ctxt.Player.Animator.IsInLineoutCatchPassState() ? 5f : 0f,
                Action = (ctxt, args) => ctxt.Player.Wait()
            };
            // Fires for the scrum half until the team's passline HeadPlayer is that player. After
            // that the weight drops to 0.
            SetScrumHalfAsPasslineCentre = new BehaviourNode()
            {
                Name = "SetScrumHalfAsPasslineCentre",
                Weight = (ctxt) => ctxt.Player.CurrentRole == PlayerRole.ScrumHalf && ctxt.Team.Passline.HeadPlayer != ctxt.Player ? 6f : 0f,
                StartAction = (plyr, args) => plyr.PasslineLogic.SetScrumHalfAsPasslineCentre()
            };
            MoveToLineOutPosition = new BehaviourNode()
            {
                Name = "MoveToLineOutPosition",
                Weight = (ctxt) =>
                {
                    // IsAtLineUpPosition fills lineUpPos by reference, and the vector is returned
                    // in the weight result as the move target. It is only filled when the earlier
                    // conditions pass. For a player who is lying down or not the scrum half, it
                    // stays the zero vector while the weight is 0.
                    Vector3 lineUpPos = new Vector3();
                    return !ctxt.Player.IsLyingDown && 
                    ctxt.Player.CurrentRole == PlayerRole.ScrumHalf && 
                    !ctxt.Player.MovementLogic.IsAtLineUpPosition(Referee.GameState.Lineout, ref lineUpPos) &&
                    !ctxt.Player.HasBall ? WeightResult.GetNewVector(5f, lineUpPos) : WeightResult.GetNewVector(0f, lineUpPos);
                },
                Action = BehaviourTreeActions.MoveToActionFaceActionPos,
            };
            // A carrier who is outside the lineout catch animation state releases the ball at the
            // start. WaitForMaul, which comes later in the same child list, scores 10 for a
            // carrier flagged WillTriggerMaul.
            DropBall = new BehaviourNode()
            {
                Name = "DropBall",
                Weight = (ctxt) => ctxt.Player.HasBall && !ctxt.Player.Animator.IsInLineoutCatchState() ? 5f : 0f,
                StartAction = (plyr, args) => plyr.ReleaseBall()
            };
            WaitForMaul = new BehaviourNode()
            {
                Name = "WaitForMaul",
                Weight = (ctxt) => ctxt.Player.HasBall && ctxt.Player.LineoutLogic.WillTriggerMaul ? 10f : 0f,
                StartAction = (plyr, args) => plyr.Wait()
            };
            // Moves any player of the possession team who is not holding the ball toward the loose
            // ball.
            MoveToBallPossession = new BehaviourNode()
            {
                Name = "MoveToBallPossession",
                Weight = (ctxt) => !ctxt.Player.HasBall && ctxt.Team == ctxt.Referee.PossessionTeam ? 5f : 0f,
                Action = (ctxt, args) => ctxt.Player.MovementLogic.MoveToLooseBall()
            };
            TakeQuickLineoutToSelf = new BehaviourNode()
            {
                Name = "TakeQuickLineoutToSelf",
                Uninterruptible = true,
                Weight = (ctxt) =>
                {
                    // Every check must pass. No team player may be within QuickLineoutPlayerRange
                    // of the quick lineout spot, with ctxt.Player passed to the range check. The
                    // taker must stand at the spot within CloseEnough, hold the ball, face the
                    // target direction, and have the team agree to execute. It mirrors
                    // TakeQuickLineout, which needs players in range instead.
                    if (!ctxt.Team.ArePlayersInRange(ctxt.Referee.QuickLineoutPosition, RulesTunables.GetInstance().QuickLineoutPlayerRange, ctxt.Player)
                    && ctxt.Player.Position.FlatEquals(ctxt.Referee.QuickLineoutPosition, CloseEnough)
                    && ctxt.Player.HasBall && ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians)
                    && ctxt.Team.ShouldExecuteQuickLineout())
                        return 5f;
                    else
                        return 0f;
                },
                Action = (ctxt, args) => ctxt.Player.LineoutLogic.QuickLineoutToSelf()
            };
            TakeQuickLineout = new BehaviourNode()
            {
                Name = "TakeQuickLineout",
                Uninterruptible = true,
                Weight = (ctxt) =>
                {
                    // The closest receiver is looked up on every evaluation, before the other
                    // checks. The weight result carries that player, and the Action reads it back
                    // with args.GetPlayer() as the pass target. A null receiver scores 0.
                    Player closestPlayer = ctxt.Team.GetClosestEligibleQuickLineoutReceiver();
                    if (ctxt.Team.ArePlayersInRange(ctxt.Referee.QuickLineoutPosition, RulesTunables.GetInstance().QuickLineoutPlayerRange, ctxt.Player)
                    && ctxt.Player.Position.FlatEquals(ctxt.Referee.QuickLineoutPosition, CloseEnough)
                    && ctxt.Player.HasBall && ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians)
                    && ctxt.Team.ShouldExecuteQuickLineout()
                    && closestPlayer != null)
                        return WeightResult.GetNewPlayer(5f, closestPlayer);
                    else
                        return 0f;
                },
                Action = (ctxt, args) => ctxt.Player.PassCatchLogic.PassBallAction(args.GetPlayer(), PassCatchLogic.PassType.QuickLineout, PassCatchLogic.PassDirection.None, false, false, null)
            };
            // The 0.3 tolerance stops the move once the carrier is within that distance of the
            // spot. The facing target is a point with zero x and y and the same z as the spot.
            MoveToQuickLineoutPosition = new BehaviourNode()
            {
                Name = "MoveToQuickLineoutPosition",
                Weight = (ctxt) => ctxt.Player.HasBall && !ctxt.Player.Position.FlatEquals(ctxt.Referee.QuickLineoutPosition, 0.3f) ? 5f : 0f,
                Action = (ctxt, args) => ctxt.Player.MovementLogic.MoveToPointThenFaceTarget(ctxt.Referee.QuickLineoutPosition, new Vector3(0f, 0f, ctxt.Referee.QuickLineoutPosition.z))
            };
            // The three quick-lineout subtrees split players cleanly. A player on a team without
            // possession reaches this defence tree. The possession team's taker reaches the taker
            // tree, and its other players reach the non-taker tree. So exactly one of the three
            // scores 5 for any player.
            QuickLineoutDefenseTree = new BehaviourNode()
            {
                Name = "QuickLineoutDefenseTree",
                Weight = (ctxt) => ctxt.Team != ctxt.Referee.PossessionTeam ? 5f : 0f,
                Children = () => QuickLineoutDefenseTreeChildren != null
                    ? QuickLineoutDefenseTreeChildren
                    : QuickLineoutDefenseTreeChildren = new[]
                    {
                        StandUp,
                        GetOnside,
                        JoinDefensiveWall, DefensiveWall, 
                        MarkUp, Guard,
                        FullbackTree,
                        ScrumHalfHangBackAction
                    }
            };
            QuickLineoutNonTakerTree = new BehaviourNode()
            {
                Name = "QuickLineoutNonTakerTree",
                Weight = (ctxt) => ctxt.Player != ctxt.Team.QuickLineoutTaker && ctxt.Team == ctxt.Referee.PossessionTeam ? 5f : 0f,
                Children = () => QuickLineoutNonTakerTreeChildren != null
                ? QuickLineoutNonTakerTreeChildren
                : QuickLineoutNonTakerTreeChildren = new[]
                {
                        DropBall,
                        IntendedCatcher,
                        JoinOffensiveLine,
                        MoveWithPassline,
                        MoveWithSupportLine,
                        ScrumHalfHangBackAction
                }
            };
            QuickLineoutTakerTree = new BehaviourNode()
            {
                Name = "QuickLineoutTakerTree",
                Weight = (ctxt) => ctxt.Player == ctxt.Team.QuickLineoutTaker && ctxt.Team == ctxt.Referee.PossessionTeam ? 5f: 0f,
                Children = () => QuickLineoutTakerTreeChildren != null
                ? QuickLineoutTakerTreeChildren
                : QuickLineoutTakerTreeChildren = new[]
                {
                        MoveToBallPossession,
                        PickupBallPossession,
                        MoveToQuickLineoutPosition,
                        TakeQuickLineout,
                        TakeQuickLineoutToSelf
                }
            };
            // The hooker and non-hooker trees test exact opposites: the hooker of the possession
            // team versus everyone else. So each player scores 1 in exactly one of them.
            LineoutHookerTree = new BehaviourNode()
            {
                Name = "LineoutHookerTree",
                Weight = (ctxt) => ctxt.Player.CurrentRole == PlayerRole.Hooker && ctxt.Team == ctxt.Referee.PossessionTeam ? 1f : 0f,
                Children = () => LineoutHookerTreeChildren != null
                ? LineoutHookerTreeChildren
                : LineoutHookerTreeChildren = new[] 
                {
                        MoveToBallPossession,
                        PickupBallPossession,
                        MoveToActionPosition,
                        LineoutThrowTree,
                        LineOutHumanThrow
                }
            };
            // Covers every player except the possession team's hooker, including all of the
            // defending team. This is why the catch, scrum-half, passline, maul and fullback
            // leaves all sit here.
            LineoutNonHookerTree = new BehaviourNode()
            {
                Name = "LineoutNonHookerTree",
                Weight = (ctxt) => ctxt.Player.CurrentRole != PlayerRole.Hooker || ctxt.Team != ctxt.Referee.PossessionTeam ? 1f : 0f,
                Children = () => LineoutNonHookerTreeChildren != null
                ? LineoutNonHookerTreeChildren
                : LineoutNonHookerTreeChildren = new[] 
                {
					LineoutCatch,
                    LineoutPassToScrumHalf,
                    LineoutScrumHalfCatch,                     
                    WaitForAction,
                    SetScrumHalfAsPasslineCentre,
                    MoveToLineOutPosition,
                    MoveWithPasslineLineout,
                    MoveWithSupportLineLineout,
                    DropBall,
                    WaitForMaul,
                    ScrumhalfMakeCatch,
                    FullbackLineoutDefense
                }
            };
            // Active only in the QuickLineout referee state, where it scores 2. Its children are
            // the three mutually exclusive subtrees above.
            QuickLineOutTree = new BehaviourNode()
            {
                Name = "QuickLineOutTree",
                Weight = (ctxt) => ctxt.Referee.State == Referee.GameState.QuickLineout ? 2f : 0f,
                Children = () => QuickLineOutTreeChildren != null
                    ? QuickLineOutTreeChildren
                    : QuickLineOutTreeChildren = new[]
                {
                    QuickLineoutTakerTree, QuickLineoutNonTakerTree, QuickLineoutDefenseTree
                }
            };
            // Active only in the Lineout referee state. It has no action of its own and works only
            // through its children. PostRuck, PostScrum, PostMaul and StandUp sit alongside the
            // two role subtrees in its child list.
            LineOutTree = new BehaviourNode()
            {
                Name = "LineOutTree",
                Weight = (ctxt) => ctxt.Referee.State == Referee.GameState.Lineout ? 1f : 0f,
                Action = null,
                Children = () => LineOutTreeChildren != null
                ? LineOutTreeChildren
                : LineOutTreeChildren = new[]
                {
                    PostRuck, PostScrum,
                    PostMaul, StandUp,
                    LineoutHookerTree, LineoutNonHookerTree
                }
            };
        }
    }
}
