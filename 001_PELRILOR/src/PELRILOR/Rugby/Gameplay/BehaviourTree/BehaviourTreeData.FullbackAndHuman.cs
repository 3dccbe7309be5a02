/*
 * Builds the fullback and human-player branches of a weighted behaviour tree as BehaviourNode
 * objects stored in fields of BehaviourTreeData. Each node has a Weight lambda that scores it for
 * the current context. It also has one of three ways to act: a Selector that returns another node,
 * an Action that calls into the player's logic objects, or a Children lambda that builds its child
 * array once and caches it in a matching Children field. Children and Selector read the node
 * fields only when they run, so a node may list a node assigned later in InitializeFullbackData;
 * for example, FullbackOffense lists FullbackDefault. FullbackTree scores 10 for a player in the
 * FullBack role, and HumanTree scores 15 for a human player. Teardown goes through
 * NullifyFullbackChildren, ReleaseFullbackData and NullifyFullbackData, which clear cached arrays,
 * release nodes and drop node references.
 */
using System;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public partial class BehaviourTreeData
    {
        // FULLBACK ---------

        public void InitializeFullbackData()
        {
            // Fullback In OwnHalf Default ----------

            this.FullbackInOwnHalfDefault = new BehaviourNode()
            {
                Name = "FullbackInOwnHalfDefault",
                Weight = ctxt => 3,
                Selector = ctxt =>
                {
                    // CheckForDecidedBehaviour runs before any early return, so it is called on
                    // every pass through this selector, including the tap-kick case.
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // After a tap kick this phase the fullback always runs and no kick tunables
                    // are read; the own-22 branch has no such case because its weight is zero
                    // whenever a tap kick was taken.
                    if (ctxt.Team.WasTapKickTakenThisPhase)
                        return this.RunTree;
                    // Tunables are fetched per team. The three chances are passed in the same
                    // order as the three nodes, so OwnHalfDownfieldCornerChance goes with
                    // KickDownFieldCorner, OwnHalfDownfieldChance with KickDownField and
                    // OwnHalfRunChance with RunTree, and the player's DiceRoll picks among them.
                    var tunables = TunablesManager.GetInstance().GetFullbackDecisionTunables(ctxt.Team);
                    // Use tunables to decide what new behaviours should be

                    return MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll,
                                              this.KickDownFieldCorner, this.KickDownField, this.RunTree,
                                              tunables.OwnHalfDownfieldCornerChance,
                                              tunables.OwnHalfDownfieldChance,
                                              tunables.OwnHalfRunChance);
                }
            };

            // Fullback In Own22 Default ----------

            this.FullbackInOwn22Default = new BehaviourNode()
            {
                Name = "FullbackInOwn22Default",
                Weight = ctxt => 3,
                Selector = ctxt =>
                {
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // Only two options are offered from the own 22 or own end zone: kick for touch
                    // or kick downfield; running is not a choice here.
                    var tunables = TunablesManager.GetInstance().GetFullbackDecisionTunables(ctxt.Team);
                    // Outside the kick-for-touch zone KickForTouch is paired with a chance of 0,
                    // leaving Own22DownfieldChance as the only nonzero chance passed to
                    // MakeWeightedChoice.
                    float forTouch = (ctxt.Player.KickLogic.IsInKickForTouchZone()) ? tunables.Own22ForTouchChance : 0;
                    return MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll,
                                              this.KickForTouch, this.KickDownField,
                                              forTouch,
                                              tunables.Own22DownfieldChance);
                }
            };

            // Fullback In OwnHalf ----------

            this.FullbackInOwnHalf = new BehaviourNode()
            {
                Name = "FullbackInOwnHalf",
                Weight = ctxt => ctxt.Player.HasBall && !ctxt.Player.IsInOwn22() && !ctxt.Player.IsInOwnEndZone() && ctxt.Player.IsInOwnHalf() ? 2 : 0,
                Children = () => this.FullbackInOwnHalfChildren ?? (this.FullbackInOwnHalfChildren = new BehaviourNode[]
                {
                    this.FullbackInOwnHalfDefault
                }),
            };

            // Fullback In Own22 ----------

            this.FullbackInOwn22 = new BehaviourNode()
            {
                Name = "FullbackInOwn22",
                Weight = ctxt => ctxt.Player.HasBall && (ctxt.Player.IsInOwn22() || ctxt.Player.IsInOwnEndZone()) && !ctxt.Team.WasTapKickTakenThisPhase ? 2 : 0,
                Children = () => this.FullbackInOwn22Children ?? (this.FullbackInOwn22Children = new BehaviourNode[]
                {
                    this.FullbackInOwn22Default
                }),
            };

            // Fullback In OwnEndZone ----------

            this.FullbackInOwnEndZone = new BehaviourNode
            {
                Name = "FullbackInOwnEndZone",
                Weight = ctxt => ctxt.Player.HasBall && ctxt.Player.IsInOwnEndZone() ? 100 : 0,
                Children = () => this.FullbackInOwnEndZoneChildren ?? (this.FullbackInOwnEndZoneChildren = new BehaviourNode[]
                {
                    this.KickForTouch,
                    this.TouchDownOwnEndzone,
                }),
            };

            // Fullback Offense Opp22 ----------

            this.FullbackOffenseOpp22 = new BehaviourNode()
            {
                Name = "FullbackOffenseOpp22",
                Weight = ctxt => !ctxt.Player.HasBall && ctxt.Referee.State == Referee.GameState.Ruck && ctxt.Player.IsInOpponent22() ? 2 : 0,
                Selector = ctxt =>
                {
                    // Decides whether a fullback without the ball, during a ruck in the opponent
                    // 22, joins or stays in the passline; the chance depends on score margin,
                    // match time and Creativity, and a failed roll falls through to a goal-line
                    // stand or the default.
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // JOIN_PASSLINE
                    bool moveWithPosition = false;
                    // Winning tight or close: late or in added time the chance is 25%, while early
                    // or medium time uses the Creativity bands. If the match time fits none of
                    // those four checks, moveWithPosition stays false. Example: winning close,
                    // late, DiceRoll 0.2 gives 0.2 <= 0.25, so the fullback goes with the
                    // passline.
                    if (ctxt.Team.IsWinningTight() || ctxt.Team.IsWinningClose())
                    {
                        if (ctxt.Team.IsMatchTimeLate() || ctxt.Team.IsMatchInAddedTime())
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.25f;
                        }
                        else if (ctxt.Team.IsMatchTimeEarly() || ctxt.Team.IsMatchTimeMedium())
                        {
                            // Creativity bands: at or below CreativityLow gives 15%, above it up
                            // to CreativityHigh gives 50%, and above CreativityHigh gives 90%. The
                            // tunables are fetched again for each comparison. A Creativity exactly
                            // equal to CreativityLow takes the 15% branch because the test is <=.
                            if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                            {
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                            }
                            else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                            {
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.50f;
                            }
                            else
                            {
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.90f;
                            }
                        }
                    }
                    else if (ctxt.Team.IsLosingTight() || ctxt.Team.IsLosingClose())
                    {
                        // Losing tight or close raises the late-game chance to 95%. Outside late
                        // or added time the Creativity bands apply directly, with no early or
                        // medium check as in the winning branch.
                        if (ctxt.Team.IsMatchTimeLate() || ctxt.Team.IsMatchInAddedTime())
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.95f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.50f;
                        }
                        else
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.90f;
                        }
                    }
                    else
                    {
                        // Neither winning nor losing by these margins: only the Creativity bands
                        // decide, whatever the match time.
                        if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.50f;
                        }
                        else
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.90f;
                        }
                    }
                    
                    // A successful roll keeps the fullback attached to the passline. It returns
                    // JoinPasslineClosestFullback when the fullback is not yet in the passline,
                    // and MoveWithPassline when it already is.
                    if (moveWithPosition)
                    {
                        if (!ctxt.Team.Passline.IsInPassline(ctxt.Player))
                        {
                            return this.JoinPasslineClosestFullback;
                        }
                        return this.MoveWithPassline;
                    }

                    // A failed roll removes the fullback from the passline inside the selector
                    // itself, so it does not stay in the line while taking a fullback position.
                    // The index check skips removal if GetPasslinePlayerIndex returns a negative
                    // value.
                    if (ctxt.Team.Passline.IsInPassline(ctxt.Player))
                    {
                        var index = ctxt.Team.Passline.GetPasslinePlayerIndex(ctxt.Player);
                        if (index >= 0)
                        {
                            ctxt.Team.Passline.RemovePasslinePlayer(index);
                        }
                    }

                    // Multiplying the ball's z by TargetDirection lets one threshold serve both
                    // teams. With TargetDirection 1 and ball z -45, or TargetDirection -1 and ball
                    // z 45, the product is -45, which is below -39.82, so the goal-line stand is
                    // chosen.
                    if ((ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f)
                    {
                        return this.FullbackOffensiveGoalLineStand;
                    }

                    // Otherwise FullbackDefault, whose action calls
                    // FullbackLogic.FullbackDefault().
                    return this.FullbackDefault;
                }
            };

            // Fullback Offense Opp22 In Passline ----------

            this.FullbackOffenseOpp22InPasline = new BehaviourNode()
            {
                Name = "FullbackOffenseOpp22InPasline",
                Weight = ctxt => !ctxt.Player.HasBall &&
                                 ctxt.Team.HasPossession &&
                                 ctxt.Referee.State != Referee.GameState.Ruck &&
                                 ctxt.Team.Passline.IsInPassline(ctxt.Player) ? 2 : 0,
                Selector = ctxt =>
                {
                    // No roll here: while this node wins, a fullback already in the passline keeps
                    // moving with it. Its weight needs possession, no ball and a state other than
                    // Ruck, unlike the zone nodes, which need a ruck.
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    return this.MoveWithPassline;
                }
            };


            // Fullback Offense OppHalf ----------

            this.FullbackOffenseOppHalf = new BehaviourNode()
            {
                Name = "FullbackOffenseOppHalf",
                Weight = ctxt => !ctxt.Player.HasBall && ctxt.Referee.State == Referee.GameState.Ruck && !ctxt.Player.IsInOwnHalf() && !ctxt.Player.IsInOpponent22() && !ctxt.Player.IsInOpponentEndZone(0f) ? 2 : 0,
                Selector = ctxt =>
                {
                    // Same structure as FullbackOffenseOpp22, for the opponent half outside the 22
                    // and end zone, but with different chances: 5% late when winning, 35% for the
                    // middle Creativity band and 90% late when losing.
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // JOIN_PASSLINE
                    bool moveWithPosition = false;
                    if (ctxt.Team.IsWinningTight() || ctxt.Team.IsWinningClose())
                    {
                        if (ctxt.Team.IsMatchTimeLate() || ctxt.Team.IsMatchInAddedTime())
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.05f;
                        }
                        else if (ctxt.Team.IsMatchTimeEarly() || ctxt.Team.IsMatchTimeMedium())
                        {
                            if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                            {
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                            }
                            else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                            {
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.35f;
                            }
                            else
                            {
                                // The top Creativity band compares against MinClosestWeight
                                // instead of a literal, so this chance follows that value; all
                                // three score branches below use it in the same place.
                                moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= MinClosestWeight;
                            }
                        }
                    }
                    else if (ctxt.Team.IsLosingTight() || ctxt.Team.IsLosingClose())
                    {
                        if (ctxt.Team.IsMatchTimeLate() || ctxt.Team.IsMatchInAddedTime())
                        {
                            // Losing late gives 90% here, against 95% in the opponent 22.
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.90f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.35f;
                        }
                        else
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= MinClosestWeight;
                        }
                    }
                    else
                    {
                        // Level or wider margins: Creativity alone decides, with the same three
                        // bands as above.
                        if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.15f;
                        }
                        else if (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.35f;
                        }
                        else
                        {
                            moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= MinClosestWeight;
                        }
                    }
                    
                    if (moveWithPosition)
                    {
                        if (!ctxt.Team.Passline.IsInPassline(ctxt.Player))
                        {
                            return this.JoinPasslineClosestFullback;
                        }
                        return this.MoveWithPassline;
                    }

                    // As in the opponent-22 selector, a failed roll removes the fullback from the
                    // passline before the position checks.
                    if (ctxt.Team.Passline.IsInPassline(ctxt.Player))
                    {
                        var index = ctxt.Team.Passline.GetPasslinePlayerIndex(ctxt.Player);
                        if (index >= 0)
                        {
                            ctxt.Team.Passline.RemovePasslinePlayer(index);
                        }
                    }

                    // The test uses the ball's position, not the player's, so it can pick the
                    // goal-line stand whichever zone the player is in.
                    if ((ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f)
                    {
                        return this.FullbackOffensiveGoalLineStand;
                    }

                    return this.FullbackDefault;
                }
            };

            // Fullback Offense Own22 ----------

            this.FullbackOffenseOwn22 = new BehaviourNode()
            {
                Name = "FullbackOffenseOwn22",
                Weight = ctxt => !ctxt.Player.HasBall && ctxt.Referee.State == Referee.GameState.Ruck && ctxt.Player.IsInOwn22() ? 2 : 0,
                Selector = ctxt =>
                {
                    // In the own 22 during a ruck there is no score, time or Creativity logic.
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // A fixed 1% chance: DiceRoll 0.01 joins or stays with the passline, while
                    // 0.011 does not.
                    bool moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.01f;
                    
                    if (moveWithPosition)
                    {
                        if (!ctxt.Team.Passline.IsInPassline(ctxt.Player))
                        {
                            return this.JoinPasslineClosestFullback;
                        }
                        return this.MoveWithPassline;
                    }

                    // Same passline removal and goal-line fallback as the other zone selectors.
                    if (ctxt.Team.Passline.IsInPassline(ctxt.Player))
                    {
                        var index = ctxt.Team.Passline.GetPasslinePlayerIndex(ctxt.Player);
                        if (index >= 0)
                        {
                            ctxt.Team.Passline.RemovePasslinePlayer(index);
                        }
                    }

                    if ((ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f)
                    {
                        return this.FullbackOffensiveGoalLineStand;
                    }

                    return this.FullbackDefault;
                }
            };

            // Fullback Offense OwnHalf ----------

            this.FullbackOffenseOwnHalf = new BehaviourNode()
            {
                Name = "FullbackOffenseOwnHalf",
                Weight = ctxt => !ctxt.Player.HasBall && ctxt.Referee.State == Referee.GameState.Ruck && ctxt.Player.IsInOwnHalf() && !ctxt.Player.IsInOwn22() && !ctxt.Player.IsInOwnEndZone() ? 2 : 0,
                Selector = ctxt =>
                {
                    ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

                    // Own half outside the 22 uses a fixed 5% chance. For example, DiceRoll 0.04
                    // keeps the fullback with the passline, and 0.06 sends it to the fallbacks
                    // below.
                    bool moveWithPosition = ctxt.Player.BehaviourLogic.DiceRoll <= 0.05f;
                    
                    if (moveWithPosition)
                    {
                        if (!ctxt.Team.Passline.IsInPassline(ctxt.Player))
                        {
                            return this.JoinPasslineClosestFullback;
                        }
                        return this.MoveWithPassline;
                    }

                    if (ctxt.Team.Passline.IsInPassline(ctxt.Player))
                    {
                        var index = ctxt.Team.Passline.GetPasslinePlayerIndex(ctxt.Player);
                        if (index >= 0)
                        {
                            ctxt.Team.Passline.RemovePasslinePlayer(index);
                        }
                    }

                    // Same -39.82 threshold as FullbackOffensiveGoalLineStand's own weight, so the
                    // node returned here also scores 1.5 when the team has possession.
                    if ((ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f)
                    {
                        return this.FullbackOffensiveGoalLineStand;
                    }

                    return this.FullbackDefault;
                }
            };

            // Fullback Offense ----------


            this.FullbackOffense = new BehaviourNode()
            {
                Name = "FullbackOffense",
                Weight = ctxt => (
                    ctxt.Referee.State == Referee.GameState.OpenPlay ||
                    ctxt.Referee.State == Referee.GameState.Ruck ||
                    ctxt.Referee.State == Referee.GameState.Scrum 
                 ) && !ctxt.Player.HasBall && ctxt.Team.HasPossession ? 2 : 0,
                Children = () => this.FullbackOffenseChildren ?? (this.FullbackOffenseChildren = new BehaviourNode[]
                {
                    this.FullbackDefault,
                    this.FullbackOffensiveGoalLineStand,
                    this.FullbackOffenseOpp22,
                    this.FullbackOffenseOpp22InPasline,
                    this.FullbackOffenseOppHalf,
                    this.FullbackOffenseOwn22,
                    this.FullbackOffenseOwnHalf,
                    this.IntendedCatcher,
                    this.NonCatcherFollowCatcherRunningOntoBall
                }),
            };

            // Fullback Defense ----------

            this.FullbackDefense = new BehaviourNode()
            {
                Name = "FullbackDefense",
                Weight = ctxt => ctxt.Ball.IsHeld && !ctxt.Team.HasPossession ? 2 : 0,
                Children = () => this.FullbackDefenseChildren ?? (this.FullbackDefenseChildren = new BehaviourNode[]
                {
                    this.FullbackDefault,
                    this.FullbackAggressiveDefense,
                    this.MakeTackle,
                    this.MakeTackleOnDelayedTarget,
                    this.OpenPlayOffside
                }),
            };

            // Fullback Loose Ball ----------

            this.FullbackLooseBall = new BehaviourNode()
            {
                Name = "FullbackLooseBall",
                Weight = ctxt => !ctxt.Ball.IsHeld && !ctxt.Ball.IsBeingPassed ? 1.8f : 0,
                Children = () => this.FullbackLooseBallChildren ?? (this.FullbackLooseBallChildren = new BehaviourNode[]
                {
                    this.FullbackDefault,
                    this.OpenPlayOffside
                }),
            };

            // Fullback Formation Defense ----------

            this.FullbackFormationDefense = new BehaviourNode()
            {
                Name = "FullbackFormationDefense",
                Weight = ctxt => (ctxt.Referee.State == Referee.GameState.Ruck ||
                                  ctxt.Referee.State == Referee.GameState.Scrum ||
                                  ctxt.Referee.State == Referee.GameState.Maul) &&
                                 !ctxt.Team.HasPossession ? 2.5f : 0,
                Children = () => this.FullbackFormationDefenseChildren ?? (this.FullbackFormationDefenseChildren = new BehaviourNode[]
                {
                    this.FullbackDefault,
                    this.FullbackDefensiveGoalLineStand,
                    this.FullbackMaulDefense
                }),
            };

            // Fullback Offensive Goal Line Stand ----------

            this.FullbackOffensiveGoalLineStand = new BehaviourNode
            {
                Name = "FullbackOffensiveGoalLineStand",
                Weight = ctxt => ctxt.Team.HasPossession && (ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f ? 1.5f : 0,
                Action = (ctxt, args) => ctxt.Player.FullbackLogic.FullbackOffensiveGoalLineStand()
            };

            // Fullback Defensive Goal Line Stand ----------

            this.FullbackDefensiveGoalLineStand = new BehaviourNode
            {
                Name = "FullbackDefensiveGoalLineStand",
                Weight = ctxt =>
                {
                    // Same ball-position threshold as the offensive stand, but weighted 1.5 only
                    // when the team lacks possession; its children are the defensive wall nodes.
                    bool inGoalLine = (ctxt.Ball.Position.z * ctxt.Team.TargetDirection) < -39.82f;
                    return !ctxt.Team.HasPossession && inGoalLine ? 1.5f : 0;
                },
                Children = () => this.FullbackDefensiveGoalLineStandChildren ?? (this.FullbackDefensiveGoalLineStandChildren = new BehaviourNode[]
                {
                    this.JoinDefensiveWall,
                    this.DefensiveWall,
                }),
            };

            // Fullback Default ----------

            this.FullbackDefault = new BehaviourNode
            {
                Name = "FullbackDefault",
                Weight = ctxt => 1,
                Action = (ctxt, args) => ctxt.Player.FullbackLogic.FullbackDefault(),
            };

            // Fullback Maul Defence ----------

            this.FullbackMaulDefense = new BehaviourNode()
            {
                Name = "FullbackMaulDefense",
                Weight = ctxt => ctxt.Referee.State == Referee.GameState.Maul && !ctxt.Team.HasPossession ? 2 : 0,
                Action = (ctxt, args) => ctxt.Player.FullbackLogic.FullbackMaulDefense()
            };

            // FullbackAggressiveDefense makes the FullBack attempt to tackle the ball carrier if they are on a breakaway.
            this.FullbackAggressiveDefense = new BehaviourNode()
            {
                Name = "FullbackAggressiveDefense",
                Weight = ctxt =>
                {
                    // Scores 5 only in open play, and only when any one of three tests on the ball
                    // carrier passes; that is well above FullbackDefault's constant 1.
                    if (ctxt.Referee.State == Referee.GameState.OpenPlay)
                    {
                        // The carrier is read through Ball.HoldingPlayer; in this file the node is
                        // listed only under FullbackDefense, whose weight requires Ball.IsHeld.
                        // The middle test is positional: carrier z times TargetDirection above
                        // 40.82, for example z 41 with TargetDirection 1.
                        if (ctxt.Ball.HoldingPlayer.RunLogic.IsOnBreakaway(2f) ||
                            ctxt.Ball.HoldingPlayer.Position.z * ctxt.Team.TargetDirection > 40.82f ||
                            ctxt.Ball.HoldingPlayer.RunLogic.IsOnBreakawayNoEnemyInFront(8f, 5f, 45f))
                            return 5;
                    }
                    return 0;
                },
                Action = (ctxt, args) => ctxt.Player.DefensiveLogic.ChaseBallCarrier(),
            };

            // Fullback Retrieve Ball ----------

            this.FullBackRetrieveBall = new BehaviourNode
            {
                Name = "FullBackRetrieveBall",
                Weight = ctxt => ctxt.Referee.State != Referee.GameState.Ruck &&
                                 ctxt.Referee.State != Referee.GameState.Scrum &&
                                 ctxt.Referee.State != Referee.GameState.Maul
                                 ? HighestWeightedChild(this.FullBackRetrieveBall, ctxt)
                                 : 0,
                Children = () => this.FullBackRetrieveBallChildren ?? (this.FullBackRetrieveBallChildren = new BehaviourNode[]
                {
                    this.ClosestMoveToBall,
                    this.PickupBall,
                    this.IntendedCatcher,
                    this.DiveOnLooseBall,
                    this.DiveOnLooseBallForDefensiveTouchDown,
                    this.DiveOnLooseBallForTry,
                }),
            };

            // Fullback Tree ----------

            this.FullbackTree = new BehaviourNode()
            {
                Name = "FullbackTree",
                Weight = ctxt => ctxt.Player.CurrentRole == PlayerRole.FullBack ? 10 : 0,
                Children = () => this.FullbackTreeChildren ?? (this.FullbackTreeChildren = new BehaviourNode[]
                {
                    this.FullbackOffense,                    
                    this.FullbackDefense,
                    this.FullbackFormationDefense,
                    this.FullbackInOwnEndZone,
                    this.FullbackInOwn22,
                    this.FullbackInOwnHalf,
                    this.FullbackLooseBall,
                    this.OpenPlayTree,
                    this.MoveToReceiveKick,
                    this.FullBackRetrieveBall,
                    this.Offside10mRule,
                }),
            };
        }


        /// <summary>
        /// Clears every cached fullback child array, so the next Children call on each node
        /// rebuilds its array from the current node fields. Nodes that use a Selector or Action
        /// instead of Children have no cache and are not listed.
        /// </summary>
        public void NullifyFullbackChildren()
        {
            this.FullbackInOwnHalfChildren = null;
            this.FullbackInOwn22Children = null;
            this.FullbackInOwnEndZoneChildren = null;
            this.FullbackOffenseChildren = null;
            this.FullbackDefenseChildren = null;
            this.FullbackLooseBallChildren = null;
            this.FullbackFormationDefenseChildren = null;
            this.FullbackDefensiveGoalLineStandChildren = null;
            this.FullBackRetrieveBallChildren = null;
            this.FullbackTreeChildren = null;
        }

        /// <summary>
        /// Calls Release on each fullback node that InitializeFullbackData creates, ending with
        /// FullbackTree. Nodes that the fullback arrays list but this method does not create, such
        /// as KickForTouch or MakeTackle, are not released here, and the cached child arrays are
        /// left untouched.
        /// </summary>
        public void ReleaseFullbackData()
        {
            this.FullbackInOwnHalfDefault.Release();
            this.FullbackInOwn22Default.Release();

            this.FullbackInOwnHalf.Release();
            this.FullbackInOwn22.Release();
            this.FullbackInOwnEndZone.Release();
            
            this.FullbackOffense.Release();

            this.FullbackOffenseOpp22.Release();
            this.FullbackOffenseOpp22InPasline.Release();
            this.FullbackOffenseOppHalf.Release();
            this.FullbackOffenseOwn22.Release();
            this.FullbackOffenseOwnHalf.Release();

            this.FullbackDefense.Release();

            this.FullbackLooseBall.Release();

            this.FullbackFormationDefense.Release();

            this.FullbackOffensiveGoalLineStand.Release();

            this.FullbackDefensiveGoalLineStand.Release();

            this.FullbackDefault.Release();

            this.FullbackMaulDefense.Release();

            this.FullbackAggressiveDefense.Release();

            this.FullBackRetrieveBall.Release();

            this.FullbackTree.Release();
        }

        /// <summary>
        /// Drops the node references, usually after ReleaseFullbackData. The lazy Children lambdas
        /// read these fields when they rebuild, so InitializeFullbackData must run again before the
        /// fullback tree is evaluated. Cached arrays keep their old node references until
        /// NullifyFullbackChildren clears them.
        /// </summary>
        public void NullifyFullbackData()
        {
            this.FullbackInOwnHalfDefault = null;
            this.FullbackInOwn22Default = null;

            this.FullbackInOwnHalf = null;
            this.FullbackInOwn22 = null;
            this.FullbackInOwnEndZone = null;
            
            this.FullbackOffense = null;

            this.FullbackOffenseOpp22 = null;
            this.FullbackOffenseOpp22InPasline = null;
            this.FullbackOffenseOppHalf = null;
            this.FullbackOffenseOwn22 = null;
            this.FullbackOffenseOwnHalf = null;

            this.FullbackDefense = null;

            this.FullbackLooseBall = null;

            this.FullbackFormationDefense = null;

            this.FullbackOffensiveGoalLineStand = null;

            this.FullbackDefensiveGoalLineStand = null;

            this.FullbackDefault = null;

            this.FullbackMaulDefense = null;

            this.FullbackAggressiveDefense = null;

            this.FullBackRetrieveBall = null;

            this.FullbackTree = null;
        }
        #region HUMANS BEHAVIOUR DATA

        /// <summary>
        /// Builds the human-player nodes: HumanTree lists set-piece, ruck, maul, catching,
        /// end-of-half and celebration nodes plus the two nodes built here, with children built on
        /// first use and cached like the fullback nodes.
        /// </summary>
        public void InitializeHumanData()
        {
            // Weight 10 in open play when the animator reports frozen and the player is not diving
            // on the ball.
            this.Unfreeze = new BehaviourNode
            {
                Name = "Unfreeze",
                Weight = ctxt => ctxt.Referee.State == Referee.GameState.OpenPlay &&
                              ctxt.Player.State != Player.PlayerState.DivingOnBall &&
                              ctxt.Player.Animator.IsFrozen ? 10 : 0,
                Action = (ctxt, args) =>
                         {
                             // The action returns whatever StandUp returns, so the node's result
                             // comes from that call.
                             return ctxt.Player.StandUp();
                         }
            };

            // Only the quick-lineout taker of the team the referee names as the possession team
            // scores 10; every other player gets 0 from this node.
            this.HumanQuickLineoutTree = new BehaviourNode
            {
                Name = "HumanQuickLineoutTree",
                Weight = ctxt => ctxt.Referee.State == Referee.GameState.QuickLineout && ctxt.Team == ctxt.Referee.PossessionTeam && ctxt.Player == ctxt.Team.QuickLineoutTaker ? 10 : 0,
                Children = () => this.HumanQuickLineoutTreeChildren ?? (this.HumanQuickLineoutTreeChildren = new BehaviourNode[]
                {
                    this.MoveToBallPossession,
                    this.PickupBallPossession,
                    this.MoveToQuickLineoutPosition
                })
            };

            // Human players score 15, higher than the 10 FullbackTree gives a player in the
            // FullBack role; non-human players score 0 here.
            this.HumanTree = new BehaviourNode
            {
                Name = "HumanTree",
                Weight = ctxt => ctxt.Player.IsHuman ? 15 : 0,
                Children = () => this.HumanTreeChildren ?? (this.HumanTreeChildren = new BehaviourNode[]
                {
                    this.InfringementNonPossessionTree,
                    this.QuickPenaltyTree,
                    this.HumanQuickLineoutTree,
                    this.RuckTree,
                    this.MaulTree,
                    this.ScrumTree,
                    this.JoinRuck,
                    this.PostRuck,
                    this.PostMaul,
                    this.Unfreeze,
                    this.IntendedCatcher,
                    this.NonCatcherFollowCatcherRunningOntoBall,
                    this.EndOfHalfTree,
                    this.CelebrationTree
                })
            };
        }
        #endregion
    }
}
