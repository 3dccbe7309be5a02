/*
 * Drives one player's AI decisions. Start builds a behaviour tree bound to the player, its team
 * and the ball. FindBehaviour asks that tree for its best node and then does one of three things:
 * runs the node's start action, installs the node's per-frame action as the player's action, or
 * finishes the node at once. Before each search, the pass-catch caches and the shared WeightResult
 * cache are invalidated so that node weights are recomputed. EndBehaviour clears the current node
 * and the tree's chosen record. A one-off dice roll and the checks for declaring a mark are also
 * kept here.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.Gameplay.BehaviourTree;

namespace PELRILOR.Rugby.Gameplay
{
    public class BehaviourLogic
    {
        private Player player;
        private BehaviourTree.Root behaviourTree;
        /// <summary>
        /// Node whose actions are currently running. It is null before the first choice and after
        /// EndBehaviour.
        /// </summary>
        private BehaviourTree.BehaviourNode currentBehaviourNode;

        public List<BehaviourSearch> Searches;

        private bool forceBehaviourSearch;
        private bool waitForActionsToFinish;


        /// <summary>
        /// Chooses which of the two permanent buffers receives the next accepted node's weight. It
        /// flips on every accepted choice, so the buffer handed to the previous node's action is
        /// not the one overwritten.
        /// </summary>
        private bool weightResultFirst = true;
        private WeightResult weightResult0;
        private WeightResult weightResult1;
        /// <summary>
        /// Set by CheckForDecidedBehaviour and by ShouldDeclareMark, and never cleared in this
        /// class. Once set, neither method rolls again.
        /// </summary>
        public bool DecidedOnBehaviour { get; set; }
        public float DiceRoll { get; set; }

        public BehaviourLogic( Player player) {
            this.player = player;
            this.Searches = new System.Collections.Generic.List<BehaviourSearch>();
        }

        
        public Player Player
        {
            get { return player; }
        }

        public BehaviourTree.Root BehaviourTree
        {
            get { return this.behaviourTree; }
        }

        public BehaviourTree.BehaviourNode CurrentBehaviourNode
        {
            get { return this.currentBehaviourNode; }
        }

        public bool ForceBehaviourSearch
        {
            get { return this.forceBehaviourSearch; }
            set { this.forceBehaviourSearch = value; }
        }

        public bool WaitForActionsToFinish
        {
            get { return this.waitForActionsToFinish; }
            set { this.waitForActionsToFinish = value; }
        }



        /// <summary>
        /// Must run before FindBehaviour. Until it does, behaviourTree is null and FindBehaviour
        /// returns without choosing.
        /// </summary>
        public void Start()
        {
            this.ForceBehaviourSearch = false;
       
            this.behaviourTree = new BehaviourTree.Root(
                BehaviourTreeData.GetTree(), new BehaviourTree.Context(this.Player, this.Player.Team, this.Player.Ball));
            // Two long-lived buffers that are reused for every choice instead of keeping the
            // WeightResult returned by Weight.
            weightResult0 = WeightResult.GetPermanent();
            weightResult1 = WeightResult.GetPermanent();
        }

        /// <summary>
        /// Releases the tree's references before dropping it. The null checks let this run even if
        /// Start never ran.
        /// </summary>
        public void OnDestroy() {
            if (this.Searches != null) {
                this.Searches.Clear();
            }
            this.Searches = null;
            this.player = null;
            if (behaviourTree != null) {
                behaviourTree.ReleaseReferences();
            }
            behaviourTree = null;
            weightResult0 = null;
            weightResult1 = null;
        }

        /// <summary>
        /// Returns without choosing anything when there is no tree yet, when the running node is
        /// uninterruptible, or while the player is waiting for actions to finish.
        /// </summary>
        public void FindBehaviour()
        {
            if (this.behaviourTree == null)
            {
                return;
            }

            if (this.CurrentBehaviourNode != null && this.CurrentBehaviourNode.Uninterruptible)
            {
                return;
            }

            if (this.WaitForActionsToFinish)
            {
                return;
            }
            
            // Marks every cached pass evaluation stale, so node weights computed during this
            // search see current pass options.
            this.Player.PassCatchLogic.IsDesireToPassValid = false;
            this.Player.PassCatchLogic.PassOptionSuitabilityStandard.Dirty = true;
            this.Player.PassCatchLogic.PassOptionSuitabilityDummyPass.Dirty = true;
            this.Player.PassCatchLogic.PassOptionSuitabilityRankedDirectional.Dirty = true;
            this.Player.PassCatchLogic.IsMostSuitablePassOptionValid = false;
            this.Player.PassCatchLogic.MostSuitablePassOption = null;
            WeightResult.ResetCache();


            BehaviourTree.BehaviourNode node = this.behaviourTree.FindBestBehaviour();

            // A node with neither an action nor a start action is ignored, and the current
            // behaviour keeps running.
            if (node == null || (node.Action == null && node.StartAction == null)) {
                return;
            }


            // Picking the same node again restarts it only when the node is Adjustable. Otherwise
            // its running action is left alone.
            if ((node == this.currentBehaviourNode && !node.Adjustable)) {

                return;
            }

            // For example, if weightResultFirst is true, the weight is copied into weightResult0
            // and the flag flips, so the next accepted choice writes into weightResult1.
            WeightResult r = node.Weight(this.behaviourTree.Context);
            WeightResult oldR = (weightResultFirst ? weightResult0 : weightResult1);
            weightResultFirst = !weightResultFirst;
            oldR.Copy(r);
            this.currentBehaviourNode = node;
            // Resets movement to its defaults (no speed matching, full attribute max speed,
            // animation-driven movement allowed) before the node's actions can override them.
            this.Player.MovementLogic.SpeedMatch = null;
            this.Player.MovementLogic.DesiredSpeed = this.Player.Attributes.GetMaxSpeed();
            this.Player.MovementLogic.IgnoreAnimationForMovement = false;
            if (node.StartAction != null)
            {
                // The action list is cleared only when there is a start action, so that the start
                // action begins from an empty list.
                this.Player.ClearActions();
                node.StartAction(this.Player, oldR);
            }

            if ( node.Action != null) {

                // The per-frame action is paired with the node's final action. The tree then
                // records the node as chosen.
                this.Player.SetAction(new PlayerAction( 
                    node.Action(this.behaviourTree.Context, oldR),
                    node.FinalAction));
                // Gives the player a random unit offset at an angle between 0 and 2π.
                this.Player.MovementLogic.TargetOffset = Util.GetUnitVectorAtAngleFast(UnityEngine.Random.Range(0, Mathf.PI * 2f));
                this.behaviourTree.StoreChosen();
            } else {
 
                // A node with only a start action is complete immediately: its final action runs,
                // and EndBehaviour clears the current node.
                if (node.FinalAction != null) {
                    node.FinalAction(this.Player);
                }
                this.EndBehaviour();
            }
        }

        public void EndBehaviour()
        {
            if (this.currentBehaviourNode != null) {
                this.currentBehaviourNode = null;
            }

            if ( this.behaviourTree != null) {
                this.behaviourTree.ClearChosen();
            }
        }

        /// <summary>
        /// Rolls a random value in 0..1 only once. Later calls keep the first roll while
        /// DecidedOnBehaviour stays set.
        /// </summary>
        public void CheckForDecidedBehaviour() {
            if (!DecidedOnBehaviour) {
                DiceRoll = Random.value;
                DecidedOnBehaviour = true;
            }
        }

        /// <summary>
        /// Returns false when the team is not leading and the clock is past the late-game cutoff,
        /// using the extra-time cutoff in extra time.
        /// </summary>
        public bool ShouldDeclareMark()
        {
            // There is a maximum time for defensive marks in the game, and if that time has elapsed and the team
            // is not already in the lead, we should not be declaring mark
            if (!Player.Team.IsInTheLead())
            {
                if ((!Player.Referee.MatchClock.InExtraTime && Player.Referee.MatchClock.TotalMinutes > Tunables.GetInstance().LateGameNoMarkTime) ||
                    (Player.Referee.MatchClock.InExtraTime && Player.Referee.MatchClock.TotalMinutes > Tunables.GetInstance().ExtraTimeNoMarkTime))
                {
                    return false;
                }
            }
            
            // Returns false when the next bounce lies more than 0.25 beyond GoalLineZ at the end
            // opposite the player's TargetGoalDirection.
            Vector3 bouncePosition = Player.Ball.GetNextBounce();

            float err = 0.25f;
            if (Mathf.Abs(bouncePosition.z) > (FieldConstants.GoalLineZ + err) && Mathf.Sign(bouncePosition.z) != Player.TargetGoalDirection) {
                return false;
            }

            float maxMarkDist = 10.0f;
            // This is z projected on the team's TargetDirection. For example, z = -45 with
            // TargetDirection = -1 gives 45.
            float distFromGoal = Player.Position.z * Player.Team.TargetDirection;

            // Three bands. An opponent within 10 always gives true. An opponent within 20 gives
            // true when the projected z is above 40. When the projected z is 40 or less, there is
            // a single random roll.
            if (Player.OpponentInRange(maxMarkDist))
                return true;
            if (Player.OpponentInRange(maxMarkDist*2.0f) && distFromGoal > 40.0f)
                return true;
            // The roll happens only once. While DecidedOnBehaviour stays set, later calls in this
            // band return false.
            if (Player.OpponentInRange(maxMarkDist*2.0f) && distFromGoal <= 40.0f && !DecidedOnBehaviour) 
            {
                float diceRoll = UnityEngine.Random.value;
                DecidedOnBehaviour = true;
                if (diceRoll > Tunables.GetInstance().ChooseMarkThreshold)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Records on the referee's mark helper that a mark was declared and which team declared
        /// it.
        /// </summary>
        public void DeclareMark()
        {
            Player.Referee.RulesManager.MarkHelper.MarkDeclared = true;
            Player.Referee.RulesManager.MarkHelper.MarkingTeam = Player.Team;
        }
    }
}
