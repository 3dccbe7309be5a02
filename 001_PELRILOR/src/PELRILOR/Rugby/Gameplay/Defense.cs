/*
 * Keeps one team's defensive shape while it defends. It pairs defenders with attackers as marks,
 * splits the remaining defenders into an open-side wall and a blind-side wall, keeps up to three
 * weighted chasers, lists the gaps along x between its own players, and picks the player best
 * placed to intercept a pass. ResetDefense clears marks and walls, picks the blind side from the
 * ball's x and assigns the default back-line marks. Update then runs the same ordered pipeline
 * each call. Guard targets are computed before wall targets because the walls steer around guard
 * targets through PositionsForWallToAvoid. Other code reads the results through GetGuardTarget,
 * GetWallPosition, Gaps and IdealInterceptor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

// Functions and objects for managing a defense.
namespace PELRILOR.Rugby.Gameplay {
    public class Defense {
        /// <summary>
        /// Sides are encoded as the sign of x, +1 or -1, which is also the form BlindSide and
        /// OpenSide take once ResetDefense has run.
        /// </summary>
        const int RightSide = 1;
        const int LeftSide = -1;

        const int ChasersListSize = 4; //number of elements to have allocated in the list
        /// <summary>
        /// AddChaser trims the list back to this count, so ChasersListSize is one larger to hold
        /// the extra entry briefly before the lowest-weighted one is dropped.
        /// </summary>
        const int MaxNumChasers = 3;

        /// <summary>
        /// Only the initial capacity of Gaps; UpdateGaps can add more entries than this and the
        /// list simply grows.
        /// </summary>
        const int MaxNumGaps = 16;
        /// <summary>
        /// Returned by GetNearestWallSlot when the chosen wall is empty, and used as the exclusive
        /// lower bound when checking wall indices.
        /// </summary>
        const int InvalidIndex = -1;

        /// <summary>
        /// Bound used to clamp every x target and as the outer edge when measuring edge gaps and
        /// wall avoidance distances.
        /// </summary>
        const float FieldMaxX = 31.82f;
        
        public Team Team;
        /// <summary>
        /// Scratch array reused by UpdateGaps so the players can be sorted by x without allocating;
        /// UpdateGaps reads Team.Players[0..14], so the team must expose at least 15 players.
        /// </summary>
        private Player[] playersCopy = new Player[15];

        /// <summary>
        /// At most one mark is expected per marker, but AddMark does not enforce it;
        /// UpdateGuardTargets re-sorts this list by BasePosition.x on every Update, so indices are
        /// not stable between updates.
        /// </summary>
        public List<MarkingInfo> Marks;
        /// <summary>
        /// Rebuilt on each UpdateWallPositions from every guard target plus the scrum half's
        /// position and kept sorted by x; each wall target placed is appended, so later wall
        /// players also avoid earlier ones.
        /// </summary>
        public List<Vector3> PositionsForWallToAvoid;

        private int blindSide;

        /// <summary>
        /// One marker-markee pairing, plus the random offset that keeps the guard from standing
        /// exactly on the tuned spot.
        /// </summary>
        public class MarkingInfo {
            public Player Marker;
            public Player Markee;
            public Vector3 BasePosition; //the actual player position near the markee
            public Vector3 GuardTarget; //where the player actually wants to end up, possibly with some deviation against this BasePosition

            /// <summary>
            /// Random offsets drawn once by ChooseVariance; within this class VarianceValid is only
            /// set false by the constructor, so a mark keeps the same offsets until it is replaced
            /// by a new MarkingInfo.
            /// </summary>
            public float XVariance;
            public float ZVariance;

            public bool VarianceValid;
            
            public MarkingInfo(Player marker, Player markee) {
                Marker = marker;
                Markee = markee;
                VarianceValid = false;
            }
		
            /// <summary>
            /// Draws each offset uniformly from a range centred on zero, e.g. xRange 2 gives an
            /// XVariance between -1 and 1; only the first call draws, and later calls with
            /// different ranges change nothing.
            /// </summary>
            public void ChooseVariance(float xRange, float zRange)
            {
                if(!VarianceValid) 
                {
                    XVariance = Random.Range(-xRange/2.0f, xRange/2.0f);
                    ZVariance = Random.Range(-zRange/2.0f, zRange/2.0f);
					
                    VarianceValid = true;
                }
            }
        }

        /// <summary>
        /// Per-slot wall data: the computed target plus the random and avoidance offsets.
        /// PreventWallPlayersCrossing swaps the Player between slots while the target and offsets
        /// stay with the slot.
        /// </summary>
        public class WallPlayer : PlayerWrapper {
            public Vector3 WallTarget;
            /// <summary>
            /// The x shift applied by the last UpdateWallPosition to clear guards and other wall
            /// players; it is folded into the raw target on the next update and then replaced by
            /// the newly computed shift, which is zero when nothing conflicts.
            /// </summary>
            public float XAvoidance;
            public float XVariance;
            public float ZVariance;
            public bool VarianceValid;

            /// <summary>
            /// The target starts at the player's current position so a freshly added slot has a
            /// usable target before the first wall update; clearing VarianceValid makes
            /// ChooseVariance draw new offsets for this player.
            /// </summary>
            public override void SetPlayer(Player player) {
                base.SetPlayer(player);
                WallTarget = player.Position;
                XAvoidance = 0f;
                XVariance = 0f;
                ZVariance = 0f;
                VarianceValid = false;
            }

            /// <summary>
            /// Clears the same per-slot state as SetPlayer but leaves the target at the origin.
            /// </summary>
            public override void Reset() {
                base.Reset();
                WallTarget = Vector3.zero;
                XAvoidance = 0f;
                XVariance = 0f;
                ZVariance = 0f;
                VarianceValid = false;
            }

            public override void ReleaseResources() {
                base.ReleaseResources();
                WallTarget = Vector3.zero;
                XAvoidance = 0f;
                XVariance = 0f;
                ZVariance = 0f;
                VarianceValid = false;
            }

            /// <summary>
            /// A fresh draw also drops any stored avoidance, so the new target is computed from the
            /// tuned spot and variance alone.
            /// </summary>
            public void ChooseVariance(float xRange, float zRange) {
                if (!VarianceValid) {
                    XAvoidance = 0f;
                    XVariance = Random.Range(-xRange/2.0f, xRange/2.0f);
                    ZVariance = Random.Range(-zRange/2.0f, zRange/2.0f);

                    VarianceValid = true;
                }
            }
        }

        /// <summary>
        /// A chaser entry; Weight is overwritten from the player's defensive logic on every Update
        /// and decides both eviction and removal.
        /// </summary>
        public class ChasePlayer {
            public Player Player;
            public float Weight;

            public ChasePlayer(Player player, float weight) {
                Player = player;
                Weight = weight;
            }
        }

        /// <summary>
        /// Only ResetDefense sets this inside the class; it stays 0 until then, which also makes
        /// OpenSide 0.
        /// </summary>
        public int BlindSide { 
            get {
                return blindSide;
            }
            set {
                blindSide = value;
            } 
        }

        /// <summary>
        /// Always the negation of BlindSide, so with BlindSide +1 the open side is -1.
        /// </summary>
        public int OpenSide { 
            get {
                return BlindSide * -1;
            }
        }

        public ArrayBackedPlayerList<WallPlayer> OpenSideWall { get; set; }

        public ArrayBackedPlayerList<WallPlayer> BlindSideWall { get; set; }

        /// <summary>
        /// Scratch lists used only by PreventWallPlayersCrossing to sort each wall's players by x.
        /// </summary>
        public ArrayBackedPlayerList<PlayerWrapper> OpenSideWallCopy { get; set; }

        public ArrayBackedPlayerList<PlayerWrapper> BlindSideWallCopy { get; set; }

        /// <summary>
        /// Recomputed in SanityCheckWallLayout from how far the ball is from that side's touchline
        /// and how many players the wall has; it scales the spacing of every wall slot after the
        /// first.
        /// </summary>
        public float OpenSideSpreadMultiplier { get; set; }

        public float BlindSideSpreadMultiplier { get; set; }
        
        public List<ChasePlayer> Chasers { get; set; }
        
        /// <summary>
        /// Rebuilt from scratch by UpdateGaps on each Update.
        /// </summary>
        public List<Gap> Gaps { get; set; }

        public Ball Ball {
            get; set;
        }

        /// <summary>
        /// Set by ChooseIdealInterceptor; the position and times below are only written when a new
        /// interceptor is chosen, so they keep old values while IdealInterceptor is null.
        /// </summary>
        public Player IdealInterceptor { get; set; }
        public Vector3 IdealInterceptPosition { get; set; }
        public float IdealInterceptAnimTime { get; set; }
        public float IdealInterceptTotalCatchTime { get; set; }

        /// <summary>
        /// Leaves the marks and walls empty and BlindSide at 0; ResetDefense is what fills them in.
        /// </summary>
        public Defense(Team team) {
            
            Marks = new List<MarkingInfo>(15);
            PositionsForWallToAvoid = new List<Vector3>(15);
            
            Team = team;
            OpenSideWall = new ArrayBackedPlayerList<WallPlayer>(15, null);
            BlindSideWall = new ArrayBackedPlayerList<WallPlayer>(15, null);
            OpenSideWallCopy = new ArrayBackedPlayerList<PlayerWrapper>(15, null);
            BlindSideWallCopy = new ArrayBackedPlayerList<PlayerWrapper>(15, null);
            OpenSideSpreadMultiplier = 1f;
            BlindSideSpreadMultiplier = 1f;
            Chasers = new List<ChasePlayer>(ChasersListSize);
            Gaps = new List<Gap>(MaxNumGaps);
            Ball = team.Referee.Ball;
            IdealInterceptor = null;
        }

        /// <summary>
        /// Afterwards Team, Ball and most lists are null, so any other method on this object throws
        /// NullReferenceException; PositionsForWallToAvoid is cleared but kept.
        /// </summary>
        public void ReleaseResources() {
            if (playersCopy != null) {
                for (int i = 0; i < playersCopy.Length; i++) {
                    playersCopy[i] = null;
                }
            }

            playersCopy = null;

            if (Marks != null) {
                Marks.Clear();
            }

            Marks = null;
            
            if (PositionsForWallToAvoid != null) {
                PositionsForWallToAvoid.Clear();
            }

            if (OpenSideWall != null) {
                OpenSideWall.ReleaseResources();
            }

            OpenSideWall = null;

            if (BlindSideWall != null) {
                BlindSideWall.ReleaseResources();
            }

            BlindSideWall = null;

            if (OpenSideWallCopy != null) {
                OpenSideWallCopy.ReleaseResources();
            }

            OpenSideWallCopy = null;

            if (BlindSideWallCopy != null) {
                BlindSideWallCopy.ReleaseResources();
            }

            BlindSideWallCopy = null;

            if (Chasers != null) {
                Chasers.Clear();
            }

            Chasers = null;

            if (Gaps != null) {
                Gaps.Clear();
            }

            Gaps = null;
            
            Team = null;
            Ball = null;

            IdealInterceptor = null;
        }
        
        
        /// <summary>
        /// Asks every wall player and every chaser whether the dummy fools them; a fooled player in
        /// a first wall slot is later placed relative to the dummy receiver by
        /// UpdateWallPositionsSingleSide.
        /// </summary>
        public void EvaluateDummyPassEffectiveness(Player dummyReceiver) {
            EvaluateDummyPassWallEffectiveness(dummyReceiver);
            EvaluateDummyPassChaserEffectiveness(dummyReceiver);
        }
        
        private void EvaluateDummyPassWallEffectiveness(Player dummyReceiver) {
            for (int i = 0; i < OpenSideWall.Count; ++i) {
                OpenSideWall[i].Player.DefensiveLogic.DecideOnFooledByDummyPass(dummyReceiver);
            }
            
            for (int i = 0; i < BlindSideWall.Count; ++i) {
                BlindSideWall[i].Player.DefensiveLogic.DecideOnFooledByDummyPass(dummyReceiver);
            }
        }
        
        private void EvaluateDummyPassChaserEffectiveness(Player dummyReceiver) {
            for (int i = 0; i < Chasers.Count; ++i) {
                Chasers[i].Player.DefensiveLogic.DecideOnFooledByDummyPass(dummyReceiver);
            }
        }

        /// <summary>
        /// Order matters: marks are validated before guard targets use them, the wall layout is
        /// settled before wall targets are computed, and guard targets are computed before wall
        /// targets because UpdateWallPositions reads Marks[i].GuardTarget.
        /// </summary>
        public void Update() {
            SanityCheckMarks();
            SanityCheckWallLayout();
            UpdateGuardTargets();
            UpdateWallPositions();
            UpdateChaserWeights();
            UpdateGaps();
            ChooseIdealInterceptor();
        }
        
        /// <summary>
        /// The blind side is the half of the field the ball is in, e.g. ball x 10 gives BlindSide
        /// +1 and OpenSide -1; a ball at exactly 0 gives -1. The walls are left empty for other
        /// code to fill.
        /// </summary>
        public void ResetDefense() {
            Marks.Clear();
            ClearWall();
            
            BlindSide = Ball.Position.x > 0 ? 1 : -1;
			
            AssignMarkers();

            if (Chasers != null) {
                Chasers.Clear();
            }
        }

        //create the default tasks
        private void AssignMarkers() {
            // Five back-line marks: the wings mark across (our left wing on their right wing), and
            // fly-half and both centres mark their counterparts. A mark with a null player is
            // removed by SanityCheckMarks on the next Update.
            AddMark(Team.GetPlayerByCurrentRole(PlayerRole.LeftWing), 
                    Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.RightWing));
            
            AddMark(Team.GetPlayerByCurrentRole(PlayerRole.RightWing), 
                    Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.LeftWing));
            
            AddMark(Team.GetPlayerByCurrentRole(PlayerRole.FlyHalf), 
                    Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.FlyHalf));
            
            AddMark(Team.GetPlayerByCurrentRole(PlayerRole.InsideCentre), 
                    Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.InsideCentre));
            
            AddMark(Team.GetPlayerByCurrentRole(PlayerRole.OutsideCentre), 
                    Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.OutsideCentre));
        }

        #region Marking
        /// <summary>
        /// No duplicate check; if a marker gains two marks, GetMarkingInfo and GetMarkee see only
        /// the first.
        /// </summary>
        public void AddMark(Player marker, Player markee) {
            Marks.Add(new MarkingInfo(marker, markee));
        }

        /// <summary>
        /// Removes every mark held by this marker, not just the first.
        /// </summary>
        public void RemoveMark(Player marker) {
            Marks.RemoveAll(mi => mi.Marker == marker);
        }

        /// <summary>
        /// The index refers to the current order of Marks, which UpdateGuardTargets re-sorts on
        /// each Update.
        /// </summary>
        public void RemoveMarkAt(int index) {
            Marks.RemoveAt(index);
        }
        #endregion

        #region Wall
        /// <summary>
        /// Only empties the two walls; the scratch copies and the avoidance list are rebuilt when
        /// they are next used.
        /// </summary>
        public void ClearWall() {
            OpenSideWall.Clear();
            BlindSideWall.Clear();
        }
		
        /// <summary>
        /// Any side value other than BlindSide goes to the open wall. The index is clamped: with 3
        /// players, index 7 appends at 3 and index -1 inserts at 0. Nothing stops a player being
        /// added twice or to both walls.
        /// </summary>
        public void AddWallPlayer(Player player, int side, int index) {
            ArrayBackedPlayerList<WallPlayer> wall = null;
		
            if (side == BlindSide) {
                wall = BlindSideWall;
            }
            else {
                wall = OpenSideWall;
            }

            if (index >= wall.Count) {
                wall.Add(player);
            }
            else if (index < 0) {
                wall.Insert(0, player);
            }
            else {
                wall.Insert(index, player);
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored without error.
        /// </summary>
        public void RemoveFromBlindSideWall(int index) {
            if (index > InvalidIndex && index < BlindSideWall.Count) {
                BlindSideWall.RemoveAt(index);
            }
        }

        public void RemoveFromOpenSideWall(int index) {
            if (index > InvalidIndex && index < OpenSideWall.Count) {
                OpenSideWall.RemoveAt(index);
            }
        }
		
        /// <summary>
        /// Removes only the first slot holding the player, checking the open wall before the blind
        /// wall.
        /// </summary>
        public void RemoveFromWall(Player player) {
            for (int i = 0; i < OpenSideWall.Count; i++) {
                if (ReferenceEquals(OpenSideWall[i].Player,  player)) {
                    RemoveFromOpenSideWall(i);
                    return;
                }
            }
		
            for (int i = 0; i < BlindSideWall.Count; i++) {
                if (ReferenceEquals(BlindSideWall[i].Player,  player)) {
                    RemoveFromBlindSideWall(i);
                    return;
                }
            }
        }
		
        public bool IsPlayerInWall(Player player) {
            for (int i = 0; i < OpenSideWall.Count; i++) {
                if (ReferenceEquals(OpenSideWall[i].Player,  player)) {
                    return true;
                }
            }
		
            for (int i = 0; i < BlindSideWall.Count; i++) {
                if (ReferenceEquals(BlindSideWall[i].Player,  player)) {
                    return true;
                }
            }
		
            return false;
        }

        /// <summary>
        /// Returns Vector3.zero when the player is in neither wall, which callers cannot tell apart
        /// from a real target at the origin. The player's current position decides which side of a
        /// goal post the target is pushed to.
        /// </summary>
        public Vector3 GetWallPosition(Player player) {
            WallPlayer wallPlayer = null;
            
            for (int i = 0; i < OpenSideWall.Count; i++) {
                WallPlayer eachWallPlayer = OpenSideWall[i];
                if (eachWallPlayer != null && ReferenceEquals(eachWallPlayer.Player,  player)) {
                    wallPlayer = eachWallPlayer;
                    break;
                }
            }
            
            if (wallPlayer == null) {
                for (int i = 0; i < BlindSideWall.Count; i++) {
                    WallPlayer eachWallPlayer = BlindSideWall[i];
                    if (eachWallPlayer != null && ReferenceEquals(eachWallPlayer.Player,  player)) {
                        wallPlayer = eachWallPlayer;
                        break;
                    }
                }
            }
            
            if (wallPlayer == null) {
                return Vector3.zero;
            }
            
            Vector3 pos = wallPlayer.WallTarget;

            //if the position is directly over a goal post, alter it so the player doesn'tclip through
            AdjustTargetAroundGoalPosts(ref pos, player.Position);

            return pos;
        }

        /// <summary>
        /// The index is clamped to the wall: a negative index gives the first slot, or the ball's
        /// position when the wall is empty, and an index past the end gives the last slot.
        /// </summary>
        public Vector3 GetWallPosition(int side, int index) {
            ArrayBackedPlayerList<WallPlayer> wall = null;
		
            if (side == BlindSide) {
                wall = BlindSideWall;
            }
            else {
                wall = OpenSideWall;
            }

            Vector3 pos = Vector3.zero;

            if (index < 0 && wall.Count > 0) {
                pos = wall[0].WallTarget;
            }
            else if (index < 0 && wall.Count <= 0) {
                pos = Ball.Position;
            }
            else if (index >= wall.Count) {
                pos = wall[wall.Count-1].WallTarget;
            }
            else {
                pos = wall[index].WallTarget;
            }

            //if the position is directly over a goal post, alter it so the player doesn'tclip through
            AdjustTargetAroundGoalPosts(ref pos, pos);

            return pos;
        }
        #endregion

        #region Marking
        public bool HasMark(Player marker) {
            // True when a marking entry exists for this marker.
            return Team.Defense.GetMarkingInfo(marker) != null;
        }

        /// <summary>
        /// Linear search by reference; the first mark for the marker wins and null means the player
        /// has no mark.
        /// </summary>
        public MarkingInfo GetMarkingInfo(Player marker) {
            for (int i = 0; i < Marks.Count; i++) {
                if (ReferenceEquals(Marks[i].Marker,  marker)) {
                    return Marks[i];
                }
            }

            return null;
        }

        public Player GetMarkee(Player marker) {
            for (int i = 0; i < Marks.Count; i++) {
                if (ReferenceEquals(Marks[i].Marker,  marker)) {
                    return Marks[i].Markee;
                }
            }

            return null;
        }
        #endregion

        #region Chasers
        /// <summary>
        /// An existing chaser keeps its old weight. When the list passes three, the lowest-weighted
        /// chaser is dropped, which can be the one just added: with weights 0.8, 0.6 and 0.5,
        /// adding 0.3 leaves the list unchanged.
        /// </summary>
        public void AddChaser(Player player, float weight) {
            bool playerAlreadyAChaser = false;
            for(int i = 0; i < Chasers.Count; ++i) {
                if(ReferenceEquals(Chasers[i].Player, player)) {
                    playerAlreadyAChaser = true;
                    break;
                }
            }
            
            //Try to add the player
            if (!playerAlreadyAChaser) {
                Chasers.Add(new ChasePlayer(player, weight));
            }
            
            //Remove any chasers that put us over the limit, starting with the lowest weighted one
            if (Chasers.Count > MaxNumChasers) {
                ChasePlayer minWeightedChaser = GetMinChaser();
                Chasers.Remove(minWeightedChaser);
            }
        }

        /// <summary>
        /// The scan restarts after each removal because RemoveAt shifts later entries and would
        /// otherwise skip one.
        /// </summary>
        public void RemoveChaser(Player player) {
            bool done = false;
            
            //clear out any chasers of this player.  this also avoids any clipping concerns if a player was accidentally added multiple times
            while (!done) {
                done = true;
                for(int i = 0; i < Chasers.Count; ++i) {
                    if(ReferenceEquals(Chasers[i].Player, player)) {
                        Chasers.RemoveAt(i);
                        done = false; //there might be multiple copies in here, so we could have missed one
                        break; //modified during enumeration, leave this loop
                    }
                }
            }
        }

        public bool IsAChaser(Player player) {
            for(int i = 0; i < Chasers.Count; ++i) {
                if(ReferenceEquals(Chasers[i].Player, player)) {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns 0 until the list is full, so while a slot is free any positive weight beats it.
        /// With weights 0.7, 0.4 and 0.9 it returns 0.4.
        /// </summary>
        public float GetMinChaserWeight() {
            //only consider it when the list is full...we always want to make sure we have some chasers
            if(Chasers.Count < MaxNumChasers) {
                return 0.0f;
            }
            
            float minWeight = float.MaxValue;
            for (int i = 0; i < Chasers.Count; i++) {
                if (Chasers[i].Weight < minWeight) {
                    minWeight = Chasers[i].Weight;
                }
            }
            
            return minWeight;
        }

        /// <summary>
        /// Returns null for an empty list; on equal weights the earliest entry wins because the
        /// comparison is strict.
        /// </summary>
        public ChasePlayer GetMinChaser() {
            float minWeight = float.MaxValue;
            ChasePlayer minWeightedChaser = null;
            for (int i = 0; i < Chasers.Count; i++) {
                if (Chasers[i].Weight < minWeight) {
                    minWeight = Chasers[i].Weight;
                    minWeightedChaser = Chasers[i];
                }
            }
            
            return minWeightedChaser;
        }

        private void UpdateChaserWeights() {
            // Iterates backwards so removing an entry does not skip the next one; a chaser drops
            // out as soon as its fresh weight is below the difficulty threshold.
            for(int i = Chasers.Count-1; i >= 0; i--) {
                ChasePlayer chaser = Chasers[i];
                
                chaser.Weight = chaser.Player.DefensiveLogic.GetChaseWeight();
                    
                if(chaser.Weight < ChaseTunables.GetInstance().GetDifficultyTunables().MinChaseWeightToLeaveChasers) {
                    Chasers.Remove(chaser);
                }
            }
        }

        /// <summary>
        /// Searches the opposing passline by x distance only, skipping the excluded player,
        /// unavailable players, any player already marked by any mark, and the scrum half unless
        /// includeScrumHalf is true. With no candidate it returns null and sets distance to
        /// float.MaxValue.
        /// </summary>
        public Player GetClosestXUnmarkedOpposingPasslinePlayer(float xPos, Player excluded, bool includeScrumHalf, 
                                                                ref float distance) {
            float closestDist = float.MaxValue;
            
            Player closestPlayer = null;
            
            for(int i = 0; i < Team.OtherTeam.Passline.PasslineCount; ++i) {
                Player opponent = Team.OtherTeam.Passline.GetPasslinePlayer(i);
                //except the one noted, and only if they dont have the ball
                if(ReferenceEquals(opponent, excluded) || !opponent.IsAvailable ||
                   (opponent.CurrentRole == PlayerRole.ScrumHalf && !includeScrumHalf)) {
                    continue;
                }
                
                //make sure this player isn't already covered
                bool playerAlreadyMarked = false;    
                for(int j = 0; j < Marks.Count; ++j) {
                    if(ReferenceEquals(Marks[j].Markee, opponent)) {
                        playerAlreadyMarked = true;
                        break;
                    }
                }
                
                if(playerAlreadyMarked) {
                    continue;
                }
                
                float distFromXPos = Mathf.Abs(opponent.Position.x - xPos);
                if(distFromXPos < closestDist) {
                    closestDist = distFromXPos;
                    closestPlayer = opponent;
                }
            }
            
            distance = closestDist;
            
            return closestPlayer;
        }
        #endregion

        #region Wall&Guard
        /// <summary>
        /// Tunables come from the team's current tactic, with one set each for ruck, scrum and
        /// maul; every other referee state uses the open-play set.
        /// </summary>
        private TunablePosition[] GetOpenSideWallTunables() 
        {
            switch (Team.Referee.State) {
                case Referee.GameState.Ruck:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).RuckOpenSide;
            case Referee.GameState.Scrum:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).ScrumOpenSide;
            case Referee.GameState.Maul:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).MaulOpenSide;
            default:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).OpenPlayOpenSide;
            }
        }
        
        private TunablePosition[] GetBlindSideWallTunables() 
        {
            switch (Team.Referee.State) {
                case Referee.GameState.Ruck:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).RuckBlindSide;
            case Referee.GameState.Scrum:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).ScrumBlindSide;
            case Referee.GameState.Maul:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).MaulBlindSide;
            default:
                return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).OpenPlayBlindSide;
            }
        }
        
        /// <summary>
        /// side is compared with BlindSide, so UpdateGuardTargets gets the blind-side set for marks
        /// on the BlindSide side of the ball and the open-side set otherwise.
        /// </summary>
        private TunablePosition[] GetGuardTunables(int side) 
        {
            if (side == BlindSide) {
                switch (Team.Referee.State) {
                    case Referee.GameState.Ruck:
                        return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardRuckBlindSide;
                case Referee.GameState.Scrum:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardScrumBlindSide;
                case Referee.GameState.Maul:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardMaulBlindSide;
                default:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardOpenPlayBlindSide;          
                }
            }
            else {
                switch (Team.Referee.State) {
                    case Referee.GameState.Ruck:
                        return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardRuckOpenSide;
                case Referee.GameState.Scrum:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardScrumOpenSide;
                case Referee.GameState.Maul:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardMaulOpenSide;
                default:
                    return DefensiveTunables.GetInstance().GetTacticTunables(Team.DefenseTactic).GuardOpenPlayOpenSide;
                }
            }
        }

        //returns the slot the player wants to be in (does not factor in their availability)
        public int GetNearestWallSlot(Player player, ref int side) {
            // The wall is chosen by which side of the ball the player stands on; Unity's
            // Mathf.Sign returns 1 for 0, so a player level with the ball counts as the +1 side.
            // side is always written, even when the wall is empty and InvalidIndex is returned.
            Vector3 pos = player.Position;
            ArrayBackedPlayerList<WallPlayer> wall = null;
		
            float dirToBall = pos.x - Ball.Position.x;
            float direction = Mathf.Sign(dirToBall);
            if (direction == BlindSide) {
                side = BlindSide;
                wall = BlindSideWall;
            }
            else {
                side = OpenSide;
                wall = OpenSideWall;
            }
		
            int bestIndex = InvalidIndex;
            float bestDistSqrd = float.MaxValue;
            for (int i = 0; i < wall.Count; i++) {
			
                Vector3 wallPos = GetWallPosition(side, i);
                // Distance is measured in the XZ plane against goal-post-adjusted targets, so the
                // slot chosen is the one the player can actually reach.
                float distSqrd = pos.DistXZSqr(wallPos);
			
                if (distSqrd < bestDistSqrd) {
                    bestIndex = i;
                    bestDistSqrd = distSqrd;
                }
            }
		
            return bestIndex;
        }
        
        /// <summary>
        /// The raw x is base plus the tuned X times xMultiplier, plus the random offset and last
        /// update's avoidance; z is base plus the tuned Z in the team's direction of play. Both are
        /// clamped to the field before and after avoidance.
        /// </summary>
        private void UpdateWallPosition(WallPlayer wallPlayer, TunablePosition tunablePosition, Vector3 basePos, 
                                        float xMultiplier)
        {
            wallPlayer.ChooseVariance(tunablePosition.XRange, tunablePosition.ZRange);
            
            wallPlayer.WallTarget.x = basePos.x + (tunablePosition.X * xMultiplier) + wallPlayer.XVariance 
                                      + wallPlayer.XAvoidance;
            wallPlayer.WallTarget.x = Mathf.Clamp(wallPlayer.WallTarget.x, -FieldMaxX, 
                             FieldMaxX);
            
            wallPlayer.WallTarget.z = basePos.z + (tunablePosition.Z * Team.TargetDirection) + wallPlayer.ZVariance;
            wallPlayer.WallTarget.z = Mathf.Clamp(wallPlayer.WallTarget.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
            
            float xAvoidance = 0;
            float dist1 = 0;
            float dist2 = 0;
            // Only the first avoid point (lowest x) within WallPlayerXThreshold of the target is
            // handled, and the loop breaks after it. The first and last points use the field edges
            // as their outer neighbours.
            for (int i = 0; i < PositionsForWallToAvoid.Count; ++i) {
                if (Mathf.Abs(wallPlayer.WallTarget.x - PositionsForWallToAvoid[i].x) < 
                    DefensiveTunables.GetInstance().WallPlayerXThreshold) {
                    if (i == 0) {
                        dist1 = PositionsForWallToAvoid[i].x - -FieldMaxX;
                    }
                    else {
                        dist1 = PositionsForWallToAvoid[i].x - PositionsForWallToAvoid[i-1].x;
                    }
                    
                    if (i == PositionsForWallToAvoid.Count - 1) {
                        dist2 = FieldMaxX - PositionsForWallToAvoid[i].x;
                    }
                    else {
                        dist2 = PositionsForWallToAvoid[i+1].x - PositionsForWallToAvoid[i].x;
                    }
                    
                    float avoidancePoint = wallPlayer.WallTarget.x;
                    // The target moves to the side of the avoid point with more room. For example,
                    // avoid points at x -5 and 3 with a target at 4 and a clearance of 3: dist1 =
                    // 8 and dist2 = 28.82, so the target moves to 3 + 3 = 6, an xAvoidance of 2.
                    if (dist1 > dist2) {
                        // When the room is less than twice the clearance, the move is half the
                        // room, so the target never passes the midpoint to the next avoid point.
                        float distToMove = dist1 > 2 * DefensiveTunables.GetInstance().WallPlayerXClearance 
                                               ? DefensiveTunables.GetInstance().WallPlayerXClearance 
                                               : dist1*0.5f;
                        avoidancePoint = PositionsForWallToAvoid[i].x - distToMove;
                    }
                    else {
                        float distToMove = dist2 > 2 * DefensiveTunables.GetInstance().WallPlayerXClearance 
                                               ? DefensiveTunables.GetInstance().WallPlayerXClearance 
                                               : dist2*0.5f;
                        avoidancePoint = PositionsForWallToAvoid[i].x + distToMove;
                    }
                    
                    xAvoidance = avoidancePoint - wallPlayer.WallTarget.x;
                    break;
                }
            }
            
            wallPlayer.WallTarget.x += xAvoidance;
            wallPlayer.XAvoidance = xAvoidance;
            wallPlayer.WallTarget.x = Mathf.Clamp(wallPlayer.WallTarget.x, -FieldMaxX, 
                                                  FieldMaxX);
            
            wallPlayer.WallTarget.z = Mathf.Clamp(wallPlayer.WallTarget.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
            
            // The placed target becomes an avoid point too and the list is re-sorted, so later
            // wall players, including those in the other wall, keep clear of it.
            PositionsForWallToAvoid.Add(wallPlayer.WallTarget);
            PositionsForWallToAvoid.Sort((pos1, pos2) => pos1.x.CompareTo(pos2.x));
        }
        
        private void UpdateWallPositionsSingleSide(ArrayBackedPlayerList<WallPlayer> wall, TunablePosition[] tunablePositions, 
                                                   float xMultiplier, float scaleFactor)
        {
            // Slots beyond the tunable array reuse its last entry. Slots are updated in ascending
            // order, so slot i-1 already has this update's target when slot i reads it.
            for (int i = 0; i < wall.Count; ++i)
            {
                float tempMultiplier = xMultiplier;
                int index = i < tunablePositions.Length ? i : tunablePositions.Length - 1;
                
                // The first slot is placed off the ball, or off the dummy receiver if that player
                // is fooled. In a ruck or scrum the reference becomes the ruck or scrum position,
                // overriding the dummy; a ruck is also moved back by the offside offset against
                // the direction of play.
                Vector3 previousPos = Ball.Position;
                
                if (wall[i].Player.DefensiveLogic.IsFooledByDummyPass) {
                    previousPos = wall[i].Player.DefensiveLogic.DummyPlayer.Position;
                }
                
                if (Team.Referee.State == Referee.GameState.Ruck) {
                    float offsideOffset = RuckTunables.GetInstance().OffsideOffset;
                    previousPos = Ruck.GetInstance().RuckPosition;
                    previousPos.z += -Team.TargetDirection*offsideOffset;
                }
                else if (Team.Referee.State == Referee.GameState.Scrum) {
                    previousPos = Scrum.GetInstance().ScrumPosition;
                }
                
                // Each later slot chains off the previous slot's target with its spacing scaled by
                // the spread multiplier. With xMultiplier -1, spread 1.5 and a tuned X of 4, slot
                // 0 sits 4 units toward -x from the ball and slot 1 sits 6 units beyond slot 0.
                if (i > 0)
                {
                    tempMultiplier *= scaleFactor;
                    previousPos = wall[i-1].WallTarget;
                }
                
                UpdateWallPosition(wall[i], tunablePositions[index], previousPos, tempMultiplier);
            }
        }
        
        //try to space it a consistent distance between markers, and keep on the same level as the ball
        private void UpdateWallPositions() {
            // The side sign is passed as the x multiplier, so positive tuned X values extend each
            // wall toward its own touchline. The open wall is placed first, so the blind wall also
            // avoids the open wall's new targets.
            TunablePosition[] openTunables = GetOpenSideWallTunables();
            TunablePosition[] blindTunables = GetBlindSideWallTunables();
            
            PositionsForWallToAvoid.Clear();
            
            for (int i = 0; i < Marks.Count; i++)
            {
                PositionsForWallToAvoid.Add(Marks[i].GuardTarget);
            }
            
            PositionsForWallToAvoid.Add(Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).Position);
            PositionsForWallToAvoid.Sort((pos1, pos2) => pos1.x.CompareTo(pos2.x));
            
            UpdateWallPositionsSingleSide(OpenSideWall, openTunables, OpenSide, OpenSideSpreadMultiplier);
            UpdateWallPositionsSingleSide(BlindSideWall, blindTunables, BlindSide, BlindSideSpreadMultiplier);
        }
        #endregion

        #region Gaps
        /// <summary>
        /// Assumes the negative post has the smaller x. For posts at (-10, 0, 5) and (-2, 0, 9),
        /// SizeOfGap is 8, MidPointOfGapX is -6 and MidPointOfGapZ is 7.
        /// </summary>
        public struct Gap {
            public Vector3 NegativePost;
            public Vector3 PositivePost;
            public float SizeOfGap;
            public float MidPointOfGapX;
            public float MidPointOfGapZ;

            public Gap(Vector3 negativePost, Vector3 positivePost) {
                NegativePost = negativePost;
                PositivePost = positivePost;
                SizeOfGap = positivePost.x - negativePost.x;

                MidPointOfGapX = negativePost.x + SizeOfGap * 0.5f;
                MidPointOfGapZ = negativePost.z + (positivePost.z - negativePost.z) * 0.5f;
            }
        }

        /// <summary>
        /// Finds holes along x between this team's own players by sorting a copy of them by x. The
        /// list holds the left edge gap first, then the right edge gap, then the interior gaps from
        /// low x to high x; it is not sorted as a whole.
        /// </summary>
        private void UpdateGaps() {
            Gaps.Clear();

            for (int i = 0; i < playersCopy.Length; i++) {
                playersCopy[i] = Team.Players[i];
            }
            
            Array.Sort(playersCopy, (plyr1, plyr2) => plyr1.Position.x.CompareTo(plyr2.Position.x));

            // The left edge gap runs from -FieldMaxX to the first player in sorted order who is
            // not suspended.
            int i1 = 0;
            for (; i1 < playersCopy.Length; i1++) {
                if (!playersCopy[i1].IsSuspended) {
                    break;
                }
            }
            float gapSize = playersCopy[i1].Position.x - -FieldMaxX;
            if (gapSize > DefensiveTunables.GetInstance().GetDifficultyTunables(Team.IsHumanControlled).MinGapSize) {
                Gaps.Add(new Gap(new Vector3(-FieldMaxX, 0, playersCopy[i1].Position.z), 
                                 playersCopy[i1].Position));
            }

            // The right edge gap runs from the last player in sorted order to +FieldMaxX.
            gapSize = FieldMaxX - playersCopy[playersCopy.Length - 1].Position.x;
            
            if (gapSize > DefensiveTunables.GetInstance().GetDifficultyTunables(Team.IsHumanControlled).MinGapSize) {
                Gaps.Add(new Gap(playersCopy[playersCopy.Length - 1].Position, 
                                 new Vector3(FieldMaxX, 0, 
                                             playersCopy[playersCopy.Length - 1].Position.z)));
            }

            // Each interior gap joins a non-suspended player to the next non-suspended player in x
            // order. Every gap is kept only if strictly wider than MinGapSize for the team's human
            // or AI difficulty.
            for (int i = 0; i < playersCopy.Length - 1; i++) {
                if (playersCopy[i].IsSuspended) {
                    continue;
                }

                int j = i + 1;
                for (; j < playersCopy.Length - 1; j++) {
                    if (!playersCopy[j].IsSuspended) {
                        break;
                    }
                }

                gapSize = playersCopy[j].Position.x - playersCopy[i].Position.x;

                if (gapSize > DefensiveTunables.GetInstance().GetDifficultyTunables(Team.IsHumanControlled).MinGapSize) {
                    Gaps.Add(new Gap(playersCopy[i].Position, playersCopy[j].Position));
                }
            }
            
            
            // Clearing the scratch array stops it holding player references between updates.
            for (int i = 0; i < playersCopy.Length; i++) {
                playersCopy[i] = null;
            }
        }
        #endregion

        
        //are we supposed to stay behind an imaginary line where the ruck/scrum/maul is going to be formed?
        public bool IsInFormation() {
            // True during a ruck, scrum or maul, when players are expected to stay behind the line
            // where that phase is formed.
            return (Team.Referee.State == Referee.GameState.Ruck || Team.Referee.State == Referee.GameState.Scrum || 
                    Team.Referee.State == Referee.GameState.Maul);
        }

        #region Sanity Checks
        /// <summary>
        /// First pass, backwards so removals don't skip entries: drops marks with a null player or
        /// an unavailable marker. An unavailable markee alone does not remove the mark; the second
        /// pass deals with it.
        /// </summary>
        private void SanityCheckMarks() {
            //see if any of the markers are null, and if they are remove the tasks
            for (int i = Marks.Count - 1; i >= 0; i--) {
                if (ReferenceEquals(Marks[i].Marker, null) || ReferenceEquals(Marks[i].Markee, null)) {
                    RemoveMarkAt(i);
                }
                
                else if (!Marks[i].Marker.IsAvailable) {
                    RemoveMarkAt(i);
                }
            }

            //check to make sure all the markers are still assigned valid markees
            for (int i = 0; i < Marks.Count; i++) {
                //if the markee currently has the ball, just don't worry about leaving the role...there's nothing else to do
                if (Marks[i] != null && Marks[i].Markee != null && Marks[i].Markee.HasBall && Marks[i].Markee.IsAvailable) {
                    continue;
                }

                // Stays float.MaxValue when no unmarked candidate exists, so the comparison below
                // never switches in that case.
                float distFromXPos = float.MaxValue;
                
                // The scrum half becomes a candidate only outside a ruck, scrum or maul. A markee
                // just reassigned to an earlier mark counts as marked here, so two guards do not
                // switch onto the same attacker in one pass.
                Player otherMarkee = GetClosestXUnmarkedOpposingPasslinePlayer(Marks[i].Marker.Position.x, Marks[i].Markee, 
                                                                               !IsInFormation(), ref distFromXPos);
                
                // Distance is x only; the +100 penalties below make keeping an unavailable markee,
                // or a scrum half during a formation, far less attractive than switching.
                float distFromOldMarkee = Mathf.Abs(Marks[i].Marker.Position.x - Marks[i].Markee.Position.x);
                
                //make it harder to switch to a player who is at the back of the ruck/maul
                if(!Marks[i].Markee.IsAvailable) {
                    distFromOldMarkee += 100.00f;
                }
                else if(IsInFormation() && Marks[i].Markee.CurrentRole == PlayerRole.ScrumHalf) {
                    distFromOldMarkee += 100.00f;
                }
                
                // Hysteresis: switch only when the new attacker is closer by more than the
                // threshold. Marker at x 0, old markee at 6 and candidate at 1 with threshold 3: 1
                // < 6 - 3, so the mark switches.
                if (distFromXPos < distFromOldMarkee - DefensiveTunables.GetInstance().GuardSwitchMarkDistanceThreshold) 
                {
                    Marks[i].Markee = otherMarkee;
                }
            }
        }
        
        /// <summary>
        /// Drops unavailable players, restores each wall's x order, decides how many players each
        /// wall should have given the ball's distance from the centre, moves players across until
        /// the counts match, then sets the spread multipliers.
        /// </summary>
        private void SanityCheckWallLayout()
        {
            //make sure the wall players are still available.  if not, they should not be in there
            for (int i = BlindSideWall.Count - 1; i >= 0; i--) {
                if (!BlindSideWall[i].Player.IsAvailable) {
                    RemoveFromBlindSideWall(i);
                }
            }
            
            for (int i = OpenSideWall.Count - 1; i >= 0; i--) {
                if (!OpenSideWall[i].Player.IsAvailable) {
                    RemoveFromOpenSideWall(i);
                }
            }
            
            //check to see if any of the wall players are on the wrong side
            PreventWallPlayersCrossing();
            
            /*compute where there should be players on each side...*/
            int total = BlindSideWall.Count + OpenSideWall.Count;
            // desiredBlind + desiredOpen must equal total; otherwise the balancing loop below can
            // never finish.
            int desiredBlind = 0;
            int desiredOpen = 0;

            float ballX = Ball.Position.x;
            // Near the centre the wall is split evenly with any odd player on the open side, e.g.
            // 7 gives 3 blind and 4 open.
            if (Mathf.Abs(ballX) < DefensiveTunables.GetInstance().WallMiddleThreshold) {
                //its fairly close to the middle of the field, so even off the left or right side we should still see a lot of blockers
                if (total % 2 == 1) {
                    desiredBlind = total / 2;
                    desiredOpen = (total / 2) + 1;
                }
                else {
                    desiredBlind = (total / 2);
                    desiredOpen = (total / 2);
                }
            }
            else if (Mathf.Abs(ballX) < DefensiveTunables.GetInstance().WallFarThreshold) {
                //its a little more off the center, so the blind side should have a lot more blockers in case they decide to pass it back left
                desiredBlind = (int)(total * DefensiveTunables.GetInstance().WallMiddleBlindProportion);
                desiredOpen = total - desiredBlind;
            }
            else {
                //its completely against one sideline, so the blind side should have almost all of the blockers
                desiredBlind = (int)(total * DefensiveTunables.GetInstance().WallFarBlindProportion);
                desiredOpen = total - desiredBlind;
            }

            //extra checks to ensure at least 1 person is always on the blind side if there players and to converge to the center of the field
            if (desiredBlind == 0 && desiredOpen > 1
                                  && Mathf.Abs(ballX) <
                                  FieldMaxX - DefensiveTunables.GetInstance().WallNoBlindThreshold) {
                desiredBlind = 1;
                --desiredOpen;
            }
            
            /*move people over to get to the config we want */
            while (OpenSideWall.Count - desiredOpen != 0 || BlindSideWall.Count - desiredBlind != 0) {
                if (OpenSideWall.Count > desiredOpen) {
                    //move the closest player over
                    WallPlayer closestWallPlayer = GetClosestWallPlayerX(OpenSideWall, Ball.Position.x);
                    Player closestPlayer = closestWallPlayer.Player;
                    
                    RemoveFromWall(closestPlayer);
                    AddWallPlayer(closestPlayer, BlindSide, 0);
                }
                else if (BlindSideWall.Count > desiredBlind) {
                    //move the closest player over
                    WallPlayer closestWallPlayer = GetClosestWallPlayerX(BlindSideWall, Ball.Position.x);
                    Player closestPlayer = closestWallPlayer.Player;
                    
                    RemoveFromWall(closestPlayer);
                    AddWallPlayer(closestPlayer, OpenSide, 0);
                }
            }
            
            /*spacing changes are based on the number of players on the wall and how close the ball is to the middle of the field */
            float distMultOpen = Mathf.Abs(OpenSide * FieldMaxX 
                                           - Ball.Position.x) 
                                 * DefensiveTunables.GetInstance().WallDistMultiplier 
                                 / (OpenSideWall.Count > 0 ? OpenSideWall.Count : 1);
            OpenSideSpreadMultiplier = Mathf.Clamp(distMultOpen, DefensiveTunables.GetInstance().WallMinOffsetMultiplier, 
                                                   DefensiveTunables.GetInstance().WallMaxOffsetMultiplier);
            
            float distMultBlind = Mathf.Abs(BlindSide * FieldMaxX - Ball.Position.x)
                                  * DefensiveTunables.GetInstance().WallDistMultiplier 
                                  / (BlindSideWall.Count > 0 ? BlindSideWall.Count : 1);
            BlindSideSpreadMultiplier = Mathf.Clamp(distMultBlind, 
                                                    DefensiveTunables.GetInstance().WallMinOffsetMultiplier, 
                                                    DefensiveTunables.GetInstance().WallMaxOffsetMultiplier);
        }
        
        /// <summary>
        /// Reorders players within each wall by current x, ascending when the wall's side is +1 and
        /// descending otherwise, so slot 0 holds the player furthest toward the ball side. Only
        /// Player is reassigned in each slot; targets and offsets stay with the slot.
        /// </summary>
        private void PreventWallPlayersCrossing()
        {
            OpenSideWallCopy.Clear();
            BlindSideWallCopy.Clear();
            
            for (int i = 0; i < OpenSideWall.Count; ++i)
            {
                OpenSideWallCopy.Add(OpenSideWall[i].Player);
            }
            
            if (OpenSide > 0) {
                OpenSideWallCopy.SortPlayersByPositionAlongXAscending();
            }
            else {
                OpenSideWallCopy.SortPlayersByPositionAlongXDescending();
            }
            
            for (int i = 0; i < OpenSideWall.Count; ++i) {
                OpenSideWall[i].Player = OpenSideWallCopy[i].Player;
            }
            
        
            for (int i = 0; i < BlindSideWall.Count; ++i) {
                BlindSideWallCopy.Add(BlindSideWall[i].Player);
            }
            if (BlindSide > 0) {
                BlindSideWallCopy.SortPlayersByPositionAlongXAscending();
            }
            else {
                BlindSideWallCopy.SortPlayersByPositionAlongXDescending();
            }
            
            for (int i = 0; i < BlindSideWall.Count; ++i) {
                BlindSideWall[i].Player = BlindSideWallCopy[i].Player;
            }
        }
        #endregion
        
        
        #region Interceptors
        
        private void ChooseIdealInterceptor() {
            // No interceptor is chosen while the ball is held, no pass is in flight, or this team
            // is not defending.
            if (Ball.IsHeld || Ball.PassInfo == null || !Team.IsDefense) {
                IdealInterceptor = null;
                return;
            }
            
            //don't swtich people when there's another player already intercepting (otherwise, they may not get close enough to the ball and be the only intercept)
            if (IdealInterceptor != null && IdealInterceptor.PassCatchLogic.IsIntercepting) {
                return;
            }
            
            float maxInterceptChance = 0;
            Player chosenInterceptor = null;
            Vector3 bestInterceptPos = Vector3.zero;
            float interceptAnimTime = 0;
            float interceptTotalCatchTime = 0;
            
            //used to avoid considering wide players...they should take care of themselves balance better, and distracting them can hurt the attacking players coming up
            Player leftmostPlayer = null;
            Player rightmostPlayer = null;
            
            // Finds the two team players with the largest and smallest x, suspended players
            // included; they are treated as the widest defenders below.
            for (int i = 0; i < Team.NumPlayers; i++) {
                    if (leftmostPlayer == null || Team.Players[i].Position.x > leftmostPlayer.Position.x) {
                        leftmostPlayer = Team.Players[i];
                    }
                    
                    if (rightmostPlayer == null || Team.Players[i].Position.x < rightmostPlayer.Position.x) {
                        rightmostPlayer = Team.Players[i];
                    }
            }
            
            for (int i = 0; i < Team.NumPlayers; i++) {
                if (Team.Players[i].IsSuspended) {
                    continue;
                }
                
                Vector3 interceptPos = Vector3.zero;
                
                float interceptTime = 0;
                float totalCatchTime = 0;

                // Each available player reports an intercept weight along with the catch point and
                // timings; the highest strictly positive weight wins, and on equal weights the
                // earlier player in team order wins.
                float interceptChance = Team.Players[i].PassCatchLogic.GetInterceptPassWeight(ref interceptPos, ref interceptTime, 
                                                                                               ref totalCatchTime);
                
                if (interceptChance > maxInterceptChance) {
                
                    //don't switch to really wide winger defenders unless their chance is really good
                    if ((ReferenceEquals(Team.Players[i], leftmostPlayer) || ReferenceEquals(Team.Players[i], rightmostPlayer)) &&
                        interceptChance < PassTunables.GetInstance().GetDifficultyTunables().MinWeightForInterceptionIfWidestGuard) {
                        continue;
                    }
                    
                    maxInterceptChance = interceptChance;
                    chosenInterceptor = Team.Players[i];
                    bestInterceptPos = interceptPos;
                    interceptAnimTime = interceptTime;
                    interceptTotalCatchTime = totalCatchTime;
                }
            }
            
            // When no player scores above zero, the previous IdealInterceptor and its data are
            // left unchanged.
            if (maxInterceptChance > 0) {
                IdealInterceptor = chosenInterceptor;
                IdealInterceptPosition = bestInterceptPos;
                IdealInterceptAnimTime = interceptAnimTime;
                IdealInterceptTotalCatchTime = interceptTotalCatchTime;
            }
        }
        #endregion
        
        
        #region Utilities
        /// <summary>
        /// Compares wall target x, not the player's current position; returns null for an empty
        /// wall, and on equal distance the earlier slot wins.
        /// </summary>
        private WallPlayer GetClosestWallPlayerX(ArrayBackedPlayerList<WallPlayer> wallSide, float xValue)
        {
            WallPlayer closestPlayer = null;
            float minDist = float.MaxValue;
            
            for(int i = 0; i < wallSide.Count; ++i) {
                WallPlayer wallPlayer = wallSide[i];
                float curDist = Mathf.Abs(wallPlayer.WallTarget.x - xValue);
                
                if (curDist < minDist) {
                    minDist = curDist;
                    closestPlayer = wallPlayer;
                }
            }
            
            return closestPlayer;
        }
        #endregion
        
        
        #region Guard positioning
        private void UpdateGuardTargets() {
            //separated out so we can lineup the next guards properly
            for (int i = 0; i < Marks.Count; i++) {
                // Base positions come first so the marks can be sorted by them before any offsets
                // are applied.
                Marks[i].BasePosition = GetGuardTargetBase(Marks[i].Marker);
            }
            
            //sort the defenders by their base positions
            Marks.Sort((m, other) => m.BasePosition.x.CompareTo(other.BasePosition.x));
            
            // Index of the first mark at or right of the ball in the sorted list, or Count
            // when every mark is left of the ball.
            int wallSide = Marks.Count;
            
            //now determine which side is the open side and which is the closed side
            for(int i = 0; i < Marks.Count; ++i) {
                MarkingInfo mark = Marks[i];
                // For example, base x values -12, -4, 3 and 9 with the ball at 0 give wallSide 2.
                if(mark.BasePosition.x >= Ball.Position.x) {
                    wallSide = i;
                    break;
                }
            }
            
            /*next update the wall positions for the guards using the 'markee' they will be lining up on*/
            Vector3 lastGuardTargetPosition = Vector3.down;
            
            for (int i = 0; i < Marks.Count; i++) {
                MarkingInfo mark = Marks[i];
                
                // diff counts marks outward from the ball on each side. With the example above the
                // diffs are 1, 0, 0 and 1, so the mark nearest the ball on each side uses tunable
                // 0.
                int side = 0;
                int diff = -1;
                if (mark.BasePosition.x >= Ball.Position.x) //right side
                {
                    side = 1; //some hacky multipliers to reuse the tunable positions on both sides
                    diff = i - wallSide;
                }
                else {
                    side = -1;
                    diff = wallSide - i - 1;
                }
                
                Vector3 pos = mark.BasePosition;
                
                if(diff > InvalidIndex) {
                    //factor in behind the marker...first determine if we're on the left or right of this mark
                    TunablePosition[] tunables = GetGuardTunables(side);
                    // Marks further out than the tunable array get no offset or variance and stay
                    // on their base position.
                    if(diff < tunables.Length) {
                        var tunable = tunables[diff];
                        
                        // side (the mark's side of the ball) times OpenSide flips the tuned x
                        // offset so one tunable set serves both sides; z offsets follow the team's
                        // direction of play.
                        pos.x += tunable.X * side * OpenSide;
                        pos.z += tunable.Z * Team.TargetDirection;
                        
                        mark.ChooseVariance(tunable.XRange, tunable.ZRange);
                        
                        pos.x += mark.XVariance * side * OpenSide;
                        pos.z += mark.ZVariance * Team.TargetDirection;
                    }
                }
                
                //make sure the guards keep some space...careful about wall players bunching against them
                if (Team.Referee.State == Referee.GameState.OpenPlay && lastGuardTargetPosition != Vector3.down) {
                    float DistBetweenGuards = DefensiveTunables.GetInstance().MinDistanceBetweenGuards;
                
                    float distDiff = Mathf.Abs(pos.x - lastGuardTargetPosition.x);
                    if (distDiff < DistBetweenGuards) {
                        if (pos.x > lastGuardTargetPosition.x) {
                            pos.x += DistBetweenGuards + distDiff;
                        }
                        else {
                            pos.x -= DistBetweenGuards + distDiff;
                        }
                    }
                }
                
                // Clamped to the pitch and goal lines after all offsets so no guard target leaves
                // the field.
                pos.x = Mathf.Clamp(pos.x, -FieldMaxX, FieldMaxX);
                pos.z = Mathf.Clamp(pos.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
                
                mark.GuardTarget = pos;
                lastGuardTargetPosition = pos;
            }
        }

        /// <summary>
        /// Returns Vector3.zero when the player has no mark. Uses the guard's current position to
        /// decide which side of a goal post to move the target to.
        /// </summary>
        public Vector3 GetGuardTarget(Player guard) {
            MarkingInfo mark = GetMarkingInfo(guard);
            
            if (mark == null) 
            {
                return Vector3.zero;
            }

            Vector3 pos = mark.GuardTarget;

            //if the position is directly over a goal post, alter it so the player doesn'tclip through
            AdjustTargetAroundGoalPosts(ref pos, guard.Position);
            
            return pos;
        }
        
        //later other computations will adjust this base position
        private Vector3 GetGuardTargetBase(Player guard) {
            // Starts from the markee's predicted x; z is rebuilt from the defensive depth and the
            // current phase, and y is always 0.
            MarkingInfo mark = GetMarkingInfo(guard);
            
            if (mark == null) {
                return Vector3.zero;
            }

            Vector3 pos = mark.Markee.MovementLogic.PredictPosition(1.05f);
            Vector3 markeeYPos = new Vector3(pos.x, 0, 0);

            //for wingers, keep their position wide unless they're actively playing with them
            bool shouldWingerStayWide = guard.CurrentRole == PlayerRole.RightWing && OpenSide*Team.TargetDirection == 1 ||
                                        guard.CurrentRole == PlayerRole.LeftWing && OpenSide*Team.TargetDirection == -1;
            
            if (shouldWingerStayWide) {
                if (OpenSide > 0) {
                    //left side
                    float maxX = float.MinValue;
                    // Loops over original roles 1 to 15, so every squad role is checked once
                    // whatever its current role.
                    for (int i = 1; i <= 15; i++) {
                        Player player = Team.GetPlayerByOriginalRole((PlayerRole)i);
                        
                        //ignore self and suspended players
                        if (ReferenceEquals(player, guard) || player.IsSuspended) {
                            continue;
                        }
                        
                        if (player.Position.x > maxX) {
                            maxX = player.Position.x;
                        }
                    }
                    
                    //this winger should at least be wide of the position of the next defender
                    markeeYPos.x = Mathf.Clamp(markeeYPos.x, maxX + DefensiveTunables.GetInstance().WingerOutsideNextDefenderDist, 
                                               FieldMaxX);
                }
                else {
                    //right side
                    float minX = float.MaxValue;
                    for (int i = 1; i <= 15; i++) {
                        Player player = Team.GetPlayerByOriginalRole((PlayerRole)i);
                        
                        //ignore self and suspended players
                        if (ReferenceEquals(player, guard) || player.IsSuspended) {
                            continue;
                        }
                        
                        if (player.Position.x < minX) {
                            minX = player.Position.x;
                        }
                    }
                    
                    //this winger should at least be wide of the position of the next defender
                    markeeYPos.x = Mathf.Clamp(markeeYPos.x, 
                                               -FieldMaxX, 
                                               minX - DefensiveTunables.GetInstance().WingerOutsideNextDefenderDist);
                }
            }
            
            //consider depth of defense...if we're in a ruck, they should stay onside
            markeeYPos.z = DefensiveTunables.GetInstance().DefenseDefaultZOffset * Team.TargetDirection;
            
            float offsideOffset = RuckTunables.GetInstance().OffsideOffset;
            
            if (Team.Referee.State == Referee.GameState.Ruck) {
                markeeYPos.z += Ruck.GetInstance().RuckPosition.z + -Team.TargetDirection*offsideOffset;
            }
            else if (Team.Referee.State == Referee.GameState.Scrum) {
                markeeYPos.z += Scrum.GetInstance().ScrumPosition.z;
            }
            else if (Team.Referee.State == Referee.GameState.Maul) {
                markeeYPos.z += Maul.GetInstance().MaulPosition.z;
            }
            else {
                markeeYPos.z += Ball.Position.z;
            }
            
            //if they mark the outside center when the fullback has the ball, move them closer to that centerline so they are a better defender against the fullback catching the ball
            bool outsideCenterAgainstFullbackWithBall = Ball.IsHeld && 
                                                        Ball.HoldingPlayer.CurrentRole == PlayerRole.FullBack &&
                                                        Ball.Position.z*Team.TargetDirection > -28;
            if (outsideCenterAgainstFullbackWithBall) {
                float distX = markeeYPos.x - Ball.Position.x;
                const float DistMult = 0.5f;
                
                markeeYPos.x -= distX * DistMult;
            }
            
            //clamp to the field
            markeeYPos.x = Mathf.Clamp(markeeYPos.x, 
                                       -FieldMaxX, FieldMaxX);
            
            // This z bound is wider than the goal-line clamp that UpdateGuardTargets applies later
            // to the final target.
            markeeYPos.z = Mathf.Clamp(markeeYPos.z, -64.15f, 64.15f);
            
            return markeeYPos;
        }
        #endregion
        
        #region Static Utils
        /// <summary>
        /// Moves a target lying on a goal post to just outside the post's collider plus the player
        /// collider and its buffer, on the x side where position lies; z is left unchanged. The
        /// radius of post 0 is used for all posts.
        /// </summary>
        public static void AdjustTargetAroundGoalPosts(ref Vector3 target, Vector3 position) 
        {
            float goalPostColliderRadius = FieldConstants.Structures.GoalPostObstructions[0].Radius 
                                           + PathfindingTunables.GetInstance().PlayerColliderRadius 
                                           + PathfindingTunables.GetInstance().PlayerColliderRadiusBuffer;
            
            const int NumGoalPosts = 4;
            // Assumes GoalPostObstructions has at least four entries. Only the first post that
            // FlatEquals matches within the radius is handled; e.g. a post at x 2.8 with radius
            // 0.9 and position x 5 sends the target to x 3.7.
            for (int i = 0; i < NumGoalPosts; ++i) 
            {
                if (Extensions.FlatEquals(target, FieldConstants.Structures.GoalPostObstructions[i].Position, 
                                          goalPostColliderRadius)) 
                {
                    if (position.x > FieldConstants.Structures.GoalPostObstructions[i].Position.x) {
                        target.x = FieldConstants.Structures.GoalPostObstructions[i].Position.x + goalPostColliderRadius;
                    }
                    else {
                        target.x = FieldConstants.Structures.GoalPostObstructions[i].Position.x - goalPostColliderRadius;
                    }
			
                    break;
                }
            }
        }
        #endregion
    }
}
