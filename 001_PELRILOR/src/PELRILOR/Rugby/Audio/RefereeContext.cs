/*
 * Supplies the referee and commentary speech rules for a rugby match as a list of SpeechContext
 * entries, each tying a game trigger to an audio output event, with timing, priority, grouping and
 * a set of checks. CreateContextConditions must run before GetContexts, because every entry that
 * has checks reads them from the RefereeConditions object stored by that first call. GetContexts
 * then builds and returns a fresh list on each call and keeps no copy. What the checks test, and
 * how priority, expiry and chance decide what gets spoken, is left to RefereeConditions and the
 * speech managers that consume the list.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Derives from Context and overrides its two hooks: one builds the shared condition object and
	/// the other builds the rule list from it. The class holds no other state, so the rules it
	/// yields differ between calls only through whichever RefereeConditions is stored at the time.
	/// </summary>
	public class RefereeContext : Context
	{
		/// <summary>
		/// Holds the RefereeConditions whose members fill every Conditions list in GetContexts. It
		/// stays null until CreateContextConditions assigns it. Building the list while it is still
		/// null fails at the first entry that reads a check, which is the very first entry,
		/// M_ADVANTAGE_END.
		/// </summary>
		RefereeConditions conditions;

		/// <summary>
		/// Does no setup and leaves conditions null. The object can be constructed early, but
		/// CreateContextConditions has to be called with a SpeechManager before GetContexts can
		/// succeed.
		/// </summary>
		public RefereeContext()
		{
		}

		/// <summary>
		/// Receives the SpeechManager through the override and passes it on to RefereeConditions,
		/// so the checks are built against that manager. This class keeps no reference to the
		/// manager itself.
		/// </summary>
		public override void CreateContextConditions(SpeechManager speechManager)
		{
			// Each call replaces the stored object with a new one. A list returned by an earlier
			// GetContexts call was filled from the previous RefereeConditions and is not updated;
			// only lists built after this call read the new object's checks.
			conditions = new RefereeConditions(speechManager);
		}

		/// <summary>
		/// Builds the full rule list on every call by reading conditions as it goes, so conditions
		/// must be set first. Several entries share a trigger and differ only in their extra
		/// checks. For example, AudioStoppage with IsRefScrum alone matches M_SCRUM_GENERIC and
		/// M_SCRUM_TEAM, while adding IsRefKnockOn also matches M_SCRUM_KNOCKON and
		/// C_SCRUM_KNOCK_ON. How overlapping matches are resolved is up to the consumer, using
		/// Priority, Chance and the group settings.
		/// </summary>
		public override List<SpeechContext> GetContexts()
		{
			// ContextGroup and Conditions are filled with nested collection initializers that have
			// no new, so C# calls Add on the collections SpeechContext already holds; if those
			// properties returned null, these lines would throw. The groups used here are
			// Stoppage, StoppageMain, StoppageColour and Stats. Penalty team and generic lines
			// omit ClearGroup, while most other grouped entries set it to true. Entries with no
			// Conditions, such as M_MARK, M_INJURY_REPLACE and C_LINEOUT_TURNOVER, depend only on
			// their trigger. Stats entries pair a low Priority of 32 (58 or 62 for some) with
			// MinRepTime 9999f.
			List<SpeechContext> refereeContexts = new List<SpeechContext>()
			{
				new SpeechContext
				{
					// ContextName and OutputEvents are separate fields and do not always match.
					// For example, M_SCORE_HOME_LEADING emits M_SCORE_HOME_AHEAD, C_LINEOUT_GROUND
					// emits C_LINEOUT_BOUNCE, and C_PENALTY_OFFSIDE emits C_PEN_OFFSIDE, so
					// renaming one does not rename the other. Several entries emit the same
					// MULTIBANK_tm event and differ only by OutputParam: advantage, scrum,
					// penalty, line_out, leading and trailing. A new entry reusing that event
					// needs its own OutputParam to be told apart. Expiry is written as a double,
					// MinRepTime as a float and Priority as an integer.
					ContextName = "M_ADVANTAGE_END",
					TriggerName = SpeechContextManager.SpeechTrigger.AdvantageEnd,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 67,
					MinRepTime = 10f,
					OutputEvents = "M_ADVANTAGE_END",
					Conditions =
					{
						conditions.IsNotOnABreakAway,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_ADVANTAGE_TEAM",
					TriggerName = SpeechContextManager.SpeechTrigger.AdvantageBegin,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 67,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.advantage,
					Conditions = 
					{
						conditions.IsNotOnABreakAway,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_GENERIC",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage,
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_SCRUM_GENERIC",
					Conditions =
					{
						conditions.IsRefScrum,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_TEAM",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage,
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.scrum,
					Conditions =
					{
						conditions.IsRefScrum,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_FORWARD_PASS",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage,
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_SCRUM_FORWARD_PASS",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefForwardPass,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_KNOCKON",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage,
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_SCRUM_KNOCKON",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefKnockOn,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_OOB",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "M_SCRUM_OOB",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefOutOfBounds,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_TOUCHDOWN",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "M_SCRUM_TOUCHDOWN",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefBallTouchDown,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCRUM_RESCRUM",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "M_SCRUM_RESCRUM",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefResetScrum,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_22_DROPOUT",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppagemain
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 67,
					OutputEvents = "M_22_DROPOUT",
					Conditions =
					{
						conditions.IsRefDropOut,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_TOUCHDOWN_22DROPOUT",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppagemain
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 68,
					OutputEvents = "M_TOUCHDOWN_22DROPOUT",
					Conditions = 
					{
						conditions.IsRefDropOut,
						conditions.IsRefBallTouchDown,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_TEAM_AGAINST",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.penalty,
					Conditions = 
					{
						conditions.IsRefPenalty,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_GENERIC",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_GENERIC",
					Conditions = 
					{
						conditions.IsRefPenalty,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_DANGEROUS_TACKLE",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_DANGEROUS_TACKLE",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefDangerousTackle,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_HIGH_TACKLE",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_HIGH_TACKLE",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefHighTackle,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_ILLEGAL_RUCKING",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_ILLEGAL_RUCKING",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefRuckHandling,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_NOT_RELEASING_BALL",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_NOT_RELEASING_BALL",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefReleaseBall,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_PREVENTING_RELEASE",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					OutputEvents = "M_PENALTY_PREVENTING_RELEASE",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefPreventRelease,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_TIMEWASTING",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 67,
					Chance = 0,
					OutputEvents = "M_PENALTY_TIMEWASTING",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefDelayGame,
						conditions.IsRefKickGood,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PENALTY_QUICK",
					TriggerName = SpeechContextManager.SpeechTrigger.Kick,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					Chance = 80,
					OutputEvents = "M_PENALTY_QUICK",
					Conditions =
					{
						conditions.IsKickTypeTap,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PLAYER_CARDED_YELLOW",
					TriggerName = SpeechContextManager.SpeechTrigger.PlayerCarded,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 99,
					OutputEvents = "M_PLAYER_CARDED_YELLOW",
					Conditions = 
					{
						conditions.IsYellowCard,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_YELLOW_ILLEGAL_RUCKING",
					TriggerName = SpeechContextManager.SpeechTrigger.PlayerCarded,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 99,
					OutputEvents = "M_YELLOW_ILLEGAL_RUCKING",
					Conditions = 
					{
						conditions.IsYellowCard,
						conditions.IsRefIllegalRucking,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_PLAYER_CARDED_RED",
					TriggerName = SpeechContextManager.SpeechTrigger.PlayerCarded,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 99,
					OutputEvents = "M_PLAYER_CARDED_RED",
					Conditions = 
					{
						conditions.IsRedCard,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_MARK",
					TriggerName = SpeechContextManager.SpeechTrigger.MarkCalled,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 68,
					OutputEvents = "M_MARK",
				},
				
				new SpeechContext
				{
					ContextName = "M_INJURY_REPLACE",
					TriggerName = SpeechContextManager.SpeechTrigger.injury,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 81,
					OutputEvents = "M_INJURY_REPLACE",
				},
				
				// Freekick and lineout
				new SpeechContext
				{
					ContextName = "M_FREEKICK_GEN",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppagemain
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_FREEKICK_GEN",
					Conditions =
					{
						conditions.IsGameStateFreekick,
						conditions.IsNotRefMark,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_FREEKICK_TIMEWASTING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageMain, // Is stoppagemain
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "M_FREEKICK_TIMEWASTING",
					Conditions =
					{
						conditions.IsGameStateFreekick,
						conditions.IsRefDelayGame,
						conditions.IsRefKickGood,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_GEN",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 66,
					OutputEvents = "M_INTO_TOUCH_GEN",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsNotInTackleState,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_PUNT",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					Chance = 50,
					OutputEvents = "M_INTO_TOUCH_PUNT",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_PUNT_FULL",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "M_INTO_TOUCH_PUNT_FULL",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsNotAKickTypePenalty, // for now until we can distinguish between penalty and free kicks
						conditions.IsNotGainInGround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_PUNT_OUTSIDE22",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					Chance = 80,
					OutputEvents = "M_INTO_TOUCH_PUNT_OUTSIDE22",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.KickerOutside22,
						conditions.IsGainInGround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_PUNT_CLEARANCE",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					Chance = 80,
					OutputEvents = "M_INTO_TOUCH_PUNT_CLEARANCE",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.KickerInside22,
						conditions.IsGainInGround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_PASS",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_INTO_TOUCH_PASS",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallPassed,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_INTO_TOUCH_RUN",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 67,
					OutputEvents = "M_INTO_TOUCH_RUN",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallHeld,
						conditions.IsNotInTackleState,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_LINEOUT_TEAM",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 66,
					Chance = 70,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.line_out,
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsNotAKickTypePenalty, // Only use when kicked OOB
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_LINEOUT_START",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 65,
					Chance = 30,
					OutputEvents = "M_LINEOUT_START",
					Conditions = 
					{
						conditions.IsGameStateLineout,
					},
				},
				
				// Scoring
				new SpeechContext
				{
					ContextName = "M_SCORE_TEAM_LEADING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 57,
					MinRepTime = 300f,
					Chance = 5,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.leading,
					Conditions = 
					{
						conditions.IsStateKickoff,
						conditions.IsTeamWinning,
						conditions.IsScoreDiffAverage,
						conditions.IsNotStartFirstHalf,
						conditions.IsNotStartSecondHalf,
						conditions.IsNotStartExtra1,
						conditions.IsNotStartExtra2,
						conditions.IsNotStartSuddenDeath,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCORE_TEAM_TRAILING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 57,
					MinRepTime = 300f,
					Chance = 5,
					OutputEvents = "MULTIBANK_tm",
					OutputParam = SpeechContextManager.OutputParam.trailing,
					Conditions = 
					{
						conditions.IsStateKickoff,
						conditions.IsTeamLosing,
						conditions.IsScoreDiffAverage,
						conditions.IsNotStartFirstHalf,
						conditions.IsNotStartSecondHalf,
						conditions.IsNotStartExtra1,
						conditions.IsNotStartExtra2,
						conditions.IsNotStartSuddenDeath,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCORE_HOME_LEADING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 57,
					MinRepTime = 300f,
					Chance = 5,
					OutputEvents = "M_SCORE_HOME_AHEAD",
					Conditions = 
					{
						conditions.IsStateKickoff,
						conditions.IsHomeTeamWinning,
						conditions.IsScoreDiffAverage,
						conditions.IsNotStartFirstHalf,
						conditions.IsNotStartSecondHalf,
						conditions.IsNotStartExtra1,
						conditions.IsNotStartExtra2,
						conditions.IsNotStartSuddenDeath,
					},
				},
				
				new SpeechContext
				{
					ContextName = "M_SCORE_HOME_TRAILING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 1.0,
					Priority = 57,
					MinRepTime = 300f,
					Chance = 5,
					OutputEvents = "M_SCORE_HOME_BEHIND",
					Conditions = 
					{
						conditions.IsStateKickoff,
						conditions.IsAwayTeamWinning,
						conditions.IsScoreDiffAverage,
						conditions.IsNotStartFirstHalf,
						conditions.IsNotStartSecondHalf,
						conditions.IsNotStartExtra1,
						conditions.IsNotStartExtra2,
						conditions.IsNotStartSuddenDeath,
					},
				},
				
				// Commentary Lineout
				new SpeechContext
				{
					ContextName = "C_LINEOUT_GOOD_ATTACKING",
					TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "C_LINEOUT_GOOD_ATTACKING",
					Conditions = 
					{
						conditions.IsGameStateLineout,
						conditions.IsBallInOpponent22,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_INTO_TOUCH_GOOD_ATTACKING",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 3.0,
					Priority = 68,
					OutputEvents = "C_INTO_TOUCH_GOOD_ATTACKING",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
						conditions.IsBallOOBDeep,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_LINEOUT_CHANGED_HALVES",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 68,
					Chance = 30,
					OutputEvents = "C_INTO_TOUCH_CHANGED_HALVES",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.IsBallKickedPastHalfDeep,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_LINEOUT_PRESSURE",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 68,
					Chance = 70,
					OutputEvents = "C_INTO_TOUCH_FROM_PRESSURE",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.KickerInside22,
						conditions.IsManyTacklesRecent,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
						conditions.IsBallKickedPastHalf,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_LINEOUT_TURNOVER",
					TriggerName = SpeechContextManager.SpeechTrigger.LineTurnOver,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					Chance = 50,
					OutputEvents = "C_LINEOUT_TURNOVER",
				},
				
				new SpeechContext
				{
					ContextName = "C_LINEOUT_GROUND",
					TriggerName = SpeechContextManager.SpeechTrigger.BallBounce,
					Interrupt = false,
					Expiry = 2.0,
					Priority = 62,
					MinRepTime = 10f,
					OutputEvents = "C_LINEOUT_BOUNCE",
					Conditions =
					{
						conditions.BallReleaseLineOut,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_LINEOUT_LOOSE",
					TriggerName = SpeechContextManager.SpeechTrigger.BallPickup,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					MinRepTime = 10f,
					OutputEvents = "C_LINEOUT_PICKUP_LOOSE",
					Conditions =
					{
						conditions.BallReleaseLineOut,
					},
				},
				
				// Stats
				new SpeechContext
				{
					ContextName = "C_STATS_LINEOUT_BAD",
					TriggerName = SpeechContextManager.SpeechTrigger.LineTurnOver,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats,	// Is a stat
					},
					Interrupt = false,
					Expiry = 5.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_LINEOUT_BAD",
					Conditions = 
					{
						conditions.NotGroup30Sec,
						conditions.ShouldTalkAboutStats,
						conditions.LineOutsBad,
						conditions.IsScoreClose,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_LINEOUT_GOOD",
					TriggerName = SpeechContextManager.SpeechTrigger.LineOutCatch,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 5.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_LINEOUT_GOOD",
					Conditions = 
					{
						conditions.NotGroup30Sec,
						conditions.ShouldTalkAboutStats,
						conditions.LineOutsGood,
						conditions.IsScoreClose,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_LINEOUT_EVEN",
					TriggerName = SpeechContextManager.SpeechTrigger.LineOutCatch,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 5.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_LINEOUT_EVEN",
					Conditions = 
					{
						conditions.NotGroup30Sec,
						conditions.ShouldTalkAboutStats,
						conditions.LineOutsEven,
						conditions.IsScoreClose,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_KICK_TOUCH_GOOD",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_KICK_TOUCH_GOOD",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
						conditions.IsStatsGoodTouchKicking,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_KICK_TOUCH_BAD",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_KICK_TOUCH_BAD",
					Conditions =
					{
						conditions.IsStoppageOOB,
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsNotGainInGround,
						conditions.IsStatsBadTouchKicking,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_KICK_TOUCH_TURNING_AROUND",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_KICK_TOUCH_TURNING_AROUND",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsGainInGround,
						conditions.IsStatsBadTouchKicking,
						conditions.IsStatsTouchKickingTurnAround,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_KICK_TOUCH_TURN_WORSE",
					TriggerName = SpeechContextManager.SpeechTrigger.RefWhistle,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 62,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_KICK_TOUCH_TURNING_WORSE",
					Conditions = 
					{
						conditions.IsStoppageOOB,
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBallNotInEZ,
						conditions.IsBallNotHeld,
						conditions.IsBallNotPassed,
						conditions.IsKickTypePunt,
						conditions.IsNotGainInGround,
						conditions.IsStatsGoodTouchKicking,
						conditions.IsStatsTouchKickingGettingWorse,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_GOOD_RUNNING_MIDDLE",
					TriggerName = SpeechContextManager.SpeechTrigger.RuckStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_GOOD_RUNNING_MIDDLE",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBreakawaySaid,
						conditions.IsStatsGoodRunningMiddle,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_GOOD_RUNNING_SIDES",
					TriggerName = SpeechContextManager.SpeechTrigger.RuckStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_GOOD_RUNNING_SIDES",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsStatsGoodRunningSides,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_WEAK_DEFENSE_MIDDLE",
					TriggerName = SpeechContextManager.SpeechTrigger.RuckStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_WEAK_DEFENSE_MIDDLE",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsBreakawaySaid,
						conditions.IsStatsGoodRunningMiddle,
						conditions.IsMissedTackles,
					},
				},
				new SpeechContext
				{
					ContextName = "C_STATS_WEAK_DEFENSE_SIDES",
					TriggerName = SpeechContextManager.SpeechTrigger.RuckStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_WEAK_DEFENSE_SIDES",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsStatsGoodRunningSides,
						conditions.IsMissedTackles,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_MISSED_TACKLES",
					TriggerName = SpeechContextManager.SpeechTrigger.TackleBroken,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 58,
					MinRepTime = 9999f,
					OutputEvents = "C_STATS_MANY_MISSED_TACKLES",
					Conditions =
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.IsStatsManyMissedTackles,
					},
				},
				
				// Commentary Penalties
				new SpeechContext
				{
					ContextName = "C_PEN_RUCK_HANDLING",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 67,
					OutputEvents = "C_PEN_RUCK_HANDLING",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefRuckHandling,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_PEN_RUCK_FOULPLAY",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 67,
					OutputEvents = "C_PEN_RUCK_FOULPLAY",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefRuckFoulPlay,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_PEN_HIGH_TACKLE",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 67,
					OutputEvents = "C_PEN_HIGH_TACKLE",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefHighTackle,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_PENALTY_OFFSIDE",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 5.0,
					Priority = 67,
					OutputEvents = "C_PEN_OFFSIDE",
					Conditions = 
					{
						conditions.IsRefPenalty,
						conditions.IsRefOffside,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_PLAYER_CARDED_YELLOW",
					TriggerName = SpeechContextManager.SpeechTrigger.PlayerCarded,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageColour, // Is stoppage
					},
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10.0,
					Priority = 98,
					OutputEvents = "C_PLAYER_CARDED_YELLOW",
					Conditions = 
					{
						conditions.IsYellowCard,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_PLAYER_CARDED_RED",
					TriggerName = SpeechContextManager.SpeechTrigger.PlayerCarded,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.StoppageColour, // Is stoppage
					},
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10.0,
					Priority = 98,
					OutputEvents = "C_PLAYER_CARDED_RED",
					Conditions = 
					{
						conditions.IsRedCard,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_SCRUM_FORWARD_PASS",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 67,
					OutputEvents = "C_SCRUM_FORWARD_PASS",
					Conditions =
					{
						conditions.IsRefScrum,
						conditions.IsRefForwardPass,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_SCRUM_TOO_LONG",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 67,
					OutputEvents = "C_SCRUM_TOO_LONG",
					Conditions = 
					{
						conditions.IsRefInScrumLong,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_SCRUM_KNOCK_ON",
					TriggerName = SpeechContextManager.SpeechTrigger.AudioStoppage,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stoppage, // Is stoppage
					},
					ClearGroup = true,
					Interrupt = false,
					Expiry = 10.0,
					Priority = 67,
					OutputEvents = "C_SCRUM_KNOCK_ON",
					Conditions = 
					{
						conditions.IsRefScrum,
						conditions.IsRefKnockOn,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_SCRUM_GOOD",
					TriggerName = SpeechContextManager.SpeechTrigger.ScrumStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					Chance = 50,
					OutputEvents = "C_STATS_SCRUM_GOOD",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.ScrumsGood,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_SCRUM_BAD",
					TriggerName = SpeechContextManager.SpeechTrigger.ScrumStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					Chance = 50,
					OutputEvents = "C_STATS_SCRUM_BAD",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.ScrumsBad,
					},
				},
				
				new SpeechContext
				{
					ContextName = "C_STATS_SCRUM_EVEN",
					TriggerName = SpeechContextManager.SpeechTrigger.ScrumStart,
					ContextGroup =
					{
						SpeechContextManager.ContextGroups.Stats, // Is a stat
					},
					Interrupt = false,
					Expiry = 10.0,
					Priority = 32,
					MinRepTime = 9999f,
					Chance = 50,
					OutputEvents = "C_STATS_SCRUM_EVEN",
					Conditions = 
					{
						conditions.ShouldTalkAboutStats,
						conditions.NotGroup30Sec,
						conditions.ScrumsEven,
					},
				},
			};
			
			// Returns the newly built list to the caller and caches nothing. A second call
			// therefore creates new SpeechContext objects and reads conditions again, so changes
			// the caller makes to one returned list never reach another.
			return refereeContexts;
		}
	}
}
