/*
 * Builds the catalogue of commentator speech entries for the pre-match intro and for the referee's
 * period whistles. Each entry is a SpeechContext record that pairs an output event name with a
 * trigger, a group, a Priority, an Expiry and a list of IntroConditions checks.
 * CreateContextConditions stores one IntroConditions built from the given SpeechManager.
 * GetContexts then creates a new list in which every condition delegate is bound to that stored
 * instance, so CreateContextConditions has to run before GetContexts. Under the Intro trigger,
 * entries fall into the Welcome and Intro groups; under PeriodRefWhistle, they fall into the
 * Halftime, Fulltime and Signoff groups, plus three ungrouped whistle entries. Many entries share
 * a trigger and group and have overlapping condition lists, told apart by Priority and by the
 * extra checks they add, and every entry starts with its timestamps and usage counters at zero.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Content to be triggered in the commentator intro.
	/// </summary>
	public class IntroContext : Context
	{
		/// <summary>
		/// Holds the check provider whose methods every Conditions list below binds to as
		/// delegates. It is null until CreateContextConditions assigns it, and each later call to
		/// that method replaces it with a new instance built from the SpeechManager passed in.
		/// </summary>
		private IntroConditions conditions;

		/// <summary>
		/// Leaves conditions unset. The instance cannot build entries through GetContexts until
		/// CreateContextConditions has supplied an IntroConditions, because every conditioned entry
		/// creates delegates from methods on that field.
		/// </summary>
		public IntroContext ()
		{

		}

		/// <summary>
		/// Construct the conditions being used
		/// </summary>
		/// <param name="speechManager">SpeechManager instance.</param>
		public override void CreateContextConditions(SpeechManager speechManager)
		{
			// Replaces any earlier instance. Lists already returned by GetContexts keep delegates
			// bound to the IntroConditions that existed when they were built. A caller that
			// re-creates the conditions must therefore call GetContexts again to get entries that
			// check against the new instance.
			conditions = new IntroConditions(speechManager);
		}


		/// <summary>
		/// Get all the contents for the intro and the period whistles.
		/// </summary>
		/// <returns>A list of speech contents to be triggered under this context.</returns>
		public override List<SpeechContext> GetContexts ()
		{
			// A new list and new SpeechContext objects are built on every call, so usage counters,
			// timestamps and play times never carry over between calls; a caller that wants to
			// keep them must hold on to the returned list. The first entry, B_WELCOME, has no
			// Conditions list at all and does not depend on any IntroConditions check. Its
			// OutputEvents value is B_WELCOME_GEN rather than its own name.
			List<SpeechContext> contexts = new List<SpeechContext>();

			// Welcome content

			contexts.Add(new SpeechContext
			{
				ContextName = "B_WELCOME",
				TriggerName = SpeechContextManager.SpeechTrigger.Intro,
				ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 98,
                OutputEvents = "B_WELCOME_GEN",
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// Night variant of the welcome, gated on IsNighttime alone, with the same Priority 98
			// and Expiry 10 as B_WELCOME. ContextGroup = { ... } and Conditions = { ... } are
			// collection initializers, so they call Add on collections the SpeechContext already
			// holds instead of assigning new ones. If SpeechContext ever left those properties
			// null, building this entry would throw.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WELCOME_NIGHT_GEN",
					Conditions = { new SpeechConditions.Condition(conditions.IsNighttime) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Adds IsNotRaining to the night check. Whenever IsNighttime and IsNotRaining both
			// hold, the lists of B_WELCOME_NIGHT and of this entry are both satisfied at the same
			// Priority 98. Unlike B_WELCOME_NIGHT, whose output event ends in _GEN, this entry's
			// OutputEvents is identical to its ContextName.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_CLEAR",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WELCOME_NIGHT_CLEAR",
					Conditions = { new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsNotRaining) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night-and-wet welcome that lists IsNighttime and IsWet. It overlaps B_WELCOME_NIGHT
			// and B_WELCOME_WET_GEN, each of which needs only one of those two checks. All three
			// share Priority 98, so their Priority values do not separate them; only the number of
			// listed checks differs.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_WET_GEN",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WELCOME_NIGHT_WET_GEN",
					Conditions = { new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsWet) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Wet welcome gated on IsWet only. It is the last of the welcome entries with no
			// competition check, all of which use Priority 98. Every Welcome entry from
			// B_WELCOME_AVIVA onward adds a competition check and uses 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_WET_GEN",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WELCOME_WET_GEN",
					Conditions = { new SpeechConditions.Condition(conditions.IsWet) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// First competition-specific welcome, gated on IsAviva alone, at Priority 99, one
			// above the 98 of the generic welcomes. The same pattern repeats for IsProD2, IsRabo,
			// IsTop14 and IsWorldCup: each has a plain entry and a night entry, and the first four
			// also have wet and night-wet entries.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_AVIVA",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 99,
					OutputEvents = "B_WELCOME_AVIVA",
					Conditions = { new SpeechConditions.Condition(conditions.IsAviva) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Lists IsAviva plus IsNighttime. Its Priority of 99 equals that of the plain
			// B_WELCOME_AVIVA entry. When both checks hold, the competition welcome and the night
			// competition welcome tie on Priority and differ only in how many checks they list.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_AVIVA",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 99,
					OutputEvents = "B_WELCOME_NIGHT_AVIVA",
					Conditions = { new SpeechConditions.Condition(conditions.IsAviva), new SpeechConditions.Condition(conditions.IsNighttime) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night welcome for the IsProD2 competition at Priority 99. Its plain counterpart
			// B_WELCOME_PROD2 is defined further down, after the night-wet entries, so the entries
			// for one competition are not contiguous in the list; search by competition name when
			// editing them as a set.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_PROD2",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 99,
					OutputEvents = "B_WELCOME_NIGHT_PROD2",
					Conditions = { new SpeechConditions.Condition(conditions.IsProD2), new SpeechConditions.Condition(conditions.IsNighttime) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night welcome for the IsRabo competition, at Priority 99 and Expiry 10 like every
			// other competition welcome. ContextName and OutputEvents hold the same string, so the
			// event can be traced directly from the context name.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_RABO",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 99,
					OutputEvents = "B_WELCOME_NIGHT_RABO",
					Conditions = { new SpeechConditions.Condition(conditions.IsRabo), new SpeechConditions.Condition(conditions.IsNighttime) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night welcome for the IsTop14 competition. Worked case: with IsTop14 and IsNighttime
			// both true, this entry, B_WELCOME_TOP14 and B_WELCOME_NIGHT all have their checks
			// met, at 99, 99 and 98 respectively. The unconditioned B_WELCOME at 98 is also a
			// candidate.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_WELCOME_NIGHT_TOP14",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 99,
					OutputEvents = "B_WELCOME_NIGHT_TOP14",
					Conditions = { new SpeechConditions.Condition(conditions.IsTop14), new SpeechConditions.Condition(conditions.IsNighttime) },
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // Three checks: IsAviva, IsNighttime and IsWet. Worked case: with all three true, the
            // lists of B_WELCOME_NIGHT, B_WELCOME_NIGHT_WET_GEN and B_WELCOME_WET_GEN (all 98) are
            // met. So are those of B_WELCOME_AVIVA, B_WELCOME_NIGHT_AVIVA, B_WELCOME_WET_AVIVA and
            // this entry (all 99), plus B_WELCOME, which has no list. That makes eight candidates
            // in the Welcome group, and this entry stands out only by listing the most checks.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_NIGHT_WET_AVIVA",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_NIGHT_WET_AVIVA",
                    Conditions = { new SpeechConditions.Condition(conditions.IsAviva), new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Night-and-wet welcome for IsProD2, with the same shape as the IsAviva one above:
            // three checks at Priority 99. The four night-wet competition entries are kept at
            // equal Priority, so changing only one of them would make that competition rank its
            // welcomes differently from the others.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_NIGHT_WET_PROD2",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_NIGHT_WET_PROD2",
                    Conditions = { new SpeechConditions.Condition(conditions.IsProD2), new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Night-and-wet welcome for IsRabo, with three checks, Priority 99 and Expiry 10.
            // Interrupt is false here as on every entry in the method, and ClearGroup is true as
            // on every entry that sets a ContextGroup.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_NIGHT_WET_RABO",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_NIGHT_WET_RABO",
                    Conditions = { new SpeechConditions.Condition(conditions.IsRabo), new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Night-and-wet welcome for IsTop14. It is the last of the four night-wet competition
            // entries, which together mirror the single generic B_WELCOME_NIGHT_WET_GEN at 98.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_NIGHT_WET_TOP14",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_NIGHT_WET_TOP14",
                    Conditions = { new SpeechConditions.Condition(conditions.IsTop14), new SpeechConditions.Condition(conditions.IsNighttime), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Plain welcome for IsProD2 with a single check, at Priority 99. Because it needs only
            // IsProD2, its list is met in every case where any of the night, wet or night-wet
            // ProD2 welcomes is met, at the same Priority.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_PROD2",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_PROD2",
                    Conditions = { new SpeechConditions.Condition(conditions.IsProD2) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Plain welcome for IsRabo. It is the competition-only counterpart of the night and
            // wet Rabo entries and shares their Priority of 99.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_RABO",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_RABO",
                    Conditions = { new SpeechConditions.Condition(conditions.IsRabo) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Plain welcome for IsTop14 with one check. As with the other plain competition
            // welcomes, its output event carries no _GEN suffix, unlike B_WELCOME_GEN and
            // B_WELCOME_NIGHT_GEN.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_TOP14",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_TOP14",
                    Conditions = { new SpeechConditions.Condition(conditions.IsTop14) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Wet welcome for IsAviva, listing IsAviva and IsWet at Priority 99. It is separate
            // from B_WELCOME_NIGHT_WET_AVIVA: when IsWet holds but IsNighttime does not, this
            // entry's list is met and the night-wet one's is not.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WET_AVIVA",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WET_AVIVA",
                    Conditions = { new SpeechConditions.Condition(conditions.IsAviva), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Wet welcome for IsProD2, pairing IsProD2 with IsWet at Priority 99. Together with
            // the night, night-wet and plain ProD2 entries, it completes the four-way split for
            // that competition.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WET_PROD2",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WET_PROD2",
                    Conditions = { new SpeechConditions.Condition(conditions.IsProD2), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Wet welcome for IsRabo, built the same way as the other wet competition welcomes,
            // with Expiry 10 and Priority 99.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WET_RABO",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WET_RABO",
                    Conditions = { new SpeechConditions.Condition(conditions.IsRabo), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Wet welcome for IsTop14, the last of the wet competition welcomes. Only the two
            // IsWorldCup entries follow in the Welcome group.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WET_TOP14",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WET_TOP14",
                    Conditions = { new SpeechConditions.Condition(conditions.IsTop14), new SpeechConditions.Condition(conditions.IsWet) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // World Cup welcome, gated on IsWorldCup alone at Priority 99. Unlike the other four
            // competition checks, IsWorldCup has no wet or night-wet welcome. With IsWet true, the
            // only wet-specific welcomes that list no competition check are therefore the generic
            // ones at 98.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WC",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WC",
                    Conditions = { new SpeechConditions.Condition(conditions.IsWorldCup) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Lists IsWorldCup plus IsNighttime at Priority 99 and Expiry 10; this is the last
            // Welcome entry. The Intro-group entries that follow stay on the Intro trigger but sit
            // in a separate group and use Expiry 60 instead of 10.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_WELCOME_WC_NIGHT",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Welcome },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 99,
                    OutputEvents = "B_WELCOME_WC_NIGHT",
                    Conditions = { new SpeechConditions.Condition(conditions.IsWorldCup) , new SpeechConditions.Condition(conditions.IsNighttime) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
		
			// Intro for BP/PO

			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_LEAGUE_RND_ALREADYELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_LEAGUE_RND_ALREADYELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsAlreadyElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Pairs IsLeague with IsAlreadyAdvance at Priority 95. It mirrors the entry just
			// above, which pairs IsLeague with IsAlreadyElim at the same Priority. The check is
			// named IsAlreadyAdvance while the context name says ALREADYQUAL, so a search for one
			// term will not find the other.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_LEAGUE_RND_ALREADYQUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_LEAGUE_RND_ALREADYQUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsAlreadyAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
            // Generic league intro that needs only IsLeague, at 95. Every league intro entry also
            // lists IsLeague, so whenever one of them has its checks met, this one does too. Only
            // B_INTRO_LEAGUE_RND_ROUND1 at 97 has a larger Priority value; the other league intros
            // tie with this one at 95.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_LEAGUE_RND_GEN",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 95,
                    OutputEvents = "B_INTRO_LEAGUE_RND_GEN",
                    Conditions = {new SpeechConditions.Condition(conditions.IsLeague) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Opening-game league intro, listing IsLeague and IsOpeningGame at Priority 97, the
			// highest of the league intros. IsOpeningGame is also used by B_INTRO_TOURN_GS_GAME1
			// together with IsTournament, likewise at 97.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_LEAGUE_RND_ROUND1",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_LEAGUE_RND_ROUND1",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsOpeningGame)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Lists IsLeague with IsTopTable at 95. The tournament counterpart,
			// B_INTRO_TOURN_GS_TOPTABLE, also requires IsGSGame3 and sits at 96, so the two
			// top-table intros differ in both their checks and their Priority.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_LEAGUE_RND_TOPTABLE",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_LEAGUE_RND_TOPTABLE",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsTopTable)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Playoff final intro, listing IsPlayoffLastLeg and IsFinal at Priority 96. It does
			// not list IsPlayoff, unlike the first-leg and second-leg entries, which pair
			// IsPlayoff with a leg check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_F",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_F",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// First-leg playoff intro, listing IsPlayoff and IsPlayoffFirstLeg at 97, one above
			// the round-specific last-leg intros at 96. No first-leg intro here lists a round
			// check, so this single entry covers first legs of every round.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_FIRSTLEG",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_PLAYOFF_FIRSTLEG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoff),
						new SpeechConditions.Condition(conditions.IsPlayoffFirstLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Quarter-final playoff intro, listing IsPlayoffLastLeg with IsQuarterFinal at 96. If
			// IsWorldCup is also true, B_INTRO_WC_QF at 96 has its checks met as well, since it
			// needs only IsWorldCup and IsQuarterFinal.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_QF",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_QF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsQuarterFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Its list begins with DisableContext, followed by IsQuarterFinal. DisableContext is
			// used by only three entries: this one, B_INTRO_PLAYOFF_R32 and B_ENDSUDDEN_WHISTLE. A
			// change to that check therefore affects just those three.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_QUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_QUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.DisableContext),
						new SpeechConditions.Condition(conditions.IsQuarterFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Round-of-16 playoff intro, listing IsPlayoffLastLeg with IsRound16 at 96, the same
			// shape as the QF, SF and F last-leg entries.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_R16",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_R16",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsRound16)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Its Conditions list holds DisableContext alone. Whether its checks are met therefore
			// depends on that one IntroConditions method and on nothing about the round.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_R32",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_R32",
					Conditions = {
						new SpeechConditions.Condition(conditions.DisableContext)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Second-leg intro for when IsFocusTeamLosingAgg holds, listed alongside IsPlayoff and
			// IsPlayoffLastLeg at 97. The trailing comma after the last condition is allowed in C#
			// collection initializers and adds no extra element.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_SECONDLEG_LOSING",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_PLAYOFF_SECONDLEG_LOSING",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoff),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosingAgg),
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Winning-on-aggregate counterpart of the entry above, at the same 97. For a last leg
			// where neither IsFocusTeamLosingAgg nor IsFocusTeamWinningAgg holds, neither of these
			// two entries has all its checks met.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_SECONDLEG_WINNING",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_PLAYOFF_SECONDLEG_WINNING",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoff),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinningAgg),
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Semi-final playoff intro, listing IsPlayoffLastLeg with IsSemiFinal at 96. The
			// aggregate second-leg entries at 97 also list IsPlayoffLastLeg. In a semi-final last
			// leg where one aggregate check holds, both this entry and one of those have their
			// lists met, and the aggregate entry has the larger Priority value.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PLAYOFF_SF",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_PLAYOFF_SF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// ProD2 champion intro, listing IsProD2 with IsFocusTeamWonD2 at 97. The same
			// IsFocusTeamWonD2 check gates B_FULLTIME_PROD2_RND_CHAMP at the whistle, so both the
			// pre-match and the full-time champion lines depend on that one method.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_PROD2_CHAMP",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_PROD2_CHAMP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamWonD2)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Intro for Tournament/WC

			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_ALREADYELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_TOURN_GS_ALREADYELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsAlreadyElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Lists IsTournament with IsAlreadyAdvance at 96. It is the twin of the tournament
			// already-eliminated entry just above, which pairs IsTournament with IsAlreadyElim at
			// the same Priority. The league versions of this pair sit lower, at 95.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_ALREADYQUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_TOURN_GS_ALREADYQUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsAlreadyAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Lists IsTournament with CouldAdvance at 97. The World Cup equivalent,
			// B_INTRO_WC_GS_COULDQUAL, also requires IsGroupStage and IsGSGame3, whereas this
			// entry lists no game-number check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_COULDQUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_TOURN_GS_COULDQUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.CouldAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Opening tournament game, listing IsTournament and IsOpeningGame at 97. The World Cup
			// opening entry, B_INTRO_WC_GS_GAME1, uses IsGSGame1 instead of IsOpeningGame, so the
			// two opening intros rest on different checks.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_GAME1",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_TOURN_GS_GAME1",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsOpeningGame)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
            // Generic tournament intro that needs only IsTournament, at 95, the lowest Priority
            // among the tournament intros. Every other tournament intro also lists IsTournament,
            // so this entry's check is met whenever any of theirs are.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_TOURN_GS_GEN",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 95,
                    OutputEvents = "B_INTRO_TOURN_GS_GEN",
                    Conditions = {new SpeechConditions.Condition(conditions.IsTournament) },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Must-win tournament intro, listing IsTournament with CouldBeElim at 96. CouldBeElim
			// reappears at full time in B_FULLTIME_TOURN_GS_ELIM and B_FULLTIME_LEAGUE_RND_ELIM,
			// where it is paired with IsFocusTeamLosing.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_MUSTWIN",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_TOURN_GS_MUSTWIN",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.CouldBeElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Top-of-table tournament intro that needs three checks: IsTournament, IsTopTable and
			// IsGSGame3, at Priority 96. The IsGSGame3 check narrows it further than the league
			// top-table entry, which needs only IsLeague and IsTopTable.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_TOURN_GS_TOPTABLE",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_TOURN_GS_TOPTABLE",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsTopTable),
						new SpeechConditions.Condition(conditions.IsGSGame3)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Intro for Tournament/WC GS

			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_WC_GS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup first group game, listing IsWorldCup, IsGroupStage and IsGSGame1 at 97.
			// That is one above the plain World Cup group-stage intro at 96 defined just before
			// it. Group games 2, 3 and 4 use 95, below that plain intro.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_GAME1",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_GS_GAME1",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsGSGame1)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Second group game, at Priority 95. Worked case: with IsWorldCup, IsGroupStage and
			// IsGSGame2 all true, both this entry (95) and the plain B_INTRO_WC_GS (96) have their
			// lists met. The game-number entry therefore has the smaller Priority value even
			// though it lists more checks.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_GAME2",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_WC_GS_GAME2",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsGSGame2)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Third group game, also at 95. IsGSGame3 is also used by B_INTRO_WC_GS_COULDQUAL at
			// 97 and B_INTRO_WC_GS_TOPTABLE at 96, so when IsGSGame3 holds, those entries can have
			// their lists met at larger Priority values than this one.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_GAME3",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_WC_GS_GAME3",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsGSGame3)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Fourth group game, at Priority 95. IsGSGame4 also gates B_FULLTIME_WC_GS_WON_ADV at
			// the final whistle, while B_FULLTIME_WC_GS_WON_ADV_EARLY uses IsGSGame3 in its place.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_GAME4",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 95,
					OutputEvents = "B_INTRO_WC_GS_GAME4",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsGSGame4)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup group stage when IsAlreadyElim holds, at 97. It uses the same
			// IsAlreadyElim check as the tournament version, which instead requires IsTournament
			// and sits at 96.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_ALREADYELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_GS_ALREADYELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsAlreadyElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// IsAlreadyAdvance in the World Cup group stage, at 97. It pairs with the
			// already-eliminated entry above and uses the same three-check shape, with IsWorldCup
			// and IsGroupStage first.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_ALREADYQUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_GS_ALREADYQUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsAlreadyAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Four checks: IsWorldCup, IsGroupStage, CouldAdvance and IsGSGame3, at Priority 97.
			// Because IsGSGame3 is required, this entry's list is not met whenever IsGSGame3 is
			// false, even if CouldAdvance holds.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_COULDQUAL",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_GS_COULDQUAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.CouldAdvance),
						new SpeechConditions.Condition(conditions.IsGSGame3)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Must-win World Cup group intro on CouldBeElim, at 97. Unlike the CouldAdvance entry
			// above, it lists no game-number check, so CouldBeElim together with the World Cup and
			// group-stage checks is enough to meet its list.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_MUSTWIN",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_GS_MUSTWIN",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.CouldBeElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top-table World Cup group intro with four checks ending in IsTopTable and IsGSGame3,
			// at 96. That is one below the CouldAdvance entry at 97, which also needs IsGSGame3.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_GS_TOPTABLE",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_WC_GS_TOPTABLE",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsTopTable),
						new SpeechConditions.Condition(conditions.IsGSGame3)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup quarter-final intro on IsWorldCup and IsQuarterFinal, at 96. It lists no
			// leg check, unlike the playoff quarter-final intro, which needs IsPlayoffLastLeg.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_QF",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_WC_QF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsQuarterFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup semi-final intro on IsWorldCup and IsSemiFinal, at 96.
			// B_INTRO_WC_SF_UNDERDOGS below adds IsFocusTeamUnderdog at the same 96, so when that
			// check holds, both lists are met with equal Priority.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_SF",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_WC_SF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // Semi-final intro for when IsFocusTeamUnderdog holds, at Priority 96, equal to
            // B_INTRO_WC_SF. The final has a similar underdog entry, B_INTRO_WC_F_UNEXPECTED,
            // which sits at 97, level with B_INTRO_WC_F.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_WC_SF_UNDERDOGS",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 96,
                    OutputEvents = "B_INTRO_WC_SF_UNDERDOGS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsWorldCup),
                        new SpeechConditions.Condition(conditions.IsSemiFinal),
                        new SpeechConditions.Condition(conditions.IsFocusTeamUnderdog)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Bronze-final intro on IsWorldCup and IsBronzeFinal, at 96. IsBronzeFinal is a
			// separate method from IsFinal, and none of the final-specific intros, team variants
			// included, list it.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_BF",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 96,
					OutputEvents = "B_INTRO_WC_BF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsBronzeFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup final intro on IsWorldCup and IsFinal, at 97. The team-specific final
			// intros at 98 add an IsUser check to the same pair, so when one of those checks
			// holds, that entry has the larger Priority value.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_F",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 97,
					OutputEvents = "B_INTRO_WC_F",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final intro for when IsUserEngland holds, at Priority 98, one above the plain final
			// intro. The France and South Africa entries below are built the same way, each with
			// its own IsUser check in the middle of the list.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_F_ENG",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 98,
					OutputEvents = "B_INTRO_WC_F_ENG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsUserEngland),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final intro with IsUserFrance, at Priority 98. At full time, the France win entry
			// M_FULLTIME_WC_F_WON_FRA also requires IsFrenchLanguage, but this intro has no
			// language check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_F_FRA",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 98,
					OutputEvents = "B_INTRO_WC_F_FRA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsUserFrance),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final intro with IsUserSouthAfrica, at Priority 98; the last of the three
			// team-specific final intros.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_INTRO_WC_F_SA",
					TriggerName = SpeechContextManager.SpeechTrigger.Intro,
					ContextGroup = { SpeechContextManager.ContextGroups.Intro },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 98,
					OutputEvents = "B_INTRO_WC_F_SA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsUserSouthAfrica),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // No Conditions list is given, so this entry depends on no IntroConditions check.
            // Chance is set to 0, which none of the conditioned final intros set. Its Priority is
            // 96, below B_INTRO_WC_F at 97.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_WC_F_REMATCH_LOST",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 96,
                    Chance = 0,
                    OutputEvents = "B_INTRO_WC_F_REMATCH_LOST",
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

            // Same construction as the entry above: no Conditions list, Chance 0 and Priority 96.
            // The two differ only in their ContextName and OutputEvents strings.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_WC_F_REMATCH_WON",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 96,
                    Chance = 0,
                    OutputEvents = "B_INTRO_WC_F_REMATCH_WON",
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Underdog final intro, listing IsWorldCup, IsFinal and IsFocusTeamUnderdog at 97,
            // equal to B_INTRO_WC_F. It is the last Intro-trigger entry; every entry after it uses
            // the PeriodRefWhistle trigger.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_INTRO_WC_F_UNEXPECTED",
                    TriggerName = SpeechContextManager.SpeechTrigger.Intro,
                    ContextGroup = { SpeechContextManager.ContextGroups.Intro },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 60,
                    Priority = 97,
                    OutputEvents = "B_INTRO_WC_F_UNEXPECTED",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsWorldCup),
                        new SpeechConditions.Condition(conditions.IsFinal),
                        new SpeechConditions.Condition(conditions.IsFocusTeamUnderdog)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
			
			// Halftime
			
			contexts.Add(new SpeechContext
			{
				ContextName = "B_HALF_TIME_GENERIC",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 86,
                Chance = 0,
				OutputEvents = "B_HALF_TIME_GENERIC",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
					new SpeechConditions.Condition(conditions.IsNotScoreBlowOut),
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});
			
			// Half-time line for when IsFocusTeamWinning holds, at 86, the same Priority as the
			// generic half-time entry above it. That generic entry sets Chance 0 and lists
			// IsNotScoreBlowOut. Every Halftime entry lists IsMatchStateFirstHalf, whereas the
			// full-time entries on the same trigger list IsEndOfMatch or another match-state check
			// instead.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_HALF_TIME_WINNING",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 86,
				OutputEvents = "B_HALF_TIME_WINNING_GEN",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
					new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

            // Winning by a blowout: adds IsScoreBlowOut at 87, one above the plain winning entry
            // at 86. Every specific half-time variant uses 87, so each has the larger Priority
            // value whenever its list is met alongside the plain winning or losing entry.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_BLOWOUT",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_BLOWOUT",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsScoreBlowOut)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Winning with IsScoreClose, at Priority 87, with Chance set to 80. Among the Halftime
			// entries, only this one and the bad-conditions variant below set a Chance other than
			// 0.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_HALF_TIME_WINNING_CLOSE",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 87,
                Chance = 80,
				OutputEvents = "B_HALF_TIME_WINNING_CLOSE",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
					new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
					new SpeechConditions.Condition(conditions.IsScoreClose)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

            // Winning, close and IsWet: four checks at 87 with Chance 80. With IsWet true, both
            // this entry and B_HALF_TIME_WINNING_CLOSE have their lists met at the same Priority
            // and Chance, differing only in the extra check.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_CLOSE_BAD_CONDITIONS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    Chance = 80,
                    OutputEvents = "B_HALF_TIME_WINNING_CLOSE_BAD_CONDITIONS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsScoreClose),
                        new SpeechConditions.Condition(conditions.IsWet)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeWinBrokenTackles, at 87. This entry and the winning entries
            // that follow each add one statistic-style check to IsMatchStateFirstHalf and
            // IsFocusTeamWinning. Several of them can hold at once, and all share 87.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_BROKEN_TACKLES",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_BROKEN_TACKLES",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeWinBrokenTackles)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeWinGoodPassing, at Priority 87, with the same three-check
            // shape as the entry above.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_GOOD_PASSING",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_GOOD_PASSING",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeWinGoodPassing)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeLineOutsGood, at 87. ContextName and OutputEvents match, so
            // the event can be traced directly from the context name.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_LINE_OUTS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_LINE_OUTS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeLineOutsGood)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeGoodRunningMiddle, at 87. The next entry uses
            // IsHalfTimeGoodRunningSides; when both checks hold, both lists are met at the same
            // Priority.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_RUNNING_MIDDLE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_RUNNING_MIDDLE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeGoodRunningMiddle)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeGoodRunningSides, at Priority 87 and Expiry 10, like every
            // Halftime entry.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_RUNNING_SIDES",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_RUNNING_SIDES",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeGoodRunningSides)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Winning with IsHalfTimeCreatingTurnovers, at 87; the last of the winning-specific
            // half-time entries. The losing set below has a parallel entry that uses
            // IsHalfTimeLosingTurnovers.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_WINNING_TURNOVERS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_WINNING_TURNOVERS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsHalfTimeCreatingTurnovers)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Half-time line for when IsFocusTeamLosing holds, at 86. Its OutputEvents carries a
			// _GEN suffix, as the plain winning entry's does. The losing variants that follow use
			// 87.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_HALF_TIME_LOSING",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 86,
				OutputEvents = "B_HALF_TIME_LOSING_GEN",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
					new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

            // Losing by a blowout: IsFocusTeamLosing with IsScoreBlowOut, at 87. The generic
            // half-time entry lists IsNotScoreBlowOut, a separate method from the IsScoreBlowOut
            // used here.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_BLOWOUT",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_BLOWOUT",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsScoreBlowOut)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsScoreClose, at 87. Unlike its winning counterpart, it sets no Chance,
            // and no wet-weather variant is defined for a close losing score.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_CLOSE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_CLOSE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsScoreClose)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimeLoseBrokenTackles, at 87. The winning side uses the separate
            // IsHalfTimeWinBrokenTackles check.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_BROKEN_TACKLES",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_BROKEN_TACKLES",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimeLoseBrokenTackles)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimePoorDefenseMiddle, at 87; the middle counterpart to the sides
            // entry that follows.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_POOR_DEFENSE_MID",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_POOR_DEFENSE_MID",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimePoorDefenseMiddle)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimePoorDefenseSides, at 87. OutputEvents here is
            // B_HALF_TIME_LOSING_POOR_DEF_SIDES, a shorter form than the ContextName, so a search
            // for the context name will not find the event.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_POOR_DEFENSE_SIDES",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_POOR_DEF_SIDES",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimePoorDefenseSides)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimeLosePoorPassing, at 87. It mirrors the winning passing entry,
            // which uses IsHalfTimeWinGoodPassing.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_POOR_PASSING",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_POOR_PASSING",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimeLosePoorPassing)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimePoorRunning, at 87. Unlike the winning side, running is not
            // split into middle and sides here.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_POOR_RUNNING",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_POOR_RUNNING",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimePoorRunning)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimeLessPossession, at 87. No possession entry is defined for the
            // winning side.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_POSSESSION",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_POSSESSION",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimeLessPossession)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Losing with IsHalfTimeLosingTurnovers, at 87; the last losing-specific half-time
            // entry.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_LOSING_TURNOVERS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_LOSING_TURNOVERS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsHalfTimeLosingTurnovers)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Tied at half time with IsScoreAverage, at Priority 87. OutputEvents is
			// B_HALF_TIME_TIED_AVGSCORE, longer than the context name. There is no plain tied
			// entry at 86, so every tied half-time entry also lists one score-level check.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_HALF_TIME_TIED_AVG",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 87,
				OutputEvents = "B_HALF_TIME_TIED_AVGSCORE",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
					new SpeechConditions.Condition(conditions.IsScoreTied),
                    new SpeechConditions.Condition(conditions.IsScoreAverage)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

            // Tied with IsScoreHigh, at 87; one of the score-level variants alongside average, low
            // and no score.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_TIED_HIGHSCORE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_TIED_HIGHSCORE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsScoreTied),
                        new SpeechConditions.Condition(conditions.IsScoreHigh)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

            // Tied with IsScoreLow, at 87. Whether IsScoreLow and IsNoScore can hold together is
            // decided in IntroConditions; if they can, this entry and the no-score entry below
            // both have their lists met.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_TIED_LOWSCORE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_TIED_LOWSCORE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsScoreTied),
                        new SpeechConditions.Condition(conditions.IsScoreLow)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Tied with IsNoScore, at 87. The entry after it adds IsWet to the same three checks.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_TIED_NOSCORE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_TIED_NOSCORE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsScoreTied),
                        new SpeechConditions.Condition(conditions.IsNoScore)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
            // Tied, no score and IsWet, at 87. With IsWet true and IsNoScore holding, both this
            // entry and B_HALF_TIME_TIED_NOSCORE have their lists met at equal Priority. This
            // entry does not set Chance 80 as the wet winning-close entry does.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_HALF_TIME_TIED_NOSCORE_BAD_CONDITIONS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Halftime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 87,
                    OutputEvents = "B_HALF_TIME_TIED_NOSCORE_BAD_CONDITIONS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsMatchStateFirstHalf),
                        new SpeechConditions.Condition(conditions.IsScoreTied),
                        new SpeechConditions.Condition(conditions.IsNoScore),
                        new SpeechConditions.Condition(conditions.IsWet)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

			//Fulltime

			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 95,
					OutputEvents = "B_FULLTIME_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // Winning at the end with IsScoreClose, at Priority 96, one above the plain
            // B_FULLTIME_WON at 95 defined just before it. Every full-time entry in this block
            // lists IsEndOfMatch except B_FULLTIME_DRAW_ET.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_WON_CLOSE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 96,
                    OutputEvents = "B_FULLTIME_WON_CLOSE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsScoreClose)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

            // Winning blowout at full time, at 96. This block mirrors the half-time entries but
            // uses 95 and 96 for wins and losses instead of 86 and 87, with the same Expiry of 10.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_WON_BLOWOUT",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 96,
                    OutputEvents = "B_FULLTIME_WON_BLOWOUT",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsScoreBlowOut)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

			// Plain loss at full time, IsEndOfMatch with IsFocusTeamLosing, at Priority 95, the
			// losing twin of B_FULLTIME_WON.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_LOST",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 95,
					OutputEvents = "B_FULLTIME_LOST",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // Close loss, adding IsScoreClose, at 96.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_LOST_CLOSE",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 96,
                    OutputEvents = "B_FULLTIME_LOST_CLOSE",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsScoreClose)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

            // Blowout loss, adding IsScoreBlowOut, at 96; the last of the win and loss variants in
            // this block.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_LOST_BLOWOUT",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 10,
                    Priority = 96,
                    OutputEvents = "B_FULLTIME_LOST_BLOWOUT",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsScoreBlowOut)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });

			// Draw at full time, listing IsEndOfMatch and IsScoreTied at 98, above every win or
			// loss entry in this block (95 and 96). The tournament draw entry later in the list
			// uses 99 and a different output event.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_DRAW",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_FULLTIME_DRAW",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsScoreTied)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Draw leading to further play, listing IsMatchStateSecondHalf, IsScoreTied and
			// IsNotEndOfMatch at 98, like B_FULLTIME_DRAW. It lists IsNotEndOfMatch instead of
			// IsEndOfMatch, so the two draw entries rest on different methods; if those methods
			// are exact opposites, at most one of the two has its list met at a given whistle.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_FULLTIME_DRAW_ET",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 98,
				OutputEvents = "B_FULLTIME_DRAW_ET",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsMatchStateSecondHalf),
					new SpeechConditions.Condition(conditions.IsScoreTied),
					new SpeechConditions.Condition(conditions.IsNotEndOfMatch),
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});
			
			// Whistle at end of period

			contexts.Add(new SpeechContext
				{
					ContextName = "B_END1EXTRA_WHISTLE",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					Interrupt = false,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WHISTLE_END1EXTRA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsMatchStateExtra1),
                        new SpeechConditions.Condition(conditions.IsNotEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsScoreTied)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// End of the second extra-time period, listing IsMatchStateExtra2, IsNotEndOfMatch and
			// IsScoreTied at 98. Like the first extra-time whistle above it, it sets neither
			// ContextGroup nor ClearGroup, so both keep whatever defaults SpeechContext gives
			// them.
			contexts.Add (new SpeechContext
				{
					ContextName = "B_END2EXTRA_WHISTLE",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					Interrupt = false,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WHISTLE_END2EXTRA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsMatchStateExtra2),
                        new SpeechConditions.Condition(conditions.IsNotEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsScoreTied)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Sudden-death whistle at 98, with DisableContext listed ahead of the sudden-death,
			// not-ended and tied checks. It is the third ungrouped whistle entry. In all three,
			// OutputEvents puts WHISTLE before the period name, the reverse of the ContextName.
			contexts.Add (new SpeechContext
				{
					ContextName = "B_ENDSUDDEN_WHISTLE",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					Interrupt = false,
					Expiry = 10,
					Priority = 98,
					OutputEvents = "B_WHISTLE_ENDSUDDEN",
					Conditions = {
						new SpeechConditions.Condition(conditions.DisableContext),
						new SpeechConditions.Condition(conditions.IsMatchStateSuddenDeath),
                        new SpeechConditions.Condition(conditions.IsNotEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsScoreTied)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Additional Fulltime

			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_AVIVA_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_AVIVA_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsAviva),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final won for IsAviva: four checks at Priority 99 and Expiry 30, the same as the
			// final-loss entry above. The additional full-time entries from here on use Expiry 30,
			// longer than the 10 of the basic full-time block, except B_FULLTIME_TOURN_GS_DRAW,
			// which uses 10.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_AVIVA_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_AVIVA_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsAviva),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Semi-final loss for IsAviva, at 99. At the whistle its list overlaps that of
			// B_FULLTIME_LOST (95) and, when IsScoreClose or IsScoreBlowOut also holds, those of
			// the loss variants at 96.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_AVIVA_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_AVIVA_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsAviva),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Semi-final win for IsAviva, at 99. Like all four IsAviva full-time entries, it lists
			// IsEndOfMatch first.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_AVIVA_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_AVIVA_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsAviva),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// League round with CouldAdvance after a win, at Priority 90, below the plain
			// B_FULLTIME_WON at 95. Worked case: with IsEndOfMatch, IsLeague, IsFocusTeamWinning
			// and CouldAdvance all true, both this list and that of B_FULLTIME_WON are met, and
			// the league entry has the smaller Priority value, 90 against 95.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_LEAGUE_RND_ADV",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 90,
					OutputEvents = "B_FULLTIME_LEAGUE_RND_ADV",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.CouldAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// League elimination line: losing with CouldBeElim, at 90. CouldBeElim is the same
			// method the must-win intros use before the match.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_LEAGUE_RND_ELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 90,
					OutputEvents = "B_FULLTIME_LEAGUE_RND_ELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.CouldBeElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// League loss with HaveWonBonusPoints, at 90. The same HaveWonBonusPoints check is
			// used by the league win entry below and by both tournament bonus-point entries, which
			// sit at 98.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_LEAGUE_RND_LOSS_BP",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 90,
					OutputEvents = "B_FULLTIME_LEAGUE_RND_LOSS_BP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.HaveWonBonusPoints)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// League win with HaveWonBonusPoints, at 90; the last of the four league-round
			// full-time entries, all of which sit at 90.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_LEAGUE_RND_WON_BP",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 90,
					OutputEvents = "B_FULLTIME_LEAGUE_RND_WON_BP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.HaveWonBonusPoints)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff first-leg loss at 98, listing IsEndOfMatch, IsFocusTeamLosing and
			// IsPlayoffFirstLeg. Despite the _F_ in its name, it lists no IsFinal check, so any
			// first leg where those three hold meets its list.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_FIRSTLEG_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_FIRSTLEG_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsPlayoffFirstLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff first-leg win at 98; the winning twin of the entry above, with the same
			// three-check shape.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_FIRSTLEG_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_FIRSTLEG_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsPlayoffFirstLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff final loss, listing losing, IsFinal and IsPlayoffLastLeg at 98. The
			// competition-specific final losses for IsAviva, IsProD2, IsRabo and IsTop14 list
			// IsFinal without a leg check and sit at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Five checks: losing the match and also IsFocusTeamLosingAgg, in a final with
			// IsAggGameTwo. IsAggGameTwo is a separate method from the IsPlayoffLastLeg used by
			// the playoff final entries above and below; all of them share Priority 98.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_SECONDLEG_LOSS_LOSSAGG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_SECONDLEG_LOSS_LOSSAGG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsAggGameTwo),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosingAgg) 
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Losing the match but with IsFocusTeamWinningAgg, in the second game of an aggregate
			// final, at Priority 98. Worked case: with the losing, IsFinal, IsAggGameTwo and
			// winning-aggregate checks all true, and IsPlayoffLastLeg also true, both this entry
			// and B_FULLTIME_PLAYOFF_F_LOSS have their lists met at 98.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_SECONDLEG_LOSS_WONAGG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_SECONDLEG_LOSS_WONAGG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsAggGameTwo),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinningAgg) 
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Winning the match but with IsFocusTeamLosingAgg, in the second game of an aggregate
			// final, at 98.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_SECONDLEG_WON_LOSSAGG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_SECONDLEG_WON_LOSSAGG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsAggGameTwo),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosingAgg) 
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Winning both the match and the aggregate in the second game of a final, at 98; the
			// last of the four match-and-aggregate combinations.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_SECONDLEG_WON_WONAGG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_SECONDLEG_WON_WONAGG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsAggGameTwo),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinningAgg) 
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff final win, listing winning, IsFinal and IsPlayoffLastLeg at 98; the
			// counterpart of B_FULLTIME_PLAYOFF_F_LOSS.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Generic last-leg playoff loss, listing IsPlayoff with IsPlayoffLastLeg at 97. The
			// round-specific QF, SF and F playoff entries sit at 98, and none of them lists
			// IsPlayoff.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 97,
					OutputEvents = "B_FULLTIME_PLAYOFF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsPlayoff),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff quarter-final loss at 98 on IsQuarterFinal and IsPlayoffLastLeg. The Top14
			// quarter-final entries list IsQuarterFinal without a leg check, at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_QF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_QF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsQuarterFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff quarter-final win at 98, mirroring the loss entry above.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_QF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_QF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsQuarterFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff semi-final loss at 98 on IsSemiFinal and IsPlayoffLastLeg. IsAviva, IsProD2,
			// IsRabo, IsTop14 and IsWorldCup each have their own semi-final loss entry at 99 that
			// lists IsSemiFinal without a leg check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsSemiFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Playoff semi-final win at 98; the winning twin of the entry above.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_PLAYOFF_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsSemiFinal),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Generic last-leg playoff win at 97; the winning counterpart of
			// B_FULLTIME_PLAYOFF_LOSS. No full-time entry lists IsRound16.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PLAYOFF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 97,
					OutputEvents = "B_FULLTIME_PLAYOFF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsPlayoff),
						new SpeechConditions.Condition(conditions.IsPlayoffLastLeg)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// ProD2 final loss at 99, listing IsEndOfMatch, IsProD2, IsFocusTeamLosing and
			// IsFinal.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PROD2_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_PROD2_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// ProD2 final win at 99. When IsFocusTeamWonD2 is also true,
			// B_FULLTIME_PROD2_RND_CHAMP below has its list met at the same 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PROD2_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_PROD2_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Champion line for IsProD2: winning with IsFocusTeamWonD2, at 99. It lists no round
			// check, so its list can be met in any round where IsFocusTeamWonD2 holds. The
			// pre-match B_INTRO_PROD2_CHAMP uses the same check at 97.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PROD2_RND_CHAMP",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_PROD2_RND_CHAMP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFocusTeamWonD2)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// ProD2 semi-final loss at 99, with the same four-check shape as the other competition
			// semi-finals.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PROD2_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_PROD2_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// ProD2 semi-final win at 99, completing the ProD2 final and semi-final entries
			// alongside the champion line.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_PROD2_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_PROD2_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsProD2),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Rabo final loss at 99, built like the IsAviva and IsProD2 final losses.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_RABO_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_RABO_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsRabo),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Rabo final win at 99, the winning twin of the entry above.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_RABO_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_RABO_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsRabo),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Rabo semi-final loss at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_RABO_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_RABO_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsRabo),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Rabo semi-final win at 99. Among IsAviva, IsProD2, IsRabo and IsTop14, only IsTop14
			// has quarter-final entries.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_RABO_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_RABO_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsRabo),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 final loss at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 final win at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 quarter-final loss at 99. If IsPlayoffLastLeg also holds,
			// B_FULLTIME_PLAYOFF_QF_LOSS at 98 has its list met too.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_QF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_QF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsQuarterFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 quarter-final win at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_QF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_QF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsQuarterFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 semi-final loss at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Top14 semi-final win at 99; the last competition-specific knockout entry before the
			// tournament group-stage block.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOP14_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOP14_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTop14),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsSemiFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament group-stage advance after a win, listing IsTournament, winning and
			// HasAdvanced at 99. HasAdvanced is a different method from the IsAlreadyAdvance used
			// by the intros, and from the CouldAdvancePending used in the next entry.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_ADV",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOURN_GS_ADV",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.HasAdvanced)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});


			// Pending advance at 99, listing IsTournament with CouldAdvancePending. It lists no
			// win, loss or tie check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_ADV_PENDING",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOURN_GS_ADV_PENDING",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.CouldAdvancePending)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament elimination: losing with CouldBeElim, at 99, well above the league
			// elimination entry at 90 that uses the same CouldBeElim check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_ELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOURN_GS_ELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.CouldBeElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Pending elimination: losing with CouldBeElimPending, at 99. Unlike the
			// pending-advance entry, this one does list a result check, IsFocusTeamLosing.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_ELIM_PENDING",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_TOURN_GS_ELIM_PENDING",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.CouldBeElimPending)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament loss with HaveWonBonusPoints, at 98, one below the tournament elimination
			// and advance entries at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_LOSS_BP",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_TOURN_GS_LOSS_BP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.HaveWonBonusPoints)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament win with HaveWonBonusPoints, at 98, eight above the league bonus-point
			// entries at 90.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_TOURN_GS_WON_BP",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 98,
					OutputEvents = "B_FULLTIME_TOURN_GS_WON_BP",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.HaveWonBonusPoints)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament draw, listing IsEndOfMatch, IsTournament and IsScoreTied at 99, one above
			// B_FULLTIME_DRAW at 98. Its Expiry is 10, not the 30 of its neighbours, and its
			// OutputEvents is B_FULLTIME_DRAW_WC rather than a name containing TOURN.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_FULLTIME_TOURN_GS_DRAW",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 10,
				Priority = 99,
				OutputEvents = "B_FULLTIME_DRAW_WC",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsEndOfMatch),
					new SpeechConditions.Condition(conditions.IsTournament),
					new SpeechConditions.Condition(conditions.IsScoreTied)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// World Cup bronze-final loss at 99. It needs IsBronzeFinal, not IsFinal, so it does
			// not share that check with the final-only entries.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_BF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_BF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsBronzeFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup bronze-final win at 99; the winning twin of the entry above.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_BF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_BF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsBronzeFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup final loss at 99. The underdog, England and South Africa variants below
			// also sit at 99, so when one of their extra checks holds, the plain and the specific
			// final-loss entries tie on Priority.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
            
            // Final loss for when IsFocusTeamUnderdog holds: five checks at 99, equal to the plain
            // final loss.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_WC_F_LOSS_UNDERDOGS",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 30,
                    Priority = 99,
                    OutputEvents = "B_FULLTIME_WC_F_LOSS_UNDERDOGS",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsWorldCup),
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFinal),
                        new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
                        new SpeechConditions.Condition(conditions.IsFocusTeamUnderdog)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
            
			// Final loss for IsUserEngland at 99. No France final-loss entry is defined, although
			// France does have a win entry further down.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_LOSS_ENG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_LOSS_ENG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsUserEngland),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final loss for IsUserSouthAfrica at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_LOSS_SA",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_LOSS_SA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsUserSouthAfrica),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup final win at 99. The underdog, England, South Africa and France variants
			// that follow add one or two checks to these same four.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final win for when IsFocusTeamUnderdog holds, at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_WON_UNDERDOGS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_WON_UNDERDOGS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsFocusTeamUnderdog)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
            
			// Final win for IsUserEngland at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_WON_ENG",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_WON_ENG",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsUserEngland),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final win for IsUserSouthAfrica at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_F_WON_SA",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_F_WON_SA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsUserSouthAfrica),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Final win for IsUserFrance that also requires IsFrenchLanguage: six checks at 99.
			// Its ContextName and OutputEvents start with M_, whereas every other entry in the
			// list starts with B_.
			contexts.Add(new SpeechContext
				{
					ContextName = "M_FULLTIME_WC_F_WON_FRA",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "M_FULLTIME_WC_F_WON_FRA",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsUserFrance),
						new SpeechConditions.Condition(conditions.IsFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.IsFrenchLanguage)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup group-stage loss at 97, below the loss-with-advance and
			// loss-with-elimination entries at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 97,
					OutputEvents = "B_FULLTIME_WC_GS_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Group-stage loss when IsAlreadyAdvance holds, at 99. It uses the intros'
			// IsAlreadyAdvance check rather than HasAdvanced.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_LOSS_ADV",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_GS_LOSS_ADV",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.IsAlreadyAdvance)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Group-stage loss with CouldBeElim at 99. If IsTournament is also true,
			// B_FULLTIME_TOURN_GS_ELIM lists the same losing and CouldBeElim checks at the same
			// 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_LOSS_ELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_GS_LOSS_ELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing),
						new SpeechConditions.Condition(conditions.CouldBeElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup group-stage win at 97; the base entry that the advance and eliminated
			// variants below extend at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 97,
					OutputEvents = "B_FULLTIME_WC_GS_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Group-stage win with HasAdvanced in the fourth group game (IsGSGame4), at 99, with
			// six checks.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_WON_ADV",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_GS_WON_ADV",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.HasAdvanced),
						new SpeechConditions.Condition(conditions.IsGSGame4)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

            // Same as the entry above but with IsGSGame3 in place of IsGSGame4, at 99, so a win
            // that meets HasAdvanced in the third group game has its own line.
            contexts.Add(new SpeechContext
                {
                    ContextName = "B_FULLTIME_WC_GS_WON_ADV_EARLY",
                    TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
                    ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
                    Interrupt = false,
                    ClearGroup = true,
                    Expiry = 30,
                    Priority = 99,
                    OutputEvents = "B_FULLTIME_WC_GS_WON_ADV_EARLY",
                    Conditions = {
                        new SpeechConditions.Condition(conditions.IsWorldCup),
                        new SpeechConditions.Condition(conditions.IsGroupStage),
                        new SpeechConditions.Condition(conditions.IsEndOfMatch),
                        new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
                        new SpeechConditions.Condition(conditions.HasAdvanced),
                        new SpeechConditions.Condition(conditions.IsGSGame3)
                    },
                    TimeStamp = 0,
                    PlayedTime = 0,
                    TimesActive = 0,
                    TimesValid = 0,
                    TimesChosen = 0
                });
			
			// Group-stage win when IsAlreadyElim holds, at 99; the last group-stage full-time
			// entry.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_GS_WON_ELIM",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_GS_WON_ELIM",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsGroupStage),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning),
						new SpeechConditions.Condition(conditions.IsAlreadyElim)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup quarter-final loss at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_QF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_QF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsQuarterFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup quarter-final win at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_QF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_QF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsQuarterFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup semi-final loss at 99.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_SF_LOSS",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_SF_LOSS",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsSemiFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamLosing)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup semi-final win at 99; the last Fulltime-group entry before the Signoff
			// group.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_FULLTIME_WC_SF_WON",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Fulltime },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 30,
					Priority = 99,
					OutputEvents = "B_FULLTIME_WC_SF_WON",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsSemiFinal),
						new SpeechConditions.Condition(conditions.IsFocusTeamWinning)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Generic sign-off on IsEndOfMatch alone, at Priority 86 and Expiry 60. It sits in the
			// Signoff group, not Fulltime, so at the final whistle a sign-off entry and a
			// full-time entry can both have their lists met, one in each group.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 86,
					OutputEvents = "B_SIGNOFF",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Sign-off for any final, listing IsEndOfMatch with IsFinal at 87. Despite the PLAYOFF
			// in its name, it lists no playoff check, so its list can be met in any match where
			// those two hold.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_SIGNOFF_FINAL_PLAYOFF_F",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 60,
				Priority = 87,
				OutputEvents = "B_SIGNOFF_FINAL_PLAYOFF_F",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsEndOfMatch),
                    new SpeechConditions.Condition(conditions.IsFinal)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// League final sign-off at 87, adding IsLeague to IsEndOfMatch and IsFinal. Whenever
			// IsLeague is true, it ties with B_SIGNOFF_FINAL_PLAYOFF_F.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_SIGNOFF_LEAGUE_F",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 60,
				Priority = 87,
				OutputEvents = "B_SIGNOFF_LEAGUE_F",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsEndOfMatch),
                    new SpeechConditions.Condition(conditions.IsLeague),
                    new SpeechConditions.Condition(conditions.IsFinal)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});

			// Night sign-off at 86, equal to the generic B_SIGNOFF, adding only IsNighttime.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_NIGHT",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 86,
					OutputEvents = "B_SIGNOFF_NIGHT",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsNighttime)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night final sign-off at 87, listing IsNighttime with IsFinal.
			contexts.Add(new SpeechContext
			{
				ContextName = "B_SIGNOFF_NIGHT_FINAL_PLAYOFF_F",
				TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
				ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
				Interrupt = false,
				ClearGroup = true,
				Expiry = 60,
				Priority = 87,
				OutputEvents = "B_SIGNOFF_NIGHT_FINAL_PLAYOFF_F",
				Conditions = {
					new SpeechConditions.Condition(conditions.IsEndOfMatch),
                    new SpeechConditions.Condition(conditions.IsNighttime),
                    new SpeechConditions.Condition(conditions.IsFinal)
				},
				TimeStamp = 0,
				PlayedTime = 0,
				TimesActive = 0,
				TimesValid = 0,
				TimesChosen = 0
			});


			// Night league final sign-off: four checks at 87. That equals the three-check league
			// final and night final sign-offs, whose lists it overlaps.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_NIGHT_LEAGUE_F",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 87,
					OutputEvents = "B_SIGNOFF_NIGHT_LEAGUE_F",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsNighttime),
						new SpeechConditions.Condition(conditions.IsLeague),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Night tournament final sign-off at 87, the tournament counterpart of the night
			// league final entry above.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_NIGHT_TOURN_F",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 87,
					OutputEvents = "B_SIGNOFF_NIGHT_TOURN_F",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsNighttime),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// Tournament final sign-off at 87, without the night check.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_TOURN_F",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 87,
					OutputEvents = "B_SIGNOFF_TOURN_F",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsTournament),
						new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup sign-off at 88. The World Cup sign-offs use 88 for IsWorldCup alone, 89
			// with IsNighttime added and 90 with IsFinal added; they are the only sign-offs above
			// 87.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_WC",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 88,
					OutputEvents = "B_SIGNOFF_WC",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsWorldCup)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup night sign-off at 89. Worked case: with IsEndOfMatch, IsWorldCup and
			// IsNighttime all true, this entry (89), B_SIGNOFF_WC (88), B_SIGNOFF_NIGHT (86) and
			// B_SIGNOFF (86) all have their lists met.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_WC_NIGHT",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 89,
					OutputEvents = "B_SIGNOFF_WC_NIGHT",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsWorldCup),
						new SpeechConditions.Condition(conditions.IsNighttime)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});

			// World Cup final sign-off at 90, the largest Priority value in the Signoff group. No
			// combined night-and-final World Cup sign-off is defined, so with IsNighttime also
			// true, this entry and the night one at 89 are separate candidates.
			contexts.Add(new SpeechContext
				{
					ContextName = "B_SIGNOFF_WC_FINAL",
					TriggerName = SpeechContextManager.SpeechTrigger.PeriodRefWhistle,
					ContextGroup = { SpeechContextManager.ContextGroups.Signoff },
					Interrupt = false,
					ClearGroup = true,
					Expiry = 60,
					Priority = 90,
					OutputEvents = "B_SIGNOFF_WC_FINAL",
					Conditions = {
						new SpeechConditions.Condition(conditions.IsEndOfMatch),
						new SpeechConditions.Condition(conditions.IsWorldCup),
                        new SpeechConditions.Condition(conditions.IsFinal)
					},
					TimeStamp = 0,
					PlayedTime = 0,
					TimesActive = 0,
					TimesValid = 0,
					TimesChosen = 0
				});
			
			// Returns the newly built list in definition order. The list exists only as a local
			// here, so GetContexts keeps no reference to it, and the caller owns it along with any
			// later changes to the entries' counters.
			return contexts;
		}	
	}
}
