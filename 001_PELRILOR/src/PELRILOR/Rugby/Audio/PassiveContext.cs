/*
 * Builds the list of passive-commentary speech contexts. Each SpeechContext sets a name, a
 * trigger, a priority, timing and chance settings, an output event and parameter, and a list of
 * condition delegates. CreateContextConditions must run before GetContexts. GetContexts binds
 * every delegate to the conditions field, and converting a method group on a null instance throws.
 * Each GetContexts call returns new objects with timestamps and counters at zero. Entries from an
 * earlier call keep their own state and stay bound to the PassiveConditions instance that existed
 * when they were built. The entries fall into families (field position, run, breakaway, clock,
 * score) that share condition sets and differ mainly in output or time gating.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
    public class PassiveContext : Context
    {
        /// <summary>
        /// This is the single source for every condition delegate in GetContexts. It stays null
        /// until CreateContextConditions assigns it.
        /// </summary>
        private PassiveConditions conditions;

        public PassiveContext() : base() { }

        /// <summary>
        /// This creates a new conditions object each call. Contexts already returned keep their
        /// delegates bound to the previous instance; only lists built afterwards use the new one.
        /// </summary>
        public override void CreateContextConditions(SpeechManager spchMan)
        {
            conditions = new PassiveConditions(spchMan);
        }

        /// <summary>
        /// Priorities used below are 27 for field-position and clock lines, 32 for score lines, 47
        /// for the run line, and 56 to 58 for breakaway lines. Only the breakaway pair sets
        /// Interrupt to true.
        /// </summary>
        public override List<PELRILOR.Rugby.Audio.SpeechContext> GetContexts()
        {
            List<SpeechContext> contexts = new List<SpeechContext>();

            // These four conditions are the same as M_POSITION_OPP22's, so both entries become
            // valid on the same frames and differ only in OutputEvents and OutputParam.
            // IsBallOnOpp22 requires a held ball with projected z in [26, 28). For example, 27
            // passes and 28 fails.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TEAM_OPP22M",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 3.00,
                Priority = 27,
                MinRepTime = 60.00,
                OutputEvents = "MULTIBANK_tm",
                OutputParam = SpeechContextManager.OutputParam.TwentyTwo_metre,
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsBallOnOpp22),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsBallInBounds)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // IsBallAcrossHalf only tests forward movement since the previous frame and passes
            // even for a loose ball. This entry does not list IsBallBeingCarried, which is the one
            // condition that separates it from M_POSITION_OPPHALF.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TEAM_OPPHALF",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 3.00,
                Priority = 27,
                MinRepTime = 60.00,
                OutputEvents = "MULTIBANK_tm",
                OutputParam = SpeechContextManager.OutputParam.over_half,
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsBallAcrossHalf),
                    new SpeechConditions.Condition(conditions.IsBallOppHalfLine),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsBallInBounds)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This is the only entry on the Run trigger rather than Passive. It is in the Run
            // context group, sets DoNotInterrupt, and leaves MinRepTime unset, unlike the 60 used
            // by the position lines. It uses the MULTIBANK_pn event with the runs parameter.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_RUN_PLAYER",
                TriggerName = SpeechContextManager.SpeechTrigger.Run,
                ContextGroup = new List<SpeechContextManager.ContextGroups>() {
                    SpeechContextManager.ContextGroups.Run
                },
                Interrupt = false,
                DoNotInterrupt = true,
                Expiry = 1.00,
                Priority = 47,
                OutputEvents = "MULTIBANK_pn",
                OutputParam = SpeechContextManager.OutputParam.runs,
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsBallBeingCarried),
                    new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState),
                    new SpeechConditions.Condition(conditions.IsNotBreakawaySaid),
                    new SpeechConditions.Condition(conditions.IsBallNotInEZ)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This condition list matches M_BREAKAWAY_PLAYER's entry for entry, at the same
            // Priority of 58, so the two are valid together. They differ only in OutputParam:
            // excited here, breaks there. Changing one list without the other makes the pair
            // diverge.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_BREAKAWAY_EXCITED",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                ContextGroup = new List<SpeechContextManager.ContextGroups>() {
                    SpeechContextManager.ContextGroups.Breakaway
                },
                Interrupt = true,
                DoNotInterrupt = true,
                Expiry = 1.00,
                Priority = 58,
                OutputEvents = "MULTIBANK_pn",
                OutputParam = SpeechContextManager.OutputParam.excited,
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup),
                    new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState),
                    new SpeechConditions.Condition(conditions.NotAfterRun),
                    new SpeechConditions.Condition(conditions.IsBallBeingCarried)

                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This is the breaks-parameter twin of the entry above. Both are in the Breakaway
            // group with Interrupt and DoNotInterrupt set, Expiry 1, and no MinRepTime.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_BREAKAWAY_PLAYER",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                ContextGroup = new List<SpeechContextManager.ContextGroups>() {
                    SpeechContextManager.ContextGroups.Breakaway
                },
                Interrupt = true,
                DoNotInterrupt = true,
                Expiry = 1.00,
                Priority = 58,
                OutputEvents = "MULTIBANK_pn",
                OutputParam = SpeechContextManager.OutputParam.breaks,
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup),
                    new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState),
                    new SpeechConditions.Condition(conditions.NotAfterRun),
                    new SpeechConditions.Condition(conditions.IsBallBeingCarried)

                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This entry is in both the Breakaway and BreakawaySecondary groups at Priority 56,
            // with Interrupt false. IsBallWithinOpp22 needs a held ball at projected z of 28 or
            // more, so a breakaway at z 20 fails here. It checks IsNotSamePossessionContext where
            // the pair above checks IsNotSamePossessionGroup. It names its own output event and
            // sets no OutputParam.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_BREAK_SECONDARY",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                ContextGroup = new List<SpeechContextManager.ContextGroups>() {
                    SpeechContextManager.ContextGroups.Breakaway ,
                    SpeechContextManager.ContextGroups.BreakawaySecondary
                },
                Interrupt = false,
                DoNotInterrupt = true,
                Expiry = 1.00,
                Priority = 56,
                OutputEvents = "M_BREAK_SECONDARY",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsNotSamePossessionContext),
                    new SpeechConditions.Condition(conditions.IsBallWithinOpp22),
                    new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState),
                    new SpeechConditions.Condition(conditions.IsPlayerInSpace),
                    new SpeechConditions.Condition(conditions.IsBallNotInEZ),
                    new SpeechConditions.Condition(conditions.IsBallBeingCarried)

                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // TimeGone40Min already requires GameTime above 2400 and the first half, so the
            // separate IsMatchStateFirstHalf entry repeats that check. IsBallMiddleField also
            // makes the line wait for a held ball with projected z in (-28, 28). This entry and
            // M_TIME_GONE_80MIN are the only clock lines without IsSpeechSilent.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TIME_GONE_40MIN",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 10.00,
                Priority = 27,
                MinRepTime = 9999.00,
                OutputEvents = "M_TIME_GONE_40MIN",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.TimeGone40Min),
                    new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                    new SpeechConditions.Condition(conditions.IsBallMiddleField),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This uses the same timing settings as the 40-minute line: Expiry 10, Priority 27 and
            // MinRepTime 9999. TimeGone80Min is its only time gate, and no half condition is
            // listed.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TIME_GONE_80MIN",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 10.00,
                Priority = 27,
                MinRepTime = 9999.00,
				OutputEvents = "M_TIME_GONE_80MIN",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.TimeGone80Min),
                    new SpeechConditions.Condition(conditions.IsBallMiddleField),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // The time gate is TimeLeftFirst5Min's window [2100, 2160). For example, GameTime 2130
            // with a held ball at projected z 0 passes both the clock and IsBallMiddleField, while
            // 2160 fails. The OutputEvents string is spelled differently from the ContextName.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TIME_LEFT_FIRST_5MIN",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 10.00,
                Priority = 27,
                MinRepTime = 9999.00,
                OutputEvents = "M_TIME_LEFT_FIRST_UNDER_5MIN",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.TimeLeftFirst5Min),
                    new SpeechConditions.Condition(conditions.IsBallMiddleField),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // IsMatchStateSecondHalf appears here and is also checked inside TimeLeftSecond5Min.
            // The window is [4500, 4560). For example, GameTime 4530 in the second half with a
            // held ball at projected z 10 passes, and 4560 fails.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_TIME_LEFT_SECOND_5MIN",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 10.00,
                Priority = 27,
                MinRepTime = 9999.00,
                OutputEvents = "M_TIME_LEFT_SECOND_UNDER_5MIN",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
                    new SpeechConditions.Condition(conditions.TimeLeftSecond5Min),
                    new SpeechConditions.Condition(conditions.IsBallMiddleField),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This combines IsOver60Min with the second-half check, the mid-field band and
            // IsSpeechSilent. It uses the same Expiry 10, Priority 27 and MinRepTime 9999 as the
            // clock lines.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_PLAYER_FATIGUE",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 10.00,
                Priority = 27,
                MinRepTime = 9999.00,
                OutputEvents = "M_PLAYER_FATIGUE",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
                    new SpeechConditions.Condition(conditions.IsOver60Min),
                    new SpeechConditions.Condition(conditions.IsBallMiddleField),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // IsBallOnOpp1 passes for a held ball with projected z from 48.82 up to, but not
            // including, FieldConstants.GoalLineZ. That band lies entirely above 28. So this entry
            // can be valid together with IsBallWithinOpp22 checks but never with the IsBallOnOpp22
            // entries.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_POSITION_OPP1",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 3.00,
                Priority = 27,
                MinRepTime = 60.00,
                OutputEvents = "M_POSITION_OPP1",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsBallOnOpp1),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsBallInBounds)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This has the same conditions as M_TEAM_OPP22M with its own output event. For
            // example, projected z 26.5 on a held ball passes IsBallOnOpp22, while 25.9 or 28.0
            // fail.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_POSITION_OPP22",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 3.00,
                Priority = 27,
                MinRepTime = 60.00,
                OutputEvents = "M_POSITION_OPP22",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsBallOnOpp22),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsBallInBounds)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });

            // This adds IsBallBeingCarried to the M_TEAM_OPPHALF conditions. Forward movement
            // alone passes IsBallAcrossHalf, so this extra entry is what rules out a loose ball
            // here.
            contexts.Add(new SpeechContext
            {
                ContextName = "M_POSITION_OPPHALF",
                TriggerName = SpeechContextManager.SpeechTrigger.Passive,
                Interrupt = false,
                Expiry = 3.00,
                Priority = 27,
                MinRepTime = 60.00,
                OutputEvents = "M_POSITION_OPPHALF",
                Conditions = new List<SpeechConditions.Condition>() {
                    new SpeechConditions.Condition(conditions.IsSpeechSilent),
                    new SpeechConditions.Condition(conditions.IsBallAcrossHalf),
                    new SpeechConditions.Condition(conditions.IsBallOppHalfLine),
                    new SpeechConditions.Condition(conditions.IsNotOnABreakAway),
                    new SpeechConditions.Condition(conditions.IsBallInBounds),
                    new SpeechConditions.Condition(conditions.IsBallBeingCarried)
                },
                TimeStamp = 0.0,
                PlayedTime = 0.0,
                TimesActive = 0,
                TimesValid = 0,
                TimesChosen = 0
            });


			// Every score entry uses Priority 32, Chance 50, Expiry 1 and MinRepTime 9999, and
			// each list begins with ShouldTalkAboutStats and IsSpeechSilent. The first-half
			// entries add IsOver35Min. For example, GameTime 2200 in the first half passes, and
			// 2100 does not.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_CLOSE",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_CLOSE",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreClose),
					new SpeechConditions.Condition(conditions.IsOver35Min),
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// This is the tied counterpart of C_SCORE_CLOSE. IsScoreTied replaces IsScoreClose,
			// and the time and half gates stay the same.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_CLOSE_DRAW",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_CLOSE_DRAW",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreTied),
					new SpeechConditions.Condition(conditions.IsOver35Min),
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// In the second-half variant, IsOver70Min needs GameTime above 4200. For example, 4300
			// in the second half passes, and 4150 fails.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_CLOSE_SECOND",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_CLOSE_SECOND",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreClose),
					new SpeechConditions.Condition(conditions.IsOver70Min),
					new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// This is the tied counterpart of C_SCORE_CLOSE_SECOND, with the same above-4200 time
			// gate and second-half gate.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_CLOSE_SECOND_DRAW",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_CLOSE_SECOND",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreTied),
					new SpeechConditions.Condition(conditions.IsOver70Min),
					new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// This adds IsExtraTimeNeeded to the C_SCORE_CLOSE_SECOND conditions, giving six
			// checks. It is the longest list among the score entries.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_CLOSE_SECOND_ET",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_CLOSE_SECOND_ET",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsExtraTimeNeeded),
					new SpeechConditions.Condition(conditions.IsScoreClose),
					new SpeechConditions.Condition(conditions.IsOver70Min),
					new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// The blowout entries swap IsScoreClose for IsScoreBlowOut. This one keeps the
			// first-half gates, so it needs GameTime above 2100.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_BLOWOUT",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_BLOWOUT",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreBlowOut),
					new SpeechConditions.Condition(conditions.IsOver35Min),
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// This is the second-half blowout line. It uses the same five kinds of condition as
			// the other second-half score entries, with the half check listed before the time
			// check.
			contexts.Add(new SpeechContext
			{
				ContextName = "C_SCORE_BLOWOUT_SECOND",
				TriggerName = SpeechContextManager.SpeechTrigger.Passive,
				Interrupt = false,
				Expiry = 1.00,
				Priority = 32,
				Chance = 50,
				MinRepTime = 9999.00,
				OutputEvents = "C_SCORE_BLOWOUT_SECOND",
				Conditions = new List<SpeechConditions.Condition>() {
					new SpeechConditions.Condition(conditions.ShouldTalkAboutStats),
					new SpeechConditions.Condition(conditions.IsSpeechSilent),
					new SpeechConditions.Condition(conditions.IsScoreBlowOut),
					new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
					new SpeechConditions.Condition(conditions.IsOver70Min),
				},
				TimeStamp = 0.0,
				PlayedTime = 0.0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// The list is a local built on each call. The caller owns it, and nothing here keeps a
			// reference.
			return contexts;
        }


    }
}
