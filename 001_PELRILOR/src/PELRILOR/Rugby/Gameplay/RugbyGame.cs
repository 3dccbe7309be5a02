/*
 * Runs the match scene's top-level controller. Awake publishes this component as a static
 * singleton, finds the tagged Referee, creates the controller, catch-animation and indicator
 * managers, spawns the audio prefab for the game mode and subscribes to pause and resume events.
 * Each frame RugbyGameUpdate runs through FrameUpdateManager rather than Unity's Update: the start
 * button becomes a pause request, the A button ends a replay, and indicators are refreshed for
 * both teams. PauseMatch refuses pauses during setup, breaks, transitions or an existing pause,
 * and it may park a refused request in queuedPause. A one-shot listener retries that request when
 * the blocking transition or camera state ends. OnDestroy undoes all of this and clears the static
 * state.
 */
using System;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using InputLib;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class RugbyGame : MonoBehaviour
    {

        private IndicatorManager indicatorManager;
        
        /// <summary>
        /// Reference to Referee
        /// </summary>
        public Referee Referee { get; private set; }
        /// <summary>
        /// Reference to PracticeReferee
        /// </summary>
        public PracticeReferee PracticeReferee { get; private set; }
        /// <summary>
        /// Reference to ControllerManager
        /// </summary>
        public ControllerManager ControllerManager { get; set; }
        /// <summary>
        /// Reference to CatchAnimationDatabase
        /// </summary>
        public CatchAnimationDatabase CatchAnimationDatabase { get; set;}
        /// <summary>
        /// The prefab of the audio used by the gameplay. Reference is necessary to destroy it later on.
        /// </summary>
        private GameObject BackendAudioPrefab;

        /// <summary>
        /// Holds a Pause Request until a transition is complete
        /// </summary>
        private GameEvents.PauseGameplay queuedPause;

        /// <summary>
        /// Kept apart from instance so Exists answers with a plain flag; both are set in Awake and
        /// cleared in OnDestroy, and a second RugbyGame waking would replace the first.
        /// </summary>
        private static bool instanceExists;
        private static RugbyGame instance;
        /// <summary>
        /// True only when the tagged referee component is a PracticeReferee; reset in Awake and
        /// OnDestroy so a value from an earlier scene does not carry over.
        /// </summary>
        private static bool isPracticeReferee = false;

        public static RugbyGame GetInstance()
        {
            return instance;
        }
        
        public static bool Exists()
        {
            return instanceExists;
        }

        public static bool IsPracticeMode()
        {
            return isPracticeReferee;
        }
        
        #region Init and Destroy

        private void Awake()
        {
            instance = this;
            instanceExists = true;
            isPracticeReferee = false;

            // When no object carries the Referee tag, Referee stays null, RugbyGameUpdate skips
            // its work and CanPauseGameplay always returns false.
            var refereeObj = GameObject.FindGameObjectWithTag("Referee");
            if (refereeObj != null)
            {
                Referee = refereeObj.GetComponent<Referee>();
                // PracticeReferee derives from Referee, so a practice referee is stored in both
                // properties.
                if(Referee is PracticeReferee)
                {
                    PracticeReferee = Referee as PracticeReferee;
                    isPracticeReferee = true;
                }
            }
            
            //if we're in the game scene we can assume we have entered the splash screen scenes
            ManagerInitializer.enteredSplashScreens = true;
            ManagerInitializer.enteredTitleScene = true;
            
            CatchAnimationDatabase = new CatchAnimationDatabase();
            ControllerManager = new ControllerManager();

            indicatorManager = new IndicatorManager();

            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.ALWAYS_UPDATE, this, RugbyGameUpdate);

            AudioManager audioManager = FindObjectOfType<AudioManager>();

            // The audio prefab follows the front-end game mode, which is read separately from the
            // referee type behind isPracticeReferee.
            if (FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.PRACTICE)
            {
                BackendAudioPrefab = (GameObject)Instantiate(audioManager.PracticeAudioPrefab);
            }
            else
            {
                BackendAudioPrefab = (GameObject)Instantiate(audioManager.BackendAudioPrefab);
            }

            // Listeners are added only when GameEventManager already exists; without it this
            // instance never receives pause or resume events.
            if(GameEventManager.Exists())
            {
                GameEventManager.Instance.AddEventListener<GameEvents.PauseGameplay>( OnPauseRequest );
                GameEventManager.Instance.AddEventListener<GameEvents.ResumeGameplay>( OnResumeRequest );
            }
        }

        private void Start()
        {
        }

        /// <summary>
        /// Reverses Awake: set-piece singletons are destroyed, the frame update is removed, and
        /// owned managers get OnDestroy before being dropped. Static state is cleared and every
        /// listener this class may add is removed, including the three queued-pause listeners,
        /// which are still registered if a queued pause had not fired yet.
        /// </summary>
        public void OnDestroy()
        {
            Scrum.DestroyInstance();
            Maul.DestroyInstance();
            Ruck.DestroyInstance();
            Lineout.DestroyInstance();
            BackendAudioPrefab = null;
            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.ALWAYS_UPDATE, this, RugbyGameUpdate);

            if (ControllerManager != null)
            {
                ControllerManager.OnDestroy();
            }
            ControllerManager = null;
            indicatorManager = null;

            //these should already be nulled out in referee's on destroy, but doing it here anyway for safety
            PracticeReferee = null;
            Referee = null;
            if(CatchAnimationDatabase != null)
            {
                CatchAnimationDatabase.OnDestroy();
            }
            CatchAnimationDatabase = null;

            isPracticeReferee = false;
            instanceExists = false;
            instance = null;

            if(GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameEvents.PauseGameplay>( OnPauseRequest );
                GameEventManager.Instance.RemoveEventListener<GameEvents.ResumeGameplay>( OnResumeRequest );
                GameEventManager.Instance.RemoveEventListener<GameEvents.GameplayTransitionComplete>( OnQueuedPauseReadyTransition );
                GameEventManager.Instance.RemoveEventListener<GameEvents.CameraSwapDirectionComplete>( OnQueuedPauseReadySwap );
                GameEventManager.Instance.RemoveEventListener<GameEvents.CameraStateChange>( OnQueuedPauseReadyState );
            }

        }

        #endregion Init and Destroy

        private void RugbyGameUpdate(float deltaTime)
        {
            if (Referee != null)
            {
                // Releasing start asks for a pause with the pause menu; if pausing is not allowed
                // right now, PauseMatch may queue the request.
                if( GameInput.GetButtonUp("startButton") )
                {
                    PauseMatch( new GameEvents.PauseGameplay(){ ShowPauseMenu = true} );
                }

                if( ReplayManager.IsShowingReplaySafe() && InputLib.GameInput.GetButtonUp("aButton") )
                {
                    ReplayManager.Instance.StopInstantPlayback();
                }
                indicatorManager.IndicatorManagerUpdate(Referee.HomeTeam, Referee.AwayTeam);
            }
        }
        #region Event Handling
        public void OnPauseRequest( GameEvents.PauseGameplay eventData)
        {
            PauseMatch( eventData );
        }

        public void OnResumeRequest(GameEvents.ResumeGameplay eventData)
        {
            ResumeMatch();
        }

        /// <summary>
        /// Each of the three queued-pause handlers removes itself before retrying, so it fires at
        /// most once per queued request.
        /// </summary>
        private void OnQueuedPauseReadyTransition(GameEvents.GameplayTransitionComplete eventData)
        {
            GameEventManager.Instance.RemoveEventListener<GameEvents.GameplayTransitionComplete>( OnQueuedPauseReadyTransition );
            OnQueuedPauseReady();
        }

        private void OnQueuedPauseReadySwap(GameEvents.CameraSwapDirectionComplete eventData)
        {
            GameEventManager.Instance.RemoveEventListener<GameEvents.CameraSwapDirectionComplete>( OnQueuedPauseReadySwap );
            OnQueuedPauseReady();
        }

        private void OnQueuedPauseReadyState(GameEvents.CameraStateChange eventData)
        {
            GameEventManager.Instance.RemoveEventListener<GameEvents.CameraStateChange>( OnQueuedPauseReadyState );
            OnQueuedPauseReady();
        }

        /// <summary>
        /// queuedPause is cleared before the retry because PauseMatch only queues when it is null;
        /// if the game still cannot pause, the retry can queue itself again against whatever blocks
        /// it now.
        /// </summary>
        private void OnQueuedPauseReady()
        {
            GameEvents.PauseGameplay temp = queuedPause;
            queuedPause = null;
            PauseMatch( temp );
        }

        #endregion Event Handling

        #region Pause and Resume

        public bool CanPauseGameplay() 
        {
            return CanPauseGameplay(new GameEvents.PauseGameplay());
        }

        public bool CanPauseGameplay(GameEvents.PauseGameplay pauseData)
        {
            // Unity's overloaded equality makes this == null true once the component has been
            // destroyed, so a late call returns false.
            if(this == null || Referee == null)
            {
                return false;
            }
            // Pausing is refused during init, pre-game, half and full time, both extra-time
            // states, sudden death and the end of a half.
            if((Referee.State == Referee.GameState.Init
                ) || (Referee.State == Referee.GameState.PreGame 
                ) || (  Referee.State == Referee.GameState.Halftime
                ) || (  Referee.State == Referee.GameState.Fulltime
                ) || (  Referee.State == Referee.GameState.ExtraTime1
                ) || (  Referee.State == Referee.GameState.ExtraTime2
                ) || (  Referee.State == Referee.GameState.SuddenDeath
                ) || (  Referee.State == Referee.GameState.EndOfHalf))
            {
                return false;
            }
            if (GameplayTransitionManager.IsPlayingTransition )
            {
                return false;
            }
            // A ForceNewMenu request gets through an existing pause so another menu can open over
            // it; any other request is refused while gameplay is paused.
            if( FrameUpdateManager.IsGameplayPaused && !pauseData.ForceNewMenu )
            {
                return false;
            }

            return true;
        }

        private bool CanResumeGameplay()
        {
            return true;
        }

        /// <summary>
        /// Example: start is pressed during a gameplay transition, so CanPauseGameplay fails. A
        /// copy is stored in queuedPause and a GameplayTransitionComplete listener is added, and
        /// when that event arrives OnQueuedPauseReady calls this method again.
        /// </summary>
        private void PauseMatch(GameEvents.PauseGameplay pauseData)
        {
            if( !CanPauseGameplay(pauseData) )
            {
                //this is kind of a hack - just set it so we pause when its safe
                //set this before any other pause stuff happens, some callbacks rely on this value
                if(queuedPause == null)
                {
                    // The blocking cause is checked in this order: gameplay transition, camera
                    // swapping direction, then camera in its pre-game state. In any other refused
                    // case, or when a pause is already queued, the request is dropped.
                    if(GameplayTransitionManager.IsPlayingTransition)
                    {
                        queuedPause = new GameEvents.PauseGameplay(pauseData, true);
                        GameEventManager.Instance.AddEventListener<GameEvents.GameplayTransitionComplete>( OnQueuedPauseReadyTransition );
                    }
                    else
                    {
                        BroadcastController camera = UnityEngine.Camera.main.GetComponent<BroadcastController>();
                        if(camera.State == BroadcastController.CameraState.SwapDirection)
                        {
                            queuedPause = new GameEvents.PauseGameplay(pauseData, true);
                            GameEventManager.Instance.AddEventListener<GameEvents.CameraSwapDirectionComplete>( OnQueuedPauseReadySwap );
                        }
                        else if(camera.State == BroadcastController.CameraState.PreGame)
                        {
                            queuedPause = new GameEvents.PauseGameplay(pauseData, true);
                            GameEventManager.Instance.AddEventListener<GameEvents.CameraStateChange>( OnQueuedPauseReadyState );
                        }
                    }
                }
                return;
            }
            // A forced request that names no menu becomes a pause-menu request, so the branch
            // below hands it to the referee.
            if(pauseData.ForceNewMenu && !pauseData.ShowPauseMenu && !pauseData.ShowSideSelect && !pauseData.ShowSquadMenu)
            {
                pauseData.ShowPauseMenu = true;
            }

            if(!FrameUpdateManager.IsGameplayPaused || pauseData.ForceNewMenu )
            {
                // for the replay manager, a paused game suspends to show a replay but the user
                // can still bring up the squad selection and alter that while watching replays.
                if(!ReplayManager.IsShowingReplaySafe() ||
                   pauseData.ShowSquadMenu)
                {
                    // With no menu flags only FrameUpdateManager is paused; a menu request also
                    // goes to Referee.PauseMatch with the adjusted flags.
                    if( !pauseData.ShowPauseMenu && !pauseData.ShowSideSelect && !pauseData.ShowSquadMenu)
                    {
                        FrameUpdateManager.PauseGameplay( true );
                    }
                    else
                    {
                        FrameUpdateManager.PauseGameplay( false );
                        Referee.PauseMatch(pauseData);
                    }
                }
            }

            // Runs for every request that passed CanPauseGameplay, even when the replay check
            // above skipped the pause.
            GC.Collect();
        }

        private void ResumeMatch()
        {
            if( !CanResumeGameplay() ) { return; }

            FrameUpdateManager.ResumeGameplay();
            Referee.ResumeMatch();
        }

        #endregion Pause and Resume
    }
}
