/*
 * Decides whether a ball carrier can perform a special move and how strong the move would be.
 * SpecialMoveEvaluator scores weighted player attributes with a difficulty multiplier and a
 * field-position multiplier, and it caches that score. A score is only computed when
 * DoesMeetConditions passes: the carrier must face the goal and have a defender ahead, inside a
 * distance ring and near the line of movement, and this check also sets ToTheLeft.
 * DummyPassEvaluator also needs a short or long pass option on either side to be suitable enough,
 * and it sets ToTheLeft and FakeReceiver from the best option. Callers call InvalidateCache when
 * the situation changes, then read GetScore or the threshold helpers.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class DummyPassEvaluator : SpecialMoveEvaluator
    {
        public DummyPassEvaluator(Player player, SpecialMoveTunables.PerMoveTunables perMoveTunables) : base(player, perMoveTunables)
        {
        }

        /// <summary>
        /// Set by DoesMeetConditions to the option the dummy pass pretends to throw to; a later
        /// failed check leaves the previous value in place.
        /// </summary>
        public Player FakeReceiver { get; set; }

        public override void OnDestroy()
        {
            base.OnDestroy();
            FakeReceiver = null;
        }

        /// <summary>
        /// The base defender check runs first and sets ToTheLeft from the defender's side; when a
        /// pass option wins, ToTheLeft is overwritten with that pass side.
        /// </summary>
        protected override bool DoesMeetConditions()
        {
            bool meetsBaseConditions = base.DoesMeetConditions();
            if(meetsBaseConditions)
            {
                Player shortLeftOption = Player.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left);
                // A missing option scores -1000, so it cannot win the Mathf.Max below over any
                // suitability above that, and its passable flag is false.
                float leftShortSuit = shortLeftOption != null ? shortLeftOption.PassCatchLogic.GetSuitabilityAsPassOptionDummyPass() : -1000f;
                bool passableLeftShort = shortLeftOption != null && leftShortSuit >= SpecialMoveTunables.GetInstance().DummyPassMinSuitability;
            
                Player shortRightOption = Player.Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right);
                float rightShortSuit = shortRightOption != null ? shortRightOption.PassCatchLogic.GetSuitabilityAsPassOptionDummyPass() : -1000f;
                bool passableRightShort = shortRightOption != null && rightShortSuit >= SpecialMoveTunables.GetInstance().DummyPassMinSuitability;
            
                Player longLeftOption = Player.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left);
                float leftLongSuit = longLeftOption != null ? longLeftOption.PassCatchLogic.GetSuitabilityAsPassOptionDummyPass() : -1000f;
                bool passableLeftLong = longLeftOption != null && leftLongSuit >= SpecialMoveTunables.GetInstance().DummyPassMinSuitability;
            
                Player longRightOption = Player.Team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Right);
                float rightLongSuit = longRightOption != null ? longRightOption.PassCatchLogic.GetSuitabilityAsPassOptionDummyPass() : -1000f;
                bool passableRightLong = longRightOption != null && rightLongSuit >= SpecialMoveTunables.GetInstance().DummyPassMinSuitability;

                // Fails unless at least one option exists with suitability of at least
                // DummyPassMinSuitability.
                if(!passableLeftShort && !passableRightShort && !passableLeftLong && !passableRightLong)
                {
                    return false;
                }

                // Ties go in the order short left, short right, long left, long right. Example
                // with minimum 0.5: suitabilities 0.4, 0.7, missing and 0.7 give a best of 0.7.
                // The short right option matches first, so ToTheLeft is false and FakeReceiver is
                // that player.
                float bestSuit = Mathf.Max(leftShortSuit, rightShortSuit, leftLongSuit, rightLongSuit);

                if(bestSuit == leftShortSuit && passableLeftShort)
                {
                    ToTheLeft = true;
                    FakeReceiver = shortLeftOption;
                    return true;
                }
                else if(bestSuit == rightShortSuit && passableRightShort)
                {
                    ToTheLeft = false;
                    FakeReceiver = shortRightOption;
                    return true;
                }
                else if(bestSuit == leftLongSuit && passableLeftLong)
                {
                    ToTheLeft = true;
                    FakeReceiver = longLeftOption;
                    return true;
                }
                else if(bestSuit == rightLongSuit && passableRightLong)
                {
                    ToTheLeft = false;
                    FakeReceiver = longRightOption;
                    return true;
                }
            }
            return false;
        }
    }

    public class SpecialMoveEvaluator
    {
        private SpecialMoveTunables.PerMoveTunables tunables;
        protected Player Player { get; set; }
        /// <summary>
        /// Set by DoesMeetConditions, so it is only current after GetScore has recomputed the
        /// score.
        /// </summary>
        public bool ToTheLeft { get; set; }

        public SpecialMoveEvaluator(Player player, SpecialMoveTunables.PerMoveTunables perMoveTunables)
        {
            Player = player;
            tunables = perMoveTunables;
        }
        
        virtual public void OnDestroy()
        {
            Player = null;
            tunables = null;
        }

        /// <summary>
        /// Starts false, so GetScore returns the default ScoreCache of 0 until InvalidateCache has
        /// been called once.
        /// </summary>
        private bool CacheDirty { get; set; }
        private float ScoreCache { get; set;}

        public void InvalidateCache()
        {
            CacheDirty = true;
        }
        
        /// <summary>
        /// Recomputes only when the cache is dirty and stores 0 when conditions fail. Otherwise the
        /// seven weighted attributes are summed and scaled by the difficulty multiplier, then by
        /// one position multiplier: line break first, else central when the absolute x is within
        /// CentralXDistance, else wide. Example: a weighted sum of 50, difficulty 1.2 and central
        /// 1.5 give 90.
        /// </summary>
        public float GetScore()
        {
            if (!CacheDirty)
            {
                return ScoreCache;
            }

            if (!DoesMeetConditions())
            {
                ScoreCache = 0f;
                CacheDirty = false;
                return ScoreCache;
            }
            float agilityValue = Player.Attributes.Agility * tunables.AgilityWeight;
            float accelerationValue = Player.Attributes.AccelerationScore * tunables.AccelerationWeight;
            float healthValue = Player.Attributes.Health * tunables.HealthWeight;
            float strengthValue = Player.Attributes.Strength * tunables.StrengthWeight;
            float weightValue = Player.Attributes.NormalizedWeight * tunables.WeightWeight;
            float passingValue = Player.Attributes.RawPassing * tunables.PassingWeight;
            float handlingValue = Player.Attributes.RawHandling * tunables.HandlingWeight;
            float score = agilityValue + accelerationValue + healthValue + strengthValue + weightValue + passingValue + handlingValue;
            score *= tunables.GetDifficultyScoreMultiplier();
            bool isOnLineBreak = Player.SpecialMoveLogic.IsOnLineBreakForSpecialMove();
            if(isOnLineBreak)
            {
                score *= tunables.LineBreakMultiplier;
            }
            else if(Mathf.Abs(Player.Position.x) <= SpecialMoveTunables.GetInstance().CentralXDistance)
            {
                score *= tunables.CentralMultiplier;
            }
            else 
            {
                score *= tunables.WideMultiplier;
            }
            ScoreCache = score;
            CacheDirty = false;
            return ScoreCache;
    }
        /// <summary>
        /// Returns the score when it reaches ScoreThreshold and 0 otherwise; the comparison is
        /// inclusive, as in CanPerformSpecialMove.
        /// </summary>
        public float GetScoreIfCanPerformSpecialMove()
        {
            float score = GetScore();
            if (score >= tunables.ScoreThreshold)
            {
                return score;
            }
            return 0f;
        }
        public bool CanPerformSpecialMove()
        {
            float score = GetScore();
            if (score >= tunables.ScoreThreshold)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares Player.Forward with the goal axis (0, 0, TargetGoalDirection); Vector3.Angle
        /// gives 0 to 180 degrees.
        /// </summary>
        protected virtual bool DoesMeetConditions()
        {
            Vector3 forward = Player.Forward;
            Vector3 targetDirVector = new Vector3(0f, 0f, Player.TargetGoalDirection);
            if(Vector3.Angle(forward, targetDirVector) > SpecialMoveTunables.GetInstance().ForwardAngleLimitDegrees)
            {
                return false;
            }
            Vector3 playerPosition = Player.Position;
            Vector3 playerMoveVector = Player.MovementLogic.MoveVector;
            // Squared limits let distances be compared without a square root.
            float defenderMaxDistSqr = tunables.DefenderMaxDistance * tunables.DefenderMaxDistance;
            float defenderMinDistSqr = tunables.DefenderMinDistance * tunables.DefenderMinDistance;
            float threshold = tunables.DefenderAngleThreshold;
            for(int i = 0; i < Player.Team.OtherTeam.Players.Length; ++i)
            {
                Player opp = Player.Team.OtherTeam.Players[i];
                // Multiplying z by the goal direction turns "further towards the target goal" into
                // one comparison for either direction of play.
                if(opp.Position.z * Player.TargetGoalDirection > Player.Position.z * Player.TargetGoalDirection)
                {
                    float distSqr = Player.Position.DistXZSqr(opp.Position);
                    // A defender counts only inside the XZ-plane ring from DefenderMinDistance to
                    // DefenderMaxDistance, both ends included.
                    if(distSqr <= defenderMaxDistSqr && distSqr >= defenderMinDistSqr)
                    {
                        Vector3 playerToOppDir = opp.Position - playerPosition;
                        float moveVectorToOppAngle = Vector3.Angle(playerMoveVector, playerToOppDir);
                        float playerDirToOppAngle = Vector3.Angle(targetDirVector, playerToOppDir);
                        // The defender must lie within DefenderAngleThreshold of the movement
                        // direction and within the forward limit of the goal axis. The first
                        // opponent in array order that passes decides the result.
                        if(moveVectorToOppAngle < threshold && playerDirToOppAngle < SpecialMoveTunables.GetInstance().ForwardAngleLimitDegrees)
                        {
                            // Example: TargetGoalDirection +1 with the defender 2 units towards
                            // negative x gives different signs, so ToTheLeft is false. Mathf.Sign
                            // returns 1 for 0, so a defender straight ahead counts as positive x.
                            if(Mathf.Sign(Player.TargetGoalDirection) == Mathf.Sign(playerToOppDir.x))
                            {
                                ToTheLeft = true;
                            }
                            else
                            {
                                ToTheLeft = false;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
