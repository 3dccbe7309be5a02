/*
 * Defensive AI for one player. It scores how strongly this player should chase the ball carrier
 * and how threatening players are to each other. It runs coroutines that steer the player while
 * guarding, chasing or holding a defensive-wall slot, and it registers the player with the team's
 * Defense for those roles. A dummy-pass state is counted down in Update and feeds
 * ChaseBallCarrier, which can follow DelayedChaseTarget for ChaseDelay seconds instead of the real
 * ball holder. EndChase sets up that delayed target when the player stops chasing.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;


namespace PELRILOR.Rugby.Gameplay
{
    public class DefensiveLogic
    {
        private Player player;


        public DefensiveLogic(Player player) {
            this.player = player;
        }

        public Player Player
        {
            get { return this.player; }
        }

        public bool IsAggressiveDefender { get; set; }
        public Player DelayedChaseTarget { get; set; }
        /// <summary>
        /// Seconds left to keep following DelayedChaseTarget. A value of zero or below means no
        /// delayed chase. Start sets it to -1.
        /// </summary>
        public float ChaseDelay { get; set; }
        public bool IsFooledByDummyPass { get; set; }
        public Player DummyPlayer { get; set; }
        public float DummyFooledTime { get; set; }

        public void Start() {
            DropPlayerReferences();
            ChaseDelay = -1;
        }

        public void OnDestroy() {
            DropPlayerReferences();
            player = null;
        }

        public void DropPlayerReferences() {
            this.DelayedChaseTarget = null;
            this.DummyPlayer = null;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this empty method are removed unless
        /// DEBUGBUILD is defined.
        /// </summary>
        [Conditional("DEBUGBUILD")]
        public void Log(string s) {
        }


        /// <summary>
        /// When the fooled time reaches zero or below, the fooled state and its dummy target are
        /// cleared together.
        /// </summary>
        public void Update(float deltaTime) {
            if (this.IsFooledByDummyPass) {
                this.DummyFooledTime -= deltaTime;
                if (this.DummyFooledTime <= 0) {
                    this.IsFooledByDummyPass = false;
                    this.DummyPlayer = null;
                }
            }

        }

        /// <summary>
        /// Runs only while the player is AI-controlled. Each frame it steers toward the Defense
        /// guard target.
        /// </summary>
        public IEnumerator Guard()
        {
            this.Player.MovementLogic.UsingFreeMovement = true;
            this.Player.UnrestrictedFreeMovement = true;
            this.Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            var target = this.Player.MovementLogic.Target;
            // Keeps the target at the player's own height, so arrival is judged on the ground
            // plane.
            target.y = this.Player.Position.y;
            this.Player.MovementLogic.Target = target;
            this.Player.MovementLogic.StopAtTarget = true;
            while (!this.Player.IsHuman)
            {
                // In a ruck, an offside player first runs GetOnside to completion and then
                // re-evaluates, without setting a guard target that frame.
                if (this.Player.Referee.State == Referee.GameState.Ruck && (this.Player.IsOffside 
                    || this.Player.IsOffside10mRule || this.Player.RuckLogic.IsRuckOffside()))
                {
                    yield return this.Player.MovementLogic.GetOnside();
                    continue;
                }

                Vector3 guardTarget = this.Player.Team.Defense.GetGuardTarget(this.Player);
                Player mark = this.Player.Team.Defense.GetMarkee(this.Player);
                Vector3 facingTarget = mark != null ? mark.Position : this.Player.Ball.Position;
                // If the ball lies on the side opposite the player's target goal direction, the
                // player faces the ball instead of the mark. It also faces the ball when there is
                // no mark.
                if (Mathf.Sign(this.Player.Ball.Position.z - this.Player.Position.z) != 
                    Mathf.Sign(this.Player.TargetGoalDirection))
                {
                    facingTarget = this.Player.Ball.Position;
                }
                if (this.Player.Referee.State == Referee.GameState.Maul)
                {
                    // In a maul the guard target moves one unit back, against the player's
                    // attacking direction.
                    guardTarget.z -= this.Player.TargetGoalDirection;
                }
                this.Player.MovementLogic.DetermineValidTarget(ref guardTarget, -1f, 1f, -1f, 1f);
                this.Player.MovementLogic.SetDefensiveTargetAndAssessDelay(guardTarget, facingTarget);
                
                yield return null;
            }
        }

        /// <summary>
        /// Returns 0 unless the ball is held by a valid chase target and this player is available.
        /// A stopped carrier gives 10 to the closest teammate and 0 to everyone else.
        /// </summary>
        public float GetChaseWeight() {

            if (!this.Player.Ball.IsHeld || !this.Player.Ball.HoldingPlayer.IsValidChaseTarget || !this.Player.IsAvailable) {
                return 0f;
            }

            bool closestToTarget = this.Player.IsClosestAvailableOnTeamToTarget(Player.Ball.HoldingPlayer.Position, false);

            if (this.Player.Ball.HoldingPlayer.MovementLogic.IsStopped)
            {
                return closestToTarget ? 10f : 0f;
            }

            // In open play the scrum half gets a fixed 5 when any of three holds: the carrier is
            // on a breakaway, the scrum half is closest, or the carrier's z projected on this
            // team's direction exceeds GoalLineZ minus the tunable distance.
            if ( this.Player.Role == PlayerRole.ScrumHalf && 
                this.Player.Referee.State == Referee.GameState.OpenPlay) {
                if (this.Player.Ball.HoldingPlayer.RunLogic.IsOnBreakaway(DefensiveTunables.GetInstance().ScrumHalfDefenseBreakawayDistanceToChase)
                    || closestToTarget
                    || this.Player.Ball.HoldingPlayer.Position.z * this.Player.Team.TargetDirection >  FieldConstants.GoalLineZ - DefensiveTunables.GetInstance().ScrumHalfDefenseDistanceToTryLineToChase)
                 {
                    return 5f;
                }
            }

            Vector3 diff = this.Player.Position - this.Player.Ball.HoldingPlayer.Position;
            float dist = diff.MagXZ();
            // A defender within 0.5 on the ground plane gets a flat 1. This also avoids dividing
            // by a near-zero distance in the threat formula.
            if (dist < 0.5f) {
                return 1f;
            }

            // A full back beyond the difficulty's chase distance never chases.
            if (this.Player.CurrentRole == PlayerRole.FullBack) {
                if (dist > DefensiveTunables.GetInstance().GetDifficultyTunables(this.Player.Team.IsHumanControlled).FullBackChaseDist) {
                    return 0f;
                }
            }

            return GetPositionThreatWeight(this.Player.Ball.HoldingPlayer,this.Player.Position);
        }

        /// <summary>
        /// The angle is measured between the victim's move vector and the direction from the victim
        /// to the position. A stopped victim counts as facing its target goal. The angle is mapped
        /// piecewise: from 0 up to the threshold it interpolates the 0-degree weight toward the
        /// threshold weight, and from the threshold to 180 it interpolates toward the 180-degree
        /// weight. The result is divided by the scaled distance. For example, a weight of 4 at
        /// distance 5 with multiplier 2 gives 0.4.
        /// </summary>
        private float GetPositionThreatWeight(Player victim,Vector3 position)
        {
            Vector3 diff = position - victim.Position;
            float dist = diff.MagXZ();

            Vector3 v = victim.MovementLogic.MoveVector;
            if (victim.MovementLogic.IsStopped)
            {
                v = new Vector3(0, 0, victim.TargetGoalDirection);
            }
            float angle = Vector3.Angle(v, diff);

            ChaseTunables.DifficultyChaseTunables t = ChaseTunables.GetInstance().GetDifficultyTunables();

            dist = dist * t.DistFactorMultiplier;

            float weight;
            if (angle < t.MoveVectorAngleThreshold) {
                weight = Util.ScaleToRange(angle, 0f, t.MoveVectorAngleThreshold,
                    t.MoveVector0Weight, t.MoveVectorThresholdWeight, true);
            }
            else {
                weight = Util.ScaleToRange(angle, t.MoveVectorAngleThreshold, 180f,
                    t.MoveVectorThresholdWeight, t.MoveVector180Weight, false);
            }
            return weight / dist;
        }

        /// <summary>
        /// Returns 0 unless this player is available, AI-controlled and onside, and the victim is
        /// not null.
        /// </summary>
        public float GetPositionThreatWeight(Player victim)
        {
            if (Player.IsAvailable && !Player.IsHuman && !Player.IsOffside && victim != null)
            {
                return GetPositionThreatWeight(victim, Player.Position);
            }
            return 0f;
        }

        /// <summary>
        /// Returns 2, 1 or 0. If the victim is past this player's z line and lies outside the
        /// forward angle threshold, the result is 0.
        /// </summary>
        public float GetImmediateThreatWeight(Player victim) {
            PassTunables.DifficultyPassTunables pt = PassTunables.GetInstance().
                GetDifficultyTunables();
            if (victim != null && (this.Player.IsAvailable || this.Player.IsHuman)) {

                if (victim.IsPastLine(this.Player.Position.z, 0f)) {
                    Vector3 victimToThreat = victim.Position - this.Player.Position;
                    float angleToThreat = Vector3.Angle(this.Player.Forward, victimToThreat);
                    if (angleToThreat > pt.ThreatForwardAngleThreshold) {
                        return 0f;
                    }
                }

                // Both players are projected ThreatPredictionTime ahead, and the gap between those
                // predicted positions decides the rest.
                Vector3 victimPosition = victim.MovementLogic.PredictPositionActualSpeedWithAcceleration(pt.ThreatPredictionTime);
                Vector3 playerPosition = Player.MovementLogic.PredictPositionActualSpeedWithAcceleration(pt.ThreatPredictionTime);
                float distOfPredictedPosition = playerPosition.DistXZ(victimPosition);

                if (distOfPredictedPosition < pt.ThreatInFrontDistanceThreshold) {
                    if (Mathf.Abs(victim.Position.x - Player.Position.x) < pt.ThreatLateralThreshold) {

                        // Checks that this player is ahead of the victim toward the victim's goal.
                        // For example, a victim moving in direction +1 at z = 5 faces a defender
                        // at z = 10: 10 > 5, so the result is 2 if the distance and lateral tests
                        // also pass.
                        if ((Player.Position.z * victim.TargetGoalDirection) >
                            (victim.Position.z * victim.TargetGoalDirection)) {
                            return 2.0f;
                        }
                    }
                }

                if (distOfPredictedPosition < pt.ThreatGeneralThreshold) {
                    return 1.0f;
                }
            }
            return 0.0f;
        }

        public bool IsThreatToBallcarrier()
        {
            // Only registered chasers and human-controlled players count as threats to the
            // carrier.
            if (this.Player.Team.Defense.IsAChaser(this.Player) || (
                this.Player.IsHuman))
            {
                return this.GetImmediateThreatWeight(this.Player.Ball.HoldingPlayer) > 0f;
            }
            return false;
        }

        public bool IsGeneralThreatToPlayer(Player victim) {
            return this.GetPositionThreatWeight(victim) > 1f;
        }

        /// <summary>
        /// A ball carrier is threatened if any opponent is an immediate threat to it. Any other
        /// player is threatened if some opponent's position threat weight toward it exceeds 1.
        /// </summary>
        public bool IsThreatened()
        {
            if (this.Player.HasBall)
            {
                for (int playerIndex = 0; playerIndex < Team.NumPlayers; ++playerIndex)
                {
                    if (this.Player.Team.OtherTeam.Players[playerIndex].DefensiveLogic.IsThreatToBallcarrier())
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int playerIndex = 0; playerIndex < Team.NumPlayers; ++playerIndex)
                {
                    if (this.Player.Team.OtherTeam.Players[playerIndex].DefensiveLogic.IsGeneralThreatToPlayer(Player))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ChooseAggressivenessOnChase()
        {
            float tackleRating = (float)Player.Attributes.GetTacklerRating(false);
            float tackleRatingMod =
                (float)ChaseTunables.GetInstance().GetDifficultyTunables().AggressivenessTackleRatingModifier;
            // For example, a tackle rating of 80 with a modifier of 1 gives 0.8, so the player is
            // aggressive on about 80% of chases.
            float aggressiveness = tackleRating*tackleRatingMod/100f;
            return aggressiveness >= UnityEngine.Random.value;
        }   
        
        /// <summary>
        /// Aggressiveness is rolled once per chase, when the player joins, and it holds until the
        /// next join.
        /// </summary>
        public void JoinChasers(float weight) {
            IsAggressiveDefender = ChooseAggressivenessOnChase();
            Player.Team.Defense.AddChaser(Player, weight);
        }

        public void LeaveChasers() {
            EndChase();
        }

        /// <summary>
        /// Loops forever for an AI player and ends as soon as the player is human-controlled.
        /// Target timing delays are zeroed so that the chase target takes effect immediately.
        /// </summary>
        public IEnumerator ChaseBallCarrier() {
            this.Player.MovementLogic.UsingFreeMovement = true;
            this.Player.UnrestrictedFreeMovement = true;
            this.Player.MovementLogic.StopAtTarget = false;

            ChaseTunables.DifficultyChaseTunables tunables = ChaseTunables.GetInstance().GetDifficultyTunables();
            float maxAngleOffset = tunables.MaxForwardAngleToCloseDistance;

            float timeToLeadTarget = tunables.ChaseLeadTime;

            Player.MovementLogic.TargetDelay = 0.0f;
            Player.MovementLogic.TargetInterpolationDelay = 0.0f;

            while (true) {
                if (this.Player.IsHuman) {
                    yield break;
                }

                // While fooled, the remaining fooled time and the dummy receiver overwrite any
                // pending delayed chase.
                if (IsFooledByDummyPass) {
                    ChaseDelay = DummyFooledTime;
                    DelayedChaseTarget = DummyPlayer;
                }

                // With the ball loose and no pending delayed target, the loop just idles for the
                // frame.
                if (!Player.Ball.IsHeld && !(ChaseDelay > 0f && DelayedChaseTarget != null))
                {
                    yield return null;
                    continue;
                }
                Player ballcarrier = this.Player.Ball.HoldingPlayer;
                // The delayed target is chased until ChaseDelay runs out, counted down with the
                // player's own delta time. After that, the real holder is chased and the delayed
                // target is dropped.
                if (ChaseDelay > 0 && DelayedChaseTarget != null) {
                    ballcarrier = DelayedChaseTarget;
                    ChaseDelay -= this.Player.DeltaTime;
                }
                else {
                    DelayedChaseTarget = null;
                }
                
                Vector3 preyPosition = ballcarrier.MovementLogic.PredictPosition(timeToLeadTarget);

                Vector3 fromBallCarrierToPrediction = preyPosition - ballcarrier.Position;
                Vector3 fromBallCarrierToMe = Player.Position - ballcarrier.Position;

                float dist = fromBallCarrierToMe.MagXZ();
                float distToPrediction = fromBallCarrierToPrediction.MagXZ();

                float angleOffset = Vector3.Angle(ballcarrier.MovementLogic.MoveVector, fromBallCarrierToMe);

                // When the defender lies within maxAngleOffset of the carrier's run and is nearer
                // than the lead point, it aims halfway along its own distance in the lead
                // direction instead. For example, a defender 4 away with the lead point 6 away
                // aims 2 units ahead of the carrier.
                if (angleOffset < maxAngleOffset && dist < distToPrediction)
                {
                    preyPosition = ballcarrier.Position + fromBallCarrierToPrediction.normalized*dist*0.5f;
                }

                Player.MovementLogic.Target = preyPosition;

                // An aggressive defender faces where it is running while still far away. Otherwise
                // the defender looks at the carrier.
                if (IsAggressiveDefender && preyPosition.DistXZ(Player.Position) > tunables.FacePreyDistance) {
                    Player.MovementLogic.SetFaceTarget(Player.MovementLogic.Target);
                }
                else {
                    Player.MovementLogic.SetFaceTarget(ballcarrier.Position);
                }
                yield return null;
            }
        }

        /// <summary>
        /// A null mark is ignored.
        /// </summary>
        public void MarkUp(Player mark) {
            if (mark != null) {
                this.Player.Team.Defense.AddMark(this.Player, mark);
            }
        }

        public void LeaveGuards() {
            this.Player.Team.Defense.RemoveMark(this.Player);
        }

        public void JoinDefensiveWall()
        {
            int fromSlot = 0;
            // GetNearestWallSlot returns the destination slot and writes the starting slot through
            // the ref argument.
            int toSlot =  this.Player.Team.Defense.GetNearestWallSlot(this.Player, ref fromSlot);
            this.Player.Team.Defense.AddWallPlayer(this.Player, fromSlot, toSlot);
        }

        /// <summary>
        /// Same per-frame loop as Guard, except the target comes from the player's wall slot and
        /// the player always faces the ball.
        /// </summary>
        public IEnumerator MoveWithDefensiveWall()
        {
            Player.MovementLogic.UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            Player.MovementLogic.StopAtTarget = true;
            while (!Player.IsHuman)
            {
                if (Player.Referee.State == Referee.GameState.Ruck && (Player.IsOffside 
                    || Player.IsOffside10mRule || Player.RuckLogic.IsRuckOffside()))
                {
                    yield return Player.MovementLogic.GetOnside();
                    continue;
                }
                
                Vector3 wallTarget = this.Player.Team.Defense.GetWallPosition(this.Player);
                if (this.Player.Referee.State == Referee.GameState.Maul)
                {
                    wallTarget.z -= Player.TargetGoalDirection;
                }
                Player.MovementLogic.DetermineValidTarget(ref wallTarget, -1f, 1f, -1f, 1f);
                
                Player.MovementLogic.SetDefensiveTargetAndAssessDelay(wallTarget, Player.Ball.Position);
                yield return null;
            }
        }

        /// <summary>
        /// Leaves the chasers and sets up any lingering pursuit. With the ball loose, ChaseDelay is
        /// a random time between the agility-scaled minimum and maximum. The player keeps following
        /// the last holder if that holder was an opponent. Otherwise it heads for the intended
        /// catcher's predicted spot, or for the next bounce when there is no catcher.
        /// </summary>
        public void EndChase() {
            Player.Team.Defense.RemoveChaser(this.Player);

            if (!Player.Ball.IsHeld) {
                ChaseTunables.DifficultyChaseTunables tunables = ChaseTunables.GetInstance().GetDifficultyTunables();
                int playerAgility = Player.Attributes.Agility;

                float leadTime = tunables.ChaseLeadTime;
                
                float minTime = Util.ScaleToRange(playerAgility, (float) tunables.MinAgilityForChaseDelay,
                    (float) tunables.MaxAgilityForChaseDelay,
                    tunables.ChaseDelayMinAgilityMinTime, tunables.ChaseDelayMaxAgilityMinTime, true);
                float maxTime = Util.ScaleToRange(playerAgility, (float) tunables.MinAgilityForChaseDelay,
                    (float) tunables.MaxAgilityForChaseDelay,
                    tunables.ChaseDelayMinAgilityMaxTime, tunables.ChaseDelayMaxAgilityMaxTime, true);
                ChaseDelay = UnityEngine.Random.Range(minTime, maxTime);

                if (ChaseDelay > 0 && Player.Ball.LastHoldingPlayer != null &&
                    Player.Ball.LastHoldingTeam != Player.Team) {
                    DelayedChaseTarget = Player.Ball.LastHoldingPlayer;
                }
                else {
                    DelayedChaseTarget = null;

                    Vector3 predictedTarget =
                        Player.Ball.PassInfo != null && Player.Ball.PassInfo.IntendedCatcher != null ?
                        Player.Ball.PassInfo.IntendedCatcher.MovementLogic.PredictPosition(leadTime) :
                            Player.Ball.GetNextBounce();

                    Player.MovementLogic.Target = predictedTarget;
                    Player.MovementLogic.SetFaceTarget(predictedTarget);
                }
            }
            else if (this.Player.Ball.HoldingPlayer.KickLogic.StageOfKick != Kicking.GroundPass && 
                Player.Ball.HoldingPlayer.Team != this.Player.Team) {
                if (DebugFlags.GetInstance().DelayedTargetVerbose) {
                    // When the verbose flag is on, this pauses the Unity editor.
                    UnityEngine.Debug.Break();
                }
                ChaseDelay = TackleTunables.GetInstance().maxTackleTimeAfterBallLoss;
                DelayedChaseTarget = Player.Ball.HoldingPlayer;
            }
            else {
                ChaseDelay = 0f;
                DelayedChaseTarget = null;
            }
        }

        /// <summary>
        /// Besides leaving the wall, clears the player's target delay so that the next movement
        /// target applies immediately.
        /// </summary>
        public void LeaveWall()
        {
            Player.Team.Defense.RemoveFromWall(Player);
            Player.ClearTargetDelay();
        }

        /// <summary>
        /// The probability of resisting is resistance / (resistance + fall-for score). For example,
        /// agility 60 × 0.5 plus tackling 70 × 0.5 gives 65; with a fall-for score of 35 that makes
        /// 0.65.
        /// </summary>
        public void DecideOnFooledByDummyPass(Player dummyReceiver) {
            float agilityScore = this.Player.Attributes.Agility;
            float tackleScore = this.Player.Attributes.GetTackling();
            float agilityWorth = agilityScore*DefensiveTunables.GetInstance().DummyPassResistanceAgilityWeight;
            float tackleWorth = tackleScore*DefensiveTunables.GetInstance().DummyPassResistanceTacklingWeight;
            float resistanceValue = agilityWorth + tackleWorth;
            float fallForPassValue = DefensiveTunables.GetInstance().GetDifficultyTunables().DummyPassFallForScore;
            float total = resistanceValue + fallForPassValue;
            
            // A non-positive total means the player is never fooled.
            if (total <= 0) {
                this.IsFooledByDummyPass = false;
                this.DummyFooledTime = 0;
                this.DummyPlayer = null;
                return;
            }
            float probability = (resistanceValue / total);

            if (UnityEngine.Random.value <= probability) {
                this.IsFooledByDummyPass = false;
                this.DummyFooledTime = 0;
                this.DummyPlayer = null;
                return;
            }

            // A fooled player keeps the dummy receiver as its target for a random time between the
            // difficulty's minimum and maximum.
            this.IsFooledByDummyPass = true;
            this.DummyFooledTime = 
                UnityEngine.Random.Range(
                DefensiveTunables.GetInstance().GetDifficultyTunables().DummyPassMinFooledTime,
                    DefensiveTunables.GetInstance().GetDifficultyTunables().DummyPassMaxFooledTime);
            this.DummyPlayer = dummyReceiver;
        }
    }
}
