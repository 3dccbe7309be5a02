/*
 * Creates and later tears down the game's singleton managers from a scene component whose GameArea
 * picks the set: Global and BackendOnly share a common set, FrontendOnly adds simulation and
 * front-end wiring, and BackendOnly adds the match managers and the gameplay canvas. Awake first
 * destroys the object if another initializer with the same area exists, then builds only managers
 * that are missing. The global initializer also starts GlobalInit, which waits for
 * enteredTitleScene, loads the popup prefab and the Static canvas and finally sets
 * managersInitialized. OnDestroy undoes the area's work, and the instance that created
 * GameEventManager also tears down the shared managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.SimEngine;
using PELRILOR.Rugby.AdBoards;
using PELRILOR.SystemEvents;
using ManagedSteam;

namespace PELRILOR.Rugby
{
    public class ManagerInitializer : MonoBehaviour
    {
        /// <summary>
        /// Only Global is marked to persist across scene loads; FrontendOnly and BackendOnly
        /// objects are not.
        /// </summary>
        public enum Area
        {
            Global = 0,
            FrontendOnly,
            BackendOnly,
        }

        //If Managers are all instantiated
        public static bool managersInitialized = false;
        /// <summary>
        /// Static flags shared by every initializer; managersInitialized is set at the end of
        /// GlobalInit or when the backend path instantiates the gameplay canvas.
        /// </summary>
        public static bool enteredTitleScene  = false;
        public static bool enteredSplashScreens = false;
        /// <summary>
        /// Static prefab asset cached by GlobalInit and cleared by the global owner's OnDestroy.
        /// </summary>
        public static Object StaticPrefab = null;

        public Area GameArea = Area.Global;

		//Prefab stuff
		public static string StaticPrefabPath
		{
			get { return "GUIPrefabs/Static"; }
		}

		/// <summary>
		/// CreatedManagers is true only for an instance that passed the duplicate check, and
		/// GlobalInitialized only for the one that created GameEventManager; OnDestroy relies on
		/// both to decide what to tear down.
		/// </summary>
		private bool CreatedManagers;
        private bool GlobalInitialized;
        private bool inBackgroundExecution;
        private bool ShowingSignoutMessage;
        /// <summary>
        /// Screen size and mode captured at startup so RestoreFullscreen can put them back; zero
        /// means nothing was recorded.
        /// </summary>
        private int originalWidth;
        private int originalHeight;
        private bool originalFullscreen;

        /// <summary>
        /// Returns false when any other active initializer has the same GameArea; initializers of
        /// different areas coexist.
        /// </summary>
        private bool CheckManagerExistance()
        {
            ManagerInitializer[] managerList = GameObject.FindObjectsOfType<ManagerInitializer>();

            for (int i = 0; i < managerList.Length; ++i)
            {
                if (!object.ReferenceEquals(managerList[i], this)
                    && managerList[i].GameArea == GameArea)
                {
                    return false;
                }
            }

            return true;
        }

        void Awake()
        {
            // Cleared before the duplicate check so that a duplicate, destroyed just below, tears
            // nothing down in OnDestroy.
            CreatedManagers = false;
            GlobalInitialized = false;

            if(this.CheckManagerExistance() == false)
            {
                // Destroys the whole GameObject, not just this component, and skips all manager
                // creation.
                Destroy(this.gameObject);
                return;
            }

            CreatedManagers = true;

            if (GameArea == Area.Global)
            {
                // The persisting object carries along the components added to it below.
                DontDestroyOnLoad(gameObject);
            }

            if (!Language.WasSetupCalled())
            {
                Language.Setup();
            }

            // Managers shared by the global and backend areas; each is created only if missing, so
            // whichever area runs first builds them.
            if (GameArea == Area.Global || GameArea == Area.BackendOnly)
            {
                // GameEventManager
                if (GameEventManager.Instance == null)
                {
                    // Whoever creates GameEventManager owns global state: only it records the
                    // screen, starts Steam, adds SpeechBankDefs and later destroys the shared
                    // managers.
                    GlobalInitialized = true;
                    GameEventManager.CreateInstance();
                }

                // Global Initialized
                if (GlobalInitialized)
                {
                    Application.runInBackground = false;

                    RecordFullScreen();
                }

                // Steam
                if (GlobalInitialized)
                {
                    // Any exception from Steam initialization is swallowed and startup continues;
                    // Update and OnDestroy check Steam.Instance for null before using it.
                    try
                    {
                        ManagedSteam.Steam.Initialize();
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // GameManager
                if (GameManager.GetInstance() == null)
                {
                    // Components added here sit on this GameObject and share its lifetime.
                    gameObject.AddComponent<GameManager>();
                }

                // GameDataManager
                if (!GameDataManager.IsValid())
                {
                    gameObject.AddComponent<GameDataManager>();
                }

                // FrontEndDataManager
                if (FrontEndDataManager.GetInstance() == null)
                {
                    gameObject.AddComponent<FrontEndDataManager>();
                }
                
                // AchievementManager
                if (!AchievementManager.Exists())
                {
                    gameObject.AddComponent<AchievementManager>();
                }

                // CompetitionDataManager
                if (CompetitionDataManager.GetInstance() == null)
                {
                    gameObject.AddComponent<CompetitionDataManager>();
                }
                
                // SeasonDataManager
                if (SeasonDataManager.GetInstance() == null)
                {
                    gameObject.AddComponent<SeasonDataManager>();
                }

                // PlayoffsDataManager
                if (PlayoffsDataManager.GetInstance() == null)
                {
                    gameObject.AddComponent<PlayoffsDataManager>();
                }

                // UserManager
                if (!UserManager.Exists())
                {
                    UserManager.CreateInstance();
                }

                // SystemUIManager
                if (SystemUIManager.GetInstance() == null)
                {
                    SystemUIManager.CreateInstance();
                    SystemUIManager.GetInstance().RegisterCallbacks();
                }

                // CardManager
                if (CardManager.GetInstance == null)
                {
                    CardManager.CreateInstance();
                }

                // InjuryManager
                if (InjuryManager.GetInstance == null)
                {
                    InjuryManager.CreateInstance();
                }

                // Font Manager
                if (!FontManager.DoesInstanceExist())
                {
                    FontManager.CreateInstance();
                    FontManager.GetInstance().Init();
                }

                // AudioController handles initialization
                if (!AudioController.DoesInstanceExist())
                {
                    AudioController.Instance.enabled = true;
                }

                if (AudioController.DoesInstanceExist())
                {
                    UiSfxManager uiSound = FindObjectOfType(typeof(UiSfxManager)) as UiSfxManager;
                    uiSound.AddEventHandlers();
                }
                
                // Speech Defs init
                if (GlobalInitialized)
                {
                    // Added only by the instance that created GameEventManager.
                    gameObject.AddComponent<SpeechBankDefs>();
                }

                // Speech Cache Init 
                if (!SpeechTrigger.CacheExists())
                {
                    SpeechTrigger.CreateTriggerCache();
                }

                // PeripheralManager
                if (PeripheralManager.DoesExist() == false)
                {
                    // Create, Init and ConfigureGamePeripherals run in that order, only on first
                    // creation.
                    PeripheralManager.Create();
                    PeripheralManager.GetInstance().Init();
                    PeripheralManager.GetInstance().ConfigureGamePeripherals();
                }

                // GlobalControllerManager
                if (GlobalControllerManager.GetInstance() == null)
                {
                    GlobalControllerManager.Create();
                    GlobalControllerManager.GetInstance().Init();
                }

                // Player Presence
                if (PlayerPresence.GetInstance() == null)
                {
                    PlayerPresence.CreateInstance();
                    PlayerPresence.GetInstance().AddEventListeners();
                }

                // Weight Cache
                if (!WeightResult.CacheExists())
                {
                    WeightResult.CreateWeightResultsCache();
                }
            }

            if (GameArea == Area.Global)
            {
                // GlobalInit runs as a coroutine because it waits across several frames.
                StartCoroutine(GlobalInit());
            }

            if (GameArea == Area.FrontendOnly)
            {                
                // SimulationManager
                if (SimulationManager.GetInstance() == null)
                {
                    gameObject.AddComponent<SimulationManager>();
                }

                // Add Event callbacks
                if (GameEventManager.Exists())
                {
                    // Paired with the RemoveEventListener call in OnDestroy for the same area.
                    GameEventManager.Instance.AddEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
                }

                // Set up front end controller settings
                if (GlobalControllerManager.GetInstance() != null)
                {
                    GlobalControllerManager.GetInstance().SetUpFrontEndControllerSettings();
                }

                if (AchievementManager.Exists())
                {
                    AchievementManager.GetInstance().ShouldUpdateTicker = true;
                }
            }

            if (GameArea == Area.BackendOnly)
            {
                // GameEventManager
                if (GameEventManager.Instance == null)
                {
                    GameEventManager.StartScope();
                }

                // Paired with FieldConstants.Release in OnDestroy.
                FieldConstants.Initialize ();

                // BehaviorTreeData
                if (!Gameplay.BehaviourTree.BehaviourTreeData.Exists())
                {
                    Gameplay.BehaviourTree.BehaviourTreeData.CreateInstance();
                }

                // FrameUpdateManagerInitialization
                if (FrameUpdateManager.GetInstance() == null)
                {
                    gameObject.AddComponent<FrameUpdateManager>();
                }

                // AdBoardManager
                if (!AdBoardManager.Exists)
                {
                    gameObject.AddComponent<AdBoardManager>();
                }
                // Transition Manager
                if (GameplayTransitionManager.GetInstance() == null)
                {
                    gameObject.AddComponent<GameplayTransitionManager>();
                }

                // HUD Manager
                if (InGameHUDManager.GetInstance() == null)
                {
                    gameObject.AddComponent<InGameHUDManager>();
                }

                // Scrum Manager
                if (Scrum.GetInstance() == null)
                {
                    Scrum.CreateInstance();
                }

                // Ruck Manager
                if (Ruck.GetInstance() == null)
                {
                    Ruck.CreateInstance();
                }

                // Maul Manager
                if (Maul.GetInstance() == null)
                {
                    Maul.CreateInstance();
                }

                // Lineout Manager
                if (Lineout.GetInstance() == null)
                {
                    Lineout.CreateInstance();
                }

                // AudioHelpers
                if (AudioHelpers.Instance == null)
                {
                    AudioHelpers.CreateInstance();
                }

                // Replay Manager
                if (!ReplayManager.Exists())
                {
                    gameObject.AddComponent<ReplayManager>();
                }

                // This is to block rendering during the mid-execution loading of the Static Gameplay canvas
                if (Static.Exists() == false)
                {
                    // Loads the popup prefab and gameplay canvas synchronously and flags managers
                    // initialized at once, unlike the global path which spreads this over frames.
                    GenericPopUpViewController.LoadGenericPopupPrefabBlocking();
                    GameObject.Instantiate(Resources.Load("GUIPrefabs/StaticGameplay"));
                    managersInitialized = true;
                }

                // Set up back end controller settings
                if (GlobalControllerManager.GetInstance() != null)
                {
                    GlobalControllerManager.GetInstance().SetUpBackEndControllerSettings();
                }

                if (AchievementManager.Exists())
                {
                    AchievementManager.GetInstance().ShouldUpdateTicker = false;
                }
            }
        }

        /// <summary>
        /// Runs only for the global initializer, advancing a frame at a time: wait for
        /// enteredTitleScene, ensure the generic popup prefab is loaded, load and instantiate the
        /// Static canvas if none exists, then set managersInitialized, so anything polling that
        /// flag waits for all of these steps.
        /// </summary>
        private IEnumerator GlobalInit()
        {
            // Wait until we know the app is not getting destroyed.
            while (!enteredTitleScene)
            {
                yield return null;
            }

            // Initialize Generic Popup
            if (!GenericPopUpViewController.GetPrefabFromLoader())
            {
                GenericPopUpViewController.LoadGenericPopupPrefab();

                while (!GenericPopUpViewController.GetPrefabFromLoader())
                {
                    yield return null;
                }
            }

            // This has the possibility of taking more than a frame so wait until we are loaded in. 
            if (Static.Exists() == false)
            {
                if (StaticPrefab == null)
                {
                    // Asynchronous load polled once per frame; caching the asset in StaticPrefab
                    // lets a later run skip the load.
                    ResourceRequest op = Resources.LoadAsync(StaticPrefabPath, typeof(Object));

                    while (!op.isDone)
                    {
                        yield return null;
                    }

                    StaticPrefab = op.asset;
                }

                Instantiate(StaticPrefab);

            }

            // Signal managers are created.
            managersInitialized = true;
        }

        void Update()
        {
            // Pumps Steam every frame whenever a Steam instance exists.
            if (ManagedSteam.Steam.Instance != null)
            {
                ManagedSteam.Steam.Instance.Update();
            }
        }
        
        void OnDestroy()
        {
            // Duplicates destroyed in Awake have CreatedManagers false and skip all teardown.
            if (CreatedManagers)
            {
                if (GameArea == Area.FrontendOnly && GameEventManager.Exists())
                {
                    GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
                }

                if (GameArea == Area.BackendOnly)
                {
                    // Backend teardown mirrors backend creation; the weight and speech caches only
                    // lose their references here, while the caches themselves are cleared by the
                    // global owner.
                    AudioHelpers.DestroyInstance();
                    Scrum.DestroyInstance();
                    Ruck.DestroyInstance();
                    Maul.DestroyInstance();
                    Lineout.DestroyInstance();
                    Gameplay.BehaviourTree.BehaviourTreeData.DestroyInstance();
                    WeightResult.ClearWeightResultsReferences();
                    SpeechTrigger.ClearTriggerReferences();

                    if (AchievementManager.Exists())
                    {
                        AchievementManager.GetInstance().CleanupBackendReferences();
                    }

                    FieldConstants.Release ();
                    InGameHUDManager.DestroyInstance();
                }

                if (GlobalInitialized)
                {
                    // Only the owner of GameEventManager clears the caches and destroys the shared
                    // managers, with GameEventManager destroyed last.
                    StaticPrefab = null;
                    WeightResult.ClearWeightResultsCache();
                    SpeechTrigger.ClearTriggerCache();
                    PeripheralManager.Destroy();
                    GlobalControllerManager.Destroy();
                    FontManager.DestroyInstance();

                    // In the editor Steam's managed resources are released instead of shutting
                    // Steam down.
                    if (Application.isEditor)
                    {
                        if (ManagedSteam.Steam.Instance != null)
                        {
                            ManagedSteam.Steam.Instance.ReleaseManagedResources();
                        }
                    }
                    else
                    {
                        if (ManagedSteam.Steam.Instance != null)
                        {
                            ManagedSteam.Steam.Instance.Shutdown();
                        }
                    }

                    InjuryManager.DestroyInstance();
                    CardManager.DestroyInstance();
                    SystemUIManager.DestroyInstance();
                    PlayerPresence.DestroyInstance();
                    UserManager.DestroyInstance();
                    GameEventManager.DestroyInstance();
                }
            }
        }
        void OnPrimaryUserSignOut(PrimaryUserSignedOut eventData)
        {
            // ShowingSignoutMessage stops repeated sign-out events from stacking popups; the
            // continue button or dismissing the popup clears it.
            if (!ShowingSignoutMessage)
            {
                ShowingSignoutMessage = true;

                // Show OK 
                List<CallOutButtonData> buttonList = new List<CallOutButtonData>();

                CallOutButtonData localSignoutButtonData = new CallOutButtonData();
                localSignoutButtonData.ButtonText = "STR_CONTINUE";
                localSignoutButtonData.InputButton = InputType.aButton;
                localSignoutButtonData.ButtonCallback = OnQuitToTitle;

                buttonList.Add(localSignoutButtonData);

                // The key is chosen per platform and upper-cased, so WindowsPlayer gives
                // STR_POPUP_LEADPROFILESIGNEDOUT_WINDOWSPLAYER.
                string localSignoutMessage = string.Format("STR_POPUP_LEADPROFILESIGNEDOUT_{0}", Application.platform);
                localSignoutMessage = localSignoutMessage.ToUpper();

                WidgetOverlayStack.ShowDelayedPopup(buttonList, GenericPopUpViewController.ButtonAlignment.Vertical, localSignoutMessage, false, OnPopupDismissed);
            }
        }

        public void OnQuitToTitle(InputData obj)
        {
            // Closes the popup and, when an application flow exists, queues a return to the title
            // loading state.
            GenericPopUpViewController.CloseWindow(obj);

            if (Static.ApplicationFlow != null)
            {
                Static.ApplicationFlow.QueueTransitionTo(Static.States.titleLoadingState);
            }

            ShowingSignoutMessage = false;
        }

        public void OnPopupDismissed()
        {
            ShowingSignoutMessage = false;            
        }

        public void RestoreFullscreen()
        {
            // Zero sizes mean RecordFullScreen never ran, so nothing is restored.
            if (originalWidth != 0 && originalHeight != 0)
            {
                if ( originalWidth != Screen.width ||
                     originalHeight != Screen.height ||
                     originalFullscreen != Screen.fullScreen )
                {
                    Screen.SetResolution(originalWidth, originalHeight, originalFullscreen);
                }
                else
                {
                    // Unity's SetResolution in editor mode sometimes interferes with its own state 
                    // machine logic. By not calling it when things are fine, we avoid this scenario.
                }
            }
        }

        public void RecordFullScreen()
        {
            originalWidth = Screen.width;
            originalHeight = Screen.height;
            originalFullscreen = Screen.fullScreen;
        }

        public void OnApplicationPause(bool pause)
        {
            // Restores the recorded screen settings only on resume, and only for the global owner.
            if (GlobalInitialized && !pause)
            {
                RestoreFullscreen();
            }
        }
    }
}
