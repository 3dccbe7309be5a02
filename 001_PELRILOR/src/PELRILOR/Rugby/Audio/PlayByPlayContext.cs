/*
 * Builds the fixed table of commentary contexts, each tied to one speech trigger such as BallHeld,
 * Kick, TackleSuccessful or GameStateChange. CreateContextConditions creates a single
 * PlayByPlayConditions object from the SpeechManager and keeps it in a field. GetContexts then
 * builds fifty SpeechContext entries, each with an output event, tuning values such as Priority,
 * Expiry, Chance and MinRepTime, and checks bound to members of that stored object. Because every
 * check is read from the field, CreateContextConditions has to run before GetContexts. Each
 * GetContexts call returns a new list of new contexts, and TimesActive, TimesValid and TimesChosen
 * are zeroed in every entry.
 */
namespace PELRILOR.Rugby.Audio
{
    /// <summary>
    /// Provides the play-by-play contexts through the two Context overrides below. Apart from the
    /// inherited base, the only state it holds is the conditions object that the checks in every
    /// built context are taken from.
    /// </summary>
    public class PlayByPlayContext : Context
    {
        /// <summary>
        /// Holds the one PlayByPlayConditions instance that GetContexts draws every check from, so
        /// all contexts built in one call share it. It is null until CreateContextConditions
        /// assigns it. A later call replaces it, and only contexts built after that read from the
        /// new instance.
        /// </summary>
        private PlayByPlayConditions conditions;
        /// <summary>
        /// Does nothing beyond the base constructor. The conditions field stays unset here, so
        /// CreateContextConditions must still be called before the context table is requested.
        /// </summary>
        public PlayByPlayContext() : base()
        {
        }

        /// <summary>
        /// Creates the shared conditions object from the given SpeechManager and overwrites any
        /// earlier instance. This has to happen before GetContexts, because each Conditions.Add and
        /// DelayedConditions.Add there reads a member of this field.
        /// </summary>
        public override void CreateContextConditions(SpeechManager spchMan)
        {
            conditions = new PlayByPlayConditions(spchMan);
        }

        /// <summary>
        /// Builds the table one entry at a time: create a SpeechContext, set its name, trigger,
        /// groups, flags and tuning values, attach its checks, zero its counters, then add it. The
        /// single ctxt variable is reused for every block. Each block must therefore begin with a
        /// fresh new SpeechContext, or its assignments would change the entry already added to the
        /// list.
        /// </summary>
        public override System.Collections.Generic.List<SpeechContext> GetContexts()
        {
            // A new list is made on every call, so the caller owns the returned list and its fifty
            // contexts, and nothing from an earlier call is shared through it.
            System.Collections.Generic.List<SpeechContext> t_Contexts = new System.Collections.Generic.List<SpeechContext>();

            //BallHeld
            SpeechContext ctxt;
            // M_PLAYER_BALL_HELD is the plainest of the BallHeld entries, with Priority 56. It
            // sits in both the Specific and BallHeld groups and needs the carrier in space,
            // holding the ball, not in a tackle state and not in the same possession group.
            ctxt = new SpeechContext();
            ctxt.ContextName = "M_PLAYER_BALL_HELD";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 56;
            ctxt.OutputEvents = "MULTIBANK_pn";

            // Every entry whose OutputEvents starts with MULTIBANK also sets an OutputParam in
            // this table. Entries that name a specific event such as M_KICKOFF_RESTART leave
            // OutputParam unset. Keep that pairing when adding an entry.
            ctxt.OutputParam = SpeechContextManager.OutputParam.normal;

            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));                  //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsPlayerInSpace));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState));     //Receiver is not about to be tackled
            // IsNotSamePossessionGroup is used by four entries: this one, M_HAS_BALL_PLAYER,
            // M_KICK_NORMAL and M_PASS_RECEIVED_NORMAL.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup));

            // These resets give each entry zeroed timing and usage counters. Leaving one out would
            // make that entry rely on whatever SpeechContext's own initial value is for that
            // property.
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            // The excited variant differs from M_PLAYER_BALL_HELD in a few ways. It has Priority
            // 58 instead of 56 and uses IsCrowdExcited in place of IsPlayerInSpace. It has no
            // IsNotSamePossessionGroup check and outputs the excited parameter from the same pn
            // bank.
            ctxt = new SpeechContext();
            ctxt.ContextName = "M_PLAYER_BALL_HELD_EXCITED";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.excited;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));                  //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsCrowdExcited));                 //Crowd in some state of excitement
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState));     //Receiver is not about to be tackled
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));             //Player Holds the Ball
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            // M_PLAYER_AGAIN has Priority 59, the highest value in the table, which only
            // M_INTERCEPTION shares. It also sets Chance 50 and MinRepTime 10. Its extra
            // IsPlayerAgain check is what separates it from the other BallHeld entries.
            ctxt = new SpeechContext();
            ctxt.ContextName = "M_PLAYER_AGAIN";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            // Expiry is written as the integer 1 here, while the other entries use the 1.0 form.
            // The assigned value is the same after conversion.
            ctxt.Expiry = 1;
            ctxt.Priority = 59;
            ctxt.Chance = 50;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.again;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));      //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsPlayerAgain));        //Receiver has already been announced  
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsPlayerInSpace));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));               //Player Holds the Ball
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState));           //Player isn't about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            // M_HAS_BALL_PLAYER joins only the BallHeld group, not Specific. It sets Expiry 2.0,
            // double that of most BallHeld entries. It outputs has_ball from the pn bank.
            ctxt = new SpeechContext();
            ctxt.ContextName = "M_HAS_BALL_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 2.0;
            ctxt.Priority = 56;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.has_ball;

            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));

            // NotAfterPassMade appears only in this entry, so no other context in the table is
            // filtered by it.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotAfterPassMade));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup));
            // Only three entries fill DelayedConditions: this one and the two M_STARTING_OUT
            // entries. In each, the delayed list is the same four checks in the same order,
            // starting with ElapsedTime1Sec. The possession checks stay in the ordinary Conditions
            // list.
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.ElapsedTime1Sec));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsPlayerInSpace));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState)); //Player isn't about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_STARTING_OUT_PLAYER is one of only two entries in the Run group, and its twin is
            // M_STARTING_OUT_TEAM. It needs IsBallHeldOwnHalf and IsNewPossession and sets
            // MinRepTime 10. It leaves Chance at its default.
            ctxt.ContextName = "M_STARTING_OUT_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Run);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 2.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.start_out;
            // The checks here come in a different order from M_STARTING_OUT_TEAM, but the set of
            // Conditions is the same in both entries.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallHeldOwnHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNewPossession));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));

            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.ElapsedTime1Sec));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsPlayerInSpace));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState)); //Player isn't about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_STARTING_OUT_TEAM matches M_STARTING_OUT_PLAYER in trigger, groups, Expiry,
            // Priority, MinRepTime and checks. It differs in two ways: it draws from the tm bank
            // instead of pn, and it adds Chance 60.
            ctxt.ContextName = "M_STARTING_OUT_TEAM";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallHeld;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Run);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 2.0;
            ctxt.Priority = 57;
            ctxt.Chance = 60;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "MULTIBANK_tm";
            ctxt.OutputParam = SpeechContextManager.OutputParam.start_out;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));

            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNewPossession));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallHeldOwnHalf));

            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.ElapsedTime1Sec));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsPlayerInSpace));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsBallBeingCarried));
            ctxt.DelayedConditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState)); //Player isn't about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // This is the first of eleven kickoff entries. All of them fire on GameStateChange,
            // set ClearQueue, and use Expiry 20.0, the largest Expiry in the table. None of them
            // includes AllowPlayByPlay, so their Conditions lists never consult that check.
            ctxt.ContextName = "M_KICKOFF_RESTART";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            // ClearQueue is set to true only on the eleven kickoff entries, and no other context
            // in this table assigns it.
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            // M_KICKOFF_RESTART has Priority 56, one below the 57 used by every other kickoff
            // entry. Its checks pair IsStateKickoff with IsNotStartFirstHalf instead of a named
            // period.
            ctxt.Priority = 56;
            ctxt.OutputEvents = "M_KICKOFF_RESTART";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotStartFirstHalf));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The second-half kickoff needs only IsStateKickoff and IsStartSecondHalf. Its output
            // event carries the same name as the context.
            ctxt.ContextName = "M_KICKOFF_SECOND";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_SECOND";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartSecondHalf));
            ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // EXTRA1, EXTRA2 and SUDDENDEATH are built identically to one another. Each differs
            // only in its final period check and in the event and context name.
            ctxt.ContextName = "M_KICKOFF_EXTRA1";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_EXTRA1";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartExtra1));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            ctxt.ContextName = "M_KICKOFF_EXTRA2";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_EXTRA2";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartExtra2));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            ctxt.ContextName = "M_KICKOFF_SUDDENDEATH";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_SUDDENDEATH";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartSuddenDeath));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_KICKOFF_WC_GROUP_G1 has five checks, the most of any kickoff entry. It needs
            // IsWorldCup, IsStateKickoff, IsStartFirstHalf, IsGroupStage and IsGSGame1.
            ctxt.ContextName = "M_KICKOFF_WC_GROUP_G1";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.Chance = 0;
            ctxt.OutputEvents = "M_KICKOFF_WC_GROUP_G1";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartFirstHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsGroupStage));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsGSGame1));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The group-stage second-half entry has no game-number check like IsGSGame1. Its list
            // is satisfied by any group-stage second-half kickoff for which IsWorldCup holds.
            ctxt.ContextName = "M_KICKOFF_WC_GROUP_SECOND";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_WC_GROUP_SECOND";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartSecondHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsGroupStage));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The quarter-final, semi-final and first-half final entries share IsWorldCup,
            // IsStateKickoff and IsStartFirstHalf. Each then adds one round check.
            ctxt.ContextName = "M_KICKOFF_WC_QUARTER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_WC_QUARTER";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartFirstHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsQuarterFinal));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            ctxt.ContextName = "M_KICKOFF_WC_SEMI";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_WC_SEMI";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartFirstHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsSemiFinal));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            ctxt.ContextName = "M_KICKOFF_WC_FINAL_FIRST";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_WC_FINAL_FIRST";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartFirstHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsFinal));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The kickoff lists do not exclude one another by themselves. M_KICKOFF_SECOND and
            // this entry both hold IsStateKickoff and IsStartSecondHalf, and this one adds
            // IsWorldCup and IsFinal. Both have Priority 57.
            ctxt.ContextName = "M_KICKOFF_WC_FINAL_SECOND";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.GameStateChange;
            ctxt.Interrupt = false;
            ctxt.ClearQueue = true;
            ctxt.Expiry = 20.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_KICKOFF_WC_FINAL_SECOND";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsWorldCup));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStateKickoff));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStartSecondHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsFinal));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            //Kick Contexts
            ctxt = new SpeechContext();
            // M_KICK_NORMAL and M_KICK_PLAYER share trigger, Expiry, Priority 57, Chance 30 and
            // four checks. NORMAL also joins the Specific group, adds IsNotSamePossessionGroup and
            // outputs the normal parameter instead of kicks.
            ctxt.ContextName = "M_KICK_NORMAL";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 30;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.normal;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotKickOff));            //Not a Kick off

            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotAKickGoalAttempt));     //Not Kick At Posts
            // IsKickTypeNotATap is used only by M_KICK_NORMAL and M_KICK_PLAYER. The other Kick
            // entries select by a specific kick-type check instead.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeNotATap));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // Without the Specific group and the possession-group check, this entry keeps the
            // kick-type filters of M_KICK_NORMAL but has fewer conditions to satisfy.
            ctxt.ContextName = "M_KICK_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 30;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.kicks;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotKickOff));            //Not a Kick off
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotAKickGoalAttempt));     //Not Kick At Posts
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeNotATap));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The up-and-under call on the Kick trigger has Priority 58, above the 57 of the two
            // general kick entries. Its checks are just AllowPlayByPlay and IsKickTypeUpUnder.
            ctxt.ContextName = "M_KICK_UPUNDER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;

            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.Chance = 30;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.upunder;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeUpUnder));       //Up and Under
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // This entry uses the BallBounce trigger, unlike the Kick entries around it.
            // M_PASS_BAD and M_BALL_DROPPED also use BallBounce, and the three are told apart only
            // by their release and kick-type checks.
            ctxt.ContextName = "M_KICK_UPUNDER_BOUNCE";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallBounce;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "M_KICK_UPUNDER_BOUNCE";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeUpUnder));       //Up and Under
            // BallReleaseKick pairs with IsKickTypeUpUnder here. In M_BALL_DROPPED the matching
            // position is held by BallReleaseDrop.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.BallReleaseKick));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The chip kick has Priority 58 and Chance 50, the higher of the two Chance values
            // among the Kick-trigger entries.
            ctxt.ContextName = "M_KICK_CHIP";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.Chance = 50;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.chip;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));          //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeChip));           //Kick By Chip
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The drop kick sets no Chance and outputs its own M_KICK_DROP event. Besides the kick
            // type it needs IsValidDropkick, which appears nowhere else in the table.
            ctxt.ContextName = "M_KICK_DROP";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.OutputEvents = "M_KICK_DROP";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));          //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeDrop));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsValidDropkick));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The clearance entry needs a punt, checked by IsKickTypePunt, together with
            // KickerInside22. It outputs M_KICK_CLEARANCE with Chance 30.
            ctxt.ContextName = "M_KICK_CLEARANCE";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 30;
            ctxt.OutputEvents = "M_KICK_CLEARANCE";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypePunt));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.KickerInside22));          //Kicker is indside the 22m line
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // This is one of three KickReceived entries, all in the BallHeld group with Priority
            // 57. GEN uses IsNotKickOff, and the two that follow use IsKickTypeUpUnder or
            // IsKickOff. GEN has Chance 30, and both of the others have Chance 60.
            ctxt.ContextName = "M_KICK_RECEIVED_GEN";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.KickReceived;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 30;

            ctxt.OutputEvents = "M_KICK_RECEIVED_GEN";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotKickOff));            //Not a Kick Off
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            ctxt.ContextName = "M_KICK_RECEIVED_UPUNDER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.KickReceived;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 60;
            ctxt.OutputEvents = "M_KICK_RECEIVED_UPUNDER";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickTypeUpUnder));       //Up and Under
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // IsKickOff here and IsNotKickOff in M_KICK_RECEIVED_GEN split received kicks between
            // these two entries, going by the check names.
            ctxt.ContextName = "M_KICKOFF_RECEIVED";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.KickReceived;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 60;
            ctxt.OutputEvents = "M_KICKOFF_RECEIVED";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsKickOff));               //Kick Off
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_PASS_MADE_PLAYER and M_OFFLOAD share the PassReleased trigger, the PassMade group,
            // Priority 57, MinRepTime 10 and AllowPlayByPlay. This one requires
            // IsPasserNotInTackleState and M_OFFLOAD requires IsPasserInTackleState. This one also
            // adds Chance 70.
            ctxt.ContextName = "M_PASS_MADE_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.PassReleased;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.PassMade);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.Chance = 70;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.pass;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsPasserNotInTackleState));//Player isn't about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The pass-received entry is a PassReceived counterpart to M_PLAYER_BALL_HELD. It has
            // the same groups and normal parameter from the pn bank, but needs only the
            // tackle-state and possession-group checks beyond AllowPlayByPlay.
            ctxt.ContextName = "M_PASS_RECEIVED_NORMAL";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.PassReceived;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.BallHeld);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.normal;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsReceiverNotInTackleState));     //Player isn't about to be tackled
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsNotSamePossessionGroup));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);



            //Line Out Context
            t_Contexts.Add(new SpeechContext() { ContextName = "M_LINEOUT_THROWN", TriggerName = SpeechContextManager.SpeechTrigger.LineOutThrow, Interrupt = false, Expiry = 1.0, Priority = 57, Chance = 20, OutputEvents = "M_LINEOUT_THROWN", TimeStamp = 0.0, PlayedTime = 0.0, TimesActive = 0, TimesValid = 0, TimesChosen = 0 });
            // The three lineout entries are built with object initializers and add nothing to
            // Conditions or ContextGroup. They rely only on trigger, Chance and the other tuning
            // values. They also skip AllowPlayByPlay, unlike most of the M_ entries.
            t_Contexts.Add(new SpeechContext() { ContextName = "M_LINEOUT_CATCH", TriggerName = SpeechContextManager.SpeechTrigger.LineOutCatch, Interrupt = false, Expiry = 1.0, Priority = 57, Chance = 30, OutputEvents = "M_LINEOUT_CATCH", TimeStamp = 0.0, PlayedTime = 0.0, TimesActive = 0, TimesValid = 0, TimesChosen = 0 });
            t_Contexts.Add(new SpeechContext() { ContextName = "M_LINEOUT_TURNOVER", TriggerName = SpeechContextManager.SpeechTrigger.LineTurnOver, Interrupt = false, Expiry = 1.0, Priority = 57, Chance = 50, OutputEvents = "M_LINEOUT_CATCH", TimeStamp = 0.0, PlayedTime = 0.0, TimesActive = 0, TimesValid = 0, TimesChosen = 0 });

            //Interceptions
            ctxt = new SpeechContext();
            // M_INTERCEPTION has Priority 59, which only M_PLAYER_AGAIN shares. Its only check is
            // AllowPlayByPlay.
            ctxt.ContextName = "M_INTERCEPTION";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Interception;
            // Interrupt is true in only three entries in the table: this one and the two
            // M_IMPORTANT_TACKLE_SUCCESSFUL entries.
            ctxt.Interrupt = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 59;
            ctxt.OutputEvents = "M_INTERCEPTION";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_OFFLOAD sets no Chance, where M_PASS_MADE_PLAYER sets 70.
            ctxt.ContextName = "M_OFFLOAD";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.PassReleased;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.PassMade);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "M_OFFLOAD";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsPasserInTackleState));              //Player IS about to be tackled
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // ContextName and OutputEvents differ here, M_PASS_BAD against M_BAD_PASS, so searches
            // for either name need to cover both. MinRepTime 20 is double that of most
            // repeat-limited entries.
            ctxt.ContextName = "M_PASS_BAD";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallBounce;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 50;
            ctxt.MinRepTime = 20;
            ctxt.OutputEvents = "M_BAD_PASS";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));				//Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBadPass));						//Pass is a Bad Pass
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_BALL_DROPPED is the third BallBounce entry. It is selected by BallReleaseDrop and
            // has MinRepTime 10 and no Chance.
            ctxt.ContextName = "M_BALL_DROPPED";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.BallBounce;
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "M_BALL_DROPPED";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.BallReleaseDrop));				//Ball has been dropped
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // This is the only Tackle-trigger entry besides M_PRESSURE. It joins both the Tackle
            // and Specific groups, sets ClearGroup, and uses Chance 80, the highest Chance in the
            // table alongside M_RUCK_TURNOVER.
            ctxt.ContextName = "M_TACKLE_ATTEMPT_EXCITED";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Tackle;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.Interrupt = false;
            // ClearGroup is set on every tackle-related entry from here through C_TACKLE,
            // including M_PRESSURE, which adds no ContextGroup of its own.
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.Chance = 80;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.excited;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));         //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));				//Tackle not in E-Zone
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsCrowdExcited));					//Crowd is excited
            // NotGroup2Sec is shared by five entries: this one, M_TACKLE_SUCCESSFUL_PLAYER,
            // M_TACKLE_BROKEN_GEN, M_TACKLE_SUCCESSFUL_NEAR_GAINLINE and C_TACKLE.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup2Sec));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);


            //Tackle Successful
            ctxt = new SpeechContext();

            // M_IMPORTANT_TACKLE_SUCCESSFUL and its _PLAYER twin hold the same five checks in a
            // different order, and both set Interrupt and ClearGroup. This one has no Chance and
            // outputs its own event. The twin uses Chance 50 and the make_tackle parameter from
            // the pn bank.
            ctxt.ContextName = "M_IMPORTANT_TACKLE_SUCCESSFUL";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = true;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.OutputEvents = "M_IMPORTANT_TACKLE_SUCCESSFUL";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));		//Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));				//Tackle is not in EZ
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsOnABreakAway));				//Ball is on a Break Away
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.BallInsideOpp22));			//Ball is inside Opp 22 Line				
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleInBounds));				//Tackle is in Bounds
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The order of checks differs from M_IMPORTANT_TACKLE_SUCCESSFUL, but the set is
            // identical: AllowPlayByPlay, IsOnABreakAway, BallInsideOpp22, IsTackleInBounds and
            // IsTackleNotInEZ.
            ctxt.ContextName = "M_IMPORTANT_TACKLE_SUCCESSFUL_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = true;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 50;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.make_tackle;

            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));		//Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsOnABreakAway));				//Ball is on a Break Away
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.BallInsideOpp22));			//Ball is inside Opp 22 Line				
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleInBounds));				//Tackle is in Bounds
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));				//Tackle is not in EZ
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The everyday successful-tackle call also joins the Specific group and has MinRepTime
            // 10. It needs only in-bounds, not-in-EZ and NotGroup2Sec beyond AllowPlayByPlay, so
            // it has fewer checks than the important variants.
            ctxt.ContextName = "M_TACKLE_SUCCESSFUL_PLAYER";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Specific);
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "MULTIBANK_pn";
            ctxt.OutputParam = SpeechContextManager.OutputParam.make_tackle;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleInBounds));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup2Sec));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_TACKLE_SUCCESSFUL_CLOSE_EZ has MinRepTime 2, the smallest MinRepTime set in the
            // table. It carries only AllowPlayByPlay and IsTackleCloseEZ.
            ctxt.ContextName = "M_TACKLE_SUCCESSFUL_CLOSE_EZ";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 2;
            ctxt.OutputEvents = "M_TACKLE_CLOSE_EZ";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleCloseEZ));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_TACKLE_BROKEN_GEN is the only entry on the TackleBroken trigger. It has Priority
            // 58, above the 57 of the successful-tackle entries.
            ctxt.ContextName = "M_TACKLE_BROKEN_GEN";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleBroken;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 58;
            ctxt.OutputEvents = "M_TACKLE_BROKEN_GEN";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup2Sec));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // With seven checks, M_TACKLE_SUCCESSFUL_NEAR_GAINLINE has the longest Conditions list
            // in the table. It also has Chance 60 and MinRepTime 10, and its output event name
            // drops the SUCCESSFUL part of the context name.
            ctxt.ContextName = "M_TACKLE_SUCCESSFUL_NEAR_GAINLINE";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 60;
            ctxt.MinRepTime = 10;
            ctxt.OutputEvents = "M_TACKLE_NEAR_GAINLINE";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));              //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNearGainline));	      //Tackle is Near Gain Line
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsManyTackles));			      //Tackle is part of pile up of tackles
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotBroken));			  //Tackle Not Broken
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleInBounds));				  //Tackle is in Bounds
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));                  //Tackle is not in EZ
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup2Sec));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_PRESSURE sets ClearGroup but adds no ContextGroup. It has Expiry 3.0 and
            // MinRepTime 40, and outputs the pressure parameter from the tm bank, not the pn bank.
            ctxt.ContextName = "M_PRESSURE";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.Tackle;
            
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 3.0;
            ctxt.Priority = 57;
            ctxt.MinRepTime = 40;
            ctxt.OutputEvents = "MULTIBANK_tm";
            ctxt.OutputParam = SpeechContextManager.OutputParam.pressure;
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));              //Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.BallInsideOpp22));              //Ball is Inside Opp 22 Line
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsManyTackles));			      //Tackle is part of pile up of tackles
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));                  //Tackle is not in EZ
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleInBounds));                 //Tackle is In Bounds
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // The ruck pass joins the same PassMade group as the two PassReleased entries, but
            // fires on its own RuckPass trigger with Chance 40.
            ctxt.ContextName = "M_RUCK_PASS";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.RuckPass;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.PassMade);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 40;
            ctxt.OutputEvents = "M_RUCK_PASS";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));            //Play By Play allowed
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // M_RUCK_START_OPP does not include AllowPlayByPlay. It needs IsBallOppHalf and
            // IsCrowdExcited and sets MinRepTime 60. Its output event M_RUCK_START differs from
            // its context name.
            ctxt.ContextName = "M_RUCK_START_OPP";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.RuckStart;
            ctxt.Interrupt = false;
            ctxt.Expiry = 3.0;
            ctxt.Priority = 57;
            ctxt.Chance = 40;
            ctxt.MinRepTime = 60;
            ctxt.OutputEvents = "M_RUCK_START";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsBallOppHalf));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsCrowdExcited));	//Crowd is excited
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            // M_RUCK_TURNOVER has no Conditions and Chance 80. It shares the RuckTurnOver trigger
            // with the two C_STATS entries at the end of the table.
            t_Contexts.Add(new SpeechContext() { ContextName = "M_RUCK_TURNOVER", TriggerName = SpeechContextManager.SpeechTrigger.RuckTurnOver, Interrupt = false, Expiry = 1.0, Priority = 57, Chance = 80, OutputEvents = "M_RUCK_TURNOVER", TimeStamp = 0.0, PlayedTime = 0.0, TimesActive = 0, TimesValid = 0, TimesChosen = 0 });

            //C Context
            ctxt = new SpeechContext();
            // C_TACKLE has Priority 52, the lowest in the table, and MinRepTime 30.
            // IsStrongDefense and IsOver20Min appear in no other entry. Its output event is
            // C_GOOD_DEFENSE, not its context name.
            ctxt.ContextName = "C_TACKLE";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.TackleSuccessful;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Tackle);
            ctxt.Interrupt = false;
            ctxt.ClearGroup = true;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 52;
            ctxt.Chance = 50;
            ctxt.MinRepTime = 30;
            ctxt.OutputEvents = "C_GOOD_DEFENSE";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.AllowPlayByPlay));		//Play By Play allowed
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsManyTackles));		//Tackle is part of pile up of tackles
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStrongDefense));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsTackleNotInEZ));						//Tackle is not in EZ
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup2Sec));
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsOver20Min));
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;
            t_Contexts.Add(ctxt);

            ctxt = new SpeechContext();
            // This is the first of two Stats-group entries on RuckTurnOver. Neither includes
            // AllowPlayByPlay. Both set MinRepTime 9999, far above every other value in the table.
            ctxt.ContextName = "C_STATS_RUCK_TURNOVERS_CREATING";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.RuckTurnOver;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Stats);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 50;
            ctxt.MinRepTime = 9999;
            ctxt.OutputEvents = "C_STATS_RUCK_TURNOVERS_CREATING";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStatsHighTurnovers));		//Team has High Ruck Turnover Count.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup60Sec));		// No more than one every 60 seconds.
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;

            t_Contexts.Add(ctxt);
            // This block matches the previous one in trigger, group, tuning and checks. Only
            // ContextName and OutputEvents differ.
            ctxt = new SpeechContext();
            ctxt.ContextName = "C_STATS_RUCK_TURNOVERS_HIGH";
            ctxt.TriggerName = SpeechContextManager.SpeechTrigger.RuckTurnOver;
            ctxt.ContextGroup.Add(SpeechContextManager.ContextGroups.Stats);
            ctxt.Interrupt = false;
            ctxt.Expiry = 1.0;
            ctxt.Priority = 57;
            ctxt.Chance = 50;
            ctxt.MinRepTime = 9999;
            ctxt.OutputEvents = "C_STATS_RUCK_TURNOVERS_HIGH";
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.IsStatsHighTurnovers));		//Team has High Ruck Turnover Count.
            ctxt.Conditions.Add(new SpeechConditions.Condition(conditions.NotGroup60Sec));		// No more than one every 60 seconds.
            ctxt.TimeStamp = 0.0; ctxt.PlayedTime = 0.0; ctxt.TimesActive = 0; ctxt.TimesValid = 0; ctxt.TimesChosen = 0;


            t_Contexts.Add(ctxt);

            // The returned list holds all fifty entries in the order they were built, with no
            // sorting or filtering applied here.
            return t_Contexts;
        }
    }
}
