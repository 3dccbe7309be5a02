/*
 * Answers yes/no questions that the speech system asks before it plays referee and commentator
 * lines about stoppages, kicks, cards and match statistics. Most checks read the SpeechTriggerData
 * attached to the trigger and compare one field (stoppage type, stoppage reason, game state, card
 * type, kick type or kick positions), reporting false when the trigger carries no data. Others
 * ignore the trigger and read live ball and possession state, or per-team stat counts, through the
 * inherited audioHelpers, comparing ratios only once a minimum sample size is reached. Every
 * result is wrapped in a ConditionPair whose second element is true, and the negated checks flip
 * only the first element. Two repetition checks pass a time threshold and a table of trigger names
 * to the inherited HasContextBeenTriggeredWithinThreshold.
 */
using static PELRILOR.Rugby.Gameplay.Kicking;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using static PELRILOR.Rugby.Gameplay.Referee;
using static PELRILOR.Rugby.Gameplay.CardManager;

/// <summary>
/// Defines condition checks for Referee commentary
/// </summary>
namespace PELRILOR.Rugby.Audio
{
    /// <summary>
    /// The class keeps no state that changes after construction: its methods read the trigger's
    /// CustomData, the inherited audioHelpers, the AudioHelpers singleton or the constant tables
    /// below. The methods can therefore be called in any order, and they give the same answers for
    /// the same match state.
    /// </summary>
    public class RefereeConditions : CommonConditions
    {
        // Minimum number of seconds which must have passed since last time a certain speech was triggered, in order to retrigger that speech
        private const double touchTimeThreshold = 10.0;
        private const double colorOOBTimeThreshold = 5.0;
        /// <summary>
        /// Seconds given, together with lineoutRepetitionTable, to the inherited repetition check
        /// in LineoutRepetition.
        /// </summary>
        private const double lineoutThreshold = 1.0;
        /// <summary>
        /// Seconds given, together with cardRepetitionTable, to the inherited repetition check in
        /// CardRepetition.
        /// </summary>
        private const double cardRepetitionTime = 1.0;

        // List of speech triggers for touch kick repetition protection
        private string[] touchRep = new string[]
        {
            "M_INTO_TOUCH_GEN",
            "M_INTO_TOUCH_PUNT",
            "M_INTO_TOUCH_PUNT_OUTSIDE22",
            "M_INTO_TOUCH_PUNT_CLEARANCE",
        };

        // List of speech triggers for commentator out of bounds analysis
        private string[] colourOOB = new string[]
        {
            "C_STATS_KICK_TOUCH_GOOD",
            "C_STATS_KICK_TOUCH_BAD",
            "C_STATS_KICK_TOUCH_TURNING_AROUND",
            "C_STATS_KICK_TOUCH_TURN_WORSE",
            "C_LINEOUT_GOOD_ATTACKING",
            "C_LINEOUT_PRESSURE",
            "C_LINEOUT_CHANGED_HALVES",
        };

        // List of speech triggers for lineout analysis repetition protection
        private string[] lineoutRepetitionTable = new string[]
        {
            "C_STATS_LINEOUT_BAD",
            "C_STATS_LINEOUT_GOOD",
            "C_STATS_LINEOUT_EVEN",
            "C_LINEOUT_TURNOVER",
        };

        // List of speech triggers for card repetition protection
        private string[] cardRepetitionTable = new string[]
        {
            "M_PLAYER_CARDED_YELLOW",
            "M_YELLOW_ILLEGAL_RUCKING",
        };

        /// <summary>
        /// Only forwards the speech manager to CommonConditions, so the class needs no setup of its
        /// own before its conditions are used.
        /// </summary>
        public RefereeConditions(SpeechManager speechManager) : base(speechManager)
        {
        }

        /// <summary>
        /// Checks if the current stoppage is a scrum
        /// </summary>
        public ConditionPair IsRefScrum(SpeechContext context)
        {

            // Starts false so that a trigger with no CustomData reports "not a scrum" instead of
            // failing on the field read below; most data-driven checks here follow this same
            // null-guarded pattern.
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Compares the restart type, not the stoppage reason. A scrum reset after a
                // collapse is reported through AudioStoppageReason, and IsRefResetScrum matches
                // it.
                retVal = (retData.AudioStoppageType == AudioStoppageType.Scrum);
            }

            // The second element is the constant true here and in every other method of this
            // class, so anything that reads index 1 gets true whatever the first element is.
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is not a scrum
        /// </summary>
        public ConditionPair IsNotARefScrum(SpeechContext context)
        {
            // Reuses IsRefScrum and inverts only the first element. With no CustomData the inner
            // check gives false, so this check gives true.
            ConditionPair scrum = IsRefScrum(context);
            return new ConditionPair(!scrum[0], scrum[1]);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a forward pass
        /// </summary>
        public ConditionPair IsRefForwardPass(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Reads AudioStoppageReason (the cause of the stoppage), while IsRefScrum and
                // IsRefPenalty read AudioStoppageType (the restart). A single trigger can
                // therefore satisfy both a type check and a reason check.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.ForwardPass);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a knock on
        /// </summary>
        public ConditionPair IsRefKnockOn(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.KnockOn);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to the ball kicked out of bounds
        /// </summary>
        public ConditionPair IsRefOutOfBounds(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Matches the KickOOB reason only. IsStoppageOOB further down reads the separate
                // StoppageType field of the same data.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.KickOOB);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a touchdown
        /// </summary>
        public ConditionPair IsRefBallTouchDown(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.Touchdown);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsRef22DropOut(SpeechContext context)
        {
            // Returns false without reading the context, so this condition never holds.
            bool retVal = false;

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is a penalty
        /// </summary>
        public ConditionPair IsRefPenalty(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Type-based. IsGameStatePenalty reads the GameState field instead, so the two can
                // disagree for the same trigger.
                retVal = (retData.AudioStoppageType == AudioStoppageType.Penalty);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee's game state is a penalty 
        /// </summary>
        public ConditionPair IsGameStatePenalty(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // GameState is a field separate from AudioStoppageType and AudioStoppageReason, so
                // it is compared on its own.
                retVal = (retData.GameState == GameState.Penalty);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee's game state is a quick penalty 
        /// </summary>
        public ConditionPair IsGameStateQuickPenalty(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Matches QuickPenalty only. A trigger in the plain Penalty state returns false
                // here and true from IsGameStatePenalty.
                retVal = (retData.GameState == GameState.QuickPenalty);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee's game state is a freekick
        /// </summary>
        public ConditionPair IsGameStateFreekick(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Reads GameState.FreeKick from the trigger data. IsRefFreeKick, by contrast,
                // never reads the context.
                retVal = (retData.GameState == GameState.FreeKick);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the scrum is about to reset ('back 5') 
        /// </summary>
        public ConditionPair IsRefResetScrum(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // The reset is found from the ScrumCollapse stoppage reason, not from a scrum
                // stoppage type.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.ScrumCollapse);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is not a penalty
        /// </summary>
        public ConditionPair IsNotARefPenalty(SpeechContext context)
        {
            ConditionPair penalty = IsRefPenalty(context);
            // With no CustomData, IsRefPenalty yields false, so this check yields true.
            return new ConditionPair(!penalty[0], penalty[1]);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a dangerous tackle
        /// </summary>
        public ConditionPair IsRefDangerousTackle(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // DangerousTackle and HighTackle are separate reasons, so a high tackle does not
                // satisfy this check.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.DangerousTackle);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a high tackle
        /// </summary>
        public ConditionPair IsRefHighTackle(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.HighTackle);
            }
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a rucking infringement
        /// </summary>
        public ConditionPair IsRefIllegalRucking(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Any one of the three ruck reasons is enough, and the || short-circuits after the
                // first match. Each helper re-reads CustomData itself, but the outer null check
                // means they run only when data is present.
                retVal = (IsRefRuckHandling(context)[0] || IsRefRuckFoulPlay(context)[0] || IsRefRuckLeavingFeet(context)[0]);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a tackled player not releasing the ball
        /// </summary>
        public ConditionPair IsRefReleaseBall(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // NotReleasingBall and PreventingRelease are distinct reasons, so a trigger
                // matches at most one of this check and IsRefPreventRelease.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.NotReleasingBall);
            }
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a tackled player preventing the release
        /// </summary>
        public ConditionPair IsRefPreventRelease(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.PreventingRelease);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsRefKickGood(SpeechContext context)
        {
            // Constant false; the context is not read.
            bool retVal = false;

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsRefFreeKick(SpeechContext context)
        {
            // Constant false. The free-kick game state is matched by IsGameStateFreekick instead.
            bool retVal = false;
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to handling the ball in a ruck
        /// </summary>
        public ConditionPair IsRefRuckHandling(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Also one of the three alternatives combined by IsRefIllegalRucking.
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.HandlingBallInRuck);
            }
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a foul play with the ball in a ruck
        /// </summary>
        public ConditionPair IsRefRuckFoulPlay(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.FoulPlayInRuck);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to a player leaving their feet in a ruck
        /// </summary>
        public ConditionPair IsRefRuckLeavingFeet(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.LeavingFeetInRuck);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to an offside infringement
        /// </summary>
        public ConditionPair IsRefOffside(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.AudioStoppageReason == AudioStoppageReason.Offside);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsRefInScrumLong(SpeechContext context)
        {
            // Constant false; the context is not read.
            bool retVal = false;
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee has just thrown a yellow card
        /// </summary>
        public ConditionPair IsYellowCard(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Fully qualified enum comparison. A red card has a different CardType and fails
                // here, while passing IsRedCard.
                retVal = (retData.CardType == CardManager.CardType.Yellow);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee has just thrown a red card
        /// </summary>
        public ConditionPair IsRedCard(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.CardType == CardManager.CardType.Red);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsNotRefMark(SpeechContext context)
        {
            // Constant true; the context is not read.
            bool retVal = true;

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IntoTouchKick(SpeechContext context)
        {
            // Constant false; the context is not read.
            bool retVal = false;

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the ball has travelled towards the opponent's goal line between the kick and going out of bounds
        /// </summary>
        public ConditionPair IsGainInGround(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Multiplying z by TargetDirection turns both positions into distances measured
                // toward the target, so larger means further forward. Example with TargetDirection
                // -1: kicked at z 10 gives -10, out at z -15 gives 15, and -10 < 15 reports a
                // gain.
                retVal = (retData.BallKickedPosition.z * retData.TargetDirection < retData.OutOfBoundsPosition.z * retData.TargetDirection);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the ball went out of bounds level with the point where it was kicked
        /// </summary>
        public ConditionPair IsNotGainInGround(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Exact float equality, so it holds only when both z values are identical. This is
                // not the complement of IsGainInGround: a ball that goes out behind the kick point
                // gives false from both.
                retVal = (retData.BallKickedPosition.z == retData.OutOfBoundsPosition.z);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the touch kick is not a penalty kick
        /// </summary>
        public ConditionPair IsNotAKickTypePenalty(SpeechContext context)
        {
            bool retVal = false;
            // Reads the AudioHelpers singleton's referee rather than the trigger or the inherited
            // audioHelpers. The context is ignored, so no CustomData null check applies.
            retVal = !AudioHelpers.Instance.referee.BallKickedFromPenalty;

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the kicker kicked from outside the 22
        /// </summary>
        public ConditionPair KickerOutside22(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // A direction-adjusted z above -28 counts as outside the kicker's own 22. Example
                // with TargetDirection 1: kicked at z -30 gives false, and at -20 gives true. With
                // TargetDirection -1, z 30 becomes -30 and gives false.
                retVal = (retData.BallKickedPosition.z * retData.TargetDirection > -28.0f);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsRefNotOutOfBoundsEZ(SpeechContext context)
        {
            // Constant true; the context is not read.
            bool retVal = true;
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Condition not yet implemented; placeholder
        /// </summary>
        public ConditionPair IsBallInEZ(SpeechContext context)
        {
            // Constant false; the context is not read.
            bool retVal = false;

            return new ConditionPair(retVal, true);
        }

        public ConditionPair NotAKickDropGoalAttempt(SpeechContext context)
        {
            // Constant true, so this check never reports a drop-goal attempt.
            bool retVal = true;
            return new ConditionPair(retVal, true);
        }

        public ConditionPair LineoutRepetition(SpeechContext context)
        {
            // The inherited check gets the lineout threshold and table, and its boolean becomes
            // the first element unchanged.
            bool retVal = HasContextBeenTriggeredWithinThreshold(context, lineoutThreshold, lineoutRepetitionTable);
            return new ConditionPair(retVal, true);
        }
        public ConditionPair CardRepetition(SpeechContext context)
        {
            // Same pattern as LineoutRepetition, but with the card threshold and card table.
            bool retVal = HasContextBeenTriggeredWithinThreshold(context, cardRepetitionTime, cardRepetitionTable);
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsBallKickedPastHalf(SpeechContext context)
        {
            bool retVal = false;
            if (context.Trigger.CustomData != null)
            {
                // Direction-adjusted z changes sign at 0, so this needs a kick from the kicking
                // team's own half and an exit in the other half. Example with TargetDirection 1:
                // kicked at -15 and out at 5 gives true, while out at -2 gives false.
                retVal = ((context.Trigger.CustomData.BallKickedPosition.z * context.Trigger.CustomData.TargetDirection) < 0.0f
                    && (context.Trigger.CustomData.OutOfBoundsPosition.z * context.Trigger.CustomData.TargetDirection) > 0.0f);
            }
            return new ConditionPair(retVal, true);
        }
        
        public ConditionPair IsBallKickedPastHalfDeep(SpeechContext context)
        {
            bool retVal = false;
            if (context.Trigger.CustomData != null)
            {
                // Same half-crossing test as IsBallKickedPastHalf, but the exit must be more than
                // 20 past halfway. Example: kicked at -15 and out at 5 gives false, while out at
                // 25 gives true.
                retVal = ((context.Trigger.CustomData.BallKickedPosition.z * context.Trigger.CustomData.TargetDirection) < 0.0f
                    && (context.Trigger.CustomData.OutOfBoundsPosition.z * context.Trigger.CustomData.TargetDirection) > 20.0f);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsBallInOpponent22(SpeechContext context)
        {
            bool retVal = false;
            // Uses the live ball position and the possession team's direction rather than trigger
            // data, so no null check applies. The 28 boundary mirrors the -28 used by
            // KickerOutside22.
            retVal = ((audioHelpers.GetBallPosition.z *audioHelpers.referee.PossessionTeam.TargetDirection) > 28.0f);
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsBallOOBDeep(SpeechContext context)
        {
            bool retVal = false;
            if (context.Trigger.CustomData != null)
            {
                // Only the exit point matters here; the kick position is not compared. Example
                // with TargetDirection 1: out at 45 gives true, and at 40 exactly gives false.
                retVal = ((context.Trigger.CustomData.OutOfBoundsPosition.z * context.Trigger.CustomData.TargetDirection) > 40.0f);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair BallReleaseLineOut(SpeechContext context)
        {
            bool retVal = false;
            // The null test and the field read sit in one expression; && stops before the read
            // when CustomData is null, which gives false.
            retVal = (context.Trigger.CustomData != null && context.Trigger.CustomData.BounceReason == AudioBounceReason.Lineout);
            return new ConditionPair(retVal, true);
        }


        public ConditionPair LineOutsBad(SpeechContext context)
        {
            bool retVal = false;
            // The possession team is treated as attacking and its other team as defending; GetTeam
            // maps each to the index that the stat tracker expects.
            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            // As the code stands, defThrowSuccess holds the possession team's LineoutThrow count
            // and attackThrowSuccess holds the other team's, so their sum is the total throws by
            // both sides.
            float defThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowWin = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutWin);
            float totalThrowsSt5 = defThrowSuccess + attackThrowSuccess;

            // Needs more than 2 throws in total before a ratio is judged; && short-circuits, so
            // the division runs only when the total is above 2. Example: 2 throws per side gives a
            // total of 4, and 1 win gives 0.25, which reports true.
            retVal = ((totalThrowsSt5 > 2f) && (attackThrowWin / totalThrowsSt5) < 0.5f);

            return new ConditionPair(retVal, true);
        }
        public ConditionPair LineOutsGood(SpeechContext context)
        {
            bool retVal = false;

            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            float defThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowWin = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutWin);
            float totalThrowsSt5 = defThrowSuccess + attackThrowSuccess;

            // Strictly above half. A ratio of exactly 0.5 (for example 2 wins from 4 throws) is
            // neither good here nor bad in LineOutsBad.
            retVal = ((totalThrowsSt5 > 2f) && (attackThrowWin / totalThrowsSt5) > 0.5f);

            return new ConditionPair(retVal, true);
        }
        public ConditionPair LineOutsEven(SpeechContext context)
        {
            bool retVal = false;

            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            float defThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowSuccess = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.LineoutThrow);
            float attackThrowWin = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.LineoutWin);
            float totalThrowsSt5 = defThrowSuccess + attackThrowSuccess;

            // Compares the possession team's LineoutWin count with attackThrowSuccess, which holds
            // the other team's LineoutThrow count. Example: 3 plus 2 throws gives a total of 5; 2
            // wins against the other team's 2 throws reports true.
            retVal = ((totalThrowsSt5 > 2f) && (attackThrowWin == attackThrowSuccess));
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsStatsGoodTouchKicking(SpeechContext context)
        {
            bool retVal = false;
            // Uses the ball's last holding team, which is usually the kicker, rather than
            // PossessionTeam, which the lineout and scrum checks use.
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.LastHoldingTeam);
            float successfulTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchGain);
            float failedTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchFull);
            float totalTouchTries = successfulTouches + failedTouches;
            // Needs more than 4 attempts. Example: 3 gains and 2 full gives a total of 5 and 3/5 =
            // 0.6, which reports true; 4 attempts never qualify, whatever the ratio.
            retVal = ((totalTouchTries > 4f) && ((successfulTouches / totalTouchTries) > 0.5f));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsStatsBadTouchKicking(SpeechContext context)
        {
            bool retVal = false;
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.LastHoldingTeam);
            float successfulTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchGain);
            float failedTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchFull);
            float totalTouchTries = successfulTouches + failedTouches;
            // Strictly below half, with the same sample rule as the good check. Example: 2 gains
            // and 3 full gives 0.4, which reports true; 0.5 exactly matches neither.
            retVal = ((totalTouchTries > 4f) && ((successfulTouches / totalTouchTries) < 0.5f));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsStatsTouchKickingTurnAround(SpeechContext context)
        {
            bool retVal = false;
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.LastHoldingTeam);
            // These reads use the four-argument GetStat overload, given 120 and the trigger time,
            // unlike the two-argument reads of the two checks above.
            float successfulTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchGain, 120, context.Trigger.TriggerTime);
            float failedTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchFull, 120, context.Trigger.TriggerTime);

            // Needs at least three recorded gains and no failures. Example: 3 gains and 0 full
            // gives true; 2 and 0 gives false; 3 and 1 gives false.
            retVal = ((successfulTouches > 2f) && (failedTouches == 0));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsStatsTouchKickingGettingWorse(SpeechContext context)
        {
            bool retVal = false;
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.LastHoldingTeam);
            float successfulTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchGain, 120, context.Trigger.TriggerTime);
            float failedTouches = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TouchFull, 120, context.Trigger.TriggerTime);

            // Mirror of the turn-around check: more than 2 failures and no gains.
            retVal = ((failedTouches > 2f) && (successfulTouches == 0));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsStatsGoodRunningMiddle(SpeechContext context)
        {
            bool retVal = false;
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            // Strictly above 5, so a count of exactly 5 does not qualify.
            retVal = (audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.LineBreakMid) > 5f);
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsStatsGoodRunningSides(SpeechContext context)
        {
            bool retVal = false;
            int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            // Same rule as the middle check, applied to LineBreakSide.
            retVal = (audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.LineBreakSide) > 5f);
            return new ConditionPair(retVal, true);

        }
        public ConditionPair IsStatsManyMissedTackles(SpeechContext context)
        {
            bool retVal = false;

            // Returns false when no one holds the ball, because the tackling side is derived from
            // the holder's team.
            if(audioHelpers.referee.Ball.IsHeld)
            {
                // Counts tackles made by the defending side, which is the team opposite the ball
                // carrier.
                int teamNum = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.HoldingPlayer.Team.OtherTeam);
                float tackleAttempts = audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TackleAttempt);

                // Needs more than 15 attempts and a miss rate above 15%. Example: 20 attempts with
                // 16 successes gives 4/20 = 0.2, which reports true; 18 successes gives 0.1, which
                // reports false.
                retVal = ((tackleAttempts > 15f) && (((tackleAttempts - audioHelpers.SpeechStatTracker.GetStat(teamNum, SpeechStatData.SpeechStat.TackleSuccess)) / tackleAttempts) > 0.15f));
            }
                       
            return new ConditionPair(retVal, true);
        }
        public ConditionPair IsMissedTackles(SpeechContext context)
        {
            bool retVal = false;
            // Constant false; the context is not read.
            return new ConditionPair(retVal, true);
        }
        public ConditionPair ScrumsGood(SpeechContext context)
        {
            bool retVal = false;
            // Scrum wins from both sides form the sample; unlike lineouts, the total here is wins,
            // not throws.
            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            float attackWins = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float defWins = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float totalScrums = attackWins + defWins;
            // Example: 3 wins against 1 gives a total of 4 and 0.75, which reports true. Totals of
            // 2 or fewer never qualify.
            retVal = ((totalScrums > 2f) && ((attackWins / totalScrums) > 0.5f));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair ScrumsBad(SpeechContext context)
        {
            bool retVal = false;
            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            float attackWins = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float defWins = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float totalScrums = attackWins + defWins;
            // Example: 1 win against 3 gives 0.25, which reports true; 2 against 2 gives 0.5 and
            // matches neither this check nor ScrumsGood.
            retVal = ((totalScrums > 2f) && ((attackWins / totalScrums) < 0.5f));
            return new ConditionPair(retVal, true);
        }
        public ConditionPair ScrumsEven(SpeechContext context)
        {
            bool retVal = false;
            int attackingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam);
            int defendingTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            float attackWins = audioHelpers.SpeechStatTracker.GetStat(attackingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float defWins = audioHelpers.SpeechStatTracker.GetStat(defendingTeam, SpeechStatData.SpeechStat.ScrumWin);
            float totalScrums = attackWins + defWins;
            // Equal win counts with more than 2 in total; 2 against 2 qualifies, but 1 against 1
            // does not.
            retVal = ((totalScrums > 2f) && (attackWins == defWins));
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is a tap kick
        /// </summary>
        public ConditionPair IsKickTypeTap(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Reads KickType, a field separate from the stoppage fields, so a tap kick can
                // coincide with any stoppage type.
                retVal = (retData.KickType == KickType.TapKick);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is due to the ball kicked being called out of bounds by the referee
        /// </summary>
        public ConditionPair IsStoppageOOB(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Reads StoppageTypes from the StoppageType field, not the AudioStoppageReason
                // that IsRefOutOfBounds uses.
                retVal = (retData.StoppageType == StoppageTypes.OutOfBounds);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is a lineout
        /// </summary>
        public ConditionPair IsGameStateLineout(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Lineout game state, compared like the other GameState checks.
                retVal = (retData.GameState == GameState.Lineout);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is a dropout
        /// </summary>
        public ConditionPair IsRefDropOut(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Dropout restart type, read from AudioStoppageType.
                retVal = (retData.AudioStoppageType == AudioStoppageType.DropOut);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee's game state is a scrum
        /// </summary>
        public ConditionPair IsGameStateScrum(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = (retData.GameState == GameState.Scrum);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the referee's game state is a scrum infringement
        /// </summary>
        public ConditionPair IsGameStateScrumInfringement(SpeechContext context)
        {
            bool retVal = false;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                // Distinct from GameState.Scrum, so a scrum infringement does not satisfy
                // IsGameStateScrum.
                retVal = (retData.GameState == GameState.ScrumInfringement);
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the current stoppage is not due to a tackle
        /// </summary>
        public ConditionPair IsNotInTackleState(SpeechContext context)
        {
            // Starts true, so with no CustomData the trigger is treated as not being in a tackle.
            bool retVal = true;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = !retData.IsTackleActive;
            }

            return new ConditionPair(retVal, true);
        }

        //Ball Related Conditions

        /// <summary>
        /// Checks if the ball has been passed
        /// </summary>
        public ConditionPair IsBallPassed(SpeechContext context)
        {
            // Starts true, so with no CustomData the ball is treated as passed.
            bool retVal = true;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = retData.BallPassed;
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Checks if the ball has not been passed
        /// </summary>
        public ConditionPair IsBallNotPassed(SpeechContext context)
        {
            // Also starts true, so with no CustomData both this check and IsBallPassed report
            // true.
            bool retVal = true;
            SpeechTriggerData retData = context.Trigger.CustomData;
            if (retData != null)
            {
                retVal = !retData.BallPassed;
            }

            return new ConditionPair(retVal, true);
        }

    }
}
