/*
 * Answers yes/no questions that decide whether a speech context may play. Each public condition
 * takes a SpeechContext and returns a ConditionPair: the first value is pass or fail, and the
 * second is what the timing methods name ignoreCostThreshold. Conditions read from three places.
 * The first is the SpeechManager's ContextHistory, which records what was said and when, measured
 * on the AudioSettings.dspTime clock in seconds. The second is the AudioHelpers singleton, which
 * exposes the live referee, ball, scores, clock and crowd. The third is the CustomData snapshot
 * carried by the context's trigger. Negated variants call their positive twin and flip only the
 * first value. Clock checks treat GameTime as seconds, so 80 minutes is 80 * 60 = 4800.
 */
using static PELRILOR.Rugby.Gameplay.Kicking;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using static PELRILOR.Rugby.Gameplay.Referee;

namespace PELRILOR.Rugby.Audio
{
    /// <summary>
    /// Collection of reusable generic conditions
    /// </summary>
    public class CommonConditions
    {
        /// <summary>
        /// Window in seconds on the dspTime clock, passed by StatsRepetition to
        /// HasContextBeenTriggeredWithinThreshold. A stats line played 29 seconds ago blocks
        /// another one, but one played 31 seconds ago does not.
        /// </summary>
        private const double statsRepetitionThreshold = 30.0f;
        /// <summary>
        /// Window in seconds kept alongside tackleRepetitionTable, in the same form as the stats
        /// pair above.
        /// </summary>
        private const double tackleRepetitionThreshold = 2.0f;
        /// <summary>
        /// Source of ContextHistory and the group-matching helpers. Every history-based condition
        /// dereferences it, so it must be set before any of them run.
        /// </summary>
        public SpeechManager speechManager;
        // All stat related contexts
        private string[] statsRepetitionTable =
        {
            "C_STATS_DOM_POSSESSION",
            "C_STATS_EVEN_POSSESSION",
            "C_STATS_POSSESSION_LESS",
            "C_STATS_RUCK_TURNOVERS_CREATING",
            "C_STATS_RUCK_TURNOVERS_HIGH",
            "C_STATS_LINEOUT_BAD",
            "C_STATS_LINEOUT_GOOD",
            "C_STATS_LINEOUT_EVEN",
            "C_STATS_KICK_TOUCH_GOOD",
            "C_STATS_KICK_TOUCH_BAD",
            "C_STATS_KICK_TOUCH_TURNING_AROUND",
            "C_STATS_KICK_TOUCH_TURN_WORSE",
            "C_STATS_GOOD_RUNNING_MIDDLE",
            "C_STATS_GOOD_RUNNING_SIDES",
            "C_STATS_WEAK_DEFENSE_MIDDLE",
            "C_STATS_WEAK_DEFENSE_SIDES",
            "C_STATS_MISSED_TACKLES",
            "C_STATS_SCRUM_GOOD",
            "C_STATS_SCRUM_BAD",
            "C_STATS_SCRUM_EVEN",
            "C_SOUTHAFRICA_BANTER_LINEOUT",
            "C_SOUTHAFRICA_BANTER_WINNING",
            "C_SOUTHAFRICA_BANTER_LOSING",
            "C_SOUTHAFRICA_BANTER_RUCK",
            "C_ENGLAND_WC_GOODRECORD",
            "C_ENGLAND_GENERALBANTER",
            "C_ENGLAND_BANTER_LOSING",
        };

        // All tackle related contexts
        private string[] tackleRepetitionTable =
        {
            "M_TACKLE_GEN",
            "M_IMPORTANT_TACKLE",
            "M_IMPORTANT_TACKLE_PLAYER",
            "M_TACKLE_NORMAL",
            "M_TACKLE_CLOSE_EZ",
            "M_TACKLE_BROKEN_GEN",
            "M_TACKLE_NEAR_GAINLINE",
            "C_TACKLE",
        };

        /// <summary>
        /// Only stores the manager. The class holds no other per-instance state besides the two
        /// context-name tables.
        /// </summary>
        public CommonConditions(SpeechManager spchMan)
        {
            // Shared with the caller rather than copied, so conditions always see the manager's
            // current history.
            speechManager = spchMan;
        }

        /// <summary>
        /// Re-reads AudioHelpers.Instance on every access instead of caching it, so conditions
        /// follow whatever instance is current at call time.
        /// </summary>
        public AudioHelpers audioHelpers
        {
            get { return AudioHelpers.Instance; }
        }

        /// <summary>
        /// Fails unconditionally and clears the second flag as well, so a context tied to it can
        /// never pass this check.
        /// </summary>
        public ConditionPair DisableContext(SpeechContext context)
        {
            return new ConditionPair(false, false);
        }

        // All TIMING conditions
        public ConditionPair NotGroup2Sec(SpeechContext context)
        {
            // Starts as passing. Any group match within the window below flips it and ends the
            // scan.
            bool retVal = true;
            bool ignoreCostThreshold = false;

            // Scans the whole history with no ordering assumption. A single recent entry in the
            // same group anywhere in it is enough to block.
            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                // A ref argument needs a variable, so the entry is read into a local before
                // GetGroupMatch sees it.
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    // Elapsed seconds since that entry played. Example: dspTime 100.0 and
                    // PlayedTime 98.5 gives 1.5, which is under 2, so this condition fails.
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 2.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            // Reports false for the second value, unlike most conditions in this class, which pass
            // true.
            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same scan as NotGroup2Sec with a 5 second window. Example: a same-group line played 3
        /// seconds ago passes the 2 second check but fails this one.
        /// </summary>
        public ConditionPair NotGroup5Sec(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    // Strictly less than 5, so an entry exactly 5.0 seconds old no longer blocks.
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 5.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same group scan with a 10 second window. It passes only if no matching entry is younger
        /// than 10 seconds.
        /// </summary>
        public ConditionPair NotGroup10Sec(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 10.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same group scan with a 20 second window.
        /// </summary>
        public ConditionPair NotGroup20Sec(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 20.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same group scan with a 30 second window.
        /// </summary>
        public ConditionPair NotGroup30Sec(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 30.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same group scan with a 60 second window. This is the widest of the six, so whatever
        /// blocks the shorter windows blocks this one too.
        /// </summary>
        public ConditionPair NotGroup60Sec(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            for (int x = 0; x < speechManager.ContextHistory.Count; x++)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                if (speechManager.GetGroupMatch(ref tempHistory, context))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[x].PlayedTime < 60.0f)
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Compares against the context's own TimeStamp, not the history. It passes once more than
        /// one second has gone by since that stamp, e.g. stamp 10.0 and dspTime 11.2.
        /// </summary>
        public ConditionPair ElapsedTime1Sec(SpeechContext context)
        {
            bool retVal = false;
            retVal = AudioSettings.dspTime - context.TimeStamp > 1.0f;
            return new ConditionPair(retVal, false);
        }

        /// <summary>
        /// Passes when the entry at ContextHistory.Head played more than one second ago. An empty
        /// history leaves it false, so nothing counts as silence before the first line.
        /// </summary>
        public ConditionPair IsSpeechSilent(SpeechContext context)
        {
            bool retVal = false;
            // The count is read before the null test on the next line.
            int count = speechManager.ContextHistory.Count;
            if (speechManager.ContextHistory != null && count > 0)
            {
                // Only the entry at Head is examined, not the whole history.
                double difference = AudioSettings.dspTime - speechManager.ContextHistory[speechManager.ContextHistory.Head].PlayedTime;
                retVal = difference > 1.0f;
            }

            // Returns true for the second value even when the check fails.
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Reads the live referee state rather than the trigger snapshot. It passes only in
        /// GameState.OpenPlay.
        /// </summary>
        public ConditionPair AllowPlayByPlay(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers.referee.State == GameState.OpenPlay)
            {
                retVal = true;
            }
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Passes when three things hold: crowd excitement is under 60, the clock is under 4500
        /// seconds (75 minutes), and the ball's z lies strictly between -28 and 28. Those are the
        /// same 28 magnitudes that BallInsideOpp22 and KickerInside22 use, so the ball is between
        /// those two marks.
        /// </summary>
        public ConditionPair ShouldTalkAboutStats(SpeechContext context)
        {
            // Better to always use this as a condition to decide when in the game to speak stats
            // vs doing this in code

            bool retVal = audioHelpers.CrowdExcitementLevel < 60 &&
              audioHelpers.GameTime < 4500f &&
              (audioHelpers.GetBallPosition.z > -28f && audioHelpers.GetBallPosition.z < 28f);
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// The helper returns true when no matching stats line played within 30 seconds, and that
        /// value passes straight through as the first value.
        /// </summary>
        public ConditionPair StatsRepetition(SpeechContext context)
        {
            bool retVal = HasContextBeenTriggeredWithinThreshold(context, statsRepetitionThreshold, statsRepetitionTable);
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Looks only at the entry at Head. It blocks for 2 seconds after a PassMade-group line,
        /// and any other group there lets it pass.
        /// </summary>
        public ConditionPair NotAfterPassMade(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            // With an empty history there is nothing to follow, so it passes.
            if (speechManager.ContextHistory.Count > 0)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[speechManager.ContextHistory.Head];
                // Uses a fixed group, PassMade, instead of the context's own group as in the
                // NotGroup methods.
                if (speechManager.GetGroupMatchSpecific(ref tempHistory, SpeechContextManager.ContextGroups.PassMade))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[speechManager.ContextHistory.Head].PlayedTime < 2.0f)
                    {
                        retVal = false;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        /// <summary>
        /// Same shape as NotAfterPassMade, but it blocks for 5 seconds after a Run-group line at
        /// Head.
        /// </summary>
        public ConditionPair NotAfterRun(SpeechContext context)
        {
            bool retVal = true;
            bool ignoreCostThreshold = false;

            if (speechManager.ContextHistory.Count > 0)
            {
                SpeechContextHistory tempHistory = speechManager.ContextHistory[speechManager.ContextHistory.Head];
                if (speechManager.GetGroupMatchSpecific(ref tempHistory, SpeechContextManager.ContextGroups.Run))
                {
                    if (AudioSettings.dspTime - speechManager.ContextHistory[speechManager.ContextHistory.Head].PlayedTime < 5.0f)
                    {
                        retVal = false;
                    }
                }
            }

            return new ConditionPair(retVal, ignoreCostThreshold);
        }

        // ACTION STATE conditions

        /// <summary>
        /// Check if the player holding the ball, that is receiving, is in a tackle state
        /// </summary>
        public ConditionPair IsReceiverNotInTackleState(SpeechContext context)
        {
            // Defaults to passing when there is no referee, no ball or the ball is loose. Only a
            // held ball whose holder is being tackled makes it fail.
            bool result = true;

            if ((AudioHelpers.Instance.referee != null) &&
                (AudioHelpers.Instance.referee.Ball != null) &&
              (AudioHelpers.Instance.referee.Ball.IsHeld))
            {
                // Negated, so the method passes when the holder is not being tackled.
                result = !AudioHelpers.Instance.referee.Ball.HoldingPlayer.TackleLogic.IsBeingTackled;
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Check if the last player holding the ball, that is passing, is in a tackle state
        /// </summary>
        public ConditionPair IsPasserInTackleState(SpeechContext context)
        {
            // Defaults to true when no referee, ball or last holder exists, so the absence of a
            // passer counts as being in a tackle.
            bool result = true;

            if ((AudioHelpers.Instance.referee != null) &&
                (AudioHelpers.Instance.referee.Ball != null) &&
              (AudioHelpers.Instance.referee.Ball.LastHoldingPlayer != null))
            {
                // Reads the last holder's live tackle logic at evaluation time, not the state
                // captured when the trigger fired.
                result = AudioHelpers.Instance.referee.Ball.LastHoldingPlayer.TackleLogic.IsBeingTackled;
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Computes the same value as IsPasserInTackleState, then negates it when returning.
        /// </summary>
        public ConditionPair IsPasserNotInTackleState(SpeechContext context)
        {
            // If there is no referee, ball or last holder, this true is negated below, so the
            // condition fails.
            bool result = true;

            if ((AudioHelpers.Instance.referee != null) &&
                (AudioHelpers.Instance.referee.Ball != null) &&
              (AudioHelpers.Instance.referee.Ball.LastHoldingPlayer != null))
            {
                result = AudioHelpers.Instance.referee.Ball.LastHoldingPlayer.TackleLogic.IsBeingTackled;
            }

            return new ConditionPair(!result, true);
        }

        /// <summary>
        /// Passes when there is no referee or the ball is loose. Otherwise it passes only when the
        /// holder has no opponent within OpponentInRange(1).
        /// </summary>
        public ConditionPair IsPlayerInSpace(SpeechContext context)
        {
            bool result = true;

            // Ball is dereferenced without the null test the tackle checks above make.
            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                result = !AudioHelpers.Instance.referee.Ball.HoldingPlayer.OpponentInRange(1);
            }
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Reads the IsBallHeld value stored on the trigger, so the answer reflects the moment of
        /// triggering. With no custom data it passes.
        /// </summary>
        public ConditionPair IsBallHeld(SpeechContext context)
        {
            bool retVal = true;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                retVal = customData.IsBallHeld;
            }

            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// Inverse of IsBallHeld on the same snapshot. With no custom data, both this and
        /// IsBallHeld pass.
        /// </summary>
        public ConditionPair IsBallNotHeld(SpeechContext context)
        {
            bool retVal = true;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                retVal = !customData.IsBallHeld;
            }
            return new ConditionPair(retVal, true);
        }

        /// <summary>
        /// The condition local is fixed at true, so the result is just the live IsOnABreakAway
        /// flag.
        /// </summary>
        public ConditionPair IsOnABreakAway(SpeechContext context)
        {
            bool condition = true;
            bool result = false;

            result = (audioHelpers.IsOnABreakAway == condition);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Fails if any line in the context's group has played since the current carrier took
        /// possession. It passes when the ball is loose or there is no referee.
        /// </summary>
        public ConditionPair IsNotSamePossessionGroup(SpeechContext context)
        {
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                // TimeHeld is taken as seconds of possession, and the cutoff becomes dspTime minus
                // that. Example: dspTime 200 with TimeHeld 8 gives a cutoff of 192, so a
                // same-group entry played at 195 blocks.
                float possessionTime = AudioHelpers.Instance.referee.Ball.HoldingPlayer.Ball.TimeHeld;

                for (int x = 0; x < speechManager.ContextHistory.Count; x++)
                {
                    SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                    if (speechManager.GetGroupMatch(ref tempHistory, context))
                    {
                        if (speechManager.ContextHistory[x].PlayedTime > AudioSettings.dspTime - possessionTime)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            // Negates the found flag and returns false for the second value, like the timing
            // checks.
            return new ConditionPair(!result, false);
        }

        /// <summary>
        /// Uses the same possession cutoff as above, but tests only this context's own PlayedTime
        /// instead of scanning the history.
        /// </summary>
        public ConditionPair IsNotSamePossessionContext(SpeechContext context)
        {
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                float possessionTime = AudioHelpers.Instance.referee.Ball.HoldingPlayer.Ball.TimeHeld;

                if (context.PlayedTime > AudioSettings.dspTime - possessionTime)
                {
                    result = true;
                }
            }

            return new ConditionPair(!result, false);
        }

        /// <summary>
        /// Passes when a Breakaway-group line has played during the current possession, by looking
        /// backwards through the history.
        /// </summary>
        public ConditionPair IsBreakawaySaid(SpeechContext context)
        {
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld && (speechManager.ContextHistory.Count > 0))
            {
                // Possession start time on the dspTime clock, cast to float for the comparison
                // below.
                float possessionTime = (float)AudioSettings.dspTime - AudioHelpers.Instance.referee.Ball.HoldingPlayer.Ball.TimeHeld;

                // Walks from the highest index down. It stops at the first entry played before
                // possession began, so entries below that one are never examined.
                for (int x = speechManager.ContextHistory.Count - 1; x >= 0; x--)
                {
                    SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                    if (tempHistory.PlayedTime < possessionTime)
                    {
                        break;
                    }

                    if (speechManager.GetGroupMatchSpecific(ref tempHistory, SpeechContextManager.ContextGroups.Breakaway))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Same backward walk for the BreakawaySecondary group, with a negated result. It needs
        /// only a ball, not a held one, and reads TimeHeld from the ball directly.
        /// </summary>
        public ConditionPair BreakawaySecondaryNotSaid(SpeechContext context)
        {
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball != null && speechManager.ContextHistory.Count > 0)
            {
                // If the ball is not held, TimeHeld still sets the cutoff. The value it has in
                // that case comes from Ball and is not shown here.
                float possessionTime = (float)AudioSettings.dspTime - AudioHelpers.Instance.referee.Ball.TimeHeld;

                for (int x = speechManager.ContextHistory.Count - 1; x >= 0; x--)
                {
                    SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                    if (tempHistory.PlayedTime < possessionTime)
                    {
                        break;
                    }

                    if (speechManager.GetGroupMatchSpecific(ref tempHistory, SpeechContextManager.ContextGroups.BreakawaySecondary))
                    {
                        result = true;
                        break;
                    }
                }
            }

            // Passes when no secondary breakaway line was found in the window, or when the guard
            // above was not met.
            return new ConditionPair(!result, true);
        }

        /// <summary>
        /// Flips only the first value of IsBreakawaySaid and keeps its second value, true.
        /// </summary>
        public ConditionPair IsNotBreakawaySaid(SpeechContext context)
        {
            ConditionPair pair = IsBreakawaySaid(context);

            // The ConditionPair indexer writes the pass value in place before the pair is
            // returned.
            pair[0] = !pair[0];
            return pair;
        }

        /// <summary>
        /// Inverse of IsOnABreakAway, made the same way by flipping index 0.
        /// </summary>
        public ConditionPair IsNotOnABreakAway(SpeechContext context)
        {
            ConditionPair pair = IsOnABreakAway(context);

            pair[0] = !pair[0];
            return pair;
        }

        /// <summary>
        /// Returns true if ball is being carried by player holding it.
        /// This is false if the ball is being kicked, passed or being thrown in a restart (an advantage has not been called at this point
        /// or the ball would not be held). In such a case ball not held conditions should be met (spoken context can be used to mask this.
        /// </summary>
        public ConditionPair IsBallBeingCarried(SpeechContext context)
        {
            // A loose ball or a missing referee leaves it false.
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                Ball ball = AudioHelpers.Instance.referee.Ball;
                // The ball must be held and in none of the three transitional states (kicked,
                // passed, caught).
                result = (!(ball.IsBeingKicked) && !(ball.IsBeingPassed) && !(ball.IsBeingCaught));
            }

            return new ConditionPair(result, true);
        }

        // GEOGRAPHY AND EVENT TRIGGERED conditions
        // The ball could be placed in invalid places sometimes like the field line, or player's head.
        // Adding various other attempted complete conditions for this, but any updates has to be
        // propogated to the validity checking method in AudioHelpers

        #region BALL LOCATIONS

        public ConditionPair IsBallNotInEZ(SpeechContext context)
        {
            // Queries the live ball with no referee null test. It passes unless IsInEndZone
            // reports true.
            bool result = false;

            result = !(AudioHelpers.Instance.referee.Ball.IsInEndZone());
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if the kick type is a drop goal
        /// </summary>
        public ConditionPair IsKickTypeDrop(SpeechContext context)
        {
            // With no custom data it stays false, so an unknown kick never counts as a drop goal.
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.KickType == KickType.DropGoal);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// WARNING!!! The ball can get resent under certain circumstances (refer to the audio validator code) in which all the callers to this must be validated
        /// Vertical Line must be somewhere between Posts
        /// Ball Position is Inside 22 (changed from being inside playing halves to allow kicker to maintain good formation)
        /// Angle between vertical line and direction of Ball is less than 30 degrees
        /// Angle between vertical line and direction of Player is less than 30 degrees
        /// </summary>
        public ConditionPair IsValidDropkick(SpeechContext context)
        {
            // Defaults to passing when the trigger carries no custom data. Otherwise it hands the
            // kick position, target direction and player facing to the AudioHelpers validity
            // check.
            bool result = true;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = audioHelpers.IsValidDropKickAttempt(customData.BallKickedPosition, customData.TargetDirection, customData.PlayerFacingRadians);
            }

            return new ConditionPair(result, true);
        }

        #endregion BALL LOCATIONS

        #region GAME STATE BASED CONDITIONS

        /// <summary>
        /// Returns true if game clock has passed 80 mins
        /// </summary>
        public ConditionPair TimeGone80Min(SpeechContext context)
        {
            // Inclusive at 4800 seconds, so the 80th minute itself counts as gone.
            bool result = (audioHelpers.GameTime >= 80.0f * 60.0f);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if game clock total time is below 80 mins
        /// </summary>
        public ConditionPair TimeNotGone80Min(SpeechContext context)
        {
            // Exact complement of TimeGone80Min, switching at 4800 seconds.
            bool result = (audioHelpers.GameTime < 80.0f * 60.0f);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if game clock has passed 60 mins
        /// </summary>
        public ConditionPair IsOver60Min(SpeechContext context)
        {
            // Strictly after 3600 seconds, so exactly 60:00 does not pass.
            bool result = (audioHelpers.GameTime > 60.00f * 60.0f);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Always fails, whatever the context or game state.
        /// </summary>
        public ConditionPair IsRefEndOfPeriod(SpeechContext context)
        {
            bool result = false;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Exact equality, so this passes only while the clock reads exactly 0. Any time at all
        /// elapsed fails it.
        /// </summary>
        public ConditionPair IsStartFirstHalf(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime == 0);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Complement of IsStartFirstHalf: any clock value other than exactly 0.
        /// </summary>
        public ConditionPair IsNotStartFirstHalf(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime != 0);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Second half start is taken as exactly 40 * 60 = 2400 seconds.
        /// </summary>
        public ConditionPair IsStartSecondHalf(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime == 40 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Any clock value other than exactly 2400 seconds.
        /// </summary>
        public ConditionPair IsNotStartSecondHalf(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime != 40 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// First extra period start is taken as exactly 80 * 60 = 4800 seconds.
        /// </summary>
        public ConditionPair IsStartExtra1(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime == 80 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Any clock value other than exactly 4800 seconds.
        /// </summary>
        public ConditionPair IsNotStartExtra1(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime != 80 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Second extra period start is taken as exactly 90 * 60 = 5400 seconds.
        /// </summary>
        public ConditionPair IsStartExtra2(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime == 90 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Any clock value other than exactly 5400 seconds.
        /// </summary>
        public ConditionPair IsNotStartExtra2(SpeechContext context)
        {
            bool result = (audioHelpers.GameTime != 90 * 60);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Passes at exactly 6000 seconds. It also passes at exactly 4800 seconds if the match
        /// clock is already in SuddenDeath.
        /// </summary>
        public ConditionPair IsStartSuddenDeath(SpeechContext context)
        {
            bool result = audioHelpers.GameTime == 100 * 60 ||
                        ((audioHelpers.GameTime == 80 * 60) && IsMatchStateSuddenDeath(context)[0]);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Any clock other than 6000 seconds passes. At exactly 6000 seconds the result follows
        /// IsMatchStateSuddenDeath, since 6000 also differs from 4800.
        /// </summary>
        public ConditionPair IsNotStartSuddenDeath(SpeechContext context)
        {
            bool result = audioHelpers.GameTime != 100 * 60 ||
                        ((audioHelpers.GameTime != 80 * 60) && IsMatchStateSuddenDeath(context)[0]);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Always fails.
        /// </summary>
        public ConditionPair IsRefDelayGame(SpeechContext context)
        {
            bool result = false;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Always passes.
        /// </summary>
        public ConditionPair IsNotRefDelayGame(SpeechContext context)
        {
            bool result = true;
            return new ConditionPair(result, true);
        }
        #endregion GAME STATE BASED CONDITIONS

        // MATCH STATE EXTENSIONS
        #region MATCH STATE QUERIES

        public ConditionPair IsStateKickoff(SpeechContext context)
        {
            // Uses the game state captured on the trigger, not the live referee. With no custom
            // data it fails.
            bool result = false;
            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = customData.GameState == GameState.Kickoff;
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if 1st half
        /// </summary>
        public ConditionPair IsMatchStateFirstHalf(SpeechContext context)
        {
            // Reads the referee's MatchClock directly with no null test. The four conditions below
            // follow the same pattern for their own states.
            return new ConditionPair(audioHelpers.referee.MatchClock.matchState == MatchClock.MatchState.FirstHalf, true);
        }

        /// <summary>
        /// Returns true if 2nd half
        /// </summary>
        public ConditionPair IsMatchStateSecondHalf(SpeechContext context)
        {
            return new ConditionPair(audioHelpers.referee.MatchClock.matchState == MatchClock.MatchState.SecondHalf, true);
        }

        /// <summary>
        /// Returns true if first extra time
        /// </summary>
        public ConditionPair IsMatchStateExtra1(SpeechContext context)
        {
            return new ConditionPair(audioHelpers.referee.MatchClock.matchState == MatchClock.MatchState.ExtraTime1, true);
        }

        /// <summary>
        /// Returns true if second extra time
        /// </summary>
        public ConditionPair IsMatchStateExtra2(SpeechContext context)
        {
            return new ConditionPair(audioHelpers.referee.MatchClock.matchState == MatchClock.MatchState.ExtraTime2, true);
        }

        /// <summary>
        /// Returns true if sudden death
        /// </summary>
        public ConditionPair IsMatchStateSuddenDeath(SpeechContext context)
        {
            return new ConditionPair(audioHelpers.referee.MatchClock.matchState == MatchClock.MatchState.SuddenDeath, true);
        }

        /// <summary>
        /// Returns true if extra time is needed
        /// </summary>
        public ConditionPair IsExtraTimeNeeded(SpeechContext context)
        {
            // Mirrors the AudioHelpers ExtraTimeNeeded flag with no further logic.
            return new ConditionPair(audioHelpers.ExtraTimeNeeded, true);
        }

        /// <summary>
        /// Returns true if extra time is not needed
        /// </summary>
        public ConditionPair IsNotExtraTimeNeeded(SpeechContext context)
        {
            return new ConditionPair(!audioHelpers.ExtraTimeNeeded, true);
        }

        #endregion MATCH STATE QUERIES

        #region SCORE BASED CONDITIONS

        /// <summary>
        /// Close means an absolute margin under 5. Example: 10 to 6 gives 4 and passes.
        /// </summary>
        public ConditionPair IsScoreClose(SpeechContext context)
        {
            bool result = System.Math.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore) < 5;
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreNotClose(SpeechContext context)
        {
            // Needs a margin over 5, so a margin of exactly 5 satisfies neither this nor
            // IsScoreClose.
            bool result = System.Math.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore) > 5;
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreBlowOut(SpeechContext context)
        {
            // Margin over 20. Example: 30 to 9 gives 21 and passes, while 29 to 9 gives 20 and
            // does not.
            bool result = System.Math.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore) > 20;
            return new ConditionPair(result, true);
        }

        public ConditionPair IsNotScoreBlowOut(SpeechContext context)
        {
            // Flips the first value, so margins of 20 or less pass.
            ConditionPair pair = IsScoreBlowOut(context);
            pair[0] = !pair[0];
            return pair;
        }

        public ConditionPair IsScoreAverage(SpeechContext context)
        {
            // Combined total from 10 up to 39. A total of 10 also meets IsScoreLow, and a total of
            // exactly 40 meets neither this nor IsScoreHigh.
            bool result = (audioHelpers.HomeTeamScore + audioHelpers.AwayTeamScore >= 10) &&
                        (audioHelpers.HomeTeamScore + audioHelpers.AwayTeamScore < 40);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreHigh(SpeechContext context)
        {
            // Combined total strictly over 40.
            bool result = (audioHelpers.HomeTeamScore + audioHelpers.AwayTeamScore > 40);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreTied(SpeechContext context)
        {
            // Equal scores, including 0 to 0.
            bool result = (audioHelpers.HomeTeamScore == audioHelpers.AwayTeamScore);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreLow(SpeechContext context)
        {
            // Combined total of 10 or less, which includes the 0 to 0 case that IsNoScore tests.
            bool result = (audioHelpers.HomeTeamScore + audioHelpers.AwayTeamScore <= 10);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsNoScore(SpeechContext context)
        {
            // Combined total of zero. Passes only before either side has scored.
            bool result = (audioHelpers.HomeTeamScore + audioHelpers.AwayTeamScore == 0);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsScoreDiffAverage(SpeechContext context)
        {
            // Margin from 1 to 14. A tie fails, as does a margin of 15 or more.
            int difference = System.Math.Abs(audioHelpers.HomeTeamScore - audioHelpers.AwayTeamScore);
            bool result = difference > 0 && difference < 15;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if focus team is winning
        /// </summary>
        public ConditionPair IsFocusTeamWinning(SpeechContext context)
        {
            // Delegates to the focus team's own IsInTheLead.
            bool result = audioHelpers.GetFocusTeam().IsInTheLead();
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if focus team is losing
        /// </summary>
        public ConditionPair IsFocusTeamLosing(SpeechContext context)
        {
            // Asks whether the focus team's opponent leads, so a tie fails both this and
            // IsFocusTeamWinning.
            bool result = audioHelpers.GetFocusTeam().OtherTeam.IsInTheLead();
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Judges the possession team captured on the trigger. The condition local is fixed at
        /// true, so this is just that team's IsInTheLead. No custom data means false.
        /// </summary>
        public ConditionPair IsTeamWinning(SpeechContext context)
        {
            bool condition = true;
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.PossessionTeam.IsInTheLead() == condition);
            }

            return new ConditionPair(result, true);
        }

        public ConditionPair IsTeamLosing(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                // Losing is defined as neither leading nor tied, which leaves a tie out of both
                // this and IsTeamWinning.
                result = !customData.PossessionTeam.IsInTheLead() && !customData.PossessionTeam.IsTied();
            }

            return new ConditionPair(result, true);
        }

        public ConditionPair IsAwayTeamWinning(SpeechContext context)
        {
            // Strict comparison of raw scores, so a tie fails both this and IsHomeTeamWinning.
            bool result = (audioHelpers.AwayTeamScore > audioHelpers.HomeTeamScore);
            return new ConditionPair(result, true);
        }

        public ConditionPair IsHomeTeamWinning(SpeechContext context)
        {
            bool result = (audioHelpers.AwayTeamScore < audioHelpers.HomeTeamScore);
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if team given is the underdog based on seeding in standings in backend
        /// </summary>
        public ConditionPair IsFocusTeamUnderdog(SpeechContext context)
        {
            // Looks the focus team up by its Data.id in the AudioHelpers underdog check.
            bool result = audioHelpers.IsTeamUnderdog(audioHelpers.GetFocusTeam().Data.id);
            return new ConditionPair(result, true);
        }
        #endregion SCORE BASED CONDITIONS

        #region TACKLE STATE
        /// <summary>
        /// Any kick type except Conversion passes. With no custom data both this and
        /// KickGoalAttempt fail.
        /// </summary>
        public ConditionPair NotAKickGoalAttempt(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.KickType != KickType.Conversion);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Passes only for KickType.Conversion from the trigger snapshot.
        /// </summary>
        public ConditionPair KickGoalAttempt(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.KickType == KickType.Conversion);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Passes when the trigger fired less than one second after the last tackle impact.
        /// Example: trigger 50.4 with impact 49.8 gives 0.6 and passes. An impact after the trigger
        /// gives a negative difference, which also passes.
        /// </summary>
        public ConditionPair TackleTriggered(SpeechContext context)
        {
            bool retVal = (context.Trigger.TriggerTime - audioHelpers.LastTackleImpact < 1.0f);
            return new ConditionPair(retVal, true);
        }

        public ConditionPair NotTackleTriggered(SpeechContext context)
        {
            // Reuses TackleTriggered and flips index 0, keeping its second value.
            ConditionPair pair = TackleTriggered(context);
            pair[0] = !pair[0];
            return pair;
        }
        #endregion TACKLE STATE

        #region FIELD POSITION QUERIES
        /// <summary>
        /// Multiplying z by the possession team's TargetDirection measures distance along that
        /// team's attack direction. With a direction of -1, a ball at z -30 gives 30, which meets
        /// the 28 mark.
        /// </summary>
        public ConditionPair BallInsideOpp22(SpeechContext context)
        {
            bool result = false;

            // Reads the live ball and referee, not the trigger snapshot, with no null tests.
            result = (audioHelpers.GetBallPosition.z * audioHelpers.referee.PossessionTeam.TargetDirection >= 28.0f);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Same 28 mark, applied to the out-of-bounds position and direction stored on the trigger.
        /// Missing custom data fails it.
        /// </summary>
        public ConditionPair BallKickedInsideOpp22(SpeechContext context)
        {
            bool result = false;

            if (context.Trigger.CustomData != null)
            {
                result = (context.Trigger.CustomData.OutOfBoundsPosition.z * context.Trigger.CustomData.TargetDirection >= 28.0f);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Any positive distance along the trigger's TargetDirection counts as the opponent half.
        /// Exactly 0 does not.
        /// </summary>
        public ConditionPair IsBallOppHalf(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.BallPosition.z * customData.TargetDirection > 0.0f);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Needs custom data to exist, but then measures the live ball against the referee's
        /// possession team. It passes only when that distance is strictly between 0 and 2.
        /// </summary>
        public ConditionPair IsBallOppHalfLine(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (audioHelpers.GetBallPosition.z * audioHelpers.referee.PossessionTeam.TargetDirection > 0.0f) &&
                         (audioHelpers.GetBallPosition.z * audioHelpers.referee.PossessionTeam.TargetDirection < 2.0f);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true is the ball held and held in the possession team's own half
        /// </summary>
        public ConditionPair IsBallHeldOwnHalf(SpeechContext context)
        {
            // A loose ball or a missing referee fails it. Otherwise it passes when the live ball
            // is behind halfway for the possession team.
            bool result = false;

            if ((AudioHelpers.Instance.referee != null) && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                result = (AudioHelpers.Instance.GetBallPosition.z * AudioHelpers.Instance.referee.PossessionTeam.TargetDirection < 0.0f);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Reads the referee's LastKickType rather than the trigger's KickType, so it reflects the
        /// most recent kick at evaluation time.
        /// </summary>
        public ConditionPair IsKickTypePunt(SpeechContext context)
        {
            bool result = false;

            result = (AudioHelpers.Instance.referee.LastKickType == KickType.Punt);

            return new ConditionPair(result, true);
        }
        #endregion FIELD POSITION QUERIES

        #region ENVIRONMENTAL CONDITIONS

        /// <summary>
        /// Passes when the kick was taken more than 28 behind halfway for the kicking direction.
        /// That is the mirror of the opponent-22 test, measured from the trigger's kicked position.
        /// </summary>
        public ConditionPair KickerInside22(SpeechContext context)
        {
            bool result = false;

            SpeechTriggerData customData = context.Trigger.CustomData;
            if (customData != null)
            {
                result = (customData.BallKickedPosition.z * customData.TargetDirection < -28.0f);
            }

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if the crowd is excited
        /// </summary>
        public ConditionPair IsCrowdExcited(SpeechContext context)
        {
            // Threshold of 50. Excitement between 50 and 60 satisfies both this and
            // ShouldTalkAboutStats.
            bool result = audioHelpers.CrowdExcitementLevel > 50.0f;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if the tackler's team made more than 2 successful tackles in the last 60 seconds
        /// </summary>
        public ConditionPair IsManyTackles(SpeechContext context)
        {
            // Resolves the tackler's team from the trigger's TacklerID. It then counts that team's
            // TackleSuccess stats over a 60 second window ending at the trigger time. More than 2
            // means at least 3.
            bool result = true;

            // CustomData is used here without the null test most trigger-based conditions make.
            int team = audioHelpers.SpeechStatTracker.GetTeam(context.Trigger.CustomData.TacklerID);
            result = audioHelpers.SpeechStatTracker.GetStat(team, SpeechStatData.SpeechStat.TackleSuccess, 60, context.Trigger.TriggerTime) > 2;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if the defending team made more than 2 successful tackles in the last 60 seconds
        /// </summary>
        public ConditionPair IsManyTacklesRecent(SpeechContext context)
        {
            // Same count as IsManyTackles, but for the team opposite the referee's current
            // possession team.
            bool result = true;

            int team = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.PossessionTeam.OtherTeam);
            result = audioHelpers.SpeechStatTracker.GetStat(team, SpeechStatData.SpeechStat.TackleSuccess, 60, context.Trigger.TriggerTime) > 2;
            return new ConditionPair(result, true);
        }

        public ConditionPair LastTackleWithin10(SpeechContext context)
        {
            bool result = false;
            // Passes when the last tackle lies more than 40 along the trigger's possession team
            // direction. It uses the same signed measure as the 22 checks.
            result = (audioHelpers.LastTacklePosition.z * context.Trigger.CustomData.PossessionTeam.TargetDirection > 40.0f);

            return new ConditionPair(result, true);
        }

        /// <summary>
        /// Returns true if game clock passes 20 mins
        /// </summary>
        public ConditionPair IsOver20Min(SpeechContext context)
        {
            // Strictly after 1200 seconds.
            bool result = audioHelpers.GameTime > 20.0f * 60.0f;
            return new ConditionPair(result, true);
        }

        /// <summary>
        /// The null test is on the property, which returns AudioHelpers.Instance. The remaining
        /// tournament and round checks below guard the same way.
        /// </summary>
        public ConditionPair IsWorldCup(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = (audioHelpers.TournamentCondition == GameData.TournamentType.WORLD_CUP);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsFinal(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                // Compares the stored game type with FINAL. The next four conditions test their
                // own single type in the same way.
                retVal = (audioHelpers.GameCondition == GameData.GameType.FINAL);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsSemiFinal(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = (audioHelpers.GameCondition == GameData.GameType.SEMI_FINAL);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsQuarterFinal(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = (audioHelpers.GameCondition == GameData.GameType.QUARTER_FINAL);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsBronzeFinal(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = (audioHelpers.GameCondition == GameData.GameType.BRONZE_FINAL);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsRound16(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = (audioHelpers.GameCondition == GameData.GameType.ROUND);
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsPlayoff(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                // Five game types count as a playoff: ROUND, QUARTER_FINAL, SEMI_FINAL, FINAL and
                // BRONZE_FINAL.
                retVal = (audioHelpers.GameCondition == GameData.GameType.ROUND
                    || audioHelpers.GameCondition == GameData.GameType.QUARTER_FINAL
                    || audioHelpers.GameCondition == GameData.GameType.SEMI_FINAL
                    || audioHelpers.GameCondition == GameData.GameType.FINAL
                    || audioHelpers.GameCondition == GameData.GameType.BRONZE_FINAL
                    );
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsGroupStage(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                // Needs more than one pool and a game type outside the five playoff types.
                retVal = audioHelpers.TeamPoolLists > 1 && !IsPlayoff(context)[0];
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsGSGame1(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                // FocusTeamGamesPlayed counts games already completed, so 0 means this is the
                // first group game. IsGSGame2 to 4 test 1, 2 and 3.
                retVal = audioHelpers.FocusTeamGamesPlayed == 0;
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsGSGame2(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = audioHelpers.FocusTeamGamesPlayed == 1;
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsGSGame3(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = audioHelpers.FocusTeamGamesPlayed == 2;
            }
            return new ConditionPair(retVal, true);
        }

        public ConditionPair IsGSGame4(SpeechContext context)
        {
            bool retVal = false;
            if (audioHelpers != null)
            {
                retVal = audioHelpers.FocusTeamGamesPlayed == 3;
            }
            return new ConditionPair(retVal, true);
        }

        #endregion

        /// <summary>
        /// Returns false when any history entry sharing the context's trigger, played within
        /// timeThreshold seconds, has a ContextName listed in contextTable. Otherwise it returns
        /// true, so true means nothing matching is recent. Example: dspTime 500 with threshold 30
        /// gives a cutoff of 470. An entry played at 480 named C_STATS_SCRUM_GOOD then returns
        /// false.
        /// </summary>
        public bool HasContextBeenTriggeredWithinThreshold(SpeechContext context, double timeThreshold, string[] contextTable)
        {
            bool retVal = true;
            // An empty history skips the loop and returns true.
            if (speechManager.ContextHistory.Count > 0)
            {
                for (int x = 0; x < speechManager.ContextHistory.Count; x++)
                {
                    SpeechContextHistory tempHistory = speechManager.ContextHistory[x];
                    // Only entries whose trigger matches the context's trigger are considered.
                    // Other entries are ignored even if their names appear in the table.
                    if (tempHistory.HasTrigger(context.Trigger))
                    {
                        // A PlayedTime of 0 or less is excluded, so entries with no recorded play
                        // time never block.
                        if (tempHistory.PlayedTime > 0 && tempHistory.PlayedTime > AudioSettings.dspTime - timeThreshold)
                        {
                            for (int y = 0; y < contextTable.Length; y++)
                            {
                                // Exact, case-sensitive string match against each table entry.
                                if (tempHistory.ContextName == contextTable[y])
                                {
                                    retVal = false;
                                    break;
                                }
                            }
                            // Stops the outer scan after the first blocking entry. The inner break
                            // only leaves the table loop.
                            if (!retVal)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }
    }
}
