using UnityEngine;

namespace PELRILOR.Rugby.Audio {
    /// <summary>
    /// Conditions which apply to goal kick evaluation
    /// </summary>
    public class TriesConditions : CommonConditions {
        private const double timeRunningOutGameClockTime = 4350.0;  //72.5 minutes
        private const double colourGoalPostThreshold     = 1.0;
        /// <summary>
        /// A line from any of these contexts within colourGoalPostThreshold makes
        /// ShouldEvaluateColourGoalKickChosen true.
        /// </summary>
        private string[] colourGoalPostContexts = new string[] {
            "C_KICK_SUCCESS_CONVERSION",
            "C_KICK_SUCCESS_PENALTY_GEN",
            "C_KICK_SUCCESS_TYING",
            "C_KICK_SUCCESS_WINNING",
            "C_KICK_SUCCESS_EXTEND_LEAD",
            "C_KICK_SUCCESS_TAKES_LEAD",
            "C_KICK_SUCCESS_FIRST",
            "C_KICK_SUCCESS_LONG",
            "C_KICK_SUCCESS_OWNEND",
            "C_KICK_SUCCESS_BACKINTO_CONV",
            "C_KICK_SUCCESS_BACKINTO_PEN",
            "C_KICK_SUCCESS_GOODDAY",
            "C_KICK_SUCCESS_NOT_IMP",
            "C_KICK_SUCCESS_SIMPLE",
            "C_KICK_FAIL_GEN",
            "C_KICK_FAIL_SHORT",
            "C_KICK_FAIL_WIDE",
            "C_KICK_FAIL_WIDE_LEFT",
            "C_KICK_FAIL_WIDE_RIGHT",
            "C_KICK_FAIL_JUST_LEFT",
            "C_KICK_FAIL_JUST_RIGHT",
            "C_KICK_FAIL_POST",
            "C_KICK_FAIL_CROSS",
            "C_KICK_FAIL_AGAIN",
            "C_KICK_SUCCESS_SHOOTOUT_GEN",
            "C_KICK_SUCCESS_SHOOTOUT_STILLALIVE",
            "C_KICK_SUCCESS_SHOOTOUT_1ST",
            "C_KICK_SUCCESS_SHOOTOUT_COULDWIN",
            "C_KICK_FAIL_SHOOTOUT_GEN",
            "C_KICK_FAIL_SHOOTOUT_1ST",
            "C_KICK_SUCCESS_SHOOTOUT_NONKICKER",
            "C_KICK_FAILURE_SHOOTOUT_NEEDSTOMAKE"
        };

        /// <summary>
        /// Constructor which takes a local instance of
        /// SpeechManager.
        /// </summary>
        /// <param name="spcman">A reference to SpeechManager instance.</param>
        public TriesConditions(SpeechManager spcman) : base(spcman) { }

        /// <summary>
        /// Evalutes if a colour commentary goal kick line has already been triggered
        /// within the threshold for the goal kick being uttered.
        /// </summary>
        public ConditionPair ShouldEvaluateColourGoalKickChosen(SpeechContext context) {
            bool condition = HasContextBeenTriggeredWithinThreshold(context, colourGoalPostThreshold, colourGoalPostContexts);
            return new ConditionPair(condition, false);
        }

        /// <summary>
        /// Evalutes if try scored anywhere other than under posts or in the corners
        /// </summary>
        public ConditionPair GenericTry(SpeechContext context) {
            // Always true. No ball position is read, so this also matches corner and under-posts
            // tries.
            bool condition = true;
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the try scored in the corner
        /// </summary>
        public ConditionPair CornerTry(SpeechContext context)
        {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                // The sign of x is dropped, so either side of the field counts. Example: x = -20
                // gives 20 > 15.91.
                condition = Mathf.Abs(customData.BallPosition.x) > 15.91f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the  try scored under the posts
        /// </summary>
        public ConditionPair TryUnderPosts(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                // Tries with |x| from 3 up to 15.91 match neither this nor CornerTry.
                condition = Mathf.Abs(customData.BallPosition.x) < 3.0f;  // tolerance 3m either side
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the try scored is the first try of the game
        /// </summary>
        public ConditionPair IsAbsoluteFirstTry(SpeechContext context) {
            // Holds only if the score already includes this try and nothing else has been scored:
            // 5-0 or 0-5. A penalty then a try (8-0) fails.
            bool condition = (audioHelpers.HomeTeamScore == 5 && audioHelpers.AwayTeamScore == 0) ||
                                (audioHelpers.HomeTeamScore == 0 && audioHelpers.AwayTeamScore == 5);

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the try is scored by a team on a breakaway.
        /// </summary>
        public ConditionPair IsBreakawayTry(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                condition = customData.IsOnBreakaway;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the try scored by a team with a successful lineout in the last 20 seconds
        /// </summary>
        public ConditionPair TryFromLineout(SpeechContext context) {
            bool condition = false;

            if (context.Trigger.CustomData != null) {
                int teamId = audioHelpers.SpeechStatTracker.GetTeam(context.Trigger.CustomData.PossessionTeam);
                // Any lineout win in the 20 s window ending at the trigger time is enough.
                condition = audioHelpers.SpeechStatTracker.GetStat(teamId, SpeechStatData.SpeechStat.LineoutWin, 20f, context.Trigger.TriggerTime) > 0f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evaluate if time is running out in the second half.
        /// </summary>
        public ConditionPair IsTimeRunningOut(SpeechContext context) {                     
            // Strict comparison: exactly 4350 s is not yet running out.
            bool condition = audioHelpers.GameTime > timeRunningOutGameClockTime;
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the try occured in the first 20 minutes of the game
        /// </summary>
        public ConditionPair IsUnder20Min(SpeechContext context) {
            // 1200 s is 20 minutes, and the boundary is inclusive.
            bool condition = (audioHelpers.GameTime <= 1200.0);
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the score by the two teams are closer or equal to max converted tries difference
        /// </summary>
        public ConditionPair IsTeamScoreClose(SpeechContext context) {
            // 7 is one converted try (5 + 2). Example: 14-21 passes, 14-22 fails.
            bool condition = System.Math.Abs(audioHelpers.AwayTeamScore - audioHelpers.HomeTeamScore) <= 7;
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Ensures the try scored is not scored in the last minute of the game, including extra time (in the 2nd half).
        /// </summary>
        public ConditionPair IsNotLastMinute(SpeechContext context) {            
            // Strict comparison: from 4740 s on this is false.
            bool condition = audioHelpers.GameTime < 4740.0;  //79 minutes, because some of the ext time and all of last min audio overlap in library
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evaluates if this is the first goal kick attempt of the player making this kick.
        /// </summary>
        public ConditionPair IsFirstGoalKick(SpeechContext context) {
            SpeechTriggerData customData = context.Trigger.CustomData;
            Gameplay.Player kicker = null;
            bool condition = false;

            if (customData != null) {
                kicker = customData.KickedBy;
            }

            if (kicker != null) {
                // Get the stats from the tracker (kept per team: the kicker's team's kicks).
                int kickerPlayerId = kicker.PlayerId;
                int kickerTeam = audioHelpers.SpeechStatTracker.GetTeam(kickerPlayerId);
                float goalKickSuccessCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickSuccess);
                float goalKickFailCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickFail);
                float totalGoalKickAttempts = goalKickSuccessCount + goalKickFailCount;
                // Exactly one recorded attempt counts as the first, so this kick must already be
                // in the tracker totals when this runs. With no CustomData or no kicker the result
                // is false.
                condition = totalGoalKickAttempts == 1;
            }
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evaluates if the kick for goal took place in own end, which means on the opposite side of the 50 mline x the current play direction (targetDirection).
        /// </summary>
        public ConditionPair IsGoalKickOwnEnd(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                // If kick was taken on the other side of the 50 m line - own end.
                condition = (customData.BallKickedPosition.z * customData.TargetDirection) < 0.0f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if the score by the two teams are closer or equal to max winning difference
        /// </summary>
        public ConditionPair IsTeamScoreClosePen(SpeechContext context) {
            bool condition = false;

            int scoreDiff = Mathf.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore);
            // Only a 5 or 6 point gap passes. A gap of 4 or less, or 7 or more, fails.
            condition = (scoreDiff < 7) && (scoreDiff >= 5);

            return new ConditionPair(condition);
        }

        /// <summary>		
        /// Evalutes if the score in a conversion is close, <= 2 points
        /// </summary>
        public ConditionPair IsTeamLeadConv(SpeechContext context) {
            bool condition = false;
            // A tied score also passes.
            condition = Mathf.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore) <= 2;
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Evalutes if they scorad their first points of the game.
        /// </summary>
        public ConditionPair IsTeamFirstPoints(SpeechContext context) {
            bool condition = false;
            bool isHome;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                isHome = audioHelpers.referee.IsHomeTeam(customData.PossessionTeam);
                // The team in possession is taken as the scorer. Exactly 5 points means their only
                // score so far is this try, so a team whose first points came from a penalty never
                // passes.
                condition = (isHome && (audioHelpers.HomeTeamScore == 5)) || (!isHome && (audioHelpers.AwayTeamScore == 5));
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// This tests if the defending team has attempted more than two tackles
        /// in the last thirty seconds while fewer than half of them succeeded.
        /// </summary>
        public ConditionPair IsManyMissedTackles(SpeechContext context) {
            bool cond1 = false;
            bool cond2 = false;
            float totalTackles;
            float attemptsSinceThreshold;
            float successFraction;
            SpeechTriggerData customData = context.Trigger.CustomData;
            int opposingTeam;

            if (customData != null) {
                // The defending team is the one not in possession when the trigger fired.
                opposingTeam = audioHelpers.SpeechStatTracker.GetTeam(customData.PossessionTeam.OtherTeam);
                attemptsSinceThreshold = audioHelpers.SpeechStatTracker.GetStat(opposingTeam, SpeechStatData.SpeechStat.TackleAttempt, 30f, context.Trigger.TriggerTime);
                // This is the TackleSuccess count over the same 30 s window, used as the numerator
                // of the success fraction.
                totalTackles = audioHelpers.SpeechStatTracker.GetStat(opposingTeam, SpeechStatData.SpeechStat.TackleSuccess, 30f, context.Trigger.TriggerTime);
                
                if (attemptsSinceThreshold > 0) {
                    successFraction = totalTackles / attemptsSinceThreshold;
                } else {
                    // No attempts gives a fraction of 1.0. This avoids dividing by zero and keeps
                    // the second test false.
                    successFraction = 1.0f;
                }

                // Requires at least three attempts. Example: 4 attempts with 1 success gives 0.25
                // and passes. 4 attempts with 2 successes gives exactly 0.5 and fails.
                cond1 = attemptsSinceThreshold > 2f;
                cond2 = successFraction < 0.5f;
            }

            return new ConditionPair(cond1 && cond2);
        }

        /// <summary>
        /// Game state during conversion
        /// </summary>
        public ConditionPair IsGameStateConversion(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;
            
            if (customData != null) {
                condition = customData.GameState == Gameplay.Referee.GameState.Conversion;
            }
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Game state during penalty kick
        /// </summary>
        public ConditionPair IsGameStatePenaltyKick(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;
            
            if (customData != null) {
                condition = customData.GameState == Gameplay.Referee.GameState.PenaltyKickForGoal;
            }
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick hit a post.
        /// </summary>
        public ConditionPair IsKickHitPost(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;
            
            if (customData != null) {
                condition = customData.KickHitPost;
            }
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick hit the cross bar.
        /// </summary>
        public ConditionPair IsKickHitCrossbar(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                condition = customData.KickHitCross;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Goal kick taken from a simple position well forward and in front of the posts
        /// </summary>
        public ConditionPair IsGoalKickSimple(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                // Both tests are strict. The ball must be more than 30 m into the attacking half
                // along the play direction, and within 10.606667 m of centre on either side.
                condition = (customData.BallKickedPosition.z * customData.TargetDirection > 30f) && (Mathf.Abs(customData.BallKickedPosition.x) < 10.606667f);
            }

            return new ConditionPair(condition);
        }


        /// <summary>
        /// Check if the kick fell short of the target or the ball bounced back or blocked
        ///    Target is 49.82 cos the goal post is 7 m away from the goal line 56.82 m, the point where ball will touch is around 3.3 m
        /// </summary>
        public ConditionPair IsKickFallShort(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                // There are two ways to be short. Either the ball is not past 49.82 along the play
                // direction, or it is low (y under 3.3) inside the x window. The second clause
                // holds even beyond 49.82, e.g. z * direction 55, y 2, x 0. The x window (-2.75,
                // 3.3) is in raw pitch coordinates and is not flipped by TargetDirection.
                if ((customData.BallPosition.z * customData.TargetDirection) < 49.82f
                    || (customData.BallPosition.y < 3.3f && customData.BallPosition.x < 3.3f && customData.BallPosition.x > -2.75f)) {
                    condition = true;                
                } 
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check if the kick was so low that it did not even reach the upper base of the 5 m post
        /// </summary>
        public ConditionPair IsKickTargetWellShort(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                // Below 40 is also below 49.82, so IsKickFallShort reports every well-short kick
                // too.
                condition = (customData.BallPosition.z * customData.TargetDirection) < 40.0f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check if the goal kick was taken from less than 10 m into the attacking half, making it a long kick
        /// </summary>
        public ConditionPair IsGoalKickLong(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                // A kick from the own half gives a negative product, so every own-end kick also
                // counts as long.
                condition = (customData.BallKickedPosition.z * customData.TargetDirection) < (10f);
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick went wide to left but not so much (10 m)
        /// </summary>
        public ConditionPair IsKickJustLeft(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) { 
                // A negative offset is left relative to the play direction. Both bounds are
                // strict: exactly 0 and exactly -10 are not just left.
                float offset = customData.BallPosition.x * customData.TargetDirection;
                condition = offset < 0f && offset > -10f;                                
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick target is not short
        /// </summary>
        public ConditionPair IsKickTargetNotShort(SpeechContext context) {
            // With no CustomData the fall-short test is false, so this reports the kick as not
            // short. Only the first element of the pair is inverted; the rest is returned as
            // IsKickFallShort built it.
            ConditionPair condition = IsKickFallShort(context);
            // Invert since this checks the kick is not short
            condition[0] = !condition[0];
            return condition;
        }

        /// <summary>
        /// Kick went wide to right but not so much (10 m)
        /// </summary>
        public ConditionPair IsKickJustRight(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                float offset = customData.BallPosition.x * customData.TargetDirection;
                // Mirror of the just-left test: exactly 0 and exactly 10 do not count.
                condition = offset > 0f && offset < 10f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check for last snippet of commentary to play in cases where the drop goal did not go through the posts.
        /// </summary>
        public ConditionPair IsDropKickNoGood(SpeechContext context) {
            // IsDropGoalNoGood is kept on audioHelpers, so once any call sets it true, later calls
            // return true at once without reading the ball again. The wide and short flags below
            // are refreshed only on the OpenPlay path.
            bool condition = audioHelpers.IsDropGoalNoGood;

            // Determine the drop goal commentary to play based on the ball position in OpenPlay state.
            if (!condition && context.Trigger.CustomData != null && audioHelpers.referee.State == Gameplay.Referee.GameState.OpenPlay) {
                int targetDirection = context.Trigger.CustomData.TargetDirection;
                // Uses the live ball transform at evaluation time, not the BallPosition captured
                // in the trigger data.
                Vector3 ballPosition = audioHelpers.referee.Ball.CachedTransform.position;
                // Past the 49.82 line along the play direction, a ball within 3 m either side of
                // centre counts as neither wide left nor wide right. For example, x * direction =
                // 2.0 sets neither flag.
                audioHelpers.IsDropGoalWideLeft = (ballPosition.z * targetDirection > 49.82f) && (ballPosition.x * targetDirection < -3.0f);
                audioHelpers.IsDropGoalWideRight = (ballPosition.z * targetDirection > 49.82f) && (ballPosition.x * targetDirection > 3.0f);
                // A ball still in flight short of 49.82 is not yet short. It must be held or have
                // bounced.
                audioHelpers.IsDropGoalShort = (ballPosition.z * targetDirection < 49.82f) && (audioHelpers.referee.Ball.IsHeld || audioHelpers.referee.Ball.HasBounced);
                // When none of the three holds, the stored flag is reset to false, and the next
                // call in OpenPlay evaluates again.
                condition = audioHelpers.IsDropGoalWideLeft || audioHelpers.IsDropGoalWideRight || audioHelpers.IsDropGoalShort;
                // Prevent other non-drop-goal evaluations from overriding this.
                audioHelpers.IsDropGoalNoGood = condition;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check for drop kick wide right.
        /// </summary>
        public ConditionPair IsDropKickWideRight(SpeechContext context) {
            bool condition = false;

            // Reads the flag stored by IsDropKickNoGood, not the ball, so it is only current if
            // IsDropKickNoGood ran first in OpenPlay. Otherwise it returns whatever value was last
            // stored.
            condition = audioHelpers.IsDropGoalWideRight;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check for drop kick wide left.
        /// </summary>
        public ConditionPair IsDropKickWideLeft(SpeechContext context) {
            bool condition = false;

            // Same dependency as the wide-right check: the value comes from the last OpenPlay run
            // of IsDropKickNoGood.
            condition = audioHelpers.IsDropGoalWideLeft;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check for drop kick short.
        /// </summary>
        public ConditionPair IsDropKickShort(SpeechContext context) {
            bool condition = false;

            // Same dependency: set only by IsDropKickNoGood in OpenPlay.
            condition = audioHelpers.IsDropGoalShort;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check for shootout.
        /// </summary>
        public ConditionPair IsNotShootout(SpeechContext context) {
            // Always true; no shootout state is read here.
            bool condition = true;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check if a drop goal was successful.
        /// </summary>
        public ConditionPair IsDropKickGood(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                condition = customData.IsDropGoalSuccessful;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick went wide to left
        /// </summary>
        public ConditionPair IsKickWideLeft(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) { 
                // There is no distance limit, so everything IsKickJustLeft accepts also passes
                // here.
                condition = customData.BallPosition.x * customData.TargetDirection < 0f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick went wide
        /// </summary>
        public ConditionPair IsKickWide(SpeechContext context) {
            bool condition = false;

            // True for any nonzero x offset. It is false only when x is exactly 0 or there is no
            // CustomData.
            condition = IsKickWideLeft(context)[0] || IsKickWideRight(context)[0];            

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Kick went wide to right
        /// </summary>
        public ConditionPair IsKickWideRight(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null) {
                condition = customData.BallPosition.x * customData.TargetDirection > 0f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Not used yet
        /// </summary>
        public ConditionPair IsKickerNotPlayer(SpeechContext context) {
            bool condition = false;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Always treats the kicking player as being from the forwards pack
        /// </summary>
        public ConditionPair IsPlayerForward(SpeechContext context) {
            bool condition = true;

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Determines if the forwards of a team had a decent successful set piece.
        /// </summary>
        public ConditionPair ForwardsActive(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                int teamId = audioHelpers.SpeechStatTracker.GetTeam(customData.PossessionTeam);
                float setPieceSuccess = audioHelpers.SpeechStatTracker.GetStat(teamId, SpeechStatData.SpeechStat.SetPieceWin, 30f, context.Trigger.TriggerTime);          
                // At least two set-piece wins in the 30 s window are needed.
                condition = setPieceSuccess > 1;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Determines if the kicking player has a bad goal kick record, less than 50% success.
        /// </summary>
        public ConditionPair PlayerBadGoalKicking(SpeechContext context) {
            SpeechTriggerData customData = context.Trigger.CustomData;
            Gameplay.Player kicker = null;
            bool condition = false;

            if (customData != null) {
                kicker = customData.KickedBy;
            }

            if (kicker != null) {
                // Get the stats from the tracker (kept per team: the kicker's team's kicks).
                int kickerPlayerId = kicker.PlayerId;
                int kickerTeam = audioHelpers.SpeechStatTracker.GetTeam(kickerPlayerId);
                float goalKickSuccessCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickSuccess);
                float goalKickFailCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickFail);
                float totalGoalKickAttempts = goalKickSuccessCount + goalKickFailCount;
                // The attempt guard also prevents division by zero. Example: 1 of 3 gives 0.33 and
                // passes; 2 of 4 gives 0.5 and fails.
                condition = (totalGoalKickAttempts > 2) && ((goalKickSuccessCount / totalGoalKickAttempts) < 0.5f);
            } 
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Determines if the try was a break to the tryline (49.82m)
        /// </summary>
        public ConditionPair IsLongRun(SpeechContext context) {
            bool condition = false;
            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                // Strict comparison: a run of exactly 49.82 m does not count.
                condition = customData.TryDistance > 49.82f;
            }

            return new ConditionPair(condition);
        }

        /// <summary>
        /// Determines if the kicking player has a perfect goal kick record over more than two attempts.
        /// </summary>
        public ConditionPair PlayerGoodGoalKicking(SpeechContext context) {
            SpeechTriggerData customData = context.Trigger.CustomData;
            Gameplay.Player kicker = null;
            bool condition = false;

            if (customData != null) {
                kicker = customData.KickedBy;
            }

            if (kicker != null) {    
                // Get the stats from the tracker (kept per team: the kicker's team's kicks).
                int kickerPlayerId = kicker.PlayerId;
                int kickerTeam = audioHelpers.SpeechStatTracker.GetTeam(kickerPlayerId);
                float goalKickSuccessCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickSuccess);
                float goalKickFailCount = audioHelpers.SpeechStatTracker.GetStat(kickerTeam, SpeechStatData.SpeechStat.GoalKickFail);
                float totalGoalKickAttempts = goalKickSuccessCount + goalKickFailCount;
                // Needs at least three attempts with none missed. With no CustomData or no kicker
                // the result is false.
                condition = (totalGoalKickAttempts > 2) && (goalKickSuccessCount == totalGoalKickAttempts);
            } 
            
            return new ConditionPair(condition);
        }

        /// <summary>
        /// Check if the kick fell short of the target or not on discover, its used for 2 purposes, for evaluate the kick is just short, and the opposite,
        /// so we give this SpeechTrigger the condition to evalute if is opposite to the one wanted, so this one will evaluate if the ball did not reach the target distance
        /// that means just short, (Target is 49.82 cos the goal post is 7 m away from the goal line 56.82 m, the point where ball will touch is around 3.3 m)
        /// </summary>
        public ConditionPair IsKickTargetJustShort(SpeechContext context) {
            bool condition = false;

            SpeechTriggerData customData = context.Trigger.CustomData;

            if (customData != null) {
                // Any ball passing this test also meets the second clause of IsKickFallShort. For
                // the same ball, IsKickFallShort is true and IsKickTargetNotShort is false.
                if ((customData.BallPosition.z * customData.TargetDirection) > 49.82f) {
                    if (customData.BallPosition.y < 3.3f) {
                        if (customData.BallPosition.x < 3.3f) {
                            if (customData.BallPosition.x > -2.75f) {
                                condition = true;                                
                            }
                        }
                    }
                }
            }

            return new ConditionPair(condition);
        }
    }
}
