/*
 * Holds every pass setting on one Unity component, grouped into nested serializable classes so
 * Unity can save them inside it. These cover per-difficulty offload, threat and interception
 * weights, per-formation directional bonuses, suitability scores, pass length and speed settings
 * per pass kind and formation, catch placement, pass desire, line-break tests and interception
 * chances. Field initializers are defaults that saved component values replace. GetInstance
 * reaches the shared copy through TunablesManager, and two lookup methods pick a nested set at run
 * time: GetDifficultyTunables by the game's current difficulty, and GetTunablePassSpeed by
 * formation, passer role and pass kind.
 */
using System;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
    public class PassTunables : MonoBehaviour
    {
        /// <summary>
        /// There is one set per difficulty (Easy, Medium, Hard below), and GetDifficultyTunables
        /// picks which one callers get. It is a class, so callers receive the stored instance, and
        /// any change made through it alters this component's values.
        /// </summary>
        [Serializable]
        public class DifficultyPassTunables
        {
            public float OffloadMinSuitabilityThreshold = 0.0f;

            /// <summary>
            /// Threat tests use an angle (90 degrees), a look-ahead time (0.15) and three
            /// distances, of which the in-front distance of 5 is the largest by default.
            /// </summary>
            public float ThreatForwardAngleThreshold = 90f;
            public float ThreatPredictionTime = 0.15f;
            public float ThreatInFrontDistanceThreshold = 5f;
            public float ThreatLateralThreshold = 3f;
            public float ThreatGeneralThreshold = 4f;

            /// <summary>
            /// These mirror WeightingDesireToPassMultiplier and WeightingSuitabilityMultiplier on
            /// the outer class and share their default of 1, just as OffloadPassWeightingThreshold
            /// mirrors PassWeightingThreshold at 20. Each pair is two separate fields.
            /// </summary>
            public float WeightingOffloadDesireToPassMultiplier = 1.0f;
            public float WeightingOffloadSuitabilityMultiplier = 1.0f;

            public float OffloadPassWeightingThreshold = 20;

            public float ChisteraChanceModifier = 0.5f;

            /// <summary>
            /// Interception has a base weight, a 45 degree angle threshold and a distance threshold
            /// of 2, each with its own bonus and penalty rate. The angle penalty (1.7) is larger
            /// than its bonus (1.3), while the distance bonus (4) is larger than its penalty (2).
            /// </summary>
            public float InterceptionBaseWeight = 5f;
            public float InterceptionAngleThreshold = 45f;
            public float InterceptionAngleBonusPerDegree = 1.3f;
            public float InterceptionAnglePenaltyPerDegree = 1.7f;
            public float InterceptionDistanceMatchThreshold = 2f;
            public float InterceptionDistanceBonusPerMetre = 4f;
            public float InterceptionDistancePenaltyPerMetre = 2f;
            public float MinWeightForInterceptionIfWidestGuard = 10f;
        }

        /// <summary>
        /// There is one set per formation or pass kind below. The four bonus fields have no
        /// initializer, so they are 0 until a saved value is set, which leaves only the 30 degree
        /// and 3 thresholds with non-zero defaults.
        /// </summary>
        [Serializable]
        public class DirectionalPassTunables
        {
            public float AngleThreshold = 30f;
            public float DistanceThreshold = 3f;

            public float FirstPasslineAngleBonus;
            public float FirstPasslineDistanceBonus;

            public float SupportAngleBonus;
            public float SupportDistanceBonus;
        }

        /// <summary>
        /// Penalties are stored as negative numbers and bonuses as positive ones, so the sign
        /// carries the effect. StandardSuitability and DummyPassSuitability each hold their own
        /// instance.
        /// </summary>
        [Serializable]
        public class SuitabilityTunables
        {
            public float BehindPenalty = -1f;
            public float BehindThreshold = 5f;
            public float BehindThresholdPenalty = -1.5f;
            public float WrongSidePenalty = -10f;
            public float ThreatenedPenalty = -10f;
            public float SizeOfGapBonus = 1f;
            public float XDistToGapPenalty = -0.2f;
            public float ZDistToGapPenalty = -0.2f;
            public float PasslineOffsetPenalty = -3f;
            public float DirectionBonus = 20f;
            public float WrongDirectionPenalty = -10f;
            public float ForwardPassPenalty = -30f;
            public float SupportLineOffsetPenalty = -5f;

            /// <summary>
            /// The two total-distance limits, 10 for offloads and 20 for open play, share a single
            /// penalty of -10.
            /// </summary>
            public float RunningBackwardsPenalty = -10f;
            public float RunningBackwardsAngleThreshold = 140f;
            public float TotalDistanceOffloadThreshold = 10f;
            public float TotalDistanceOpenPlayThreshold = 20f;
            public float TotalDistancePenalty = -10f;
        }

        /// <summary>
        /// Holds a speed range, a length cap and three term fields, and no formula in this class
        /// uses them. PassSpeed and the three scrum-half sets share identical defaults, as do
        /// OffloadSpeed and ChisteraSpeed.
        /// </summary>
        [Serializable]
        public class TunablePassSpeed
        {
            public float MaxSpeed;
            public float MaxLength;
            public float MinSpeed;
            public float XSquaredTerm;
            public float XTerm;
            public float Constant;
        }

        //Pass Tunables
        public DifficultyPassTunables Easy;
        public DifficultyPassTunables Medium;
        public DifficultyPassTunables Hard;

        /// <summary>
        /// The field has no initializer, so it is 0 until a saved value is set.
        /// OffloadForwardThreshold and PassForwardFastThreshold are separate fields with their own
        /// defaults.
        /// </summary>
        [Tooltip("The base amount forward that we allow a pass to go")]
        public float PassForwardThreshold;
        /// <summary>
        /// One directional set exists per context. All of them reuse the same class, so each starts
        /// from the class defaults unless a saved value differs.
        /// </summary>
        public DirectionalPassTunables DirectionalPassOpenPlay;
        public DirectionalPassTunables DirectionalPassRuck;
        public DirectionalPassTunables DirectionalPassScrum;
        public DirectionalPassTunables DirectionalPassMaul;
        public DirectionalPassTunables DirectionalPassOffload;
        public DirectionalPassTunables DirectionalPassChistera;
        public SuitabilityTunables StandardSuitability;
        public SuitabilityTunables DummyPassSuitability;
        /// <summary>
        /// MinSuitabilityThreshold and both min-rating interception chances have no initializer and
        /// start at 0, while the max-rating chances further down default to 30.
        /// </summary>
        public float MinSuitabilityThreshold;
        public float ChanceForInterceptionAtMinAgility;
        public float ChanceForInterceptionAtMinHandling;
        /// <summary>
        /// Each 'to nobody' case has its own 2D offset and speed. Passes and offloads share (5,
        /// -0.8) and 10, while the chistera offset defaults to (1, -5).
        /// </summary>
        public Vector2 PassToNobodyOffset = new Vector2(5.0f, -0.8f);
        public float PassToNobodySpeed = 10.0f;
        public Vector2 OffloadToNobodyOffset = new Vector2(5.0f, -0.8f);
        public float OffloadToNobodySpeed = 10.0f;
        public Vector2 ChisteraToNobodyOffset = new Vector2(1.0f, -5.0f);
        public float ChisteraToNobodySpeed = 10.0f;

        // TUNABLE PASS LENGTH STUFFZ

        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MinPassInAirTime = 0.48f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MaxPassInAirTime = 2.25f;

        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MinOffloadInAirTime = 0.48f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MaxOffloadInAirTime = 2.25f;

        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MinChisteraInAirTime = 0.48f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MaxChisteraInAirTime = 2.25f;

        [Tooltip("The amount forward that we allow an offload pass to go")]
        public float OffloadForwardThreshold = -0.5f;

        [Tooltip("The normalized speed of the passer at which we start scaling the amount we allow a forward pass to go")]
        public float PassForwardSpeedCutoff = 0.7f;
        [Tooltip("The amount forward that we allow a pass to go when the passer is moving at his max speed (1.0 when normalized)")]
        public float PassForwardFastThreshold = 1.5f;

        public Vector3 PassRotation = new Vector3(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// By default the short and long ranges meet at 13 with no gap, and the chistera range
        /// equals the short one, 5 to 13. The coop ranges repeat the same numbers in separate
        /// fields.
        /// </summary>
        public float PassShortRadiusMin = 5.0f;
        public float PassShortRadiusMax = 13.0f;
        public float PassLongRadiusMin = 13f;
        public float PassLongRadiusMax = 20.0f;
        public float PassChisteraRadiusMin = 5f;
        public float PassChisteraRadiusMax = 13f;

        /// <summary>
        /// The defaults order these as 110 degrees for a chistera and 150 for an override, and the
        /// override also carries a distance limit of 7.
        /// </summary>
        public float PassChisteraMinAngle = 110.0f;
        public float PassChisteraMinAngleForOverride = 150.0f;
        public float PassChisteraMaxDistanceForOverride = 7.0f;

        public float PassShortCoopRadiusMin = 5.0f;
        public float PassShortCoopRadiusMax = 13.0f;
        public float PassLongCoopRadiusMin = 13f;
        public float PassLongCoopRadiusMax = 20.0f;

        /// <summary>
        /// Each pass kind gets four length points: Min, First, Second and Max. In every group the
        /// first three share the same defaults and only Max differs. Each field starts from its own
        /// new instance, so tuning one point leaves the others alone. Every default angular
        /// velocity has a zero z component.
        /// </summary>
        public TunablePassLength MinPassLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(1.5f, 12.0f, 0.0f), MaxAngularVelocity = new Vector3(1.7f, 14.0f, 0.0f) };
        public TunablePassLength FirstPassThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(1.5f, 12.0f, 0.0f), MaxAngularVelocity = new Vector3(1.7f, 14.0f, 0.0f) };
        public TunablePassLength SecondPassThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(1.5f, 12.0f, 0.0f), MaxAngularVelocity = new Vector3(1.7f, 14.0f, 0.0f) };
        public TunablePassLength MaxPassLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 11.0f, MaxSpeed = 12.0f, MinAngularVelocity = new Vector3(2.2f, 16.0f, 0.0f), MaxAngularVelocity = new Vector3(2.4f, 18.0f, 0.0f) };
        
        /// <summary>
        /// The offload and chistera groups share identical defaults and use lower angular
        /// velocities than open-play passes, for example (0.4, 3, 0) against (1.5, 12, 0) at the
        /// minimum.
        /// </summary>
        public TunablePassLength MinOffloadLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength FirstOffloadThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength SecondOffloadThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength MaxOffloadLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 11.0f, MaxSpeed = 12.0f, MinAngularVelocity = new Vector3(0.8f, 5.0f, 0.0f), MaxAngularVelocity = new Vector3(1.1f, 6.0f, 0.0f) };
        
        public TunablePassLength MinChisteraLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength FirstChisteraThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength SecondChisteraThresholdLength = new TunablePassLength() { Length = 5.0f, MinSpeed = 8.0f, MaxSpeed = 9.5f, MinAngularVelocity = new Vector3(0.4f, 3.0f, 0.0f), MaxAngularVelocity = new Vector3(0.6f, 4.0f, 0.0f) };
        public TunablePassLength MaxChisteraLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 11.0f, MaxSpeed = 12.0f, MinAngularVelocity = new Vector3(0.8f, 5.0f, 0.0f), MaxAngularVelocity = new Vector3(1.1f, 6.0f, 0.0f) };

        /// <summary>
        /// The ruck, scrum and maul scrum-half groups share identical defaults. They start at
        /// length 7 rather than 5 and reach speeds of 18 to 20 at length 15.
        /// </summary>
        public TunablePassLength RuckSHMinPassLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength RuckSHFirstThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength RuckSHSecondThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength RuckSHMaxPassLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 18.0f, MaxSpeed = 20.0f, MinAngularVelocity = new Vector3(3.5f, 18.0f, 0.0f), MaxAngularVelocity = new Vector3(4.0f, 20.0f, 0.0f) };
        
        public TunablePassLength ScrumSHMinPassLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength ScrumSHFirstThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength ScrumSHSecondThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength ScrumSHMaxPassLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 18.0f, MaxSpeed = 20.0f, MinAngularVelocity = new Vector3(3.5f, 18.0f, 0.0f), MaxAngularVelocity = new Vector3(4.0f, 20.0f, 0.0f) };

        public TunablePassLength MaulSHMinPassLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength MaulSHFirstThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength MaulSHSecondThresholdLength = new TunablePassLength() { Length = 7.0f, MinSpeed = 9.0f, MaxSpeed = 10.5f, MinAngularVelocity = new Vector3(2.0f, 13.0f, 0.0f), MaxAngularVelocity = new Vector3(2.5f, 15.0f, 0.0f) };
        public TunablePassLength MaulSHMaxPassLength = new TunablePassLength() { Length = 15.0f, MinSpeed = 18.0f, MaxSpeed = 20.0f, MinAngularVelocity = new Vector3(3.5f, 18.0f, 0.0f), MaxAngularVelocity = new Vector3(4.0f, 20.0f, 0.0f) };
        
        /// <summary>
        /// The defaults set MaxLength equal to MaxSpeed at 25 and MinSpeed to 3.
        /// </summary>
        public TunablePassSpeed PassSpeed = new TunablePassSpeed(){
            MaxSpeed = 25.0f,
            MaxLength = 25.0f,
            MinSpeed = 3.0f,
            XSquaredTerm = -0.0144f,
            XTerm = 0.5498f,
            Constant = 6.6074f
            };

        /// <summary>
        /// The offload and chistera sets share a MaxLength of 8 and a MaxSpeed of 11. Unlike
        /// PassSpeed, their squared term is positive and their linear term negative.
        /// </summary>
        public TunablePassSpeed OffloadSpeed = new TunablePassSpeed(){
            MaxSpeed = 11.0f,
            MaxLength = 8.0f,
            MinSpeed = 3.5f,
            XSquaredTerm = 0.125f,
            XTerm = -0.0288f,
            Constant = 3.5096f
            };

        public TunablePassSpeed ChisteraSpeed = new TunablePassSpeed(){
            MaxSpeed = 11.0f,
            MaxLength = 8.0f,
            MinSpeed = 3.5f,
            XSquaredTerm = 0.125f,
            XTerm = -0.0288f,
            Constant = 3.5096f
            };

        /// <summary>
        /// These three scrum-half sets copy PassSpeed's defaults but are separate instances, so
        /// each formation can be tuned on its own.
        /// </summary>
        public TunablePassSpeed RuckSHPassSpeed = new TunablePassSpeed(){
            MaxSpeed = 25.0f,
            MaxLength = 25.0f,
            MinSpeed = 3.0f,
            XSquaredTerm = -0.0144f,
            XTerm = 0.5498f,
            Constant = 6.6074f
            };

        public TunablePassSpeed MaulSHPassSpeed = new TunablePassSpeed(){
            MaxSpeed = 25.0f,
            MaxLength = 25.0f,
            MinSpeed = 3.0f,
            XSquaredTerm = -0.0144f,
            XTerm = 0.5498f,
            Constant = 6.6074f
            };

        public TunablePassSpeed ScrumSHPassSpeed = new TunablePassSpeed(){
            MaxSpeed = 25.0f,
            MaxLength = 25.0f,
            MinSpeed = 3.0f,
            XSquaredTerm = -0.0144f,
            XTerm = 0.5498f,
            Constant = 6.6074f
            };

        [Tooltip("The minimum distance behind the ball's current Z value that we will consider as the ideal pass target")]
        public float IdealCatchPositionMinZDist = 1.0f;
        [Tooltip("The maximum distance behind the ball's current Z value that we will consider as the ideal pass target")]
        public float IdealCatchPositionMaxZDist = 6.0f;
        [Tooltip("The angle from 'flat' that we will consider as the ideal pass target, assuming it is between the min and the max Z distance mentioned above")]
        public float IdealCatchPositionAngleDegrees = 20.0f;

        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float OpenPlayPassLengthCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float OpenPlayPassSpeedCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float RuckSHPassLengthCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float RuckSHPassSpeedCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float ScrumSHPassLengthCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float ScrumSHPassSpeedCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MaulSHPassLengthCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float MaulSHPassSpeedCap = 25.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float OffloadPassLengthCap = 20.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float OffloadPassSpeedCap = 20.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float ChisteraPassLengthCap = 20.0f;
        [Tooltip("(ALMOST) UNUSED - DO NOT TUNE")]
        public float ChisteraPassSpeedCap = 20.0f;

        [Tooltip("UNUSED - DO NOT TUNE")]
        public float MinPassAngleForMultiplier = 90.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float MinPassAngleMultiplier = 1.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float IdealPassAngleMin = 100.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float IdealPassAngleMax = 155.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float IdealPassAngleMultiplier = 1.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float MaxPassAngleForMultiplier = 180.0f;
        [Tooltip("UNUSED - DO NOT TUNE")]
        public float MaxPassAngleMultiplier = 0.922f;

        /// <summary>
        /// The extra prediction times are separate fields from the base time of 1.0, and the maul
        /// value also defaults to 1.0.
        /// </summary>
        public float ScrumHalfRunOntoBallPredictionTime = 1.0f;
        public float ScrumHalf135ExtraPredictionTime = 0.2f;
        public float ScrumHalfMaulExtraPredictionTime = 1.0f;

        /// <summary>
        /// Both back angles default to 150 but are separate fields, so changing one leaves the
        /// other unchanged.
        /// </summary>
        [Tooltip("Greater than this angle away from straight forward will be considered in the 'back' quadrant, and will go to (ideally) a support player")]
        public float DirectionalPassBackQuadrantAngle = 150f;

        [Tooltip("To be considered 'behind' the ballcarrier, a support player must be greater than this angle from straight forward.")]
        public float DirectionalPassMinimumBackAngle = 150f;

        public float CatchLinearAcceleration = 10.0f;
        public float CatchLinearAccelerationThreshold = 0.3f;

        public float ScrumHalfLongPassDistanceThreshold = 10.0f;
        public float ScrumHalfDivePassChance = 0.4f;

        public float AcceptableCatchWarpAngle = 30.0f;
        public float AcceptableCatchWarpDistance = 1.0f;

        [Tooltip("The effect on a player's desire to pass if he is threatened")]
        public float DesireThreatenedBonus = 5f;
        [Tooltip("The effect on a player's desire to pass for every metre he is past the gain line")]
        public float DesireBeyondGainLinePenalty = -1f;
        [Tooltip("The effect on a player's desire to pass for every metre he is before the gain line")]
        public float DesireBeforeGainlineBonus = 0.2f;
        [Tooltip("The effect on a player's desire to pass for every point of passing ability")]
        public float DesirePassingAbilityMultiplier = 0.04f;
        [Tooltip("The effect on a player's desire to pass for every degree he is away from running straight at the goal")]
        public float DesireDirectionToGoalLinePenaltyPerDegree = -0.1f;
        [Tooltip("The effect on a player's desire to pass if he is on a breakaway")]
        public float DesireBreakawayPenalty = -5f;
        [Tooltip("The effect on a player's desire to pass if he recently performed a successful special move")]
        public float DesireSuccessfulSpecialMoveEffect = -20f;

        [Tooltip("If the catcher's move vector and forward vector differ by more than this, he's just going to take the ball where he is rather than running onto it")]
        public float CatcherDirectionAngleThresholdDegrees = 80.0f;

        [Tooltip("The minimum distance that any opponent can be from a player to be considered on a breakaway as far as passing is concerned")]
        public float MinOpponentDistanceForLineBreak = 2.0f;
        [Tooltip("The amount of space in front of him a player must have in the corridor for a breakaway with no enemy in front")]
        public float MinOpponentDistanceInFrontForLineBreak = 8.0f;
        [Tooltip("The width of the corridor a player considers for a breakaway with no enemy in front")]
        public float CorridorSizeForLineBreak = 5.0f;
        [Tooltip("The angle in front of him a player considers for a breakaway with no enemy in front")]
        public float AngleInFrontForLineBreak = 45.0f;

        //Directional Pass Tunables
        public float DirectionalPassStickyTime = 0.2f;

        /// <summary>
        /// The colours are RGBA. Selection and confirmed share the same RGB and differ only in
        /// alpha, 0.52 against 0.7, and the grey default uses the same alpha as selection.
        /// </summary>
        public Color DirectionalPassSelectionColour = new Color (1.0f, 1.0f, 0.5429f, 0.52f);
        public Color DirectionalPassConfirmedColour = new Color (1.0f, 1.0f, 0.5429f, 0.7f);
        public Color DirectionalPassDefaultColour = new Color(0.5f, 0.5f, 0.5f, 0.52f);

        public float WeightingDesireToPassMultiplier = 1.0f;
        public float WeightingSuitabilityMultiplier = 1.0f;

        /// <summary>
        /// The double-miss threshold is higher than the single-miss one, 90 against 80, and both
        /// chances default to 0.5.
        /// </summary>
        public float DoubleMissPassAbilityThreshold = 90f;
        public float DoubleMissChance = 0.5f;
        public float MissPassAbilityThreshold = 80f;
        public float MissChance = 0.5f;

        public float PassWeightingThreshold = 20;

        /// <summary>
        /// Passing ability spans 40 to 100 by default. The poor-pass chances are set at 0.3 for the
        /// minimum ability and 0.05 for the maximum.
        /// </summary>
        public float MinPassingAbility = 40.0f;
        public float MaxPassingAbility = 100.0f;

        public float ChanceOfPoorPassAtMinPassingAbility = 0.3f;
        public float ChanceOfPoorPassAtMaxPassingAbility = 0.05f;

        /// <summary>
        /// The short and long hold thresholds are separate times, 0.35 and 1.0 by default.
        /// </summary>
        public float ShortPassHoldTriggerTimeThreshold = 0.35f;
        public float LongPassHoldTriggerTimeThreshold = 1.0f;

        public float QueuePassDistanceThreshold = 1.0f;

        /// <summary>
        /// Agility and handling each have a rating range of 40 to 90 and a chance of 30 at the
        /// maximum rating. The matching minimum-rating chances are declared higher up and start at
        /// 0.
        /// </summary>
        public float MinAgilityRatingForInterceptionChance = 40.0f;
        public float MaxAgilityRatingForInterceptionChance = 90.0f;

        public float ChanceForInterceptionAtMaxAgility = 30.0f;

        public float MinHandlingRatingForInterceptionChance = 40.0f;
        public float MaxHandlingRatingForInterceptionChance = 90.0f;

        public float ChanceForInterceptionAtMaxHandling = 30.0f;


        public static PassTunables GetInstance()
        {
            return TunablesManager.GetInstance().Pass;
        }

        /// <summary>
        /// The difficulty is read from GameManager on every call, so the returned set follows any
        /// change of difficulty. Any value other than the three named ones falls through the switch
        /// to the final return of Easy.
        /// </summary>
        public DifficultyPassTunables GetDifficultyTunables()
        {
            switch (GameManager.GetInstance().GetDifficulty())
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                    return Easy;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return Medium;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return Hard;
            }

            return Easy;
        }

        /// <summary>
        /// Picks a speed set by precedence. A scrum-half in a ruck, maul or scrum wins over the
        /// pass-kind flags, then chistera, then offload, then the open-play PassSpeed. For example,
        /// Ruck with isScrumHalf and isChistera both true returns RuckSHPassSpeed, while OpenPlay
        /// with isChistera and isOffload both true returns ChisteraSpeed.
        /// </summary>
        public TunablePassSpeed GetTunablePassSpeed(Gameplay.FormationType formationType, bool isScrumHalf, bool isChistera, bool isOffload)
        {
            // A scrum-half in OpenPlay, or in any formation the switch does not name, skips this
            // block and falls through to the flag checks below.
            if (formationType != Gameplay.FormationType.OpenPlay && isScrumHalf)
            {
                switch (formationType)
                {
                    case Gameplay.FormationType.Ruck:
                        return RuckSHPassSpeed;
                    case Gameplay.FormationType.Maul:
                        return MaulSHPassSpeed;
                    case Gameplay.FormationType.Scrum:
                        return ScrumSHPassSpeed;
                }
            }

            // This is checked before isOffload, so a pass flagged as both uses ChisteraSpeed.
            if (isChistera)
            {
                return ChisteraSpeed;
            }

            if (isOffload)
            {
                return OffloadSpeed;
            }

            // The stored instance is returned, not a copy, because TunablePassSpeed is a class.
            return PassSpeed;
        }
    }
}
