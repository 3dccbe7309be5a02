using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELRILOR.Rugby.Menu
{
    // WidgetOverlayStack is a singleton that makes it easier to manage the different states of widget screen by pushing and popping them from a stack. It also handles loading the needed screens from the folder resources/GUIPrefabs

    public class WidgetOverlayStack : MonoBehaviour
    {
        /// <summary>
        /// The depth gap between stacked screens. A screen's own child panel depths must stay below
        /// this, or they overlap the next screen.
        /// </summary>
        public const int DEPTH_DIFFERENCE = 100;

        /// <summary>
        /// What a screen's object does when it is exited (ViewController.panelActivationType).
        /// </summary>
        public enum PanelActivationType
        {
            STAY_ACTIVE,
            DEACTIVATE_ON_TRANSITION_OFF
        }

        static WidgetOverlayStack instance = null;	// We keep the WidgetOverlayStack as a singleton for convenient as there usually 1 root anchor where the Overlay is rendered all the time, Awake took care of making sure there only exist 1 at the time.

        private List<AsyncWidgetResource> resourceQueue = null;

        List<PanelAction> screenLoadingQueue = null;
        private List<RUGBY_SCREENS> cancelledScreenList = null;

        private string[] prefabPaths = null;        // Array of path strings that we will use to load our screen prefabs

        private LogoLoader logoLoader = null;

        private GameObject root;
        AsyncOperation waitForCleanup = null;
        bool requestedAdditionCleanup = false;
        bool requestedThisFrame = false;

        bool waitingToShowPopup = false;

        public GameObject RootAnchor => root;   // Points to the root Anchor in the NGUI hierarchy, which is the main object of whichever level we are in.

        public LogoLoader LogoLoader => logoLoader;         // Holds the company logo dependent on the region the game is exported

        private GUIControl guiControl = null;      // Controls the input and focuses on said input for the menu's prefabs

        [SerializeField] private ScriptableMemoryBudget budget;     // Scriptable Memory Budget is in charge of keeping track of memory usage and automatically freeing memory. used for keeping track of the widget cache

        private List<WidgetResourceDefinition> panelStack = null; // Our widget presentation stack, we push and pop widget prefabs from this stack, this is for transitional purposes, if there are multiple items in the stack we hide them from view until we load a new one or we pop our current widget, pausing is done pushing a pause menu widget to the stack.

        private List<WidgetResourceDefinition> widgetCache;

        private bool loadingPanel;      // Toggles are true when the Widget stack is currently loading an widget prefab, prevents the stack from loading more than 1 widget at 1 time and looses info on which one is currently on at any given time.

        private bool manageMemory;  // Toggles when the memory size is past its budgeted limit, Manage memory behavior will be followed next frame


        public GUIControl GUIControl => this.guiControl;

        public bool LoadingPanel => loadingPanel;

        // Checks if there is a widgetOverlay currently running, it should always be the case but sometimes a difference in setting up the menus or sequence might break expectations.
        public static WidgetOverlayStack GetInstance()
        {
            return instance;
        }

        // Checks if we have defined an instance of this singleton
        public static bool Exists()
        {
            return instance != null;
        }

        // Returns true if we plan on using our animated widget assets, we can define a system that allows us to switch quality settings in the asset packs dynamically
        public static bool UseAnimatedAssets()
        {
            return true;
        }

        // Just to prevent some of our critical screens from destroying themselves at the wrong time
        public static void UnloadUnusedWidgetsAsset()
        {
            // Without an instance there is no queue to coordinate with, so the unload is issued
            // directly.
            if (Exists())
            {
                instance.UnloadUnusedStackAssets();
            }
            else
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Without an instance, the request is started at once and not tracked, so it neither waits
        /// for nor holds off unloads.
        /// </summary>
        public static AsyncWidgetResource LoadAsync(string path, Type typeId)
        {
            if (Exists())
            {
                return instance.LoadAsyncAssets(path, typeId);
            }

            AsyncWidgetResource resource = new AsyncWidgetResource(path, typeId);
            resource.Start();
            return resource;
        }

        // Awake makes sure we assign the instance of this class to the Widget Overlay Stack singleton when loading the Game, it also destroy other instances, that hasn't been the case unless we crashed the widgets that were supposed to be active and destroyed the current Widget overlay stack in place.
        public void Awake()
        {
            if (instance != null)       // Check if an instance of the class is already existing, and destroy the new one if that's the case
            {
                // The duplicate hands its serialized budget to the live instance before destroying
                // itself, so the budget set on the newly loaded copy takes effect.
                instance.SetBudget(budget);
                Destroy(gameObject);
                return;
            }

            // Assing the current instance to his widget overlay
            instance = this;

            resourceQueue = new List<AsyncWidgetResource>(16);

            screenLoadingQueue = new List<PanelAction>(16);
            cancelledScreenList = new List<RUGBY_SCREENS>(16);

            // Indexed by (int)RUGBY_SCREENS, so every screen value passed to GetResourcePath must
            // be below 61. Screens with no path set map to null.
            prefabPaths = new string[61];

            panelStack = new List<WidgetResourceDefinition>(16);
            widgetCache = new List<WidgetResourceDefinition>(16);

            // Let's make sure that we don't destroy the WidgetOverlayStack as we change scenes
            DontDestroyOnLoad(this.transform.gameObject);

            // Subscribe to the memory manager
            if (budget)
            {
                // The event holds a delegate to this instance, which OnDestroy and SetBudget
                // remove again.
                budget.Budget.MemoryBudgetExceeded += ManageMemory;
            }
            logoLoader = new LogoLoader();

            if (root == null)
            {
                // Looked up by name. ProcessPushAction repeats the lookup if it is still null.
                root = GameObject.Find("Anchor");
            }

            // Sets the main folder layout. SetUpAlternatePrefabPaths writes the same slots, so
            // whichever runs last decides the paths.
            SetUpPrefabPaths();

            if (guiControl == null)
            {
                guiControl = gameObject.AddComponent<GUIControl>();
            }
        }

        // Still need to make sure the singleton is destroyed if the scene that holds it is destroyed
        public void OnDestroy()
        {
            // The duplicate destroyed in Awake also runs this, and the check keeps it from
            // clearing the live singleton. The duplicate never set up logoLoader or the queue,
            // which is why the steps below are null-guarded. Removing its handler, which was never
            // added, changes nothing.
            if (instance == this)
            {
                instance = null;
            }

            if (budget != null)
            {
                budget.Budget.MemoryBudgetExceeded -= ManageMemory;
            }

            if (logoLoader != null)
            {
                logoLoader.ReleaseReferences();
                logoLoader = null;
            }

            root = null;
            waitForCleanup = null;
            requestedAdditionCleanup = false;
            requestedThisFrame = false;

            if (screenLoadingQueue != null)
            {
                screenLoadingQueue.Clear();
                screenLoadingQueue = null;
            }
        }
    
        // Update is called once per frame
        public void Update()
        {
            // Unloading always wins over loading. While an unload runs, queued loads are not
            // started, and a cleanup asked for during loading only runs once the load queue is
            // empty. When an unload finishes with another pass pending, that pass starts right
            // away instead of letting loads resume.
            if (IsUnloadingAssets())
            {
                requestedThisFrame = false; // Prevent over unloading when LoadingAssets are unloaded
                if (waitForCleanup.isDone)
                {
                    if (requestedAdditionCleanup)
                    {
                        waitForCleanup = Resources.UnloadUnusedAssets();
                        requestedAdditionCleanup = false;
                    }
                    else
                    {
                        waitForCleanup = null;
                    }
                }
            }
            else if (IsLoadingAssets())
            {
                bool again = true;
                // Each pass starts every pending handle and removes at most one finished one.
                // After a RemoveAt the indices shift, so the scan restarts, and handles already
                // started are skipped through isStarted. The loop ends on a pass that removes
                // nothing.
                while (again)
                {
                    again = false;
                    for (int i = 0; i < resourceQueue.Count; i++)
                    {
                        AsyncWidgetResource resource = resourceQueue[i];
                        if (!resource.isStarted)
                        {
                            resource.Start();
                        }
                        else if (resource.isDone)
                        {
                            resourceQueue.RemoveAt(i);
                            again = true;
                            break; // Abort the foreach loop as we modified the collection
                        }
                    }
                }
            }
            else if (requestedAdditionCleanup)
            {
                // Runs a cleanup that was asked for while loads were in flight, now that the queue
                // has drained.
                waitForCleanup = Resources.UnloadUnusedAssets();
                requestedAdditionCleanup = false;
            }

            logoLoader.Update();  // We can't do this part in the logo loader as it's NOT a mono monehaviour.
        }

        public bool IsUnloadingAssets()
        {
            return waitForCleanup != null;
        }

        public bool IsLoadingAssets()
        {
            return resourceQueue.Count > 0;
        }

        public int GetLoadingQueueLength()
        {
            return resourceQueue.Count;
        }
        /// <summary>
        /// Returns NULL for an empty stack or a cleared top entry.
        /// </summary>
        public RUGBY_SCREENS GetTopScreen()
        {
            int topIndex = panelStack.Count - 1;
            if ((topIndex >= 0) && (panelStack[topIndex] != null))
            {
                return panelStack[topIndex].screenType;
            }
            return RUGBY_SCREENS.NULL;
        }

        // We can't unload assets when we are loading new widgets, it's a wait until all are all loaded.
        public void UnloadUnusedStackAssets()
        {
            // There are three cases. Loads in flight defer the unload to Update. An unload already
            // running gets one follow-up pass, unless it was started or asked for in this same
            // frame. Otherwise the unload starts now.
            if (IsLoadingAssets())
            {
                requestedAdditionCleanup = true;
            }
            else if (waitForCleanup != null && !waitForCleanup.isDone)
            {
                // requestedThisFrame is only reset by Update while an unload is in flight. So a
                // second call in the frame that started the unload queues no extra pass, while a
                // call on a later frame does.
                if (!requestedThisFrame)
                {
                    requestedAdditionCleanup = true;
                }
                // Else wait until freeHiddenWidgets Completes
            }
            else
            {
                waitForCleanup = Resources.UnloadUnusedAssets();
                requestedAdditionCleanup = false;
            }
            requestedThisFrame = true;
        }

        /// <summary>
        /// The handle joins the queue at once, so IsLoadingAssets turns true and holds off new
        /// unloads. If an unload is running, Start is left to Update, which only reaches the
        /// loading branch once that unload is done.
        /// </summary>
        public AsyncWidgetResource LoadAsyncAssets(string path, Type typeId)
        {
            AsyncWidgetResource asyncHandle = new AsyncWidgetResource(path, typeId);
            resourceQueue.Add(asyncHandle);

            if (!IsUnloadingAssets())  // Don't load new assets until all unloading has been finished
            {
                asyncHandle.Start();
            }

            return asyncHandle;
        }

        // The manage memory method can be subscribed from where it's needed, when the memory budget is exceeded, it's called at that point
        public void ManageMemory(MemoryBudget b)
        {
            // The flag is consumed at the end of ProcessPopAction, so the response waits for the
            // next pop.
            manageMemory = true;     // We set the flag for our manage memory process, the operation will happen later in the frame
        }

        public void SetBudget(ScriptableMemoryBudget newBudget)
        {
            // Unsubscribing before the swap means passing the current budget again leaves exactly
            // one subscription, and the old budget stops calling ManageMemory.
            if (budget != null)
            {
                budget.Budget.MemoryBudgetExceeded -= ManageMemory;
            }

            budget = newBudget;
            if (budget != null)
            {
                budget.Budget.MemoryBudgetExceeded += ManageMemory;
            }
        }

        // Alternate screens that we need to be able to load by default
        public void SetUpAlternatePrefabPaths()
        {
            prefabPaths[(int)RUGBY_SCREENS.Background] = "Prefabs/UI/screens/Background";
            prefabPaths[(int)RUGBY_SCREENS.WorldCupBackground] = "Prefabs/UI/screens/WorldCupBackground";
            prefabPaths[(int)RUGBY_SCREENS.Controls] = "Prefabs/UI/screens/Controls";
            prefabPaths[(int)RUGBY_SCREENS.Credits] = "Prefabs/UI/screens/Credits";
            prefabPaths[(int)RUGBY_SCREENS.CustomCup] = "Prefabs/UI/screens/CustomCup";
            prefabPaths[(int)RUGBY_SCREENS.FixturesAndResults] = "Prefabs/UI/screens/FixturesAndResultsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.FreeKickChoice] = "Prefabs/UI/screens/FreeKickChoice";
            prefabPaths[(int)RUGBY_SCREENS.FriendlyMatchSetUp] = "Prefabs/UI/screens/FriendlyMatch";
            prefabPaths[(int)RUGBY_SCREENS.FriendlyMatchSettings] = "Prefabs/UI/screens/FriendlyMatchSettings";
            prefabPaths[(int)RUGBY_SCREENS.InGameHUD] = "Prefabs/UI/screens/GameHud";
            prefabPaths[(int)RUGBY_SCREENS.HelpBar] = "Prefabs/UI/screens/HelpBar";
            prefabPaths[(int)RUGBY_SCREENS.GenericPopUp] = "Prefabs/UI/screens/GenericPopUp";
            prefabPaths[(int)RUGBY_SCREENS.loadingIcon] = "Prefabs/UI/screens/LoadingIcon";
            prefabPaths[(int)RUGBY_SCREENS.loadingSplash] = "Prefabs/UI/screens/LoadingSplash";
            prefabPaths[(int)RUGBY_SCREENS.Main] = "Prefabs/UI/screens/Main";
            prefabPaths[(int)RUGBY_SCREENS.HalfTimeMenu] = "Prefabs/UI/screens/HalfTimeMenu";
            prefabPaths[(int)RUGBY_SCREENS.SelectSides] = "Prefabs/UI/screens/SelectSides";
            prefabPaths[(int)RUGBY_SCREENS.PennaltyChoice] = "Prefabs/UI/screens/PenaltyChoice";
            prefabPaths[(int)RUGBY_SCREENS.PoolSelect] = "Prefabs/UI/screens/PoolSelect";
            prefabPaths[(int)RUGBY_SCREENS.Results] = "Prefabs/UI/screens/Results";
            prefabPaths[(int)RUGBY_SCREENS.SeasonHub] = "Prefabs/UI/screens/SeasonHub";
            prefabPaths[(int)RUGBY_SCREENS.SeasonHubEnd] = "Prefabs/UI/screens/seasonHubEnd";
            prefabPaths[(int)RUGBY_SCREENS.Settings] = "Prefabs/UI/screens/Settings";
            prefabPaths[(int)RUGBY_SCREENS.SquadManagementModeSelection] = "Prefabs/UI/screens/SquadManagementModeSelection";
            prefabPaths[(int)RUGBY_SCREENS.SquadManagement] = "Prefabs/UI/screens/SquadManagement";
            prefabPaths[(int)RUGBY_SCREENS.StandingPrefab] = "Prefabs/UI/screens/StandingsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.StaticLoadingScreen] = "Prefabs/UI/screens/static_loading_screen";
            prefabPaths[(int)RUGBY_SCREENS.PlayerStatsPrefab] = "Prefabs/UI/screens/PlayerStatsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.TeamSelector] = "Prefabs/UI/screens/TeamSelector";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_00] = "Prefabs/UI/screens/Tutorial00";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_01] = "Prefabs/UI/screens/Tutorial01";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_02] = "Prefabs/UI/screens/Tutorial02";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_03] = "Prefabs/UI/screens/Tutorial03";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_04] = "Prefabs/UI/screens/Tutorial04";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_05] = "Prefabs/UI/screens/Tutorial05";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_06] = "Prefabs/UI/screens/Tutorial06";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_07] = "Prefabs/UI/screens/Tutorial07";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_08] = "Prefabs/UI/screens/Tutorial08";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_09] = "Prefabs/UI/screens/Tutorial09";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_10] = "Prefabs/UI/screens/Tutorial10";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_11] = "Prefabs/UI/screens/Tutorial11";
            prefabPaths[(int)RUGBY_SCREENS.RugbylogoLogoSplash] = "Prefabs/UI/screens/RugbyLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.UnityLogoSplash] = "Prefabs/UI/screens/UnityLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.PublisherLogoSplash] = "Prefabs/UI/screens/PublisherLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.HBStudiosSplash] = "Prefabs/UI/screens/HBStudiosSplash";
            prefabPaths[(int)RUGBY_SCREENS.LegalSplash] = "Prefabs/UI/screens/LegalSplash";
            prefabPaths[(int)RUGBY_SCREENS.TitleSplash] = "Prefabs/UI/screens/TitleSplash";
            prefabPaths[(int)RUGBY_SCREENS.NAPublisherLogoSplash] = "Prefabs/UI/screens/NAPublisherLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.MatchResults] = "Prefabs/UI/screens/MatchResults";
            prefabPaths[(int)RUGBY_SCREENS.IntroOverlay] = "Prefabs/UI/screens/IntroOverlay";
            prefabPaths[(int)RUGBY_SCREENS.LineUp_HomeOverlay] = "Prefabs/UI/screens/LineUp_HomeOverlay";
            prefabPaths[(int)RUGBY_SCREENS.LineUp_AwayOverlay] = "Prefabs/UI/screens/LineUp_AwayOverlay";
            prefabPaths[(int)RUGBY_SCREENS.EndOfPeriod] = "Prefabs/UI/screens/EndOfPeriod";
            prefabPaths[(int)RUGBY_SCREENS.SquadsHub] = "Prefabs/UI/screens/SquadsHub";
            prefabPaths[(int)RUGBY_SCREENS.TrainingHub] = "Prefabs/UI/screens/TrainingHub";
            prefabPaths[(int)RUGBY_SCREENS.InGameTraining] = "Prefabs/UI/screens/InGameTraining";
            prefabPaths[(int)RUGBY_SCREENS.PauseStuff] = "Prefabs/UI/screens/PauseBackgroundScrim";
            prefabPaths[(int)RUGBY_SCREENS.TournamentSplash] = "Prefabs/UI/screens/TournamentSplash";
            prefabPaths[(int)RUGBY_SCREENS.Replay] = "Prefabs/UI/screens/Replay";
            prefabPaths[(int)RUGBY_SCREENS.PCControls] = "Prefabs/UI/screens/PCControls";
        }

        public void SetUpPrefabPaths()
        {
            prefabPaths[(int)RUGBY_SCREENS.Background] = "GUIPrefabs/Background/Background";
            prefabPaths[(int)RUGBY_SCREENS.WorldCupBackground] = "GUIPrefabs/WorldCupBackground/WorldCupBackground";
            prefabPaths[(int)RUGBY_SCREENS.Controls] = "GUIPrefabs/Controls/Controls";
            prefabPaths[(int)RUGBY_SCREENS.Credits] = "GUIPrefabs/credits/Credits";
            prefabPaths[(int)RUGBY_SCREENS.CustomCup] = "GUIPrefabs/CustomCup/CustomCup";
            prefabPaths[(int)RUGBY_SCREENS.FixturesAndResults] = "GUIPrefabs/FixturesAndResults/FixturesAndResultsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.FreeKickChoice] = "GUIPrefabs/PenaltyChoice/FreeKickChoice";
            prefabPaths[(int)RUGBY_SCREENS.FriendlyMatchSetUp] = "GUIPrefabs/FriendlyMatchSettingsOverview/FriendlyMatch";
            prefabPaths[(int)RUGBY_SCREENS.FriendlyMatchSettings] = "GUIPrefabs/FriendlyMatchSettingsOverview/FriendlyMatchSettings";
            prefabPaths[(int)RUGBY_SCREENS.InGameHUD] = "GUIPrefabs/InGameHUD/GameHud";
            prefabPaths[(int)RUGBY_SCREENS.HelpBar] = "GUIPrefabs/HelpBar/HelpBar";
            prefabPaths[(int)RUGBY_SCREENS.GenericPopUp] = "GUIPrefabs/GenericPopUp/GenericPopUp";
            prefabPaths[(int)RUGBY_SCREENS.loadingIcon] = "GUIPrefabs/LoadingIcon/LoadingIcon";
            prefabPaths[(int)RUGBY_SCREENS.loadingSplash] = "GUIPrefabs/SplashScreens/LoadingSplash";
            prefabPaths[(int)RUGBY_SCREENS.Main] = "GUIPrefabs/Main/Main";
            prefabPaths[(int)RUGBY_SCREENS.HalfTimeMenu] = "GUIPrefabs/PauseMenu/HalfTimeMenu";
            prefabPaths[(int)RUGBY_SCREENS.SelectSides] = "GUIPrefabs/PauseMenu/SelectSides";
            prefabPaths[(int)RUGBY_SCREENS.PennaltyChoice] = "GUIPrefabs/PenaltyChoice/PenaltyChoice";
            prefabPaths[(int)RUGBY_SCREENS.PoolSelect] = "GUIPrefabs/CustomCup/PoolSelect";
            prefabPaths[(int)RUGBY_SCREENS.Results] = "GUIPrefabs/ResultsScreen/Results";
            prefabPaths[(int)RUGBY_SCREENS.SeasonHub] = "GUIPrefabs/SeasonHub/SeasonHub";
            prefabPaths[(int)RUGBY_SCREENS.SeasonHubEnd] = "GUIPrefabs/SeasonHub/seasonHubEnd";
            prefabPaths[(int)RUGBY_SCREENS.Settings] = "GUIPrefabs/Settings/Settings";
            prefabPaths[(int)RUGBY_SCREENS.SquadManagementModeSelection] = "GUIPrefabs/SquadManagement/SquadManagementModeSelection";
            prefabPaths[(int)RUGBY_SCREENS.SquadManagement] = "GUIPrefabs/SquadManagement/SquadManagement";
            prefabPaths[(int)RUGBY_SCREENS.StandingPrefab] = "GUIPrefabs/Standings/StandingsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.StaticLoadingScreen] = "GUIPrefabs/static_loading_screen";
            prefabPaths[(int)RUGBY_SCREENS.PlayerStatsPrefab] = "GUIPrefabs/PlayerStats/PlayerStatsPrefab";
            prefabPaths[(int)RUGBY_SCREENS.TeamSelector] = "GUIPrefabs/CustomCup/TeamSelector";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_00] = "GUIPrefabs/Tutorials/Tutorial00";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_01] = "GUIPrefabs/Tutorials/Tutorial01";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_02] = "GUIPrefabs/Tutorials/Tutorial02";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_03] = "GUIPrefabs/Tutorials/Tutorial03";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_04] = "GUIPrefabs/Tutorials/Tutorial04";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_05] = "GUIPrefabs/Tutorials/Tutorial05";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_06] = "GUIPrefabs/Tutorials/Tutorial06";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_07] = "GUIPrefabs/Tutorials/Tutorial07";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_08] = "GUIPrefabs/Tutorials/Tutorial08";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_09] = "GUIPrefabs/Tutorials/Tutorial09";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_10] = "GUIPrefabs/Tutorials/Tutorial10";
            prefabPaths[(int)RUGBY_SCREENS.Tutorial_11] = "GUIPrefabs/Tutorials/Tutorial11";
            prefabPaths[(int)RUGBY_SCREENS.RugbylogoLogoSplash] = "GUIPrefabs/SplashScreens/RugbyLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.UnityLogoSplash] = "GUIPrefabs/SplashScreens/UnityLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.PublisherLogoSplash] = "GUIPrefabs/SplashScreens/PublisherLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.HBStudiosSplash] = "GUIPrefabs/SplashScreens/HBStudiosSplash";
            prefabPaths[(int)RUGBY_SCREENS.LegalSplash] = "GUIPrefabs/SplashScreens/LegalSplash";
            prefabPaths[(int)RUGBY_SCREENS.TitleSplash] = "GUIPrefabs/SplashScreens/TitleSplash";
            prefabPaths[(int)RUGBY_SCREENS.NAPublisherLogoSplash] = "GUIPrefabs/SplashScreens/NAPublisherLogoSplash";
            prefabPaths[(int)RUGBY_SCREENS.MatchResults] = "GUIPrefabs/MatchResults/MatchResults";
            prefabPaths[(int)RUGBY_SCREENS.IntroOverlay] = "GUIPrefabs/CutSceneOverlays/Intro/IntroOverlay";
            prefabPaths[(int)RUGBY_SCREENS.LineUp_HomeOverlay] = "GUIPrefabs/CutSceneOverlays/HomeLineUp/LineUp_HomeOverlay";
            prefabPaths[(int)RUGBY_SCREENS.LineUp_AwayOverlay] = "GUIPrefabs/CutSceneOverlays/AwayLineUp/LineUp_AwayOverlay";
            prefabPaths[(int)RUGBY_SCREENS.EndOfPeriod] = "GUIPrefabs/CutSceneOverlays/EndOfPeriod/EndOfPeriod";
            prefabPaths[(int)RUGBY_SCREENS.SquadsHub] = "GUIPrefabs/SquadsHub/SquadsHub";
            prefabPaths[(int)RUGBY_SCREENS.TrainingHub] = "GUIPrefabs/TrainingHub/TrainingHub";
            prefabPaths[(int)RUGBY_SCREENS.InGameTraining] = "GUIPrefabs/InGameTraining/InGameTraining";
            prefabPaths[(int)RUGBY_SCREENS.PauseStuff] = "GUIPrefabs/PauseMenu/PauseBackgroundScrim";
            prefabPaths[(int)RUGBY_SCREENS.TournamentSplash] = "GUIPrefabs/TournamentSplash/TournamentSplash";
            prefabPaths[(int)RUGBY_SCREENS.Replay] = "GUIPrefabs/Replay/Replay";
            prefabPaths[(int)RUGBY_SCREENS.PCControls] = "GUIPrefabs/Controls/PCControls";
        }

        /// <summary>
        /// Returns null for screens without a path.
        /// </summary>
        public string GetResourcePath(RUGBY_SCREENS screenID)
        {
            return prefabPaths[(int)screenID];
        }

        // Used for checking if a Panel exist in the stack currently
        public bool IsPanelInStack(RUGBY_SCREENS screenType)
        {
            int i;
            for (i = 0; i < panelStack.Count; i++)
            {
                if (panelStack[i].screenType == screenType)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsPanelBeingCancelled(RUGBY_SCREENS screenType)
        {
            return cancelledScreenList.Contains(screenType);
        }

        // Used for switching between GUI elements without destorying overlay, doesn't wait for next update loop
        IEnumerator SetFocusOnPanel(RUGBY_SCREENS screenType)
        {
            // Brings a screen already in the stack to the front without loading it. It is lifted
            // above the deepest panel, the old front panel exits, the target enters and takes
            // input focus, and its entry moves to the end of the list so it becomes the top of the
            // stack.
            Widget screen = GetPanelInStack(screenType);
            if (screen != null)
            {
                // Let's find the highest widget, in a typical flow the highest would be a pause menu, and we are changing to something that needed to be above that
                WidgetResourceDefinition HighestActivePanel = panelStack[0]; // We give a value in case we change to a background (first panel in stack, which is not supposed to change)
                // Starting at -1 means any panel with depth 0 or more replaces the panelStack[0]
                // default. The stack is not empty here, because screen came from it.
                int highestDepth = -1;
                int i = 0;
                for (i = 0; i < panelStack.Count; i++)
                {
                    if (highestDepth < panelStack[i].Widget.GetDepth())
                    {
                        HighestActivePanel = panelStack[i];
                        highestDepth = HighestActivePanel.Widget.GetDepth();
                    }
                }

                if (screen != null && screen != HighestActivePanel.Widget)
                {
                    // Example: a highest depth of 250 gives 350, so child panels at 0 and 5 become
                    // 350 and 355 and keep their order inside the screen.
                    int depth = highestDepth + DEPTH_DIFFERENCE;

                    // Since other panels have different depths we might end with trouble of changing focus without modifying depths. IE - Stading panel will overlay normal Main menu panel on top of existing Pause panel. 

                    UIPanel[] uiPanels = screen.GetComponentsInChildren<UIPanel>();

                    i = 0;
                    for (i = 0; i < uiPanels.Length; i++)
                    {
                        uiPanels[i].depth += depth; // We increase depth to 100 *, we don't have panels that can possibly be deeper than 100 based on their design
                    }
                    screen.gameObject.SetActive(true);          // At this point we need to make sure it wasn't disabled before.

                    // The exit runs to completion before the enter starts, so the two transitions
                    // don't overlap.
                    yield return StartCoroutine(HighestActivePanel.Widget.GetComponent<ViewController>().OnExit());
                    yield return StartCoroutine(screen.GetComponent<ViewController>().OnEnter(new ScreenTransitionData { newScreenID = screenType, previousScreenID = HighestActivePanel.screenType, previousScreenPanelType = HighestActivePanel.viewControllerPanelType }));    // Direct focus to new panel
                    guiControl.SetFocusOnWidget(screen);

                    // Remove then Add moves the entry to the end of the list. The break is needed
                    // because the list was just changed.
                    WidgetResourceDefinition resourceDefinitionOfFocusedWidget = null;
                    // Reorder stack back to front.
                    for (i = 0; i < panelStack.Count; i++)
                    {
                        if (panelStack[i].screenType == screenType)
                        {
                            resourceDefinitionOfFocusedWidget = panelStack[i];
                            panelStack.Remove(resourceDefinitionOfFocusedWidget);

                            panelStack.Add(resourceDefinitionOfFocusedWidget);
                            break; // Found the widget, so we don't need to keep going.
                        }
                    }
                }
            }
        }

        // Used for pushing new screens and destroying the previous ones either from here or from the specifi panel (depending on memory settings), all screens on the stack will be hidden from view
        public IEnumerator PushPanel(RUGBY_SCREENS screenType, Action<Widget> callback = null)
        {
            PanelAction newPanelAction = new PanelAction { screenID = screenType, onLoadComplete = callback };
            // This runs at once when idle. While another action is processing, the push is queued,
            // and it is dropped if a PUSH of the same screen is already waiting. Pops are not
            // deduplicated this way.
            if (!loadingPanel)
            {            
                yield return StartCoroutine(ProcessPanelQueue(newPanelAction));
            }
            else
            {
                bool alreadyinQueue = false;
                int i;
                for (i = 0; i < screenLoadingQueue.Count; i++)
                {
                    if (screenLoadingQueue[i].actionType == PanelAction.ActionType.PUSH && screenLoadingQueue[i].screenID == screenType)
                    {
                        alreadyinQueue = true;
                    }
                }
                if (!alreadyinQueue)
                {
                    screenLoadingQueue.Add(newPanelAction);                
                }
            }
        }
        /// <summary>
        /// This clears cancellations only when nothing is queued or running.
        /// ShowDelayedPopupFunction calls it every frame so a leftover cancellation of GenericPopUp
        /// can't hold the popup back forever.
        /// </summary>
        public void CheckIfCancellingEverythingForNoGoodReason()
        {
            if (screenLoadingQueue.Count == 0 && !loadingPanel)
            {            
                cancelledScreenList.Clear();
            }
        }

        // Deals with prevention of having several widgets and layout loading at the same time, going boom or creating bugs if we preventd events from that.
        public IEnumerator ProcessPanelQueue(PanelAction queuedPanelAction)
        {
            // loadingPanel stays true for the whole action. It drops to false just before the next
            // queued action starts, but nothing yields in between, so no other coroutine can slip
            // in. Actions therefore run strictly one at a time, in FIFO order, and each queued
            // action nests one more coroutine.
            loadingPanel = true;
            if (queuedPanelAction.actionType == PanelAction.ActionType.PUSH)
            {
                yield return StartCoroutine(ProcessPushAction(queuedPanelAction.screenID, queuedPanelAction.onLoadComplete));
            }
            else if (queuedPanelAction.actionType == PanelAction.ActionType.POP)
            {
                yield return StartCoroutine(ProcessPopAction(queuedPanelAction.screenID));
            }
            loadingPanel = false;
            if (screenLoadingQueue.Count > 0)
            {
                PanelAction currentAction = screenLoadingQueue[0];
                screenLoadingQueue.RemoveAt(0);
                yield return StartCoroutine(ProcessPanelQueue(currentAction));            
            }
            else
            {         
                // Cancellations last until the queue fully drains, so a cancelled screen stays
                // blocked for every push processed in this run.
                cancelledScreenList.Clear();
            }        
        }

        /// <summary>
        /// Marks the screen as cancelled, which ProcessPushAction checks after each yield, and
        /// strips queued actions of the given type for it.
        /// </summary>
        private void CancelAction(PanelAction.ActionType actionType, RUGBY_SCREENS screenType)
        {
            cancelledScreenList.Add(screenType);

            var popActionCommands = new List<int>();
            int i;
            for (i = 0; i < screenLoadingQueue.Count; i++)
            {
                if (screenLoadingQueue[i].actionType == actionType && screenLoadingQueue[i].screenID == screenType)
                {
                    popActionCommands.Add(i);
                }
            }
            // Let's remove the same type of action as we cancelled
            for (i = popActionCommands.Count - 1; i >= 0; i--)
            {
                // Indices are removed from last to first so earlier removals don't shift the rest.
                // For example, matches at 1 and 3 remove 3 first, then 1.
                screenLoadingQueue.RemoveAt(popActionCommands[i]);
            }
        }

        /// <summary>
        /// The cancellation check is repeated after every point that can yield, because a pop for
        /// this screen that arrives while it is still loading lands in cancelledScreenList. Any
        /// early exit skips the callback, which only runs once a new instance has been created.
        /// </summary>
        public IEnumerator ProcessPushAction(RUGBY_SCREENS screenID, Action<Widget> callback)
        {
            // If we requested to cancel this panel action we let's not process it.
            if (cancelledScreenList.Contains(screenID))
            {
                yield break;
            }

            // A full-screen panel already in the stack is refocused instead of duplicated, and a
            // background is ignored. Other types, such as popups, fall through and get another
            // copy.
            Widget panelInStack = GetPanelInStack(screenID);
            // Check if the screen we are requesting is in the stack, and take the appropiate behavior. Don't load duplicates in the stack, this goes for all screens except background and popup screens which can be in the stack several times.
            if (panelInStack != null)
            {
                // If the panel is full screen we let the one already in the stack receive focus.
                // If it was a Background panel we had fail status here but left it to go through the flow of trying to add to the ending of the list as if it was on new (it uses the oldBackground panel as reference as well)
                if (panelInStack.GetComponent<ViewController>().panelType == ViewController.PanelType.FULL_SCREEN_PANEL)
                {
                    yield return StartCoroutine(SetFocusOnPanel(screenID));
                    yield break;
                }
                // We don't push background panels on top of other background panels
                if (panelInStack.GetComponent<ViewController>().panelType == ViewController.PanelType.BACKGROUND)
                {
                    yield break;
                }
            }

            // Check before loading a new screen.
            if (cancelledScreenList.Contains(screenID))
            {
                yield break;
            }

            WidgetResourceDefinition newPanel = new WidgetResourceDefinition(GetResourcePath(screenID), screenID);

            WidgetResourceDefinition highestActivePanel = null;

            Widget widgetPrefab = GetWidgetFromCache(screenID);
        
            if (widgetPrefab == null)
            {
                // A value of 0 marks that this call didn't show the spinner, so it won't hide one
                // shown by someone else.
                float loadingScreenStart = 0f;
                if (StaticLoadingScreen.UseLoadingIconOnScreenTransitions() && !StaticLoadingScreen.IsAnyLoadingIconShowing())
                {
                    loadingScreenStart = Time.time;
                    StaticLoadingScreen.SetVisible(true, StaticLoadingScreen.LoadIconType.LOADING);
                }

                yield return StartCoroutine(LoadWidget(screenID));
                widgetPrefab = GetWidgetFromCache(screenID);


                // The spinner stays up at least 0.5 s. If the load took 0.2 s, the loop waits
                // about 0.3 s more.
                if (loadingScreenStart > 0f)
                {
                    // Wait for minimum spinner time
                    while (Time.time - loadingScreenStart < 0.5f)
                    {
                        yield return null;
                    }
                    StaticLoadingScreen.SetVisible(false, StaticLoadingScreen.LoadIconType.LOADING);
                }
            }

            // A prefab that did not load ends the push, so the actions queued behind it run.
            if (widgetPrefab == null)
            {
                yield break;
            }

            ViewController prefabViewController = widgetPrefab.GetComponent<ViewController>();
        
            // Captured before the new panel is inserted, and reported to OnEnter as the previous
            // screen.
            if (panelStack.Count > 0)
            {
                highestActivePanel = panelStack[panelStack.Count - 1];
            }

            // Check this here as well in case it was loaded from the cache and didn't need to load it from disk.
            if (cancelledScreenList.Contains(screenID))
            {
                yield break;
            }

            // If the screen we are loading wasn't in the stack we exit the previous focused panel so a new one can focus and get all the actions.
            // This could be problem here, if the type depends on the previous screen is a possibility
            if (prefabViewController != null && prefabViewController.panelType == ViewController.PanelType.FULL_SCREEN_PANEL && highestActivePanel != null && highestActivePanel.Widget != null)
            {
                // The previous screen only exits when both it and the new one are full screen. A
                // popup or other overlay pushed over a full screen leaves it running underneath.
                ViewController viewController = highestActivePanel.Widget.GetComponent<ViewController>();
                if (viewController != null && viewController.panelType == ViewController.PanelType.FULL_SCREEN_PANEL)
                {
                    yield return StartCoroutine(viewController.OnExit());
                }
            }

            if (root == null)
            {
                root = GameObject.Find("Anchor");
            }

            // We don't put in a safeguard in the beginning as we want the previous screen to be hidden immediately and not populate our transition areas
            if (cancelledScreenList.Contains(screenID))
            {
                yield break;
            }

            // The cache holds the loaded prefab, and the stack holds this clone under the root
            // anchor, so destroying the clone leaves the cached prefab intact.
            newPanel.Widget = NGUITools.AddChild(RootAnchor, widgetPrefab.gameObject).GetComponent<Widget>();  	// Instaciate the prefab file we want to show for the desired screenType.
            ViewController newPanelViewController = newPanel.Widget.GetComponent<ViewController>();

            // Used as storage for later information. We don't want the view controller to delete when the prefab does.
            if (newPanelViewController != null)
            {
                newPanel.viewControllerPanelType = newPanelViewController.panelType;
            }
            if (newPanelViewController != null)
            {
                // Backgrounds go to index 0 at their own depth, below everything, and do not take
                // focus.
                if (newPanelViewController.panelType == ViewController.PanelType.BACKGROUND)
                {
                    // Background will be the one on the list, furthest behind.
                    panelStack.Insert(0, newPanel);
                }
                else
                {
                    // If we are setting up a new stack, then this will be our full screen keystone, so we don't touch the original depth
                    int insertIndex = panelStack.Count;
                    if (panelStack.Count > 0 && highestActivePanel.Widget != null)                
                    {
                        // The default layer is one step above the top entry. If a full-screen
                        // panel sits below a run of live popups, the new panel is layered and
                        // inserted right above that one instead, so the popups stay last in the
                        // list.
                        int depth = highestActivePanel.Widget.GetDepth() + DEPTH_DIFFERENCE;

                        int fullPanelIndex = GetHighestFullScreenPanelIndex();
                        // Let's get the higest full panel, if we are trying to push a widget on top of a background or another non fullscreen panel, we create a keystone so they don't overlap. Popups should be also a part of that, considering they are supposed to appear on top of the current screen
                        if (fullPanelIndex != -1 && panelStack[fullPanelIndex].Widget != null)
                        {
                            depth = panelStack[fullPanelIndex].Widget.GetDepth() + DEPTH_DIFFERENCE;
                            insertIndex = fullPanelIndex + 1;
                        }
				
                        UIPanel[] uiPanels = newPanel.Widget.GetComponentsInChildren<UIPanel>();

                        // We are given hierarchy priority to the latest newly loaded panel.    
                        // The way NGUI works with depth, we need to modify the depth of all the widgets in the prefab here, we can't do it from the widget, since after the it's destroyed it will remove that check
                        for (int i = 0; i < uiPanels.Length; i++)
                        {
                            // Example: with the reference panel at depth 200, child panels at 0
                            // and 5 become 300 and 305. The localPosition shift below then raises
                            // z by 100 for each entry already in the stack, so with 3 entries z
                            // rises by 300.
                            uiPanels[i].depth += depth;
                        }

                        // Some panels are animated, and DOTween will take control over the reseting the positions of the game objects affected by it
                        // We do some special treatment to widgets not to mess with each other, moving it backwards from the camera, will prevent a huge stretch of UVs we had in the pause
                        // Panel after resuming from several panels, and other artifacts
                        newPanel.Widget.transform.localPosition -= Vector3.back * 100 * panelStack.Count;
                    }

                    // We need this for the first widget, this will be the last one in the stack and insert index at this point will be 0
                    panelStack.Insert(insertIndex, newPanel);
                    // With popups above the insert point, the last entry is still a popup, so
                    // focus stays on it rather than on the new panel.
                    guiControl.SetFocusOnWidget(panelStack[panelStack.Count - 1].Widget);
                }

                // Actions added in cache might change the flow, there might be a race condition on the menus after a new push action is done here.
                if (cancelledScreenList.Contains(screenID))
                {
                    // The instance is already in the list and may hold focus, so it is removed and
                    // destroyed before Init or OnEnter run.
                    panelStack.Remove(newPanel);
                    Destroy(newPanel.Widget.gameObject);
                    yield break;
                }
                yield return StartCoroutine(newPanel.Widget.Init());
                // When the stack was empty, OnEnter gets NULL as the previous screen, with
                // FULL_SCREEN_PANEL as its type.
                yield return StartCoroutine(newPanelViewController.OnEnter(new ScreenTransitionData { newScreenID = screenID, previousScreenID = highestActivePanel != null ? highestActivePanel.screenType : RUGBY_SCREENS.NULL, previousScreenPanelType = highestActivePanel != null ? highestActivePanel.viewControllerPanelType : ViewController.PanelType.FULL_SCREEN_PANEL}));
            }
            else
            {
                // Without a ViewController, the widget is appended with no depth change, focus,
                // Init or OnEnter.
                panelStack.Add(newPanel);
            }

            if (callback != null)
            {
                callback(newPanel.Widget);
            }
        }

        // Destroys the panels that are not cached
        public void CleanStack()
        {
            // Destroys every instance on the stack, top first, and leaves cached prefabs and the
            // pending queue as they are. Resetting loadingPanel lets the next push run at once.
            while (panelStack.Count > 0)
            {
                if (panelStack[panelStack.Count - 1].Widget != null)
                {
                    NGUITools.Destroy(panelStack[panelStack.Count - 1].Widget.gameObject);
                    panelStack.RemoveAt(panelStack.Count - 1);
                }
                else
                {
                    panelStack.RemoveAt(panelStack.Count - 1);
                }
            }
            loadingPanel = false;
        }

        // if the screen we want is in the stack we can force it to get focus again
        public Widget GetPanelInStack(RUGBY_SCREENS screenID)
        {
            // The last match is kept, so with several copies the one nearest the top is returned.
            int widgetExistsAt = -1;
            int i;
            for (i = 0; i < panelStack.Count; i++)
            {
                if (panelStack[i].screenType == screenID)
                {
                    widgetExistsAt = i;
                }
            }
            // In case another operation destroyed some panel we won't try to send focus to something that no longer exists
            if (widgetExistsAt >= 0 && widgetExistsAt < panelStack.Count)
            {
                return panelStack[widgetExistsAt].Widget;
            }
            return null;
        
        }

        // We can pop the previous screen, will lead to pop all screens if there are several and provide the previous screen in the stack the focus
        public void PopPanel(RUGBY_SCREENS screenType)
        {
            // The caller can't wait for this pop; PopPanelAsync returns the coroutine for that.
            StartCoroutine(PopPanelAsync(screenType));   
        }

        public IEnumerator PopPanelAsync(RUGBY_SCREENS screenType)
        {   
            // We pop the top current screen in the dcase we dont kwnow what to pop
            if (screenType == RUGBY_SCREENS.TOP && panelStack.Count > 0)
            {
                // TOP resolves to the screen at the end of the list. With an empty stack it stays
                // TOP.
                screenType = panelStack[panelStack.Count - 1].screenType;
            }

            if (!IsPanelInStack(screenType))
            {
                // Popping a screen that isn't in the stack yet is read as cancelling its pending
                // push. Queued pushes for it are dropped, and a push already loading stops at its
                // next check.
                CancelAction(PanelAction.ActionType.PUSH, screenType);
                yield break;
            }

            PanelAction newPanelAction = new PanelAction { screenID = screenType, actionType = PanelAction.ActionType.POP };
            if (!loadingPanel)
            {
                yield return StartCoroutine(ProcessPanelQueue(newPanelAction));
            }
            else
            {
                screenLoadingQueue.Add(newPanelAction);
            }
        }

        public IEnumerator ProcessPopAction(RUGBY_SCREENS screenID)
        {
            // Targets the last match, which is the copy nearest the top.
            int widgetToRemoveIndex = -1;
            int i;
            for (i = 0; i < panelStack.Count; i++)
            {
                if (panelStack[i].screenType == screenID)
                {
                    widgetToRemoveIndex = i;
                }
            }

            // Defaults to full screen when the widget is already gone or has no view controller,
            // and is passed on as the previous type to the screen that regains focus. Only the top
            // entry runs OnExit, and popups close without one.
            ViewController.PanelType removedPanelWidgetType =  ViewController.PanelType.FULL_SCREEN_PANEL;
            // This behavior is for popping the screen, taken into consideration we only pop the top screen to manage transitions, and not pop all screens at once
            if (widgetToRemoveIndex >= 0 && widgetToRemoveIndex == panelStack.Count - 1)
            {
                Widget widgetToRemove = panelStack[widgetToRemoveIndex].Widget;    // Found the widget index, we shall deactivate it until we badly need to delete it for memory management purposes
                if (widgetToRemove != null)
                {
                    ViewController widgetToRemovePanel = widgetToRemove.GetComponent<ViewController>();
                    removedPanelWidgetType = widgetToRemovePanel != null ? widgetToRemovePanel.panelType : removedPanelWidgetType;
                    if (widgetToRemovePanel != null && removedPanelWidgetType != ViewController.PanelType.POPUP)
                    {
                        yield return StartCoroutine(widgetToRemovePanel.OnExit());
                    }
                }
            }

            if (widgetToRemoveIndex >= 0)
            {
                if (widgetToRemoveIndex == panelStack.Count - 1)
                {
                    if (panelStack[widgetToRemoveIndex].Widget != null)
                    {
                        Destroy(panelStack[widgetToRemoveIndex].Widget.gameObject);
                        panelStack[widgetToRemoveIndex].Widget = null;
                    }
                    panelStack.RemoveAt(widgetToRemoveIndex);

                    // Only focus back to the previous panel if we are removing the topmost one we don't want to focus on any random panel depending on the index of the one we removed
                    if (panelStack.Count > 0)
                    {
                        // Focus returns to the new top whatever its type, but OnEnter with
                        // actionType POP only runs for a full-screen panel whose widget
                        // FreeHiddenWidgets has not freed.
                        WidgetResourceDefinition topPanel = panelStack[panelStack.Count - 1];
                        guiControl.SetFocusOnWidget(topPanel.Widget);

                        ViewController topPanelViewController = topPanel.Widget != null ? topPanel.Widget.GetComponent<ViewController>() : null;
                        // Only if using a full pane we would get back to the focus popping the screen, we don't want to do anything if the focused panel wasn't there to get up.
                        // Call onEnter is heavier, so we do this again if there is any vulnerability to null errors
                        if (topPanelViewController != null && topPanelViewController.panelType == ViewController.PanelType.FULL_SCREEN_PANEL)
                        {
                            ViewController viewController = topPanel.Widget.GetComponent<ViewController>();
                            if (viewController != null)
                            {
                                yield return StartCoroutine(viewController.OnEnter(new ScreenTransitionData {newScreenID = topPanel.screenType, actionType = PanelAction.ActionType.POP, previousScreenID = screenID, previousScreenPanelType = removedPanelWidgetType }));
                            }
                        }
                    }
                }
                else if (widgetToRemoveIndex < panelStack.Count)
                {
                    // Part of the behavior set by the pause, we need to keep the behind widget alive until we happen to pop that one or, if no more memory
                    if (panelStack[widgetToRemoveIndex].Widget != null)
                    {
                        // Still delete the prefab
                        Destroy(panelStack[widgetToRemoveIndex].Widget.gameObject);
                        // Removing an entry below the top destroys it with no transition and
                        // leaves focus alone.
                        panelStack[widgetToRemoveIndex].Widget = null;
                    }
                    panelStack.RemoveAt(widgetToRemoveIndex);
                }
            }
            // This is checked even when the screen wasn't found, so any pop consumes a pending
            // budget warning.
            if (manageMemory)
            {
                manageMemory = false; // She's all clear
                StartCoroutine(CheckBudgetAtEndOfFrame());
            }
        }

        // Frees the widgets in the stack that don't need to stay loaded
        public void FreeHiddenWidgets ()
        {
            // Destroys instances not marked StayLoaded but keeps their entries with a null Widget,
            // so the stack order is preserved. Code reading panelStack must expect Widget to be
            // null.
            foreach (WidgetResourceDefinition widget in panelStack)
            {
                if (widget.Widget != null && !widget.StayLoaded)
                {
                    guiControl.SafeDestroyWidget(widget.Widget);
                    widget.Widget = null;
                }
            }
            UnloadUnusedWidgetsAsset();
        }

        // We check if after doing the changes in the stack it shows an overflow of the memory
        IEnumerator CheckBudgetAtEndOfFrame ()
        {
            // Destroy is deferred until after the current update, so the size is read once the
            // popped widget is actually gone.
            yield return new WaitForEndOfFrame();
            if (budget.Budget.Size > budget.Budget.Capacity)
            {
                // We tried cleaning up failed to address a reduction of memory, shouldn't be an issue.
            }
        }

        private Widget GetWidgetFromCache(RUGBY_SCREENS screenType)
        {
            // Entries are never deduplicated, so the last match wins. Null means the screen is not
            // cached or its reference was released.
            Widget widget = null;
            for (int i = 0; i < widgetCache.Count; i++)
            {
                if (widgetCache[i].screenType == screenType)
                {
                    widget = widgetCache[i].Widget;
                }
            }
            return widget;
        }

        /// <summary>
        /// Removes only the last matching entry.
        /// </summary>
        private void RemoveWidgetFromCache(RUGBY_SCREENS screenType)
        {
            WidgetResourceDefinition resourceDefinitionToRemove = null;
            for (int i = 0; i < widgetCache.Count; i++)
            {
                if (widgetCache[i].screenType == screenType)
                {
                    resourceDefinitionToRemove = widgetCache[i];
                }
            }
		
            if (resourceDefinitionToRemove != null)
            {
                widgetCache.Remove(resourceDefinitionToRemove);
            }
        }

        /// <summary>
        /// Walks down from the top past GenericPopUp entries with a live widget and returns the
        /// first other one, or -1 if only such popups remain. It needs a non-empty stack, and a
        /// popup whose widget was freed counts as the stopping point.
        /// </summary>
        private int GetHighestFullScreenPanelIndex()
        {
            int highestFullStackPanelIndex = panelStack.Count - 1;
            WidgetResourceDefinition widgetDefinition = panelStack[highestFullStackPanelIndex];

            while (widgetDefinition.screenType == RUGBY_SCREENS.GenericPopUp && widgetDefinition.Widget != null)
            {
                highestFullStackPanelIndex--;
                if (highestFullStackPanelIndex == -1)
                {
                    return -1;
                }
                widgetDefinition = panelStack[highestFullStackPanelIndex];
            }
            return highestFullStackPanelIndex;
        }

        public void PrintWidgetCache()
        {
            for (int i = 0; i < widgetCache.Count; i++)
            { 
            }
        }

        // We keep a cache of prefabs without loading the gameObject onto the the rootAnchor, and memory manage them between the transitions.
        public void ReleaseCache()
        {
            // Drops references only. Unlike ClearWidgetCache it does not ask for an unload, so the
            // memory is reclaimed on the next unload pass.
            for (int i = 0; i < widgetCache.Count; i++)
            {
                if (widgetCache[i].Widget != null)
                {
                    widgetCache[i].Widget = null;
                }
            }
            widgetCache.Clear();
        }

        public int GetCacheSize ()
        {
            return widgetCache.Count;
        }

        // We clear the Widgets that are stored in the cache due to memory constraints or any other condition that forces us to detroy widgets that are potentially in use.
        public void ClearWidgetCache()
        {
            // Dropping every reference first lets the unload that follows free the prefabs, unless
            // something else still refers to them.
            for (int i = 0; i < widgetCache.Count; i++)
            {
                widgetCache[i].Widget = null;
            }
            widgetCache.Clear();
            UnloadUnusedWidgetsAsset();
        }

        // Generates the instance from the resources folder, and the ResourcePath of certain widget, we have a dictionary defined in SetUpPrefabPaths
        public IEnumerator LoadWidget(RUGBY_SCREENS screenType)
        {
            // Loads through LoadAsync, so it also waits behind any running unload. The result goes
            // into the cache, not the stack, and callers read it back with GetWidgetFromCache.
            WidgetResourceDefinition newPanel = new WidgetResourceDefinition();
            newPanel.screenType = screenType;
            newPanel.ResourcePath = GetResourcePath(screenType);
            AsyncWidgetResource widgetRequest = LoadAsync(newPanel.ResourcePath, typeof(Widget));
            while (!widgetRequest.isDone)
            {
                yield return null;
            }
            // The as cast gives null when nothing was loaded or the asset isn't a Widget.
            newPanel.Widget = widgetRequest.asset as Widget;
            // isDone has already been read as true, so after Cleanup the handle still reports done
            // and started. Update can then drop it from the queue instead of starting it again.
            widgetRequest.Cleanup();
            widgetCache.Add(newPanel);
        }

        // We can manually add a widget to the cache if we need it
        public void AddWidgetPrefab (RUGBY_SCREENS screenType,GameObject prefab)
        {
            // A null prefab or one without a Widget component is ignored. An entry already cached
            // for this screen is not replaced, but the new one wins lookups because it comes
            // later.
            if (prefab == null)
            {
                return;
            }
            WidgetResourceDefinition newPanel = new WidgetResourceDefinition();
            newPanel.Widget = prefab.GetComponent<Widget>();
            if (newPanel.Widget == null)
            {
				return;
            }
            newPanel.screenType = screenType;
            newPanel.ResourcePath = GetResourcePath(screenType);
            widgetCache.Add(newPanel);
		
        }

        // The black background of generic pop up looks  bad when panel transfers, this serves to add a delay until all screens are unloaded/loaded from the stack
        public static void ShowDelayedPopup(List<CallOutButtonData> buttondata, GenericPopUpViewController.ButtonAlignment alignment, string message, bool hasCloseWindowAction = true, Action callback = null)
        {
            // Without an instance the popup is dropped.
            if (instance != null)
            {
                instance.StartCoroutine(instance.ShowDelayedPopupFunction(buttondata, alignment, message, hasCloseWindowAction, callback));
            }
        }

        private IEnumerator ShowDelayedPopupFunction(List<CallOutButtonData> buttondata, GenericPopUpViewController.ButtonAlignment alignment, string message, bool hasCloseWindowAction, Action callback)
        {
            // WaitingForPopup reports true for the whole wait.
            waitingToShowPopup = true;
            // Waits while a GenericPopUp is being cancelled, an action is processing, or a loading
            // screen is up. The idle check each frame clears stale cancellations so the wait can
            // end.
            while (IsPanelBeingCancelled(RUGBY_SCREENS.GenericPopUp) || LoadingPanel || (StaticLoadingScreen.Exists() && StaticLoadingScreen.IsLoadingScreenActive()))
            {
                yield return null;
                CheckIfCancellingEverythingForNoGoodReason();
            }
            GenericPopUpViewController.ShowNewPopUp(buttondata, alignment, message, callback, hasCloseWindowAction);
            waitingToShowPopup = false;
        }
	
        public bool WaitingForPopup { get { return waitingToShowPopup; } }

        /// <summary>
        /// Wraps a Resources.LoadAsync request so it can be created now and started later. isDone
        /// caches the result so it survives Cleanup.
        /// </summary>
        public class AsyncWidgetResource
        {
            private bool internalIsDone = false;
            private ResourceRequest internalRequest = null;
            private string internalPath;
            private Type internalType;


            /// <summary>
            /// A supplied request counts as already started.
            /// </summary>
            public AsyncWidgetResource(ResourceRequest request)
            {
                internalRequest = request;
                internalIsDone = false;
            }

            public AsyncWidgetResource(string path, Type typeId)
            {
                internalRequest = null;
                internalIsDone = false;
                internalPath = path;
                internalType = typeId;
            }

            private AsyncWidgetResource()
            {
                internalRequest = null;
                internalIsDone = false;
            }

            public void Cleanup()
            {
                internalRequest = null;
            }
            /// <summary>
            /// Calling this again issues a new request and discards the old one.
            /// </summary>
            public void Start()
            { 
                internalRequest = Resources.LoadAsync(internalPath, internalType);
                internalIsDone = false;
            }
            /// <summary>
            /// Returns null until the load is done, and again after Cleanup.
            /// </summary>
            public Object asset
            {
                get
                {
                    if (isDone && internalRequest != null)
                    {
                        return internalRequest.asset;
                    }
                    return null;
                }
            }

            public bool isDone
            {
                get
                {
                    if (internalRequest != null)
                    {
                        internalIsDone = internalRequest.isDone;
                    }
                    return internalIsDone;
                }
            }

            public bool isStarted
            {
                get
                {
                    // This stays true after Cleanup only if isDone was read as true before it.
                    // Otherwise a cleaned-up handle reads as not started.
                    if (internalIsDone || (internalRequest != null))
                        return true;
                    return false;
                }
            }

        }
    }
}
