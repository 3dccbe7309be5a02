/*
 * Turns rugby match events published through GameEventManager into SpeechTrigger objects and
 * passes them to the SpeechManager supplied at construction. RegisterEventHandlers subscribes each
 * handler and ReleaseEventHandlers removes the same set. ReleaseReferences drops the
 * SpeechManager, so unsubscribing has to happen first, or the next event dereferences null.
 * Alongside the triggers, handlers write shared state on the AudioHelpers singleton that later
 * handlers read back, such as the post and crossbar hit flags, the breakaway flag, the last state,
 * the run timestamp and the standings flags. Most handlers also add per-team SpeechStatData
 * entries to AudioHelpers.SpeechStatTracker.
 */
using PELRILOR.Rugby.Audio;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using System.Collections.Generic;
using static PELRILOR.Rugby.Gameplay.Kicking;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.SystemEvents;

namespace PELRILOR.Rugby.Audio
{
    /// <summary>
    /// Apart from the pause flag it keeps no match data of its own. Its handlers read the Referee,
    /// AudioHelpers and game-data singletons directly whenever an event arrives.
    /// </summary>
    public class SpeechEventDispatcher
    {
        /// <summary>
        /// Receives every TriggerSpeechEvent call. Handlers use it without a null check, so it must
        /// stay set for as long as the handlers are registered.
        /// </summary>
        private SpeechManager speechManager;

        /// <summary>
        /// Holds the last non-temporary pause state from OnPauseChange. OnSystemUIEvent reads it so
        /// that a system UI change does not lift a halt imposed by a real pause.
        /// </summary>
        private bool isPaused = false;

        public SpeechEventDispatcher(SpeechManager speechMan)
        {
            speechManager = speechMan;
        }

        /// <summary>
        /// Looked up on every access rather than cached, so handlers always see the current
        /// AudioHelpers.Instance.
        /// </summary>
        private AudioHelpers audioHelpers
        {
            get { return AudioHelpers.Instance; }
        }

        /// <summary>
        /// Resolved through RugbyGame on every access, so each use reads the referee of the game
        /// that is running now.
        /// </summary>
        private Referee referee
        {
            get { return RugbyGame.GetInstance().Referee; }
        }

        /// <summary>
        /// Each AddEventListener here has a matching RemoveEventListener in ReleaseEventHandlers. A
        /// new handler needs a line in both places.
        /// </summary>
        public void RegisterEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<AdvantageBegin>(OnAdvantageBegin);
            GameEventManager.Instance.AddEventListener<AdvantageEnd>(OnAdvantageEnd);
            GameEventManager.Instance.AddEventListener<GameReadyToStart>(OnMatchStarted);
            GameEventManager.Instance.AddEventListener<OpenPlay>(OnPassive);
            GameEventManager.Instance.AddEventListener<TackleStart>(OnTackle);
            GameEventManager.Instance.AddEventListener<TackleBroken>(OnTackleBroken);
            GameEventManager.Instance.AddEventListener<PassReleased>(OnPassReleased);
            GameEventManager.Instance.AddEventListener<PassReceived>(OnPassReceived);
            GameEventManager.Instance.AddEventListener<Interception>(OnInterception);
            GameEventManager.Instance.AddEventListener<ScoreTry>(OnScoreTry);
            GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
            GameEventManager.Instance.AddEventListener<BallHeld>(OnBallHeld);
            GameEventManager.Instance.AddEventListener<ConversionStateChange>(OnConversionKickStateChange);
            GameEventManager.Instance.AddEventListener<GoalKickRunup>(OnGoalKickRunup);
            GameEventManager.Instance.AddEventListener<LineoutCatch>(OnLineoutCatchEvent);
            GameEventManager.Instance.AddEventListener<ScoreDropGoal>(OnScoreDropGoal);
            GameEventManager.Instance.AddEventListener<BallHitPost>(OnBallHitPost);
            GameEventManager.Instance.AddEventListener<BallHitCrossbar>(OnBallHitCrossbar);
            GameEventManager.Instance.AddEventListener<BallBounce>(OnBallBounce);
            GameEventManager.Instance.AddEventListener<BallInPlay>(OnBallInPlay);
            GameEventManager.Instance.AddEventListener<ScrumStart>(OnScrumStarted);
            GameEventManager.Instance.AddEventListener<ScrumEnded>(OnScrumEnded);
            GameEventManager.Instance.AddEventListener<RuckStart>(OnRuckStarted);
            GameEventManager.Instance.AddEventListener<RuckTurnover>(OnRuckTurnover);
            GameEventManager.Instance.AddEventListener<Halftime>(OnHalfTime);
            GameEventManager.Instance.AddEventListener<Fulltime>(OnFulltime);
            GameEventManager.Instance.AddEventListener<ExtraTime>(OnExtraTime);
            GameEventManager.Instance.AddEventListener<SuddenDeath>(OnSuddenDeath);
            GameEventManager.Instance.AddEventListener<RefereeStoppage>(OnRefStoppage);
            GameEventManager.Instance.AddEventListener<CardGiven>(OnCardEvent);

            // AudioAnimationEvent carries animation tags, and OnAudioAnimationEvent acts on only
            // one of them.
            GameEventManager.Instance.AddEventListener<AudioAnimationEvent>(OnAudioAnimationEvent);

            // The remaining listeners handle pause and system UI halting, game state bookkeeping
            // and audio stoppage calls.
            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnGameStateChange);
            GameEventManager.Instance.AddEventListener<AudioStoppage>(OnAudioStoppage);
            GameEventManager.Instance.AddEventListener<SystemUIEvent>(OnSystemUIEvent);
        }

        public void ReleaseEventHandlers()
        {
            // Instance is only touched when Exists() reports a manager. If the manager is already
            // gone at release time, removal is skipped instead of going through Instance.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<AdvantageBegin>(OnAdvantageBegin);
                GameEventManager.Instance.RemoveEventListener<AdvantageEnd>(OnAdvantageEnd);
                GameEventManager.Instance.RemoveEventListener<GameReadyToStart>(OnMatchStarted);
                GameEventManager.Instance.RemoveEventListener<OpenPlay>(OnPassive);
                GameEventManager.Instance.RemoveEventListener<TackleStart>(OnTackle);
                GameEventManager.Instance.RemoveEventListener<TackleBroken>(OnTackleBroken);
                GameEventManager.Instance.RemoveEventListener<PassReleased>(OnPassReleased);
                GameEventManager.Instance.RemoveEventListener<PassReceived>(OnPassReceived);
                GameEventManager.Instance.RemoveEventListener<Interception>(OnInterception);
                GameEventManager.Instance.RemoveEventListener<ScoreTry>(OnScoreTry);
                GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
                GameEventManager.Instance.RemoveEventListener<BallHeld>(OnBallHeld);
                GameEventManager.Instance.RemoveEventListener<ConversionStateChange>(OnConversionKickStateChange);
                GameEventManager.Instance.RemoveEventListener<GoalKickRunup>(OnGoalKickRunup);
                GameEventManager.Instance.RemoveEventListener<LineoutCatch>(OnLineoutCatchEvent);
                GameEventManager.Instance.RemoveEventListener<ScoreDropGoal>(OnScoreDropGoal);
                GameEventManager.Instance.RemoveEventListener<BallHitPost>(OnBallHitPost);
                GameEventManager.Instance.RemoveEventListener<BallHitCrossbar>(OnBallHitCrossbar);
                GameEventManager.Instance.RemoveEventListener<BallBounce>(OnBallBounce);
                GameEventManager.Instance.RemoveEventListener<BallInPlay>(OnBallInPlay);
                GameEventManager.Instance.RemoveEventListener<ScrumStart>(OnScrumStarted);
                GameEventManager.Instance.RemoveEventListener<ScrumEnded>(OnScrumEnded);
                GameEventManager.Instance.RemoveEventListener<RuckStart>(OnRuckStarted);
                GameEventManager.Instance.RemoveEventListener<RuckTurnover>(OnRuckTurnover);
                GameEventManager.Instance.RemoveEventListener<Halftime>(OnHalfTime);
                GameEventManager.Instance.RemoveEventListener<Fulltime>(OnFulltime);
                GameEventManager.Instance.RemoveEventListener<ExtraTime>(OnExtraTime);
                GameEventManager.Instance.RemoveEventListener<SuddenDeath>(OnSuddenDeath);
                GameEventManager.Instance.RemoveEventListener<RefereeStoppage>(OnRefStoppage);
                GameEventManager.Instance.RemoveEventListener<CardGiven>(OnCardEvent);
                GameEventManager.Instance.RemoveEventListener<AudioAnimationEvent>(OnAudioAnimationEvent);
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnGameStateChange);
                GameEventManager.Instance.RemoveEventListener<AudioStoppage>(OnAudioStoppage);
                GameEventManager.Instance.RemoveEventListener<SystemUIEvent>(OnSystemUIEvent);
            }
        }

        /// <summary>
        /// After this, every handler would dereference a null speechManager, so
        /// ReleaseEventHandlers should run before it.
        /// </summary>
        public void ReleaseReferences()
        {
            speechManager = null;
        }

        /// <summary>
        /// Stores the tackle time on the DSP clock and the tackle position in AudioHelpers before
        /// building the trigger, so anything reading LastTackleImpact sees this tackle.
        /// </summary>
        private void OnTackle(TackleStart eventData)
        {
            audioHelpers.LastTackleImpact = AudioSettings.dspTime;
            audioHelpers.LastTacklePosition = eventData.Position;

            SpeechTrigger tackleTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Tackle);

            SpeechTriggerData customData = tackleTrigger.CustomData;
            // Picks the tackled player's team, not the tackler's. If TackleeId is on the home side
            // the home team id is used, otherwise the away team id. It goes into param one next to
            // the tackler.
            int possessionTeamId = audioHelpers.IsPlayerHome(eventData.TackleeId) ? referee.HomeTeam.Data.id : referee.AwayTeam.Data.id;
            tackleTrigger.SetParamOne(audioHelpers.TranslatePlayerId(eventData.TacklerId), audioHelpers.TranslateTeamId(possessionTeamId));
            tackleTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            customData.TacklePosition = eventData.Position;
            customData.TacklerID = eventData.TacklerId;
            customData.PossessionTeam = referee.PossessionTeam;
            // The attempt is credited to the tackler's team, looked up by player id.
            SpeechStatData stat = new SpeechStatData(audioHelpers.SpeechStatTracker.GetTeam(eventData.TacklerId), SpeechStatData.SpeechStat.TackleAttempt);
            audioHelpers.SpeechStatTracker.AddStat(stat);

            speechManager.TriggerSpeechEvent(tackleTrigger);
        }

        public void OnTackleBroken(TackleBroken eventData)
        {
            // Records whether the breaking player still holds the ball. The TackleAttempt stat
            // goes to that player's team, looked up through the Team overload of GetTeam.
            SpeechTrigger tackleBrokenTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.TackleBroken);
            SpeechTriggerData customData = tackleBrokenTrigger.CustomData;

            customData.IsBallHeld = eventData.BreakingPlayer.HasBall;
            SpeechStatData stat = new SpeechStatData(audioHelpers.SpeechStatTracker.GetTeam(eventData.BreakingPlayer.Team), SpeechStatData.SpeechStat.TackleAttempt);
            audioHelpers.SpeechStatTracker.AddStat(stat);

            speechManager.TriggerSpeechEvent(tackleBrokenTrigger);
        }

        public void OnPassReleased(PassReleased eventData)
        {
            // Param one carries the passer id, the passer role and the generic player id.
            SpeechTrigger passReleaseTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PassReleased);
            passReleaseTrigger.SetParamOne(
                audioHelpers.TranslatePlayerId(eventData.PasserPlayerId),
                audioHelpers.TranslatePlayerRole(eventData.PasserPositionId),
                AudioHelpers.GetGenericPlayerId());
            passReleaseTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));

            // A pass made while LastState is Ruck and the referee's TimeInState is below 1 is
            // announced as RuckPass, and the PassReleased trigger built above is not dispatched.
            // LastState holds the CurrentState value stored by OnGameStateChange.
            if (audioHelpers.LastState == Referee.GameState.Ruck &&
                audioHelpers.referee.TimeInState < 1f)
            {
                speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.RuckPass));
            }
            else
            {
                speechManager.TriggerSpeechEvent(passReleaseTrigger);
            }

            // PassMade is recorded on both branches and credited to the passer's team.
            int passerTeam = audioHelpers.SpeechStatTracker.GetTeam(eventData.PasserPlayerId);
            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(passerTeam, SpeechStatData.SpeechStat.PassMade));
        }

        public void OnBallInPlay(BallInPlay eventData)
        {
            // A BallInPlay event is voiced as the lineout throw only while the referee is in
            // Lineout. In other states the event is ignored.
            if (audioHelpers.referee.State == Referee.GameState.Lineout)
            {
                speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.LineOutThrow));
            }
        }

        public void OnPassReceived(PassReceived eventData)
        {
            SpeechTrigger passReceiveSpeechTrigger =
                SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PassReceived);

            passReceiveSpeechTrigger.SetParamOne(
                audioHelpers.TranslatePlayerId(eventData.ReceiverPlayerId),
                audioHelpers.TranslatePlayerRole(eventData.ReceiverPositionId),
                AudioHelpers.GetGenericPlayerId());

            passReceiveSpeechTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            speechManager.TriggerSpeechEvent(passReceiveSpeechTrigger);

            SpeechTrigger spongeSpeechTrigger =
                SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PassReceived);

            spongeSpeechTrigger.SetParamOne(
                audioHelpers.TranslatePlayerId(eventData.PasserPlayerId),
                audioHelpers.TranslatePlayerRole(eventData.PasserPositionId));

            spongeSpeechTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));

            spongeSpeechTrigger.SetParamThree(
                audioHelpers.TranslatePlayerId(eventData.ReceiverPlayerId),
                audioHelpers.TranslatePlayerRole(eventData.ReceiverPositionId)
                );

            // The PassReceived stat counts only when passer and receiver map to the same team id.
            // A ball caught by an opponent adds nothing here.
            int passerTeam = audioHelpers.SpeechStatTracker.GetTeam(eventData.PasserPlayerId);
            int receiverTeam = audioHelpers.SpeechStatTracker.GetTeam(eventData.ReceiverPlayerId);
            if (passerTeam == receiverTeam)
            {
                audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(receiverTeam, SpeechStatData.SpeechStat.PassReceived));
            }
        }

        public void OnInterception(Interception eventData)
        {
            // Carries no parameters, so the interception is announced without naming players.
            SpeechTrigger interceptionTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Interception);
            speechManager.TriggerSpeechEvent(interceptionTrigger);
        }

        public void OnBallKicked(BallKicked eventData)
        {
            // Events without a KickingPlayer are ignored entirely, including the flag resets
            // below.
            if (eventData.KickingPlayer != null)
            {
                SpeechTrigger ballKickSpeech = SpeechTrigger.GetNew();
                SpeechTriggerData customData = ballKickSpeech.CustomData;

                // Clears the post and crossbar contact flags at every kick.
                // OnConversionKickStateChange and OnScoreDropGoal then report only contacts that
                // happen after this kick. OnBallHitPost and OnBallHitCrossbar set the flags again.
                audioHelpers.BallHitPost = false;
                audioHelpers.BallHitCrossbar = false;
                // Only a drop goal resets IsDropGoalNoGood. Other kick types leave it as it was.
                switch (eventData.KickType)
                {
                    case KickType.DropGoal:
                        audioHelpers.IsDropGoalNoGood = false;
                        break;
                    default:
                        break;
                }

                // The trigger was built with the parameterless GetNew, so its name is set here.
                ballKickSpeech.TriggerName = SpeechContextManager.SpeechTrigger.Kick;
                // Param one pairs the kicker id with the kicking player's team, both translated
                // into speech identifiers.
                ballKickSpeech.SetParamOne(
                    audioHelpers.TranslatePlayerId(eventData.Kicker),
                    AudioHelpers.GetGenericPlayerId(),
                    audioHelpers.TranslateTeamId(eventData.KickingPlayer.Team.Data.id));
                ballKickSpeech.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
                customData.KickType = eventData.KickType;
                // The kick position comes from the referee's record of where the ball was kicked.
                // Facing and target direction come from the kicking player at the moment of the
                // event.
                customData.BallKickedPosition = referee.BallKickedPosition;
                customData.PlayerFacingRadians = eventData.KickingPlayer.FacingDirectionRadians;
                customData.TargetDirection = eventData.KickingPlayer.TargetGoalDirection;

                speechManager.TriggerSpeechEvent(ballKickSpeech);
            }
        }

        public void OnBallHeld(BallHeld eventData)
        {
            // One catch can produce up to three triggers, in this order: BallHeld, then
            // KickReceived when the ball has a KickedBy player, then MarkCalled when a mark has
            // been declared. Nothing fires when Player is null.
            if (eventData.Player != null)
            {
                SpeechTrigger ballHeldTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.BallHeld);
                ballHeldTrigger.SetParamOne(
                    audioHelpers.TranslatePlayerId(eventData.Player.PlayerId),
                    audioHelpers.TranslateTeamId(eventData.Player.Team.Data.id),
                    AudioHelpers.GetGenericPlayerId());
                ballHeldTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
                speechManager.TriggerSpeechEvent(ballHeldTrigger);

                if (referee.Ball.KickedBy != null)
                {
                    SpeechTrigger kickSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.KickReceived);
                    SpeechTriggerData kickCustomData = kickSpeechTrigger.CustomData;
                    // The kick type comes from referee.LastKickType, not from the event.
                    kickCustomData.KickType = referee.LastKickType;
                    speechManager.TriggerSpeechEvent(kickSpeechTrigger);
                }

                if (audioHelpers.referee.RulesManager.MarkHelper.MarkDeclared)
                {
                    speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.MarkCalled));
                }
            }
        }

        public void OnBallBounce(BallBounce eventData)
        {
            //determine why the ball bounced
            SpeechTrigger ballBounceSpeech = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.BallBounce);
            // Picks one bounce reason by priority: lineout first, then pass, then kick, then drop.
            // It falls back to Invalid when none applies.
            SpeechTriggerData customData = ballBounceSpeech.CustomData;
            customData.BounceReason = AudioBounceReason.Invalid;

            // A bounce during a lineout counts as a lineout bounce only while the ball is in
            // bounds. Out of bounds, it falls through to the other checks.
            if ((audioHelpers.referee.State == Referee.GameState.Lineout) && (eventData.Ball.IsInBounds()))
            {
                customData.BounceReason = AudioBounceReason.Lineout;
            }
            else
            {
                if (eventData.Ball.PassedBy != null)
                {
                    customData.BounceReason = AudioBounceReason.Passed;
                }
                else
                {
                    // The reason is Kicked when the ball was kicked more recently than it was
                    // held. For example, TimeSinceKicked 0.8 and TimeSinceHeld 1.5 give Kicked,
                    // while 1.5 and 0.8 fall through to the drop check.
                    if (eventData.Ball.TimeSinceKicked < eventData.Ball.TimeSinceHeld)
                    {
                        customData.BounceReason = AudioBounceReason.Kicked;
                        customData.KickType = audioHelpers.referee.LastKickType;
                    }
                    else
                    {
                        // A drop needs open play and no kick in progress. If either fails the
                        // reason stays Invalid, and the trigger is still dispatched.
                        if ((audioHelpers.referee.State == Referee.GameState.OpenPlay) && (!eventData.Ball.IsBeingKicked))
                        {
                            customData.BounceReason = AudioBounceReason.Dropped;
                        }
                    }
                }
            }

            speechManager.TriggerSpeechEvent(ballBounceSpeech);
        }

        public void OnScoreTry(ScoreTry eventData)
        {
            SpeechTrigger scoreTrySpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Try);
            SpeechTriggerData customData = scoreTrySpeechTrigger.CustomData;
            // The scoring team comes from referee.PossessionTeam, not from the event, so
            // possession must already be on the scorer's side when the try event fires.
            scoreTrySpeechTrigger.SetParamOne(
                audioHelpers.TranslatePlayerId(eventData.ScorerId),
                audioHelpers.TranslateTeamId(referee.PossessionTeam.Data.id),
                AudioHelpers.GetGenericPlayerId());
            scoreTrySpeechTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            customData.PossessionTeam = referee.PossessionTeam;
            customData.BallPosition = referee.Ball.CurrentPositionCache;
            // IsOnABreakAway is the flag latched by OnPassive during the run to the line.
            customData.IsOnBreakaway = audioHelpers.IsOnABreakAway;
            customData.TryDistance = eventData.Distance;

            speechManager.TriggerSpeechEvent(scoreTrySpeechTrigger);
        }

        public void OnConversionKickStateChange(ConversionStateChange eventData)
        {
            // Maps conversion states to triggers. ReadyToKickBall starts the kick, while
            // KickIsGood and KickFailed report the result and also record a stat. Any other state
            // leaves triggerName at None, so nothing is sent or counted.
            Referee.ConversionState newConversionState = eventData.NewState;
            SpeechTrigger ballKickSpeech = SpeechTrigger.GetNew();

            SpeechContextManager.SpeechTrigger triggerName = SpeechContextManager.SpeechTrigger.None;
            SpeechTriggerData customData = ballKickSpeech.CustomData;
            SpeechStatData.SpeechStat stat = SpeechStatData.SpeechStat.Invalid;
            switch (newConversionState)
            {
                case Referee.ConversionState.ReadyToKickBall:
                    triggerName = SpeechContextManager.SpeechTrigger.GoalKickStart;
                    break;
                // For a result, referee.Ball.KickedBy must be set, because its target direction
                // and player id are read without a null check.
                case Referee.ConversionState.KickIsGood:
                    triggerName = SpeechContextManager.SpeechTrigger.GoalKickSuccess;
                    stat = SpeechStatData.SpeechStat.GoalKickSuccess;
                    customData.BallKickedPosition = referee.BallKickedPosition;
                    customData.TargetDirection = referee.Ball.KickedBy.TargetGoalDirection;
                    customData.KickedBy = referee.Ball.KickedBy;
                    // The post and crossbar flags hold what happened since OnBallKicked cleared
                    // them. A kick that struck the post and went over reports KickHitPost true.
                    customData.KickHitPost = audioHelpers.BallHitPost;
                    customData.KickHitCross = audioHelpers.BallHitCrossbar;
                    break;
                case Referee.ConversionState.KickFailed:
                    triggerName = SpeechContextManager.SpeechTrigger.GoalKickFailure;
                    stat = SpeechStatData.SpeechStat.GoalKickFail;
                    customData.BallKickedPosition = referee.BallKickedPosition;
                    customData.TargetDirection = referee.Ball.KickedBy.TargetGoalDirection;
                    customData.KickedBy = referee.Ball.KickedBy;
                    customData.KickHitPost = audioHelpers.BallHitPost;
                    customData.KickHitCross = audioHelpers.BallHitCrossbar;
                    break;
            }

            if (triggerName != SpeechContextManager.SpeechTrigger.None)
            {
                ballKickSpeech.TriggerName = triggerName;
                customData.GameState = referee.State;
                customData.BallPosition = referee.Ball.CurrentPositionCache;
                customData.PossessionTeam = referee.PossessionTeam;

                // In extra time the speech is skipped, but the stat below is still recorded.
                if (referee.MatchClock.InExtraTime == false)
                {
                    speechManager.TriggerSpeechEvent(ballKickSpeech);
                }

                if (stat != SpeechStatData.SpeechStat.Invalid)
                {
                    // The stat goes to the kicker's team, looked up from referee.Ball.KickedBy.
                    int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.Ball.KickedBy.PlayerId);
                    audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, stat));
                }
            }
        }

        public void OnGoalKickRunup(GoalKickRunup eventData)
        {
            SpeechContextManager.SpeechTrigger triggerName = SpeechContextManager.SpeechTrigger.GoalKickRunUp;

            SpeechTrigger goalKickRunUpTrigger = SpeechTrigger.GetNew(triggerName);

            speechManager.TriggerSpeechEvent(goalKickRunUpTrigger);
        }

        public void OnLineoutCatchEvent(LineoutCatch eventData)
        {
            SpeechTrigger lineoutCatchSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.LineOutCatch);

            // A steal switches the trigger to LineTurnOver before the repeat check, so catches and
            // steals share one check.
            if (eventData.IsSteal == true)
            {
                lineoutCatchSpeechTrigger.TriggerName = SpeechContextManager.SpeechTrigger.LineTurnOver;
            }

            bool isValid = true;
            // Suppresses the call when any LineOutCatch or LineTurnOver trigger in the history is
            // less than 5 seconds old on the DSP clock. For example, a previous catch at 100.0
            // with the clock now at 103.2 gives 3.2, so this catch is dropped. TriggerTime must be
            // on the same clock for this to hold.
            for (int i = 0; i < speechManager.TriggerHistory.Count; i++)
            {
                if (AudioSettings.dspTime - speechManager.TriggerHistory[i].TriggerTime < 5.0)
                {
                    if (speechManager.TriggerHistory[i].TriggerName == SpeechContextManager.SpeechTrigger.LineOutCatch || speechManager.TriggerHistory[i].TriggerName == SpeechContextManager.SpeechTrigger.LineTurnOver)
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            // The LineoutWin stat sits behind the same check, so a suppressed catch is not
            // counted. The win goes to the team in possession when the event arrives.
            if (isValid)
            {
                int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.PossessionTeam);
                audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.LineoutWin));
                speechManager.TriggerSpeechEvent(lineoutCatchSpeechTrigger);
            }
        }

        public void OnScoreDropGoal(ScoreDropGoal eventData)
        {
            SpeechTrigger dropKickTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.DropGoalAttempt);
            SpeechTriggerData customData = dropKickTrigger.CustomData;
            // This handler only runs for a scored drop goal, so IsDropGoalSuccessful is always
            // true. The post and crossbar flags from the kick are carried along.
            customData.IsDropGoalSuccessful = true;
            customData.KickHitPost = audioHelpers.BallHitPost;
            customData.KickHitCross = audioHelpers.BallHitCrossbar;

            // As with conversions, drop-goal speech is muted in extra time.
            if (referee.MatchClock.InExtraTime == false)
            {
                speechManager.TriggerSpeechEvent(dropKickTrigger);
            }
        }

        public void OnBallHitPost(BallHitPost eventData)
        {
            SpeechContextManager.SpeechTrigger triggerName = SpeechContextManager.SpeechTrigger.BallHitPost;
            // Sets BallHitPost before dispatching, so the flag is in place when the conversion or
            // drop-goal result arrives.
            audioHelpers.BallHitPost = true;
            speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(triggerName));
        }

        public void OnBallHitCrossbar(BallHitCrossbar eventData)
        {
            // Dispatches the same BallHitPost trigger name as OnBallHitPost. Only the
            // BallHitCrossbar flag records that the crossbar was struck.
            SpeechContextManager.SpeechTrigger triggerName = SpeechContextManager.SpeechTrigger.BallHitPost;
            audioHelpers.BallHitCrossbar = true;
            speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(triggerName));
        }

        private void OnMatchStarted(GameReadyToStart eventData)
        {
            // Copies time of day, weather, tournament and game conditions and season details into
            // AudioHelpers. For season games with playoffs it then works out standings flags for
            // the human-controlled team. The Intro trigger is dispatched in every case, after all
            // of this.
            SpeechTrigger introSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Intro);

            GameManager gameManager = GameManager.GetInstance();
            GameData gameData = gameManager.GetGameData();
            GameSettings gameSettings = gameManager.GetGameSettings();
            SeasonDataManager seasonDataMgr = SeasonDataManager.GetInstance();
            SeasonData seasonData = seasonDataMgr.GetSeasonData();

            audioHelpers.CurrentTime = gameSettings.CurrentTime;
            audioHelpers.CurrentWeather = gameSettings.CurrentWeather;

            audioHelpers.TournamentCondition = gameData.TournamentCondition;
            audioHelpers.GameCondition = gameData.GameCondition;

            audioHelpers.SeasonWeek = gameData.Week;
            // Stores the number of entries in the team UI list, not a team id.
            audioHelpers.TeamPoolLists = seasonDataMgr.GetTeamUIList().Count;
            audioHelpers.LastLeg = gameData.LastLeg;
            audioHelpers.PlayoffLegs = seasonData.PlayoffLegs;

            // Standings flags are computed only for season games whose competition has some
            // playoff qualification. Other games go straight to the intro.
            if(gameData.IsSeasonGame() && (seasonData.PlayoffQualify != CompetitionData.PlayoffQualifyType.NONE))
            {
                List<TeamScore> scores = null;
                List<TeamScore> bestScores = null;
                List<List<TeamScore>> standings = null;
                TeamData teamToListen = null;

                // Home is chosen when both sides are human-controlled. When neither is,
                // teamToListen stays null and no standings flags are written.
                if(gameData.IsHomeTeamHumanControlled)
                {
                    teamToListen = gameData.HomeTeam;
                }
                else if(gameData.IsAwayTeamHumanControlled)
                {
                    teamToListen = gameData.AwayTeam;
                }

                if(teamToListen != null)
                {
                    // scores is the pool table of the focus team. Later code treats index 0 as the
                    // pool leader.
                    scores = seasonDataMgr.GetPoolStandings(teamToListen.id);
                    // Under winners-plus-best-seeds qualification, every team except index 0 of
                    // each pool goes into bestScores, sorted by points with the highest first.
                    // This ranks the runners across pools. List.Sort is unstable, so teams level
                    // on points may come out in any order.
                    if (seasonData.PlayoffQualify == CompetitionData.PlayoffQualifyType.WINNERS_AND_BEST_SEEDS)
                    {
                        standings = seasonDataMgr.GetStandings();
                        bestScores = new List<TeamScore>();
                        for (int i = 0; i < standings.Count; i++)
                        {
                            for (int j = 1; j < standings[i].Count; j ++)
                            {
                                bestScores.Add(standings[i][j]);
                            }
                        }

                        bestScores.Sort((p1, p2) => p2.Points.CompareTo(p1.Points));
                    }
                }
                else
                {
                    // Everyone else games.  Don't speak anything.
                }

                // Continues only with a non-empty pool table and, under the best-seeds rule, a
                // non-empty runners list.
                if ((scores != null) && (scores.Count > 0))
                {
                    if ((seasonData.PlayoffQualify != CompetitionData.PlayoffQualifyType.WINNERS_AND_BEST_SEEDS) ||
                        ((bestScores != null) && (bestScores.Count > 0)))
                    {
                        // Matches per team in the pool: each team meets every other team once per
                        // round-robin pass. For example, 5 teams and a roundRobinType that casts
                        // to 1 give 4 * 2 = 8.
                        int totalMatches = (scores.Count - 1) * ((int)CompetitionDataManager.GetInstance().GetData().roundRobinType + 1); // Last is to handle double RR
                        int winPoints = TeamScore.GetPointsForTournament(gameData.TournamentCondition, GameData.GameResult.WIN);
                        // The most a team can take from one match is taken to be a win plus one
                        // bonus point. For example, winPoints 4 gives 5.
                        int winWithBonusPoints = winPoints + 1;
                        int tiePoints = TeamScore.GetPointsForTournament(gameData.TournamentCondition, GameData.GameResult.TIE);

                        for (int i = 0; i < scores.Count; i++)
                        {
                            // Only the focus team's row is evaluated, and the break at the end of
                            // that row ends the search.
                            if (scores[i].TeamID == teamToListen.id)
                            {
                                int indexToCheck = i;

                                AudioHelpers.Instance.FocusTeamGamesPlayed = scores[indexToCheck].GamesPlayed;
                                // Top of the table means first and not level with second on
                                // points. For example, 20 and 20 gives false.
                                AudioHelpers.Instance.TopOfTable = ((indexToCheck == 0) && (scores[0].Points != scores[1].Points));

                                // Points still open to the focus team at the best haul per match.
                                // For example, 8 matches, 5 played and 5 per match give 15.
                                int maxPointsPossible = ((totalMatches - scores[indexToCheck].GamesPlayed) * winWithBonusPoints);

                                switch (seasonData.PlayoffQualify)
                                {
                                    case CompetitionData.PlayoffQualifyType.WINNERS_ONLY:
                                    case CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP:
                                        // The integer value of the qualification type serves two
                                        // purposes. It is the index of the team to overtake in
                                        // scores, and it is the number of teams allowed to finish
                                        // ahead. For example, a value of 1 makes scores[1] the
                                        // target and lets one team stay above.
                                        int pointsToBetter = (int)seasonData.PlayoffQualify;
                                        int pointsToBeat = scores[pointsToBetter].Points;

                                        // The team is eliminated when even winning every remaining
                                        // match with a bonus leaves it below the target. For
                                        // example, 6 points plus 15 possible is 21, which is under
                                        // a target of 22.
                                        AudioHelpers.Instance.AlreadyEliminated = (scores[indexToCheck].Points + maxPointsPossible) < pointsToBeat;

                                        // MustWin and MustWinBP are written only when exactly one
                                        // match remains. Otherwise they keep whatever AudioHelpers
                                        // already held.
                                        if (((totalMatches - scores[indexToCheck].GamesPlayed) == 1))
                                        {
                                            int potentialScorePoints = pointsToBeat - scores[indexToCheck].Points;
                                            // With gap equal to the target minus own points,
                                            // MustWin holds when gap is above tiePoints and below
                                            // winPoints. For example, with tie 2, win 4 and bonus
                                            // win 5, a gap of 3 makes both true, and a gap of 4
                                            // gives MustWin false and MustWinBP true.
                                            AudioHelpers.Instance.MustWin = ((potentialScorePoints > tiePoints) && (potentialScorePoints < winPoints));
                                            AudioHelpers.Instance.MustWinBP = ((potentialScorePoints > tiePoints) && (potentialScorePoints < winWithBonusPoints));
                                        }


                                        // AlreadyAdvanced is only written for a team at or above
                                        // the target index. For teams below that, it keeps its
                                        // previous value.
                                        if (indexToCheck <= pointsToBetter)
                                        {
                                            AudioHelpers.Instance.AlreadyAdvanced = true;
                                            // Advancement is certain only if no team below the
                                            // qualifying places can reach the focus team's points.
                                            // For example, a team on 10 with 2 matches left at 5
                                            // each can reach 20, which clears the flag for a team
                                            // on 20.
                                            for (int upper = (pointsToBetter + 1); upper < scores.Count; upper++)
                                            {
                                                if ((scores[upper].Points + ((totalMatches - scores[upper].GamesPlayed) * winWithBonusPoints)) >= scores[indexToCheck].Points)
                                                {
                                                    AudioHelpers.Instance.AlreadyAdvanced = false;
                                                    break;
                                                }
                                            }
                                        }

                                        int numTeamsPossibleToBeat = 0;
                                        int numTeamsPossibleToBeat2 = 0;
                                        // Counts rivals that could still finish level with or
                                        // above the focus team after it wins its next match. Each
                                        // rival is scored at the best haul over its own unfinished
                                        // fixtures that are not against the focus team.
                                        for (int better = 0; better < scores.Count; better++)
                                        {
                                            if (better != indexToCheck)
                                            {
                                                int currentMatchesForOtherTeam = 0;
                                                // Scans the whole season schedule. Only matches not
                                                // yet completed and with both teams assigned are
                                                // counted.
                                                for (int sched = 0; sched < seasonData.Schedule.Count; sched++)
                                                {
                                                    if ((seasonData.Schedule[sched].Completed == false) &&
                                                        (seasonData.Schedule[sched].HomeTeam != null) &&
                                                        (seasonData.Schedule[sched].AwayTeam != null))
                                                    {
                                                        if (((seasonData.Schedule[sched].HomeTeam.id == scores[better].TeamID) &&
                                                            (seasonData.Schedule[sched].AwayTeam.id != scores[indexToCheck].TeamID)) ||
                                                            ((seasonData.Schedule[sched].AwayTeam.id == scores[better].TeamID) &&
                                                            (seasonData.Schedule[sched].HomeTeam.id != scores[indexToCheck].TeamID)))
                                                        {
                                                            currentMatchesForOtherTeam ++;
                                                        }
                                                    }
                                                }

                                                // The first count compares against the focus team
                                                // plus a plain win. The second compares against the
                                                // focus team plus a bonus-point win.
                                                if ((scores[better].Points + (currentMatchesForOtherTeam * winWithBonusPoints)) >= (scores[indexToCheck].Points + winPoints))
                                                {
                                                    numTeamsPossibleToBeat ++;
                                                }

                                                if ((scores[better].Points + (currentMatchesForOtherTeam * winWithBonusPoints)) >= (scores[indexToCheck].Points + winWithBonusPoints))
                                                {
                                                    numTeamsPossibleToBeat2++;
                                                }
                                            }
                                        }

                                        // CouldAdvance holds while no more rivals than the allowed
                                        // number ahead can match the focus team. For example, one
                                        // allowed and two rivals able to reach it gives false.
                                        AudioHelpers.Instance.CouldAdvance = ((numTeamsPossibleToBeat <= pointsToBetter) ? true : false);
                                        AudioHelpers.Instance.CouldAdvanceBP = ((numTeamsPossibleToBeat2 <= pointsToBetter) ? true : false);

                                        break;
                                    case CompetitionData.PlayoffQualifyType.WINNERS_AND_BEST_SEEDS:
                                        // Each pool sends one winner, so the number of pools fixes
                                        // how many playoff places go to runners. For example, 4
                                        // pools and 8 places leave 4 runner places.
                                        int totalWinners = standings.Count;
                                        int totalBestRunners = (seasonData.PlayoffPlaces - totalWinners);
                                        // The mark to beat is the points of the last runner
                                        // currently inside the playoff places. With 4 runner
                                        // places that is bestScores[3], so bestScores must hold at
                                        // least that many teams.
                                        int firstNonWinnerAdvanceScore = bestScores[totalBestRunners - 1].Points;
                                        AudioHelpers.Instance.AlreadyEliminated = (scores[indexToCheck].Points + maxPointsPossible) < firstNonWinnerAdvanceScore;

                                        if (((totalMatches - scores[indexToCheck].GamesPlayed) == 1))
                                        {
                                            int potentialScorePoints = firstNonWinnerAdvanceScore - scores[indexToCheck].Points;
                                            AudioHelpers.Instance.MustWin = ((potentialScorePoints > tiePoints) && (potentialScorePoints < winPoints));
                                            AudioHelpers.Instance.MustWinBP = ((potentialScorePoints > tiePoints) && (potentialScorePoints < winWithBonusPoints));
                                        }

                                        // A pool leader is certain to go through when no other
                                        // team in its pool can reach its points. A non-leader
                                        // already at or above the mark is certain when no runner
                                        // outside the places can reach it.
                                        if (indexToCheck == 0)
                                        {
                                            AudioHelpers.Instance.AlreadyAdvanced = true;
                                            for (int upper = 1; upper < scores.Count; upper++)
                                            {
                                                if ((scores[upper].Points + ((totalMatches - scores[upper].GamesPlayed) * winWithBonusPoints)) >= scores[indexToCheck].Points)
                                                {
                                                    AudioHelpers.Instance.AlreadyAdvanced = false;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (scores[indexToCheck].Points >= firstNonWinnerAdvanceScore)
                                        {
                                            AudioHelpers.Instance.AlreadyAdvanced = true;
                                            // Starts at the first runner outside the playoff
                                            // places, so only teams currently missing out are
                                            // tested.
                                            for (int upper = totalBestRunners; upper < bestScores.Count; upper++)
                                            {
                                                if ((bestScores[upper].Points + ((totalMatches - bestScores[upper].GamesPlayed) * winWithBonusPoints)) >= scores[indexToCheck].Points)
                                                {
                                                    AudioHelpers.Instance.AlreadyAdvanced = false;
                                                    break;
                                                }
                                            }
                                        }

                                        int numTeamsPossibleToBeat3 = 0;
                                        int numTeamsPossibleToBeat4 = 0;
                                        // A leader is compared with its own pool and is allowed
                                        // zero rivals able to catch it. A non-leader is compared
                                        // with all runners and may have as many ahead as there are
                                        // runner places.
                                        List<TeamScore> teamsToCheck = ((indexToCheck == 0) ? scores : bestScores);
                                        int totalToCheck = ((indexToCheck == 0) ? 0 : totalBestRunners);
                                        for (int better = 0; better < teamsToCheck.Count; better++)
                                        {
                                            // Rows are skipped by TeamID rather than by index,
                                            // because the focus team can also appear in
                                            // bestScores.
                                            if (teamsToCheck[better].TeamID != scores[indexToCheck].TeamID)
                                            {
                                                int currentMatchesForOtherTeam = 0;
                                                for (int sched = 0; sched < seasonData.Schedule.Count; sched++)
                                                {
                                                    if ((seasonData.Schedule[sched].Completed == false) &&
                                                        (seasonData.Schedule[sched].HomeTeam != null) &&
                                                        (seasonData.Schedule[sched].AwayTeam != null))
                                                    {
                                                        if (((seasonData.Schedule[sched].HomeTeam.id == teamsToCheck[better].TeamID) &&
                                                            (seasonData.Schedule[sched].AwayTeam.id != scores[indexToCheck].TeamID)) ||
                                                            ((seasonData.Schedule[sched].AwayTeam.id == teamsToCheck[better].TeamID) &&
                                                            (seasonData.Schedule[sched].HomeTeam.id != scores[indexToCheck].TeamID)))
                                                        {
                                                            currentMatchesForOtherTeam++;
                                                        }
                                                    }
                                                }

                                                if ((teamsToCheck[better].Points + (currentMatchesForOtherTeam * winWithBonusPoints)) >= (scores[indexToCheck].Points + winPoints))
                                                {
                                                    numTeamsPossibleToBeat3++;
                                                }

                                                if ((teamsToCheck[better].Points + (currentMatchesForOtherTeam * winWithBonusPoints)) >= (scores[indexToCheck].Points + winWithBonusPoints))
                                                {
                                                    numTeamsPossibleToBeat4++;
                                                }
                                            }
                                        }

                                        AudioHelpers.Instance.CouldAdvance = ((numTeamsPossibleToBeat3 <= totalToCheck) ? true : false);
                                        AudioHelpers.Instance.CouldAdvanceBP = ((numTeamsPossibleToBeat4 <= totalToCheck) ? true : false);

                                        break;
                                }

                                break;
                            }
                        }
                    }
                }
            }

            // Sent at every match start, after any standings flags have been stored.
            speechManager.TriggerSpeechEvent(introSpeechTrigger);
        }

        private void OnHalfTime(Halftime data)
        {
            // Clears queued lines before the period whistle so nothing pending plays over the
            // break. No GameState is set on this trigger.
            speechManager.SpeechContextManager.ClearSpeechQueue();
            SpeechTrigger refWhistleTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PeriodRefWhistle);
            speechManager.TriggerSpeechEvent(refWhistleTrigger);
        }

        private void OnFulltime(Fulltime data)
        {
            speechManager.SpeechContextManager.ClearSpeechQueue();
            SpeechTrigger refWhistleTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PeriodRefWhistle);
            SpeechTriggerData customData = refWhistleTrigger.CustomData;
            // Uses the same whistle trigger as halftime, told apart by GameState Fulltime.
            customData.GameState = Referee.GameState.Fulltime;
            speechManager.TriggerSpeechEvent(refWhistleTrigger);
        }

        private void OnExtraTime(ExtraTime eventData)
        {
            speechManager.SpeechContextManager.ClearSpeechQueue();
            Referee.GameState extraTimeState = Referee.GameState.None;
            // ExtraTimeCount values 1 and 2 map to the two extra-time states. Any other count
            // leaves GameState None on the whistle trigger.
            switch (eventData.ExtraTimeCount)
            {
                case 1:
                    extraTimeState = Referee.GameState.ExtraTime1;
                    break;
                case 2:
                    extraTimeState = Referee.GameState.ExtraTime2;
                    break;
            }

            SpeechTrigger ExtraTimeSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PeriodRefWhistle);
            SpeechTriggerData customData = ExtraTimeSpeechTrigger.CustomData;
            customData.GameState = extraTimeState;

            speechManager.TriggerSpeechEvent(ExtraTimeSpeechTrigger);
        }

        private void OnSuddenDeath(SuddenDeath eventData)
        {
            speechManager.SpeechContextManager.ClearSpeechQueue();
            SpeechTrigger suddenDeathSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PeriodRefWhistle);
            SpeechTriggerData customData = suddenDeathSpeechTrigger.CustomData;
            // Sudden death uses the same whistle trigger after clearing the queue, marked by
            // GameState SuddenDeath.
            customData.GameState = Referee.GameState.SuddenDeath;

            speechManager.TriggerSpeechEvent(suddenDeathSpeechTrigger);
        }

        public void OnRefStoppage(RefereeStoppage eventData)
        {
            // Every stoppage sends RefWhistle with its type. Only OutOfBounds adds parameters,
            // custom data and touch stats.
            SpeechTrigger refWhistleTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.RefWhistle);
            SpeechTriggerData customData = refWhistleTrigger.CustomData;
            object[] paramOne = null;

            switch (eventData.StoppageType)
            {
                case Referee.StoppageTypes.OutOfBounds:
                    paramOne = new object[1];
                    // The translated id of the team not in possession goes into param one.
                    paramOne[0] = AudioHelpers.Instance.TranslateTeamId(referee.PossessionTeam.OtherTeam.Data.id);
                    customData.BallPosition = referee.Ball.CurrentPositionCache;
                    customData.BallKickedPosition = referee.BallKickedPosition;
                    customData.OutOfBoundsPosition = referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition;
                    customData.IsBallHeld = referee.Ball.IsHeld;
                    customData.TargetDirection = referee.PossessionTeam.TargetDirection;

                    if (referee.Ball.PassedBy != null)
                    {
                        customData.BallPassed = true;
                    }
                    // IsHeld is tested first, so HoldingPlayer is only read when someone holds the
                    // ball.
                    customData.IsTackleActive = ((referee.Ball.IsHeld) && (referee.Ball.HoldingPlayer.TackleLogic.IsBeingTackled));

                    // The stoppage counts as a kick to touch only when the ball was neither passed
                    // nor held and was not kicked from a penalty. The stat goes to the team that
                    // last held the ball.
                    if ((!customData.BallPassed) && (!customData.IsBallHeld) && (!referee.BallKickedFromPenalty))
                    {
                        int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.Ball.LastHoldingTeam);
                        // Multiplying by TargetDirection makes a larger z mean further along that
                        // direction for either side. TouchGain is recorded when the ball went out
                        // beyond where it was kicked, and TouchFull otherwise. For example,
                        // direction -1, kicked at z 20 and out at z -10 give -20 < 10, so the
                        // result is TouchGain.
                        if (customData.BallKickedPosition.z * customData.TargetDirection < customData.OutOfBoundsPosition.z * customData.TargetDirection)
                        {
                            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.TouchGain));
                        }
                        else
                        {
                            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.TouchFull));
                        }
                    }
                    break;
                default:
                    break;
            }

            // For other stoppage types the trigger goes out with param one and param two unset.
            if (paramOne != null)
            {
                refWhistleTrigger.SetParamOne(paramOne);
                refWhistleTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            }

            customData.StoppageType = eventData.StoppageType;

            speechManager.TriggerSpeechEvent(refWhistleTrigger);
        }

        public void OnAdvantageBegin(AdvantageBegin eventData)
        {
            // An advantage without a team is ignored. Otherwise the team is named in param one.
            if (eventData.AdvantageTeam != null)
            {
                SpeechTrigger advantageTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.AdvantageBegin);
                advantageTrigger.SetParamOne(AudioHelpers.Instance.TranslateTeamId(eventData.AdvantageTeam.Data.id));
                advantageTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
                speechManager.TriggerSpeechEvent(advantageTrigger);
            }
        }

        public void OnAdvantageEnd(AdvantageEnd eventData)
        {
            SpeechTrigger advantageEndTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.AdvantageEnd);
            speechManager.TriggerSpeechEvent(advantageEndTrigger);
        }

        public void OnCardEvent(CardGiven eventData)
        {
            SpeechTrigger playerCardedSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.PlayerCarded);
            SpeechTriggerData customData = playerCardedSpeechTrigger.CustomData;

            // CustomData is null-checked here, and the card trigger still goes out when it is
            // null.
            if (customData != null)
            {
                customData.CardType = eventData.CardType;
            }

            speechManager.TriggerSpeechEvent(playerCardedSpeechTrigger);
        }

        public void OnAudioAnimationEvent(AudioAnimationEvent eventData)
        {
            // Only tag 3 is handled, and every other tag is ignored.
            switch (eventData.AnimationTag)
            {
                case 3://TACKLE_IMPACT
                    {
                        // Every link to the tackler is checked. The animated player must also
                        // still hold the ball and be in the Tackle state, so the line fires for
                        // the ball carrier being brought down.
                        if ((eventData != null) &&
                            (eventData.AnimationPlayer != null) &&
                            (eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo != null) &&
                            (eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo.tackler != null) &&
                            (eventData.AnimationPlayer.HasBall) &&
                            (eventData.AnimationPlayer.State == PELRILOR.Rugby.Gameplay.Player.PlayerState.Tackle))
                        {
                            SpeechTrigger tackleSuccessfulSpeechTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.TackleSuccessful);
                            tackleSuccessfulSpeechTrigger.SetParamOne(
                                audioHelpers.TranslatePlayerId(eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo.tackler.PlayerId),
                                audioHelpers.TranslatePlayerRole(eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo.tackler.Role),
                                AudioHelpers.GetGenericPlayerId());

                            tackleSuccessfulSpeechTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));

                            SpeechTriggerData customData = tackleSuccessfulSpeechTrigger.CustomData;
                            // The recorded position is that of the tackled carrier, while
                            // TacklerID and the TackleSuccess stat refer to the tackler.
                            customData.TacklePosition = eventData.AnimationPlayer.Position;
                            customData.TacklerID = eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo.tackler.PlayerId;

                            int tacklerTeam = audioHelpers.SpeechStatTracker.GetTeam(eventData.AnimationPlayer.TackleLogic.CurrentTacklePlaybackInfo.tackler.PlayerId);
                            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(tacklerTeam, SpeechStatData.SpeechStat.TackleSuccess));

                            speechManager.TriggerSpeechEvent(tackleSuccessfulSpeechTrigger);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        public void OnGameStateChange(GameStateChange eventData)
        {
            // Does bookkeeping keyed on CurrentState first, then records stats keyed on NewState,
            // then sends GameStateChange with NewState and the possession team.
            SpeechTrigger gameStateChangeTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.GameStateChange);
            SpeechTriggerData customData = gameStateChangeTrigger.CustomData;
            object[] paramOne = null;
            // LastState stores CurrentState, which OnPassReleased compares with Ruck.
            audioHelpers.LastState = eventData.CurrentState;
            switch (eventData.CurrentState)
            {
                case Referee.GameState.Init:
                    // Init is where the speech definitions are populated.
                    speechManager.PopulateSpeechDef();
                    break;
                case Referee.GameState.Kickoff:
                    // A kickoff at game time 0 keeps the queue, and later kickoffs clear it.
                    if (audioHelpers.GameTime != 0.0)
                    {
                        speechManager.SpeechContextManager.ClearSpeechQueue();
                    }
                    break;
                case Referee.GameState.Lineout:
                    speechManager.SpeechContextManager.ClearSpeechQueue();
                    break;
                case Referee.GameState.OpenPlay:
                    // Clears the breakaway flag so OnPassive can work it out again.
                    audioHelpers.IsOnABreakAway = false;
                    break;
                case Referee.GameState.DoneProcessingInjuries:
                    SpeechTrigger injuryTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.injury);
                    speechManager.TriggerSpeechEvent(injuryTrigger);
                    break;
                default:
                    break;
            }

            // Entering a lineout counts a throw for the team in possession. Entering open play
            // when CurrentState is Scrum, Ruck or Maul counts a set-piece win for that team.
            switch (eventData.NewState)
            {
                case Referee.GameState.Lineout:
                    int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.PossessionTeam);
                    audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.LineoutThrow));
                    break;
                case Referee.GameState.OpenPlay:
                    if ((eventData.CurrentState == Referee.GameState.Scrum) ||
                        (eventData.CurrentState == Referee.GameState.Ruck) ||
                        (eventData.CurrentState == Referee.GameState.Maul))
                    {
                        int teamId2 = audioHelpers.SpeechStatTracker.GetTeam(referee.PossessionTeam);
                        audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId2, SpeechStatData.SpeechStat.SetPieceWin));
                    }
                    break;
                default:
                    break;
            }

            if (paramOne != null)
            {
                gameStateChangeTrigger.SetParamOne(paramOne);
                gameStateChangeTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            }

            customData.GameState = eventData.NewState;
            customData.PossessionTeam = referee.PossessionTeam;

            speechManager.TriggerSpeechEvent(gameStateChangeTrigger);
        }

        public void OnAudioStoppage(AudioStoppage eventData)
        {
            SpeechTrigger stoppageTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.AudioStoppage);
            SpeechTriggerData customData = stoppageTrigger.CustomData;
            // Penalty and Scrum stoppages name a team in param one, so eventData.Team must be set
            // for them. Other types go out carrying only their type and reason.
            object[] speechParams = null;

            switch (eventData.StoppageType)
            {
                case AudioStoppageType.Penalty:
                case AudioStoppageType.Scrum:
                    speechParams = new object[1];
                    speechParams[0] = AudioHelpers.Instance.TranslateTeamId(eventData.Team.Data.id);
                    break;
                default:
                    break;
            }

            if (speechParams != null)
            {
                stoppageTrigger.SetParamOne(speechParams);
                stoppageTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
            }

            customData.AudioStoppageType = eventData.StoppageType;
            customData.AudioStoppageReason = eventData.StoppageReason;

            speechManager.TriggerSpeechEvent(stoppageTrigger);
        }

        public void OnScrumStarted(ScrumStart eventData)
        {
            SpeechTrigger scrumStartTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.ScrumStart);
            speechManager.TriggerSpeechEvent(scrumStartTrigger);
        }

        public void OnScrumEnded(ScrumEnded eventData)
        {
            // Records a ScrumWin for whichever team holds possession when the scrum ends. No
            // speech is sent.
            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(audioHelpers.SpeechStatTracker.GetTeam(referee.PossessionTeam), SpeechStatData.SpeechStat.ScrumWin));
        }

        public void OnRuckStarted(RuckStart eventData)
        {
            SpeechTrigger ruckStartTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.RuckStart);
            SpeechTriggerData customData = ruckStartTrigger.CustomData;
            customData.BallPosition = referee.Ball.CurrentPositionCache;
            // Needs a ball holder when the ruck starts, because HoldingPlayer is read directly.
            customData.TargetDirection = referee.Ball.HoldingPlayer.Team.TargetDirection;
            speechManager.TriggerSpeechEvent(ruckStartTrigger);
        }

        public void OnRuckTurnover(RuckTurnover eventData)
        {
            // Dispatches first, then credits RuckTurnover to the team that last held the ball.
            speechManager.TriggerSpeechEvent(SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.RuckTurnOver));
            int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.Ball.LastHoldingTeam);
            audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.RuckTurnover));
        }


        public void OnPassive(OpenPlay eventData)
        {
            // Runs only in open play. Every such event sends Passive, and while the ball is held
            // it may also send Run and record a line break.
            if (referee != null && referee.State == Referee.GameState.OpenPlay)
            {
                SpeechTrigger passiveTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Passive);
                SpeechTrigger runTrigger = SpeechTrigger.GetNew(SpeechContextManager.SpeechTrigger.Run);

                object[] speechParams = null;
                if (referee.Ball.IsHeld)
                {
                    // Passive information
                    speechParams = new object[4];
                    // One array is shared by both triggers: holder id, holder role, the generic
                    // player id and the defending team.
                    speechParams[0] = AudioHelpers.Instance.TranslatePlayerId(referee.Ball.HoldingPlayer.PlayerId);
                    speechParams[1] = AudioHelpers.Instance.TranslatePlayerRole(referee.Ball.HoldingPlayer.Role);
                    speechParams[2] = AudioHelpers.GetGenericPlayerId();
                    speechParams[3] = AudioHelpers.Instance.TranslateTeamId(referee.PossessionTeam.OtherTeam.Data.id);
                    passiveTrigger.SetParamOne(speechParams);
                    passiveTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));

                    //Break away information
                    runTrigger.SetParamOne(speechParams);
                    runTrigger.SetParamTwo(SpeechTrigger.GetSpeechParamTypeString(SpeechTrigger.SpeechParamType.OutputEvent));
                    // The breakaway flag latches. Once true, it is not worked out again until it
                    // is cleared, either by a loose ball here or by the OpenPlay case in
                    // OnGameStateChange.
                    if (!audioHelpers.IsOnABreakAway)
                    {
                        // Both RunLogic checks must pass for the flag to turn on.
                        audioHelpers.IsOnABreakAway = referee.Ball.HoldingPlayer.RunLogic.IsOnBreakaway(1.0f) && referee.Ball.HoldingPlayer.RunLogic.IsOnBreakawayNoEnemyInFront(8f, 5f, 45f);
                    }

                    bool gainedLineTrigger = false;
                    bool inCooldownPeriod = false;

                    // The cooldown holds when the last Run was later than dspTime minus the ball's
                    // TimeHeld. For example, dspTime 200 and TimeHeld 3 give 197, so a Run at 198
                    // blocks another and a Run at 190 does not.
                    inCooldownPeriod = (audioHelpers.LastRunTimestamp > AudioSettings.dspTime - referee.Ball.TimeHeld);

                    if (!inCooldownPeriod)
                    {
                        // A run is voiced only when three conditions all hold. The holder is past
                        // the gain line by the 2.0 margin, last gained more than 2.0 with the
                        // ball, and has a z, scaled by TargetGoalDirection, above -28.
                        gainedLineTrigger = ((referee.Ball.HoldingPlayer.IsPastGainLine(2.0f)) && (referee.Ball.HoldingPlayer.LastDistanceWithBallGained > 2.0f) && (referee.Ball.CurrentPositionCache.z * referee.Ball.HoldingPlayer.TargetGoalDirection > -28));
                        if (gainedLineTrigger)
                        {
                            // Storing the time before dispatch starts the cooldown for this
                            // holding spell.
                            audioHelpers.LastRunTimestamp = AudioSettings.dspTime;
                            speechManager.TriggerSpeechEvent(runTrigger);

                            int teamId = audioHelpers.SpeechStatTracker.GetTeam(referee.Ball.HoldingPlayer.Team);
                            // An x from -16 to 16 inclusive counts as a mid-field break, and
                            // anything wider as a side break.
                            if ((referee.Ball.CurrentPositionCache.x <= 16f) &&
                                (referee.Ball.CurrentPositionCache.x >= -16f))
                            {
                                audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.LineBreakMid));
                            }
                            else
                            {
                                audioHelpers.SpeechStatTracker.AddStat(new SpeechStatData(teamId, SpeechStatData.SpeechStat.LineBreakSide));
                            }
                        }
                    }
                }
                else
                {
                    // A loose ball ends any breakaway.
                    if (!referee.Ball.IsHeld)
                    {
                        audioHelpers.IsOnABreakAway = false;
                    }
                }

                // Passive goes out on every open-play event, without parameters when nobody holds
                // the ball.
                speechManager.TriggerSpeechEvent(passiveTrigger);
            }


        }

        public void OnPauseChange(GamePauseChange eventData)
        {
            // Temporary pauses do not halt speech. Only Paused with TemporaryPause false does, so
            // Paused true and TemporaryPause true give false. The same value goes to the
            // SpeechManager, the isPaused field and HaltSpeech.
            bool pause = (eventData.Paused && !eventData.TemporaryPause);
            speechManager.PauseEvent(pause);
            isPaused = pause;
            speechManager.SpeechContextManager.HaltSpeech = pause;
        }

        public void OnSystemUIEvent(SystemUIEvent eventData)
        {
            // Ignored while the static loading screen is showing, so HaltSpeech keeps whatever
            // value was set elsewhere.
            if (!StaticLoadingScreen.GetInstance().IsVisible())
            {
                // Speech stays halted while the system UI closes the game off or the game is
                // paused, and resumes otherwise.
                if ((eventData.SystemUIState == SystemUIEvent.SYSTEM_UI_STATE.CLOSE) || (isPaused))
                {
                    speechManager.SpeechContextManager.HaltSpeech = true;
                }
                else
                {
                    speechManager.SpeechContextManager.HaltSpeech = false;
                }
            }
        }
    }
}
