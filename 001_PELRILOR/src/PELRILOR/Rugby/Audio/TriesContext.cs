/*
 * Builds the table of speech contexts for tries and goal kicks. CreateContextConditions makes a
 * TriesConditions from the SpeechManager, and GetContexts then returns a fresh list of
 * SpeechContext entries whose Condition delegates are bound to that object. The list holds M_
 * entries, then C_ entries, each split into a try block and a kicking block. Try entries use the
 * Try, TryPenalty or TryScrum triggers; kick entries use GoalKickStart, GoalKickRunUp,
 * GoalKickSuccess, GoalKickFailure, DropGoalAttempt, Kick or BallHitPost. CreateContextConditions
 * must run before GetContexts, because building the first entry already reads the conditions
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
    /// <summary>
    /// Context subclass whose only state is the conditions object. Its entries are data, not logic:
    /// every decision is either a literal setting on a SpeechContext or a delegate into
    /// TriesConditions. A new situation is therefore usually a new entry plus a new condition
    /// method, not a change here.
    /// </summary>
    public class TriesContext : Context
    {
        /// <summary>
        /// TriesConditions instance that every Condition delegate in GetContexts is created
        /// against. It stays null from construction until CreateContextConditions assigns it. Each
        /// delegate keeps a reference to whichever instance was in the field when GetContexts ran,
        /// so replacing the field later does not retarget contexts already handed out.
        /// </summary>
        private TriesConditions conditions;

        /// <summary>
        /// Does no work, so conditions is still null when construction ends. A caller has to go
        /// through CreateContextConditions with a SpeechManager before asking for contexts.
        /// </summary>
        public TriesContext() {

        }

        /// <summary>
        /// Overrides the Context hook that prepares condition state. Calling it a second time
        /// replaces the TriesConditions used by later GetContexts calls only; lists built earlier
        /// keep delegates that point at the previous object and go on evaluating against it.
        /// </summary>
        public override void CreateContextConditions(SpeechManager speechManager)
        {
            // A new TriesConditions for each call; nothing from an earlier instance carries over
            // to the new one through this class.
            conditions = new TriesConditions(speechManager);
        }

        /// <summary>
        /// Builds and returns a new list on every call, so each caller gets its own SpeechContext
        /// objects with the time and counter fields at zero. Entries go in a fixed order: TryMain,
        /// then the ungrouped and KickMain kick entries, then TryColour, the ungrouped stats
        /// entries and KickColour. The first entry reads conditions while building its delegates,
        /// so the call throws NullReferenceException if CreateContextConditions has not run.
        /// </summary>
        public override List<SpeechContext> GetContexts()
        {
            // Entries are only appended below; nothing sorts or removes them, so a caller that
            // walks the list sees them in the order written here.
            var contexts = new List<SpeechContext>();

            // Baseline TryMain entry: GenericTry plus BreakawaySecondaryNotSaid, priority 97 and
            // Expiry 10f. Nested initializers such as ContextGroup = { ... } and Conditions = {
            // ... } call Add on collections the SpeechContext already holds rather than assigning
            // new ones. SpeechContext therefore has to create those collections itself, or the
            // initializer throws.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.GenericTry),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),

                },

                // Audio Outputs
                OutputEvents = "M_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same Try trigger, group, Interrupt and ClearGroup as the generic entry, but priority
            // 98 and Chance 40, with only BreakawaySecondaryNotSaid as a condition. It plays
            // MULTIBANK_pn with OutputParam trys. It is the one entry in the list that sets
            // BankIndex, here to -1; every other entry leaves BankIndex at whatever SpeechContext
            // starts it with.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_PLAYER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                Chance = 40,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },

                // Audio Outputs
                OutputEvents = "MULTIBANK_pn",
                BankIndex = -1,
                OutputParam = SpeechContextManager.OutputParam.trys,

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Mirrors the generic try entry with CornerTry in place of GenericTry, keeping
            // priority 97 and leaving Chance unset. C_TRY_CORNER further down checks CornerTry
            // alone, without the BreakawaySecondaryNotSaid guard that this entry carries.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_CORNER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.CornerTry),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),

                },

                // Audio Outputs
                OutputEvents = "M_TRY_CORNER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Same pattern as the corner entry with TryUnderPosts as the location check, at
            // priority 97. Its commentary counterpart is named C_TRY_UNDER_THE_POSTS rather than
            // C_TRY_POSTS, so searching by the M_ name does not find it.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_POSTS",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TryUnderPosts),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),

                },

                // Audio Outputs
                OutputEvents = "M_TRY_POSTS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Uses the TryPenalty trigger instead of Try and has no Conditions block, so its
            // Conditions collection stays as SpeechContext creates it and the entry never reads
            // the conditions field. Priority 99 is the top value used anywhere in this list.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_PENALTY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.TryPenalty,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Audio Outputs
                OutputEvents = "M_TRY_PENALTY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same shape as the penalty-try entry but on the TryScrum trigger: priority 99,
            // Interrupt and ClearGroup set, no conditions. These two are the only TryMain entries
            // whose trigger is not Try.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_SCRUM",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.TryScrum,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Audio Outputs
                OutputEvents = "M_TRY_SCRUM",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Counterpart of M_TRY_PLAYER: same priority 98, Chance 40, lone
            // BreakawaySecondaryNotSaid check and OutputParam trys. It plays MULTIBANK_tm instead
            // of MULTIBANK_pn and leaves BankIndex unset.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_TEAM",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                Chance = 40,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },
                

                // Audio Outputs
                OutputEvents = "MULTIBANK_tm",
                OutputParam = SpeechContextManager.OutputParam.trys,

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Needs four checks from the shared conditions object: IsTimeRunningOut,
            // IsTeamWinning, IsScoreNotClose and IsNotScoreBlowOut. MinRepTime 9999 is the largest
            // repeat value in the list and is shared by the other score-state try entries,
            // COULD_WIN, CONSOLATION and WINNING_TRY. The output is MULTIBANK_tm, as in
            // M_TRY_TEAM, but with OutputParam clinching_try. The // Conditions comment sits above
            // MinRepTime, not above the Conditions block.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_CLINCHING_TEAM",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Conditions
                MinRepTime = 9999,

                Conditions =
                {
                
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsScoreNotClose),
                    new SpeechConditions.Condition(conditions.IsNotScoreBlowOut),
                },
                

                // Audio Outputs
                OutputEvents = "MULTIBANK_tm",
                OutputParam = SpeechContextManager.OutputParam.clinching_try,

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Unlike the location entries, this one has no BreakawaySecondaryNotSaid check. It
            // needs IsAbsoluteFirstTry and IsUnder20Min, with Chance 60 at priority 97.
            // C_TRY_ABSOLUTE_FIRST repeats the same two conditions and the same Chance at priority
            // 91.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_ABSOLUTE_FIRST",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 60,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsAbsoluteFirstTry),
                    new SpeechConditions.Condition(conditions.IsUnder20Min),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_ABSOLUTE_FIRST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Three conditions at priority 98: TackleTriggered, ForwardsActive and
            // BreakawaySecondaryNotSaid, with Chance left unset. C_TRY_BASHING_OVER keeps the
            // first two and drops the breakaway guard.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_BASHING_OVER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TackleTriggered),
                    new SpeechConditions.Condition(conditions.ForwardsActive),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),

                },

                // Audio Outputs
                OutputEvents = "M_TRY_BASHING_OVER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsTeamScoreClose, IsTeamLosing and IsOver60Min at priority 98. Unlike the
            // consolation entry that follows, it sets no MinRepTime, so its repeat spacing is
            // whatever SpeechContext starts with.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_BRINGS_SCORES_CLOSER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamScoreClose),
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsOver60Min),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_BRINGS_SCORES_CLOSER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Shares IsTeamLosing with the entry above but pairs it with IsTimeRunningOut and
            // IsScoreNotClose. It runs at priority 98 with MinRepTime 9999, and the // Conditions
            // comment again precedes MinRepTime. IsScoreNotClose and IsTeamScoreClose are
            // different condition methods, so these two entries are not one check and its negation
            // in code.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_CONSOLATION_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,

                // Conditions

                MinRepTime = 9999,

                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsScoreNotClose),
                },
                
                
                // Audio Outputs
                OutputEvents = "M_TRY_CONSOLATION_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsTeamWinning with IsScoreClose, rather than IsScoreNotClose, sets it apart from the
            // clinching and winning-try entries. TimeNotGone80Min adds a bound on top of
            // IsTimeRunningOut. Priority 99 and MinRepTime 9999.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_COULD_WIN",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Conditions
                MinRepTime = 9999,

                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsScoreClose),
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.TimeNotGone80Min)
                },

                // Audio Outputs
                OutputEvents = "M_TRY_COULD_WIN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsBreakawayTry together with BreakawaySecondaryNotSaid at priority 98 with Chance
            // unset. The C_ version checks IsBreakawayTry alone.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_EXCELLENT_RUN",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsBreakawayTry),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_EXCELLENT_RUN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same priority 97, Chance 60 and IsUnder20Min as the absolute-first entry, with
            // IsTeamFirstPoints in place of IsAbsoluteFirstTry. Both entries can be valid on the
            // same try if both checks pass, and they share one priority.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_FIRST_POINTS",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 60,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamFirstPoints),
                    new SpeechConditions.Condition(conditions.IsUnder20Min),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_FIRST_POINTS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsManyMissedTackles plus the breakaway guard at priority 98, with no Chance. The C_
            // version at priority 92 uses IsManyMissedTackles alone.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_POOR_DEFENSE",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsManyMissedTackles),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_POOR_DEFENSE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Three conditions at priority 98 with Chance 50: IsManyTacklesRecent,
            // LastTackleWithin10 and BreakawaySecondaryNotSaid. C_TRY_PRESSURE keeps the two
            // tackle checks but sets no Chance.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_PRESSURE",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                Chance = 50,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsManyTacklesRecent),
                    new SpeechConditions.Condition(conditions.LastTackleWithin10),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_PRESSURE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Its conditions are the clinching entry's four plus IsNotLastMinute. Both sit at
            // priority 99 with MinRepTime 9999 on the Try trigger, but this entry plays its own
            // M_TRY_WINNING_TRY event instead of MULTIBANK_tm with a parameter.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_WINNING_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Conditions
                MinRepTime = 9999,
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsScoreNotClose),
                    new SpeechConditions.Condition(conditions.IsNotScoreBlowOut),
                    new SpeechConditions.Condition(conditions.IsNotLastMinute)
                },

                // Audio Outputs
                OutputEvents = "M_TRY_WINNING_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Last TryMain entry: TryFromLineout plus the breakaway guard, priority 98 and Chance
            // 50. The kick entries that follow start without a ContextGroup and with Interrupt
            // false.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_TRY_FROM_LINEOUT",
                ContextGroup = { SpeechContextManager.ContextGroups.TryMain },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = true,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                Chance = 50,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TryFromLineout),
                    new SpeechConditions.Condition(conditions.BreakawaySecondaryNotSaid),
                },

                // Audio Outputs
                OutputEvents = "M_TRY_FROM_LINEOUT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // KICKING METHOD

            contexts.Add(new SpeechContext()
            {
                ContextName = "M_CONVERSION_PREP",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickStart,
                Interrupt = false,
                Expiry = 1,
                Priority = 97,
                Chance = 20,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "M_CONVERSION_PREP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Like M_CONVERSION_PREP just above, it has no ContextGroup and no ClearGroup,
            // Interrupt false, and Expiry 1, an int literal converted to the same value as 1f.
            // Both use priority 97 on GoalKickStart. This one raises Chance from 20 to 40 and adds
            // IsNotShootout beside IsGameStatePenaltyKick.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_PENALTY_PREP",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickStart,
                Interrupt = false,
                Expiry = 1,
                Priority = 97,
                Chance = 40,

                // Conditions                
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStatePenaltyKick),
                    new SpeechConditions.Condition(conditions.IsNotShootout),
                },

                // Audio Outputs
                OutputEvents = "M_PENALTY_PREP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The only entry on GoalKickRunUp. It has no conditions, Chance 20 and priority 96,
            // the lowest priority among the M_ kick entries, and like the two prep entries it has
            // no group.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_GOAL_KICK_RUNUP",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickRunUp,
                Interrupt = false,
                Expiry = 1,
                Priority = 96,
                Chance = 20,

                // Audio Outputs
                OutputEvents = "M_GOAL_KICK_RUNUP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // First KickMain entry. Every KickMain entry includes NotGroup5Sec in its Conditions
            // except M_KICK_HITPOST, which has no conditions at all. Here it is paired with
            // IsGameStateConversion at priority 97 and Chance 30 on GoalKickSuccess.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_SUCCESS_CONVERSION_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_SUCCESS_CONVERSION_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Success line for penalty goals: NotGroup5Sec, IsGameStatePenaltyKick and
            // IsNotShootout. C_KICK_SUCCESS_PENALTY_GEN later checks only IsGameStatePenaltyKick,
            // with no shootout guard.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_SUCCESS_PENALTY_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsGameStatePenaltyKick),
                    new SpeechConditions.Condition(conditions.IsNotShootout),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_SUCCESS_PENALTY_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Named as a success line but triggered by DropGoalAttempt, not GoalKickSuccess. The
            // success test itself is the IsDropKickGood condition, checked beside NotGroup5Sec.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_SUCCESS_DROP_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.DropGoalAttempt,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsDropKickGood),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_SUCCESS_DROP_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Only NotGroup5Sec guards it, so it is valid on any GoalKickFailure that passes that
            // check. It shares priority 97 and Chance 30 with most of the more specific failure
            // entries that follow.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),   
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Adds IsGoalKickSimple to the failure trigger. The same condition also gates
            // C_KICK_SUCCESS_SIMPLE on the success trigger.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_EASY",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsGoalKickSimple),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_EASY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Adds IsKickFallShort. That condition also appears in M_KICK_FAIL_LONG and in the C_
            // short and just-short failure entries.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickFallShort),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Uses IsKickTargetWellShort rather than IsKickFallShort, and is set one priority
            // higher, at 98, than the plain short entry's 97.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_WELL_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTargetWellShort),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_WELL_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Pairs IsGoalKickLong with IsKickFallShort, so both must be attached checks on the
            // same kick. C_KICK_SUCCESS_LONG uses IsGoalKickLong alone on the success trigger.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_LONG",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsGoalKickLong),
                    new SpeechConditions.Condition(conditions.IsKickFallShort),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_LONG",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // First of four directional failure entries. Each pairs one direction check with
            // IsKickTargetNotShort, and all four keep priority 97 and Chance 30.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_JUSTLEFT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickJustLeft),
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_JUSTLEFT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Right-hand counterpart of the entry above: IsKickJustRight with
            // IsKickTargetNotShort.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_JUSTRIGHT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickJustRight),
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_JUSTRIGHT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Wide-left variant: IsKickWideLeft with IsKickTargetNotShort. The M_ set has no
            // undirected wide entry; only the C_ set has one, C_KICK_FAIL_WIDE.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_WIDELEFT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickWideLeft),
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_WIDELEFT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Wide-right variant: IsKickWideRight with IsKickTargetNotShort, otherwise identical
            // to the wide-left entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_WIDERIGHT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickWideRight),
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_WIDERIGHT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // At priority 99 it is the highest of the KickMain failure entries, and it sets no
            // Chance. It needs IsRefDelayGame, while the C_ goal-kick failure entries from
            // C_KICK_FAIL_GEN to C_KICK_FAIL_AGAIN each carry IsNotRefDelayGame.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_GOAL_KICK_DELAY",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 99,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),   
                    new SpeechConditions.Condition(conditions.IsRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "M_GOAL_KICK_DELAY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Uses the general Kick trigger, so IsKickTypeDrop and IsValidDropkick narrow it to
            // drop kicks. The no-good result sits apart in DelayedConditions. ContextName and
            // OutputEvents differ: it plays M_KICK_FAIL_GEN, the same event as the goal-kick
            // failure entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_DROP_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),

                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same immediate conditions as the drop-fail entry above. It adds IsDropKickShort to
            // the delayed list and plays the goal-kick event M_KICK_FAIL_SHORT.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_DROP_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),

                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                    new SpeechConditions.Condition(conditions.IsDropKickShort),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Delayed list holds IsDropKickNoGood and IsDropKickWideRight. Output reuses
            // M_KICK_FAIL_WIDERIGHT from the goal-kick failure set.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_DROP_WIDERIGHT",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),

                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                    new SpeechConditions.Condition(conditions.IsDropKickWideRight),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_WIDERIGHT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Left-hand twin of the entry above: delayed IsDropKickWideLeft, output
            // M_KICK_FAIL_WIDELEFT.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_DROP_WIDELEFT",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,
                Chance = 30,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),

                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                    new SpeechConditions.Condition(conditions.IsDropKickWideLeft),

                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_WIDELEFT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Chance 0, the lowest Chance value in the list, shared only with the two hit-post
            // kick entries below. It adds IsKickerNotPlayer to the drop checks and, unlike the
            // other drop-fail entries, plays its own named event.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_FAIL_DROP_NONKICKER",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 97,

                // Conditions
                Chance = 0,

                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),
                    new SpeechConditions.Condition(conditions.IsKickerNotPlayer),
                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_FAIL_DROP_NONKICKER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The only entry on BallHitPost and the only KickMain entry with Interrupt true. It
            // has Expiry 1f, MinRepTime 10 and no conditions, so it never reads the conditions
            // field.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_HITPOST",
                TriggerName = SpeechContextManager.SpeechTrigger.BallHitPost,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = true,
                ClearGroup = true,
                Expiry = 1f,
                Priority = 99,
                MinRepTime = 10,

                // Audio Outputs
                OutputEvents = "M_KICK_HITPOST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Checks IsKickHitPost on GoalKickFailure at priority 99 with MinRepTime 10 and Chance
            // 0. The matching success entry follows.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_HITPOST_FAIL",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 1f,
                Priority = 99,
                MinRepTime = 10,
                Chance = 0,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_HITPOST_FAIL",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same settings as the failure hit-post entry, Chance 0 included, but on
            // GoalKickSuccess with its own event.
            contexts.Add(new SpeechContext()
            {
                ContextName = "M_KICK_HITPOST_SUCCESS",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickMain },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 1f,
                Priority = 99,
                MinRepTime = 10,
                Chance = 0,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.NotGroup5Sec),
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                },

                // Audio Outputs
                OutputEvents = "M_KICK_HITPOST_SUCCESS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });



            //
            // COMMENTARY BELOW
            //

            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 90,

                // Audio Outputs
                OutputEvents = "C_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // C_TRY just above is the unconditioned TryColour entry: Interrupt false, Expiry 20f,
            // priority 90, the lowest priority in the list. This corner entry uses Expiry 20, an
            // int converted to the same value, priority 92, Chance 80, and CornerTry alone.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_CORNER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20,
                Priority = 92,
                Chance = 80,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.CornerTry),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_CORNER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Same conditions and Chance as M_TRY_ABSOLUTE_FIRST, at priority 91. Only this entry
            // and C_TRY_FIRST_POINTS use 91.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_ABSOLUTE_FIRST",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 91,
                Chance = 60,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsAbsoluteFirstTry),
                    new SpeechConditions.Condition(conditions.IsUnder20Min),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_ABSOLUTE_FIRST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // TackleTriggered and ForwardsActive without the breakaway guard the M_ version adds,
            // at priority 93.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_BASHING_OVER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TackleTriggered),
                    new SpeechConditions.Condition(conditions.ForwardsActive),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_BASHING_OVER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same three conditions as M_TRY_BRINGS_SCORES_CLOSER: IsTeamScoreClose, IsTeamLosing
            // and IsOver60Min, at priority 93 with no MinRepTime.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_BRINGS_SCORES_CLOSER",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamScoreClose),
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsOver60Min),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_BRINGS_SCORES_CLOSER",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Same conditions as the M_ consolation entry, with MinRepTime 9999 and priority 94,
            // the top priority used by TryColour entries.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_CONSOLATION_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 94,

                // Conditions
                MinRepTime = 9999,
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsScoreNotClose),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_CONSOLATION_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsTeamWinning, IsScoreClose, IsTimeRunningOut and TimeNotGone80Min, as in
            // M_TRY_COULD_WIN, with MinRepTime 9999 at priority 94.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_COULD_WIN",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 94,

                // Conditions
                MinRepTime = 9999,

                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsScoreClose),
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.TimeNotGone80Min)
                },

                // Audio Outputs
                OutputEvents = "C_TRY_COULD_WIN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsBreakawayTry alone at priority 93. There is no BreakawaySecondaryNotSaid check on
            // any C_ entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_EXCELLENT_RUN",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsBreakawayTry),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_EXCELLENT_RUN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsTeamFirstPoints and IsUnder20Min with Chance 60 at priority 91, matching the M_
            // first-points entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_FIRST_POINTS",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 91,
                Chance = 60,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamFirstPoints),
                    new SpeechConditions.Condition(conditions.IsUnder20Min),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_FIRST_POINTS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The only entry that uses IsLongRun, and it has no M_ counterpart. Priority 93 and no
            // Chance.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_LONG_RUN",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 93,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsLongRun),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_LONG_RUN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsManyMissedTackles alone at priority 92, with no Chance set.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_POOR_DEFENSE",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsManyMissedTackles),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_POOR_DEFENSE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The two tackle checks from M_TRY_PRESSURE at priority 93. Where the M_ entry sets
            // Chance 50, this one leaves Chance unset.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_PRESSURE",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 93,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsManyTacklesRecent),
                    new SpeechConditions.Condition(conditions.LastTackleWithin10),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_PRESSURE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // TryUnderPosts alone with Chance 80 at priority 92, the same settings as C_TRY_CORNER
            // apart from the condition.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_UNDER_THE_POSTS",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 92,
                Chance = 80,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TryUnderPosts),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_UNDER_THE_POSTS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Five conditions, as in M_TRY_WINNING_TRY, ending with IsNotLastMinute. MinRepTime
            // 9999 and priority 94.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_WINNING_TRY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 94,

                // Conditions
                MinRepTime = 9999,
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsScoreNotClose),
                    new SpeechConditions.Condition(conditions.IsNotScoreBlowOut),
                    new SpeechConditions.Condition(conditions.IsNotLastMinute)
                },

                // Audio Outputs
                OutputEvents = "C_TRY_WINNING_TRY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The only TryColour entry not on the Try trigger. It uses TryPenalty with no
            // conditions at priority 94. No C_ entry uses TryScrum.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_PENALTY",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.TryPenalty,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20f,
                Priority = 94,

                // Audio Outputs
                OutputEvents = "C_TRY_PENALTY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // TryFromLineout alone with Chance 60 at priority 93, and Expiry written as the int
            // 20. It is the last TryColour entry before the kicking entries.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_TRY_FROM_LINEOUT",
                ContextGroup = { SpeechContextManager.ContextGroups.TryColour },
                TriggerName = SpeechContextManager.SpeechTrigger.Try,
                Interrupt = false,
                ClearGroup = true,
                Expiry = 20,
                Priority = 93,
                Chance = 60,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.TryFromLineout),
                },

                // Audio Outputs
                OutputEvents = "C_TRY_FROM_LINEOUT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // KICKING METHOD

            contexts.Add(new SpeechContext(){
                ContextName = "C_STATS_GOALKICK_GOOD",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickStart,
                Interrupt = false,
                Expiry = 10,
                Priority = 99,
                MinRepTime = 9999,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.PlayerGoodGoalKicking),
                    new SpeechConditions.Condition(conditions.IsNotShootout),
                },

                // Audio Outputs
                OutputEvents = "C_STATS_GOALKICK_GOOD",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Like C_STATS_GOALKICK_GOOD above, it has no group, runs on GoalKickStart at priority
            // 99 with MinRepTime 9999 and Expiry 10, and requires IsNotShootout. The pair differ
            // only in PlayerGoodGoalKicking versus PlayerBadGoalKicking and in the output event.
            // Their priority is above the 97 of the M_ prep entries on the same trigger.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_STATS_GOALKICK_BAD",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickStart,
                Interrupt = false,
                Expiry = 10,
                Priority = 99,
                MinRepTime = 9999,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.PlayerBadGoalKicking),
                    new SpeechConditions.Condition(conditions.IsNotShootout),
                },

                // Audio Outputs
                OutputEvents = "C_STATS_GOALKICK_BAD",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // First KickColour entry: IsGameStateConversion alone at priority 92 on
            // GoalKickSuccess, with no NotGroup5Sec. No C_ entry uses NotGroup5Sec.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_CONVERSION",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_CONVERSION",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // ContextName ends in _GEN but OutputEvents is C_KICK_SUCCESS_PENALTY. There is no
            // shootout check here, unlike the M_ penalty success entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_PENALTY_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStatePenaltyKick),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_PENALTY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Penalty success with PlayerGoodGoalKicking at priority 93 and Chance 70.
            // PlayerGoodGoalKicking also gates C_STATS_GOALKICK_GOOD and C_KICK_SUCCESS_GOODDAY.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_PENALTY_AGAIN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,
                Chance = 70,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStatePenaltyKick),
                    new SpeechConditions.Condition(conditions.PlayerGoodGoalKicking),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_PENALTY_AGAIN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });
            
            // Like M_KICK_SUCCESS_DROP_GEN, it fires on DropGoalAttempt and relies on
            // IsDropKickGood, at priority 92 with no Chance.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_DROP",
                TriggerName = SpeechContextManager.SpeechTrigger.DropGoalAttempt,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickGood),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_DROP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsScoreTied with IsTimeRunningOut and no game-state check, so it is valid for
            // conversions and penalty goals alike. Priority 93.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_TYING",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsScoreTied),
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_TYING",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Four conditions: IsTimeRunningOut, IsTeamWinning, IsTeamLeadConv and
            // IsNotScoreBlowOut, at priority 92. There is no game-state check here either.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_WINNING",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTimeRunningOut),
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsTeamLeadConv),
                    new SpeechConditions.Condition(conditions.IsNotScoreBlowOut),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_WINNING",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // MinRepTime 120 appears only on this entry, between the 10 of the post and crossbar
            // entries and the 9999 of the once-off entries. It needs IsTeamWinning,
            // IsGameStateConversion and IsScoreBlowOut.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_EXTEND_LEAD",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                MinRepTime = 120,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                    new SpeechConditions.Condition(conditions.IsScoreBlowOut),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_EXTEND_LEAD",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsTeamLeadConv, IsTeamWinning and IsGameStateConversion at priority 93. It shares
            // IsTeamLeadConv and IsTeamWinning with C_KICK_SUCCESS_WINNING but adds the
            // conversion-state check.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_TAKES_LEAD",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsTeamLeadConv),
                    new SpeechConditions.Condition(conditions.IsTeamWinning),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_TAKES_LEAD",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsFirstGoalKick with IsUnder20Min and Chance 50 at priority 92, the kick counterpart
            // of the first-points try entries.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_FIRST",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                Chance = 50,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsFirstGoalKick),
                    new SpeechConditions.Condition(conditions.IsUnder20Min),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_FIRST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsGoalKickLong alone at priority 92. The M_ set has no success entry for long kicks,
            // only the failure one.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_LONG",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGoalKickLong),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_LONG",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsGoalKickOwnEnd is used only here, at priority 93.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_OWNEND",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGoalKickOwnEnd),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_OWNEND",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Conversion case for a losing team: IsGameStateConversion, IsTeamLosing and
            // IsTeamScoreClose at priority 93.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_BACKINTO_CONV",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsTeamScoreClose),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_BACKINTO_CONV",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Penalty twin of the entry above. It checks IsTeamScoreClosePen instead of
            // IsTeamScoreClose, so the two entries use separate closeness tests.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_BACKINTO_PEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGameStatePenaltyKick),
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsTeamScoreClosePen),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_BACKINTO_PEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // PlayerGoodGoalKicking limited to conversions by IsGameStateConversion, at priority
            // 92 with no Chance.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_GOODDAY",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.PlayerGoodGoalKicking),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_GOODDAY",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsScoreBlowOut, IsTeamLosing and IsGameStateConversion at priority 92. It differs
            // from the extend-lead entry by IsTeamLosing instead of IsTeamWinning and by its
            // MinRepTime being unset.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_NOT_IMP",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsScoreBlowOut),
                    new SpeechConditions.Condition(conditions.IsTeamLosing),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_NOT_IMP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsGoalKickSimple with IsGameStateConversion, Chance 50, priority 92. The same
            // simple-kick check gates M_KICK_FAIL_EASY on failures.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_SIMPLE",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                Chance = 50,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsGoalKickSimple),
                    new SpeechConditions.Condition(conditions.IsGameStateConversion),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_SIMPLE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // First KickColour failure entry. Its only condition is IsNotRefDelayGame, and at
            // Chance 20 it carries the lowest nonzero Chance among the C_ kick failures.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_GEN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                Chance = 20,

                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame),   
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_GEN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsKickFallShort with the delay guard, Chance 50, priority 92.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                Chance = 50,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickFallShort),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Needs both IsKickFallShort and IsKickTargetJustShort plus the delay guard. The M_
            // set has no just-short entry.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_JUST_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickFallShort),
                    new SpeechConditions.Condition(conditions.IsKickTargetJustShort),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_JUST_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsKickTargetWellShort at priority 93, one above the other short entries, mirroring
            // the 97 to 98 step in the M_ set.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_WELL_SHORT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 93,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetWellShort),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_WELL_SHORT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsKickWide with IsKickTargetNotShort, the undirected wide case; the M_ set only has
            // the left and right versions.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_WIDE",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                    new SpeechConditions.Condition(conditions.IsKickWide),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_WIDE",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Wide-left with the not-short and delay guards at priority 92.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_WIDE_LEFT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                    new SpeechConditions.Condition(conditions.IsKickWideLeft),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_WIDE_LEFT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Wide-right with the not-short and delay guards at priority 92.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_WIDE_RIGHT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                    new SpeechConditions.Condition(conditions.IsKickWideRight),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_WIDE_RIGHT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Just-left with the not-short and delay guards at priority 92.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_JUST_LEFT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                    new SpeechConditions.Condition(conditions.IsKickJustLeft),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_JUST_LEFT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Just-right with the not-short and delay guards at priority 92.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_JUST_RIGHT",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTargetNotShort),
                    new SpeechConditions.Condition(conditions.IsKickJustRight),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame), 
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_JUST_RIGHT",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // PlayerBadGoalKicking with the delay guard and Chance 70, the failure mirror of
            // C_KICK_SUCCESS_PENALTY_AGAIN. This one is not limited to penalty kicks.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_AGAIN",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                Chance = 70,

                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.PlayerBadGoalKicking),
                    new SpeechConditions.Condition(conditions.IsNotRefDelayGame),   
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_AGAIN",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });



            // Kick-trigger drop failure. Immediate checks are IsKickTypeDrop and IsValidDropkick,
            // with IsDropKickNoGood delayed, matching M_KICK_FAIL_DROP_GEN without NotGroup5Sec.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_DROP",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 92,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),
                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_DROP",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // IsKickHitPost on GoalKickFailure at priority 98 with MinRepTime 10. Unlike the other
            // C_ failure entries, it has no IsNotRefDelayGame check.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_POST",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Crossbar version of the entry above: IsKickHitCrossbar, same priority and
            // MinRepTime, and also without the delay guard.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_CROSS",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitCrossbar),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_CROSS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Drop-kick post case. IsKickHitPost sits in DelayedConditions beside
            // IsDropKickNoGood, and the output reuses C_KICK_FAIL_POST.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_DROP_POST",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),

                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Drop-kick crossbar case with IsKickHitCrossbar delayed. Output reuses
            // C_KICK_FAIL_CROSS.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_FAIL_DROP_CROSS",
                TriggerName = SpeechContextManager.SpeechTrigger.Kick,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickTypeDrop),
                    new SpeechConditions.Condition(conditions.IsValidDropkick),
                },

                DelayedConditions =
                {
                    new SpeechConditions.Condition(conditions.IsDropKickNoGood),
                    new SpeechConditions.Condition(conditions.IsKickHitCrossbar),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_FAIL_CROSS",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // IsKickHitPost on GoalKickSuccess at priority 98 with MinRepTime 10.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_POST",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Crossbar success entry. OutputEvents is C_KICK_SUCCESS_POST, the same event as the
            // post entry above; only the condition and ContextName differ.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_CROSS",
                TriggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitCrossbar),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });


            // Drop-goal post case on DropGoalAttempt: IsKickHitPost with IsDropKickGood, priority
            // 98, MinRepTime 10.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_DROP_POST",
                TriggerName = SpeechContextManager.SpeechTrigger.DropGoalAttempt,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitPost),
                    new SpeechConditions.Condition(conditions.IsDropKickGood),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_DROP_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // Crossbar drop-goal case. Like the goal-kick crossbar entry, it plays the post event,
            // here C_KICK_SUCCESS_DROP_POST.
            contexts.Add(new SpeechContext()
            {
                ContextName = "C_KICK_SUCCESS_DROP_CROSS",
                TriggerName = SpeechContextManager.SpeechTrigger.DropGoalAttempt,
                ContextGroup = { SpeechContextManager.ContextGroups.KickColour },
                Interrupt = false,
                ClearGroup = true,
                Expiry = 10f,
                Priority = 98,
                MinRepTime = 10,
                
                // Conditions
                Conditions =
                {
                    new SpeechConditions.Condition(conditions.IsKickHitCrossbar),
                    new SpeechConditions.Condition(conditions.IsDropKickGood),
                },

                // Audio Outputs
                OutputEvents = "C_KICK_SUCCESS_DROP_POST",

                // Time variables
                TimeStamp = 0,
                PlayedTime = 0,

                // Context stats
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0,
            });

            // The list goes back to the caller and no field keeps it, so the caller alone holds
            // these entries and the counters they carry.
            return contexts;
        }
    }
}
