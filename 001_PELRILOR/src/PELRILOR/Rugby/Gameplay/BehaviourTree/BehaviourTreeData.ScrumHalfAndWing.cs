/*
 * Builds the behaviour nodes that drive scrum halves and wings, stored as fields of this partial
 * class and scored by Root.FindBestBehaviour through each node's Weight delegate. After scoring, a
 * node runs its Action, recurses into its Children or follows its Selector. At a ruck, maul or
 * scrum, a CPU scrum half on its take-ball spot runs ScrumHalfDecision, which picks a play by
 * weighted dice roll; human-controlled teams reach child nodes that score only when the team's
 * FormationScrumHalfAction matches them. InitializeScrumHalfData and InitializeWingData must run
 * before searching; ReleaseScrumHalfData then NullifyScrumHalfData tear down, with
 * NullifyScrumHalfChildren dropping cached child arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{

    public partial class BehaviourTreeData
    {
        #region ScrumHalf

        /// <summary>
        /// Chooses one scrum half play and returns its coroutine. The side test multiplies x by
        /// TargetGoalDirection so it reads the same for both teams: with x = -5 and direction 1 the
        /// product is -5, so the scrum half counts as on the left, open-side passes go Right and
        /// blind-side passes go Left; a product of exactly 0 counts as the right side.
        /// </summary>
        private System.Collections.IEnumerator ScrumHalfDecision(Player scrumHalf, FormationType formationType)
        {
            PassCatchLogic.PassDirection oppositeDirection = PassCatchLogic.PassDirection.None;
            PassCatchLogic.PassDirection scrumHalfsSideAttackDirection = PassCatchLogic.PassDirection.None;
            if (scrumHalf.Position.x * scrumHalf.TargetGoalDirection < 0)
            {
                // The scrumHalf is on the left of the team
                oppositeDirection = PassCatchLogic.PassDirection.Left;
                scrumHalfsSideAttackDirection = PassCatchLogic.PassDirection.Right;
            }
            else
            {
                // The scrumhalf is on the right of the team
                oppositeDirection = PassCatchLogic.PassDirection.Right;
                scrumHalfsSideAttackDirection = PassCatchLogic.PassDirection.Left;
            }

            // The play probabilities are narrowed step by step from the team's scrum half
            // tunables, by formation, then by the scrum half and the team, down to the score-based
            // set read below.
            ScrumHalfDecisionTunables.ScrumHalfScoreDecisionTunables ScrumHalfScoreDecisionTunables =
                TunablesManager.GetInstance().GetScrumHalfDecisionTunables(scrumHalf.Team).GetScrumHalfFormationDecisionTunables(formationType).GetScrumHalTimeInMatchDecisionTunables(scrumHalf).GetScrumHalTimeInMatchDecisionTunables(scrumHalf.Team).GetScrumHalfScoreDecisionTunables(scrumHalf.Team);

            // Each option owns a slice of the roll and the threshold adds the slices in this fixed
            // order. With LongPassOpen 0.3 and LongPassBlind 0.1, a roll of 0.35 fails 0.35 < 0.3
            // but passes 0.35 < 0.4, giving a long blind pass. Random.value can return 1, and any
            // roll at or above the summed slices falls through to the long open pass at the end.
            float diceRoll = UnityEngine.Random.value;
            float threshold = ScrumHalfScoreDecisionTunables.LongPassOpen;
            if (diceRoll < threshold)
            {
                return ScrumHalfPassLongOpen(scrumHalf, formationType, scrumHalfsSideAttackDirection);
            }

            threshold += ScrumHalfScoreDecisionTunables.LongPassBlind;
            if (diceRoll < threshold)
            {
                return ScrumHalfPassLongBlind(scrumHalf, formationType, oppositeDirection);
            }

            threshold += ScrumHalfScoreDecisionTunables.ShortPassOpen;
            if (diceRoll < threshold)
            {
                return ScrumHalfPassShortOpen(scrumHalf, formationType, scrumHalfsSideAttackDirection);
            }

            threshold += ScrumHalfScoreDecisionTunables.ShortPassBlind;
            if (diceRoll < threshold)
            {
                return ScrumHalfPassShortBlind(scrumHalf, formationType, oppositeDirection);
            }

            threshold += ScrumHalfScoreDecisionTunables.KickDownField;
            if (diceRoll < threshold)
            {
                return ScrumHalfKickDownField(scrumHalf, formationType);
            }

            threshold += ScrumHalfScoreDecisionTunables.KickTouch;
            if (diceRoll < threshold)
            {
                return ScrumHalfKickForTouch(scrumHalf, formationType);
            }

            threshold += ScrumHalfScoreDecisionTunables.Run;
            if (diceRoll < threshold)
            {
                return ScrumHalfRun(scrumHalf, formationType);
            }

            // Default to a pass...
            return ScrumHalfPassLongOpen(scrumHalf, formationType, scrumHalfsSideAttackDirection);
        }

        public void InitializeScrumHalfData()
        {

            // CPU ruck play: scores 3 only when the team is not human-controlled, won the ruck,
            // the ball is loose, a tactic is decided but no play is chosen yet, the release test
            // below holds, and the player is within 0.7 m on XZ of the post-secure spot; otherwise
            // 0. Being uninterruptible, it runs ScrumHalfDecision through, and FinalAction ends
            // the scrum half action.
            ScrumHalfPerformRuckAction = new BehaviourNode()
            {
                Name = "ScrumHalfPerformRuckAction",
                Uninterruptible = true,
                Weight = delegate(Context ctxt)
                {
                    Ruck ruck = Ruck.GetInstance();
                    if (ctxt.Team.IsHumanControlled == false && ruck.WinningTeam == ctxt.Player.Team && ctxt.Ball.IsHeld == false && ctxt.Team.TacticLogic.HasDecidedOnTactic && !ctxt.Team.TacticLogic.PlayChosen)
                    {
                        // The ball is played once the CPU delay has elapsed, or earlier when it
                        // was not turned over and the pass line is already in position; after a
                        // turnover only the delay counts.
                        if (ruck.RuckCanPlayBallDelay >= RuckTunables.GetInstance().CPURuckPlayBallDelay || (!ruck.BallTurnedOver && ctxt.Team.RuckTeam.IsPasslineInPosition()))
                        {
                            Vector3 pos = ctxt.Team.RuckTeam.RuckScrumHalfPostSecurePosition();
                            if (Extensions.DistXZ(ctxt.Player.Position, pos) < 0.7f)
                            {
                                return 3.0f;
                            }
                        }
                    }
                    return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ScrumHalfDecision(ctxt.Player, FormationType.Ruck);
                },
                FinalAction = delegate(Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            // Unlike the ruck and scrum nodes, this checks neither the winning team nor whether
            // the ball is held, and the position test is FlatEquals against
            // MaulScrumHalfTakeBallPosition with the CloseEnough tolerance instead of the 0.7 m
            // distance.
            ScrumHalfPerformMaulAction = new BehaviourNode()
            {
                Name = "ScrumHalfPerformMaulAction",
                Uninterruptible = true,
                Weight = delegate(Context ctxt)
                {
                    return ctxt.Team.IsHumanControlled == false &&
                        ctxt.Team.TacticLogic.HasDecidedOnTactic && !ctxt.Team.TacticLogic.PlayChosen &&
                        Extensions.FlatEquals(ctxt.Player.Position, ctxt.Player.MaulLogic.MaulScrumHalfTakeBallPosition(), CloseEnough) == true
                        ? 3f : 0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ScrumHalfDecision(ctxt.Player, FormationType.Maul);
                },
                FinalAction = delegate(Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            ScrumHalfPerformScrumAction = new BehaviourNode()
            {
                Name = "ScrumHalfPerformScrumAction",
                Uninterruptible = true,
                Weight = delegate(Context ctxt)
                {
                    // Also requires ScrumCanGatherBall and that the team's scrum has no scrum half
                    // action chosen yet, so the decision is not taken again once an action is set.
                    if (ctxt.Team.IsHumanControlled == false && Scrum.GetInstance().WinningTeam == ctxt.Player.Team &&
                        ctxt.Team.TacticLogic.HasDecidedOnTactic && !ctxt.Team.TacticLogic.PlayChosen &&
                        ctxt.Player.ScrumLogic.ScrumCanGatherBall && ctxt.Ball.IsHeld == false &&
                        ctxt.Team.ScrumTeam.ScrumHalfAction == Team.ScrumHalfAction.None)
                    {
                        Vector3 pos = ctxt.Team.ScrumTeam.GetScrumHalfPosition();
                        if (Extensions.DistXZ(ctxt.Player.Position, pos) < 0.7f)
                        {
                            return 3.0f;
                        }
                    }
                    return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ScrumHalfDecision(ctxt.Player, FormationType.Scrum);
                },
                FinalAction = delegate(Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };


            // Human ruck entry: same winning-team, loose-ball and 0.7 m tests as the CPU node but
            // without the tactic checks. Its weight is taken from HighestWeightedChild over its
            // own children, each of which scores 3 only for the matching FormationScrumHalfAction
            // and 0 otherwise.
            ScrumHalfPerformRuckActionHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPerformRuckActionHuman",
                Weight = delegate (Context ctxt)
                {
                    Ruck ruck = Ruck.GetInstance();
                    if (ctxt.Team.IsHumanControlled && ruck.WinningTeam == ctxt.Player.Team && ctxt.Ball.IsHeld == false)
                    {
                        Vector3 pos = ctxt.Team.RuckTeam.RuckScrumHalfPostSecurePosition();
                        if (Extensions.DistXZ(ctxt.Player.Position, pos) < 0.7f)
                        {
                            return HighestWeightedChild(ScrumHalfPerformRuckActionHuman, ctxt);
                        }
                    }
                    return 0.0f;
                },
                Children = delegate()
                {
                    // Built on first call and cached; the array refers to pick-up nodes assigned
                    // later in InitializeScrumHalfData, which works because it is first read after
                    // initialization. Root skips any null entry. NullifyScrumHalfChildren clears
                    // the cache so the next call rebuilds it from the current fields.
                    return ScrumHalfPerformRuckActionHumanChildren ?? (
                        ScrumHalfPerformRuckActionHumanChildren = new BehaviourNode[]
                        {
                            ScrumHalfPickUpBallAndPassHuman,
                            ScrumHalfPickUpBallAndRunHuman,
                            ScrumHalfPickUpBallAndKickHuman,
                            ScrumHalfPickUpBallHuman
                        }
                    );
                }
            };

            // The maul human entry keys only on human control and the FlatEquals take-ball
            // position; there is no winning-team or loose-ball test here.
            ScrumHalfPerformMaulActionHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPerformMaulActionHuman",
                Weight = delegate (Context ctxt)
                {
                    if (ctxt.Team.IsHumanControlled &&
                        Extensions.FlatEquals(ctxt.Player.Position, ctxt.Player.MaulLogic.MaulScrumHalfTakeBallPosition(), CloseEnough) == true)
                    {
                        return HighestWeightedChild(ScrumHalfPerformMaulActionHuman, ctxt);
                    }
                    return 0.0f;
                },
                Children = delegate ()
                {
                    return ScrumHalfPerformMaulActionHumanChildren ?? (
                        ScrumHalfPerformMaulActionHumanChildren = new BehaviourNode[]
                        {
                            ScrumHalfPickUpBallAndPassHuman,
                            ScrumHalfPickUpBallAndRunHuman,
                            ScrumHalfPickUpBallAndKickHuman,
                            ScrumHalfPickUpBallHuman
                        }
                    );
                }
            };

            ScrumHalfPerformScrumActionHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPerformScrumActionHuman",
                Weight = delegate (Context ctxt)
                {
                    if (ctxt.Team.IsHumanControlled && 
                        Scrum.GetInstance().WinningTeam == ctxt.Player.Team &&
                        ctxt.Player.ScrumLogic.ScrumCanGatherBall && ctxt.Ball.IsHeld == false)
                    {
                        Vector3 pos = ctxt.Team.ScrumTeam.GetScrumHalfPosition();
                        if (Extensions.DistXZ(ctxt.Player.Position, pos) < 0.7f)
                        {
                            return HighestWeightedChild(ScrumHalfPerformScrumActionHuman, ctxt);
                        }
                    }
                    return 0.0f;
                },
                Children = delegate ()
                {
                    // After a scrum a human scrum half is offered only pass and kick; Run and
                    // PickUp actions have no matching child in this set.
                    return ScrumHalfPerformScrumActionHumanChildren ?? (
                        ScrumHalfPerformScrumActionHumanChildren = new BehaviourNode[]
                        {
                            ScrumHalfPickUpBallAndPassHuman,
                            ScrumHalfPickUpBallAndKickHuman
                        }
                    );
                }
            };

            // Plain pick-up for human teams: scores 3 when the team's chosen action is PickUp, and
            // the formation type handed on is derived from the referee's current state by
            // GetFormationType.
            ScrumHalfPickUpBallHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPickUpBallHuman",
                Uninterruptible = true,
                Weight = delegate(Context ctxt)
                {
					if(ctxt.Team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp) {
						return 3.0f;
					}
					return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ctxt.Player.ScrumHalfLogic.ScrumHalfPickUp(GetFormationType(ctxt.Referee.State));
                },
                FinalAction = delegate(Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            ScrumHalfPickUpBallAndPassHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPickUpBallAndPassHuman",
                Uninterruptible = true,
                Weight = delegate(Context ctxt)
                {
                    // A Pass choice with PassType.None scores 0 here, and since each sibling
                    // matches a different action, no child of the parent scores above 0 in that
                    // case.
                    if(ctxt.Team.FormationScrumHalfAction == Team.ScrumHalfAction.Pass && ctxt.Team.FormationScrumHalfPassType != PassCatchLogic.PassType.None) {
                        return 3.0f;                      
                    }
                    return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ctxt.Player.PassCatchLogic.SetupScrumHalfPassBall(GetFormationType(ctxt.Referee.State), ctxt.Team.FormationScrumHalfOffTheBallInfo);
                },
                FinalAction = delegate(Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            ScrumHalfPickUpBallAndRunHuman = new BehaviourNode()
            {
                Name = "ScrumHalfPickUpBallAndRunHuman",
                Uninterruptible = true,
                Weight = delegate (Context ctxt)
                {
                    if(ctxt.Team.FormationScrumHalfAction == Team.ScrumHalfAction.Run) {
                        return 3.0f;
                    }
                    return 0.0f;
                },
                Action = delegate (Context ctxt, WeightResult args)
                {
                    return ctxt.Player.ScrumHalfLogic.ScrumHalfRunWithBall(GetFormationType(ctxt.Referee.State));
                },
                FinalAction = delegate (Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            ScrumHalfPickUpBallAndKickHuman  = new BehaviourNode()
            {
                Name = "ScrumHalfPickUpBallAndKickHuman",
                Uninterruptible = true,
                Weight = delegate (Context ctxt)
                {
                    if(ctxt.Team.FormationScrumHalfAction == Team.ScrumHalfAction.Kick)
                    {
                        return 3.0f;
                    }
                    return 0.0f;
                },
                Action = delegate (Context ctxt, WeightResult args)
                {
                    return ctxt.Player.ScrumHalfLogic.ScrumHalfBoxKick(GetFormationType(ctxt.Referee.State));
                },
                FinalAction = delegate (Player plyr)
                {
                    plyr.ScrumHalfLogic.EndScrumHalfAction();
                }
            };

            // Scores 2 when the player's base Role is ScrumHalf but a different CurrentRole is
            // assigned, and then runs the hang-back action.
            ScrumHalfHangBackAction = new BehaviourNode()
            {
                Name = "ScrumHalfHangBackAction",
                Weight = delegate(Context ctxt)
                {
                    if(ctxt.Player.Role == PlayerRole.ScrumHalf && ctxt.Player.CurrentRole != PlayerRole.ScrumHalf) {
                        return 2.0f;
                    }
                    return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args)
                {
                    return ctxt.Player.ScrumHalfLogic.ScrumHalfHangBackAction();
                }
            };

            // Same action as ScrumHalfHangBackAction, but scores 2 whenever Role is ScrumHalf
            // regardless of CurrentRole; if both sit under one parent they tie at 2 and Root picks
            // one at random.
            ScrumHalfOpenPlayAction = new BehaviourNode()
            {
                Name = "ScrumHalfOpenPlayAction",
                Weight = delegate (Context ctxt)
                {
                    if (ctxt.Player.Role == PlayerRole.ScrumHalf)
                    {
                        return 2.0f;
                    }
                    return 0.0f;
                },
                Action = delegate (Context ctxt, WeightResult args)
                {
                    return ctxt.Player.ScrumHalfLogic.ScrumHalfHangBackAction();
                }
            };

            // Scores 2 only during the first half second after a scrum half in the
            // PostLineoutScrumHalf state gains the ball in open play while neither tackling nor
            // being tackled. Its Selector skips weighting: Root recurses straight into whichever
            // node it returns.
            ScrumHalfPostLineoutSelector = new BehaviourNode() {
                Name = "ScrumHalfPostLineoutSelector",
                Weight = delegate(Context ctxt) {
                    return (ctxt.Player.CurrentRole == PlayerRole.ScrumHalf &&
                            ctxt.Player.State == Player.PlayerState.PostLineoutScrumHalf &&
                            ctxt.Player.HasBall &&
                            ctxt.Ball.TimeHeld < 0.5f &&
                            ctxt.Referee.State == Referee.GameState.OpenPlay &&
                            ctxt.Player.TackleLogic.IsTackling == false &&
                            ctxt.Player.TackleLogic.IsBeingTackled == false) ? 2f : 0f;
                },
				Selector = delegate(Context ctxt) {
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
                    // With ScrumHalfPassToFlyHalfChance 0.7, a DiceRoll of 0.4 gives the pass to
                    // the fly half and 0.8 hands control to RunTree; the roll is read after
                    // CheckForDecidedBehaviour.
                    if (ctxt.Player.BehaviourLogic.DiceRoll < LineoutTunables.GetInstance().ScrumHalfPassToFlyHalfChance)
                    {
                        return ScrumHalfPassToFlyHalfAction;
                    }

                    return RunTree;
                }
            };

            // Reached through the post-lineout selector, not by weight: it returns weight 0, which
            // Root never picks as a child since a child must score above 0, but the WeightResult
            // carries the short-pass receiver and direction that PassBallActionWrapper acts on.
            ScrumHalfPassToFlyHalfAction = new BehaviourNode() {
                Name = "ScrumHalfPassToFlyHalfAction",
                Uninterruptible = true,
                Weight = delegate (Context ctxt) {
                    // Open-side direction uses the same side test as ScrumHalfDecision: Left by
                    // default, Right when x times TargetGoalDirection is negative.
                    PassCatchLogic.PassDirection scrumHalfsSideAttackDirection = PassCatchLogic.PassDirection.Left;

                    if (ctxt.Player.Position.x * ctxt.Player.TargetGoalDirection < 0)
                    {
                        // The scrumHalf is on the left of the team
                        scrumHalfsSideAttackDirection = PassCatchLogic.PassDirection.Right;
                    }
                    
                    Player passOption = ctxt.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, scrumHalfsSideAttackDirection);
                    return WeightResult.GetNewPlayerPass(0f, passOption, PassCatchLogic.PassType.Short, scrumHalfsSideAttackDirection, true);
				},
                Action = BehaviourTreeActions.PassBallActionWrapper
			};

			ScrumHalfPostLineoutPass = new BehaviourNode() {
                Name = "ScrumHalfPostLineoutPass",
                Uninterruptible = true,
                Weight = delegate(Context ctxt) {
                    // Scores 4.1 while the post-lineout scrum half is in a masked passing state,
                    // outranking sibling weights up to 4 so the player keeps waiting for the pass
                    // animation instead of choosing a new behaviour.
                    if (ctxt.Player.CurrentRole == PlayerRole.ScrumHalf &&
                        ctxt.Player.State == Player.PlayerState.PostLineoutScrumHalf &&
                        ctxt.Referee.State == Referee.GameState.OpenPlay &&
                        ctxt.Player.TackleLogic.IsTackling == false &&
                        ctxt.Player.TackleLogic.IsBeingTackled == false &&
                        ctxt.Player.IsInMaskedPassingState()) {
                        return 4.1f;                     
                    }
                    return 0.0f;
                },
                Action = delegate(Context ctxt, WeightResult args) {
                    return ctxt.Player.WaitForPassAnimationToComplete();
                }
            };
        }

        /// <summary>
        /// Drops the three cached human-action child arrays so their next Children call rebuilds
        /// them from the current node fields.
        /// </summary>
        public void NullifyScrumHalfChildren()
        {
            ScrumHalfPerformRuckActionHumanChildren = null;
            ScrumHalfPerformMaulActionHumanChildren = null;
            ScrumHalfPerformScrumActionHumanChildren = null;
        }

        /// <summary>
        /// Must run while the node fields are still set and before NullifyScrumHalfData; any null
        /// field, such as before InitializeScrumHalfData, makes this throw NullReferenceException.
        /// </summary>
        public void ReleaseScrumHalfData()
        {
            ScrumHalfHangBackAction.Release();
            ScrumHalfOpenPlayAction.Release();
            ScrumHalfPassToFlyHalfAction.Release(); ;
            ScrumHalfPerformRuckAction.Release();
            ScrumHalfPerformMaulAction.Release();
            ScrumHalfPerformScrumAction.Release();
            ScrumHalfPerformRuckActionHuman.Release();
            ScrumHalfPerformMaulActionHuman.Release();
            ScrumHalfPerformScrumActionHuman.Release();
            ScrumHalfPickUpBallHuman.Release();
            ScrumHalfPickUpBallAndPassHuman.Release();
            ScrumHalfPickUpBallAndRunHuman.Release();
            ScrumHalfPickUpBallAndKickHuman.Release();
            ScrumHalfPostLineoutSelector.Release();
            ScrumHalfPostLineoutPass.Release();
        }

        /// <summary>
        /// Clears the node fields after ReleaseScrumHalfData; the cached child arrays are cleared
        /// separately by NullifyScrumHalfChildren.
        /// </summary>
        public void NullifyScrumHalfData()
        {
            ScrumHalfHangBackAction = null;
            ScrumHalfPassToFlyHalfAction = null;
            ScrumHalfOpenPlayAction = null;
            ScrumHalfPerformRuckAction = null;
            ScrumHalfPerformMaulAction = null;
            ScrumHalfPerformScrumAction = null;
            ScrumHalfPerformRuckActionHuman = null;
            ScrumHalfPerformMaulActionHuman = null;
            ScrumHalfPerformScrumActionHuman = null;
            ScrumHalfPickUpBallHuman = null;
            ScrumHalfPickUpBallAndPassHuman = null;
            ScrumHalfPickUpBallAndRunHuman = null;
            ScrumHalfPickUpBallAndKickHuman = null;
            ScrumHalfPostLineoutSelector = null;
            ScrumHalfPostLineoutPass = null;
        }

        #endregion

        #region RightWing

        /// <summary>
        /// Builds the wing subtree: WingTree scores 10 for either wing and chooses among
        /// own-end-zone, opponent-22, rest-of-field and open-play branches.
        /// </summary>
        public void InitializeWingData()
        {
            // Always scores 3, and its Selector always hands on to PassTree after
            // CheckForDecidedBehaviour, so whenever its parent is chosen the wing ends up in the
            // pass subtree.
            WingInRestOfFieldDefault = new BehaviourNode()
            {
                Name = "WingInRestOfFieldDefault",
                Weight = delegate (Context ctxt)
                {
                    return 3.0f;
                },
                Selector = delegate(Context ctxt) 
                {
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
                    return PassTree;
                }
            };

            // Identical to WingInRestOfFieldDefault but a separate node, used as the only child of
            // the opponent-22 branch.
            WingInOpponent22Default = new BehaviourNode() {
                Name = "WingInOpponent22Default",
                Weight = delegate(Context ctxt) {
                    return 3.0f;
                },
                Selector = delegate(Context ctxt) {
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
                    return PassTree;
                }
            };

            WingRestOfField = new BehaviourNode()
            {
                Name = "WingRestOfField",
                Weight = delegate (Context ctxt)
                {
                    // Scores 5 only with the ball outside both the opponent 22 and the opponent
                    // end zone, so this branch and WingInOpponent22 never both score 5 for the
                    // same position.
                    return ctxt.Player.HasBall && !ctxt.Player.IsInOpponent22() && !ctxt.Player.IsInOpponentEndZone(0f) ? 5.0f : 0.0f;
                },
                Children = delegate()
                {
                    return WingRestOfFieldChildren ?? ( WingRestOfFieldChildren = new BehaviourNode[] { WingInRestOfFieldDefault } );
                }
            };

            WingInOpponent22 = new BehaviourNode()
            {
                Name = "WingInOpponent22",
                Weight = delegate (Context ctxt)
                {
                    return ctxt.Player.HasBall && ctxt.Player.IsInOpponent22() ? 5.0f : 0.0f;
                },
                Children = delegate()
                {
                    return WingInOpponent22Children ?? ( WingInOpponent22Children = new BehaviourNode[] { WingInOpponent22Default } );
                }
            };

            WingInOwnEndZone = new BehaviourNode()
            {
                Name = "WingInOwnEndZone",
                Weight = delegate (Context ctxt)
                {
                    // The weight of 100 outweighs the 5 of the other two ball-carrying wing
                    // branches, sending a wing holding the ball in its own end zone to choose
                    // between KickForTouch and TouchDownOwnEndzone.
                    return ctxt.Player.HasBall && ctxt.Player.IsInOwnEndZone() ? 100.0f : 0.0f;
                },
                Children = delegate()
                {
                    return WingInOwnEndZoneChildren ?? ( WingInOwnEndZoneChildren = new BehaviourNode[] { KickForTouch, TouchDownOwnEndzone } );
                }
            };

            WingTree = new BehaviourNode()
            {
                Name = "WingTree",
                Weight = delegate (Context ctxt)
                {
                    return ctxt.Player.CurrentRole == PlayerRole.LeftWing || ctxt.Player.CurrentRole == PlayerRole.RightWing ? 10.0f : 0.0f;
                },
                Children = delegate()
                {
                    // Order does not decide the choice: Root takes the highest weight and picks
                    // randomly among ties, and a wing without the ball leaves the three zone
                    // branches at 0, so OpenPlayTree is chosen if it scores above 0.
                    return WingTreeChildren ?? ( WingTreeChildren = new BehaviourNode[] { WingInOwnEndZone, WingInOpponent22, WingRestOfField, OpenPlayTree } );
                }
            };
           
        }
        #endregion
    }
}
