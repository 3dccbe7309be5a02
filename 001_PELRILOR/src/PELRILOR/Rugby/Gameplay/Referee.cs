/*
 * Runs a rugby match as a state machine. A chain of coroutines started from Awake loads the
 * gameplay prefabs, teams, stadium, pitch, weather and ad boards, then hooks RefereeUpdate and
 * RefereeLateUpdate into the frame update manager. Each frame, RefereeUpdate advances the match
 * clock and calls the handler for the current GameState. Kicks, touchdowns, bounces, scrum and
 * maul endings and period breaks arrive through the listeners added in RegisterEventHandlers.
 * Every state change goes through the State setter, which lets the per-state object veto it and
 * runs OnChangeState for exit and entry work. Restarts that may follow an injury or suspension
 * wait in the single FinalizeInjuryProcessing callback until injury processing has played out.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRILOR.Rugby.AdBoards;
using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using PELRILOR.SystemEvents;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace PELRILOR.Rugby.Gameplay
{
    // This script lives on an empty game object and manages the match timer and quarters
    public class Referee : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Seconds that ProcessInjuries waits before CheckInjuriesAndCards when either team has an
        /// injured player. When the only reason for processing is a suspension, the wait is zero.
        /// </summary>
        private const float StandardInjuryProcessingDelay = 0.6f;
        private const float RefreshTimer = 0.5f;
        public const float YELLOW_CARD_SUSPENSION_TIME = 10.0f;
        /// <summary>
        /// Points added to the scoring side's total by DropGoalDetected.
        /// </summary>
        public const int DROP_GOAL_VALUE = 3;
        /// <summary>
        /// Points added to the scorer's side by ScoreTry before the PostTry state begins.
        /// </summary>
        public const int TRY_VALUE = 5;
        public const int CONVERSION_VALUE = 2;
        /// <summary>
        /// Starting value of lineoutFrameDelay. ResetLineoutDelay restores it each time the Lineout
        /// state is entered.
        /// </summary>
        protected const int ONE_FRAME = 1;
        /// <summary>
        /// Value of lineoutFrameDelay at which LineoutSetupUpdate runs the full lineout setup. Once
        /// the countdown falls below it, LineoutUpdate stops calling the setup steps.
        /// </summary>
        private const int delayFrames = -2;
        #endregion
        #region Variables

        [SerializeField] public Team HomeTeam;

        [SerializeField] public Team AwayTeam;

        [SerializeField] public Ball Ball;

        public StadiumData Stadium;
        /// <summary>
        /// A static point far off the pitch. Being a mutable static field, it is shared by every
        /// Referee instance and any caller can change it.
        /// </summary>
        public static Vector3 HiddenPlayerPosition = new Vector3(1000.0f, 0, 1000.0f);
        /// <summary>
        /// Number of sudden death periods begun. ResumeFromFulltime, ResumeFromSecondExtraTime and
        /// OnSuddenDeath raise it and copy it into the match clock. Any value above zero sends
        /// IsGameOver to the score check and makes a try, drop goal or conversion reset end the
        /// half.
        /// </summary>
        public int SuddenDeathCount;
        [SerializeField] public float SubstitutionRefereeMessageDisplaytime = 4.0f;

        /// <summary>
        /// Backing field for State. Only the State setter writes it, and only after OnChangeState
        /// has returned, so during that call State still reports the old phase.
        /// </summary>
        private GameState gameState = GameState.Init;
        protected InGameMenuManager gameMenuManager;
        /// <summary>
        /// Real time since start-up, recorded when InitAnchors begins loading. Being static, it
        /// keeps its value after this referee is destroyed.
        /// </summary>
        public static float InitialLoadTime = 0;
        /// <summary>
        /// Set by the quit methods so that a second quit request is ignored. Init resets it to
        /// false, which lets the quit methods act again.
        /// </summary>
        protected bool isQuittingGame;

        /// <summary>
        /// Frame countdown for lineout setup. Trace: 1 on entry, 0 on the next frame (teleport),
        /// then -1 is bumped straight to -2 in LineoutUpdate (full setup), then -3, after which
        /// nothing more runs.
        /// </summary>
        protected int lineoutFrameDelay = ONE_FRAME;
        private bool updateUserProfileAtEndOfGame;
        protected MatchClock matchClock;
        /// <summary>
        /// When true, RefereeUpdate does not advance the match clock. Entering Scrum or Lineout
        /// sets it; entering OpenPlay or receiving a BallInPlay event clears it.
        /// </summary>
        protected bool pauseMatchClock;
        private Vector3 nextActionPosition;
        private float ballReleaseTimer;

        /// <summary>
        /// Backing field for PossessionTeam. Every assignment in this class goes through the
        /// property so that OnChangeOfPossession runs; the field is read directly in several
        /// places.
        /// </summary>
        protected Team possessionTeam;
        /// <summary>
        /// Ball position captured when possession last changed hands. It can also be overwritten
        /// through PossessionPosition.
        /// </summary>
        private Vector3 possessionPosition;
        /// <summary>
        /// The team that held possession when InitFirstPlay ran. The resume methods give the
        /// restart to it or to its OtherTeam, depending on the period.
        /// </summary>
        protected Team openingKickoffTeam;
        private static float numFrames = 0;
        private static float elapsedFrameTime = 0;
        /// <summary>
        /// Seconds left for the quick lineout taker to throw. It is reloaded from tunables each
        /// time DetermineQuickLineOutEligibility finds the lineout eligible, and QuickLineoutUpdate
        /// counts it down.
        /// </summary>
        private float quickLineoutTimeLimit = 5.0f;
        /// <summary>
        /// Cleared on entering FreeKick. Set again on a change of possession during open play, or
        /// on entering Ruck, Maul, Kickoff, DropOut, PendingLineout or Penalty, or Scrum from any
        /// state other than FreeKick.
        /// </summary>
        private bool allowDropGoals = true;
        /// <summary>
        /// Makes the quick lineout button prompt appear only once. It is reset to false each time
        /// PendingLineout is entered.
        /// </summary>
        private bool showQuickLineoutPrompt;

        /// <summary>
        /// Seconds before ScrumInfringement starts firing its stoppage event. It is loaded from
        /// tunables on entering that state.
        /// </summary>
        private float scrumDelay;

        // Pre-match variable states
        private int preHomeScore = -1;
        private int preAwayScore = -1;

        /// <summary>
        /// Set when a player on a human-controlled team suffers a permanent injury. While set,
        /// InfringementUpdate does not start the scrum. Entering OpenPlay clears it, and so does a
        /// pause that asks for the squad menu.
        /// </summary>
        private bool pendingSubstitution;

        /// <summary>
        /// Drives the conversion and kick-at-goal sequences. It is created near the end of Init, so
        /// ConversionKickState and any entry to or exit from those kick states need Init to have
        /// reached that point.
        /// </summary>
        protected PlaceKicks placeKicks;

        private bool offsideMarkersEnabled = true;
        private bool playerInfoBarsEnabled = true;
        private bool playerNameTagsEnabled = true;
        private bool injuriesEnabled = true;
        private bool knockOnsEnabled = true;
        private bool offsideesEnabled = true;
        private bool fatigueEnabled = true;
        private bool forwardPassingEnabled = true;

        /// <summary>
        /// Seconds counted down in PostTryUpdate before the transition towards the conversion. It
        /// is loaded from tunables on entering PostTry.
        /// </summary>
        private float postTryDelay;
        /// <summary>
        /// Set to one second on entering PreGame. PreGameUpdate counts it down only while
        /// triggerPreGame is true.
        /// </summary>
        private float preGameDelay;
        /// <summary>
        /// Set once the match is ready to start, either directly in InitTransitionToGame or after
        /// the tutorial closes. It is cleared as soon as PreGameUpdate has fired the pre-game
        /// camera pan.
        /// </summary>
        private bool triggerPreGame;

        /// <summary>
        /// Becomes true only inside the post-try transition callback. PostTryUpdate uses it to tell
        /// whether that transition has reached its hidden point yet.
        /// </summary>
        private bool waitForTransition;
        /// <summary>
        /// Seconds left before an untaken quick penalty falls back to a normal Penalty. It is
        /// loaded from rules tunables on entering QuickPenalty.
        /// </summary>
        private float quickPenaltyFailSafeTimer;

        /// <summary>
        /// Loaded asynchronously in InitStadiumAndPitch and released in OnDestroy.
        /// </summary>
        protected Material pitchMaterial;
        #region Anchor Variables

        protected Object formationIndicatorPrefab;
        protected Object lineoutIndicatorPrefab;
        protected Object playerIndicatorPrefab;
        protected Object formationLocationPrefab;
        protected Object directionalPassPrefab;
        protected Object directionIndicatorPrefab;
        protected Object backendAnchorPrefab;
        protected Object kickMeterAnchorPrefab;
        /// <summary>
        /// Instances created from the two anchor prefabs in InitAnchors and destroyed in OnDestroy.
        /// </summary>
        private GameObject backendAnchor;
        private GameObject kickMeterAnchor;
        protected RuntimeAnimatorController animatorControllerPrefab;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The one pending restart action, run after injury processing or at once when nobody is
        /// hurt or suspended. Only one action is held: assigning it again before it runs replaces
        /// the earlier one. It is set to null after each run.
        /// </summary>
        public FinishProcessInjuries FinalizeInjuryProcessing;
        /// <summary>
        /// Remaining wait in the ProcessInjuries state. OnChangeState sets it to
        /// StandardInjuryProcessingDelay or 0; UpdateProcessInjuries decrements it and checks
        /// injuries and cards when it drops below zero.
        /// </summary>
        private float injuryProcessingDelay;

        /// <summary>
        /// Null when no object named InGameMenus existed during Init. PresentationFinished and
        /// PauseMatch call through it.
        /// </summary>
        public InGameMenuManager GameMenuManager
        {
            get { return gameMenuManager; }
        }

        /// <summary>
        /// Null until Init creates it partway through loading, and null again after OnDestroy.
        /// </summary>
        public MatchClock MatchClock
        {
            get { return matchClock; }
        }

        /// <summary>
        /// Current match phase. The setter is protected, so only this class and its subclasses
        /// drive transitions.
        /// </summary>
        public GameState State
        {
            get { return gameState; }

            protected set
            {
                // Assigning the current value does nothing: no callback, no event, and TimeInState
                // is not reset.
                if (gameState != value)
                {
                    // activeGameState is the handler for the state being left, and it can refuse
                    // the move; a refused change is dropped silently. Before InitGameStates fills
                    // the table the handler is null, so any change is accepted.
                    if (activeGameState == null || activeGameState.IsStateChangeValid(value))
                    {
                        // OnChangeState runs and GameStateChange fires before the new value is
                        // stored, so both still see the old state through State. A state set
                        // inside OnChangeState is applied first and then overwritten when this
                        // setter finishes.
                        OnChangeState(gameState, value);
                        GameEventManager.Instance.FireEvent<GameStateChange>(new GameStateChange{CurrentState = gameState, NewState = value});
                        gameState = value;
                    }
                }
            }
        }

        /// <summary>
        /// Forwarded from placeKicks. During Conversion and PenaltyKickForGoal, RefereeUpdate
        /// passes it to the match clock instead of State.
        /// </summary>
        public ConversionState ConversionKickState
        {
            get
            {
                return placeKicks.ConversionState;
            }
        }

        /// <summary>
        /// Becomes true only when the tutorial completes during this match.
        /// </summary>
        public bool UpdateUserProfileAtEndOfGame
        {
            get
            {
                return updateUserProfileAtEndOfGame;
            }
        }

        /// <summary>
        /// Flattened ball position (y = 0) at the last kick. Init sets it to Vector3.down, a point
        /// below ground that no kick produces.
        /// </summary>
        public Vector3 BallKickedPosition { get; set; }

        /// <summary>
        /// Seconds spent in the current state. It is zeroed at the end of every OnChangeState call
        /// and grows by the frame delta in RefereeUpdate.
        /// </summary>
        public float TimeInState { get; set; }

        /// <summary>
        /// Zeroed whenever Scrum, Ruck or Maul is left; otherwise it grows by the frame delta each
        /// RefereeUpdate.
        /// </summary>
        public float TimeSinceLastFormation { get; set; }

        /// <summary>
        /// Spot for the next restart. It is zero on Kickoff, DropOutPosition on DropOut, the
        /// infringement spot for a kick at goal, and the computed place-kick spot after a try.
        /// </summary>
        public Vector3 NextActionPosition
        {
            get { return nextActionPosition; }
            set { nextActionPosition = value; }
        }

        /// <summary>
        /// Set by each restart: zero for a kickoff, the out-of-bounds spot for a lineout, the scrum
        /// or ruck position, the drop-out position, or the infringement spot for penalties.
        /// </summary>
        public Vector3 GainLinePosition { get; set; }

        /// <summary>
        /// Created in Init. RefereeUpdate hands it the per-frame ruck, scrum and maul work.
        /// </summary>
        public FormationReferee FormationReferee { get; set; }

        /// <summary>
        /// When true and the lineout throw has been caught by the front pod, LineoutUpdate turns
        /// the lineout into a maul led by the catcher.
        /// </summary>
        public bool TriggerMaul { get; set; }

        // Infringement Management
        public RulesManager RulesManager { get; protected set; }

        // Practice Variables
        public bool TakeQuickPenaltyImmidiately { get; private set; }

        /// <summary>
        /// Set by OnBallTouchedDown before ResetTo22DropOut. For a player whose TargetGoalDirection
        /// is 1, it is (0, 0, -28).
        /// </summary>
        public Vector3 DropOutPosition { get; set; }

        /// <summary>
        /// True after a kickoff or drop-out kick; false after any other kick.
        /// </summary>
        public bool BallKickedFromStoppage { get; set; }

        /// <summary>
        /// Set whenever the Penalty state is left, whatever state comes next.
        /// </summary>
        public bool BallKickedFromPenalty { get; set; }

        /// <summary>
        /// Set by ResetToPunt when a free kick is taken as a punt from beyond 28 on z towards the
        /// kicking team's own end, as traced there.
        /// </summary>
        public bool BallKickedFromFreeKick { get; set; }

        public Kicking.KickType LastKickType { get; set; }

        /// <summary>
        /// Who currently has the ball. The setter records where the ball was when possession
        /// changed.
        /// </summary>
        public Team PossessionTeam
        {
            get { return possessionTeam; }
            set
            {
                // Assigning the same team does nothing, so OnChangeOfPossession only runs on a
                // real change of team, including a change to null.
                if (possessionTeam != value)
                {
                    possessionTeam = value;
                    // ReferenceEquals avoids Unity's overloaded null test. OnDestroy clears Ball
                    // before it clears PossessionTeam, so this line is reached with no ball.
                    if (!ReferenceEquals(Ball, null))
                    {
                        possessionPosition = Ball.Position;
                    }
                    OnChangeOfPossession();
                }
            }
        }

        public Vector3 PossessionPosition
        {
            get { return possessionPosition; }

            set { possessionPosition = value; }
        }

        public int HomeTeamScore { get; set; }

        public int AwayTeamScore { get; set; }

        /// <summary>
        /// Absolute margin between the two scores; for example, 10 and 17 give 7 whichever side
        /// leads.
        /// </summary>
        public int ScoreDifferential
        {
            get { return Mathf.Abs(HomeTeamScore - AwayTeamScore); }
        }

        /// <summary>
        /// Written by DetermineQuickLineOutEligibility and cleared by SetupQuickLineout.
        /// </summary>
        public bool EligibleForQuickLineout { get; private set; }

        /// <summary>
        /// The spot where a quick throw is taken. LineoutUpdate sets it to Vector3.down once a
        /// lineout turns into a maul.
        /// </summary>
        public Vector3 QuickLineoutPosition { get; private set; }

        /// <summary>
        /// ScoreTry sets this for diving tries. PostTryUpdate does nothing while it stays true, so
        /// something outside these methods must clear it through the public setter.
        /// </summary>
        public bool WaitForTryCelebration { get; set; }

        public Team LineoutTeam { get; set; }

        /// <summary>
        /// Set on entering EndOfHalf, or on entering a break state when the clock has signalled the
        /// half; cleared on entering Kickoff.
        /// </summary>
        public bool IsEndOfHalf { get; private set; }

        public bool AllowDropGoals
        {
            get { return allowDropGoals; }
        }

        /// <summary>
        /// Looks up the handler for the current State. The indexing relies on GameState values
        /// running from 0 to Count - 1.
        /// </summary>
        private BaseGameState activeGameState
        {
            get { return gameStates[(int) State]; }
        }

        #endregion

        #region Game states

        /// <summary>
        /// Shared handler used for every state that has no special transition rules.
        /// </summary>
        private BaseGameState defaultState = new BaseGameState();
        /// <summary>
        /// One slot per GameState, sized by the Count member. Slots stay null until InitGameStates
        /// fills them.
        /// </summary>
        private BaseGameState[] gameStates = new BaseGameState[(int) GameState.Count];

        /// <summary>
        /// The Conditional attribute removes every call to this method, including evaluation of its
        /// argument, from builds that do not define DEBUGBUILD.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string message)
        {
        }

        /// <summary>
        /// True only when a player holds the ball and that player is being tackled; a loose ball
        /// gives false.
        /// </summary>
        public bool IsTackleOccuring()
        {
            if ((Ball.HoldingPlayer != null) &&
                (Ball.HoldingPlayer.TackleLogic.IsBeingTackled))
            {
                return true;
            }

            return false;
        }

        public Object FormationIndicatorPrefab
        {
            get { return formationIndicatorPrefab; }

            set { formationIndicatorPrefab = value; }
        }

        public Object LineoutIndicatorPrefab
        {
            get { return lineoutIndicatorPrefab; }

            set { lineoutIndicatorPrefab = value; }
        }

        public Object PlayerIndicatorPrefab
        {
            get { return playerIndicatorPrefab; }

            set { playerIndicatorPrefab = value; }
        }

        public Object FormationLocationPrefab
        {
            get { return formationLocationPrefab; }

            set { formationLocationPrefab = value; }
        }

        public Object DirectionalPassPrefab
        {
            get { return directionalPassPrefab; }

            set { directionalPassPrefab = value; }
        }

        public Object DirectionIndicatorPrefab
        {
            get { return directionIndicatorPrefab; }

            set { directionIndicatorPrefab = value; }
        }

        /// <summary>
        /// InitAnchors polls this property and KickMeterAnchorPrefab after the prefab scene has
        /// loaded. It creates the anchors only when both are set and a UI camera exists.
        /// </summary>
        public Object BackendAnchorPrefab
        {
            get { return backendAnchorPrefab; }

            set { backendAnchorPrefab = value; }
        }

        public Object KickMeterAnchorPrefab
        {
            get { return kickMeterAnchorPrefab; }

            set { kickMeterAnchorPrefab = value; }
        }

        public RuntimeAnimatorController AnimatorController
        {
            get { return animatorControllerPrefab; }

            set { animatorControllerPrefab = value; }
        }

        #endregion

        #region Monobehaviours

        /// <summary>
        /// InitAnchors yields before doing anything, so Start runs before any loading begins.
        /// </summary>
        private void Awake()
        {
            StartCoroutine(InitAnchors());
        }

        /// <summary>
        /// Fills the state table. Most states share defaultState; the break states and EndOfHalf
        /// get their own handler objects. A GameState left out here keeps a null slot and then
        /// accepts any transition away from it.
        /// </summary>
        private void InitGameStates()
        {
            gameStates[(int) GameState.None] = defaultState;
            gameStates[(int) GameState.Init] = defaultState;
            gameStates[(int) GameState.Kickoff] = defaultState;
            gameStates[(int) GameState.OpenPlay] = defaultState;
            gameStates[(int) GameState.PendingLineout] = defaultState;
            gameStates[(int) GameState.Lineout] = defaultState;
            gameStates[(int) GameState.QuickLineout] = defaultState;
            gameStates[(int) GameState.PostTry] = defaultState;
            gameStates[(int) GameState.PostDropGoal] = defaultState;
            gameStates[(int) GameState.Conversion] = defaultState;
            gameStates[(int) GameState.Scrum] = defaultState;
            gameStates[(int) GameState.Ruck] = defaultState;
            gameStates[(int) GameState.DropOut] = defaultState;
            gameStates[(int) GameState.Maul] = defaultState;
            gameStates[(int) GameState.Halftime] = new HalftimeState();
            gameStates[(int) GameState.Fulltime] = new FulltimeState();
            gameStates[(int) GameState.ExtraTime1] = new ExtraTime1State();
            gameStates[(int) GameState.ExtraTime2] = new ExtraTime2State();
            gameStates[(int) GameState.SuddenDeath] = new SuddenDeathState();
            gameStates[(int) GameState.Penalty] = defaultState;
            gameStates[(int) GameState.FreeKick] = defaultState;
            gameStates[(int) GameState.QuickPenalty] = defaultState;
            gameStates[(int) GameState.PenaltyRun] = defaultState;
            gameStates[(int) GameState.PenaltyPunt] = defaultState;
            gameStates[(int) GameState.PenaltyKickForGoal] = defaultState;
            gameStates[(int) GameState.ScrumInfringement] = defaultState;
            gameStates[(int) GameState.EndOfHalf] = new EndOfHalfState();
            gameStates[(int) GameState.PreGame] = defaultState;
            gameStates[(int) GameState.PendingDropout] = defaultState;
            gameStates[(int) GameState.ProcessInjuries] = defaultState;
            gameStates[(int) GameState.DoneProcessingInjuries] = defaultState;
        }

        /// <summary>
        /// First loading stage. It waits a frame, loads one additive prefab scene, creates the UI
        /// anchors, and then starts Init from inside a screen-fade transition.
        /// </summary>
        private IEnumerator InitAnchors()
        {
            yield return null;

            InitialLoadTime = Time.realtimeSinceStartup;

            AsyncOperation animatorControllerAsync;
            // Picks one of three prefab scenes: the minimal one when the widget cache is
            // unsupported, the low one when animations are simplified or animated assets are off,
            // and the full one otherwise.
            if (!WidgetCache.IsSupported())
            {
                animatorControllerAsync = Application.LoadLevelAdditiveAsync("GameplayPrefabsMinimal");
            }
            else if (GraphicsSettings.UseSimpleAnimations() || !WidgetOverlayStack.UseAnimatedAssets())
            {
                animatorControllerAsync = Application.LoadLevelAdditiveAsync("GameplayPrefabsLow");
            }
            else
            {
                animatorControllerAsync = Application.LoadLevelAdditiveAsync("GameplayPrefabs");
            }

            // The additive load keeps the objects already in the scene. The loop yields frame by
            // frame until the load completes.
            while (!animatorControllerAsync.isDone)
            {
                yield return null;
            }

            // We need at least one frame for the prefabs to load.
            for (int i = 0; i < 10; i++)
            {
                // Stops waiting as soon as both anchor prefabs are set, after at most ten frames.
                // If they never arrive, no anchors are created but Init still starts.
                if (BackendAnchorPrefab != null && KickMeterAnchorPrefab != null) break;
                yield return null;
            }

            // The kick meter anchor is parented under the camera's child named Anchor. If that
            // child is missing, FindChild returns null and the anchor is left at the root of the
            // scene.
            Camera cam = Util.FindUICamera();
            if (cam != null && BackendAnchorPrefab != null && KickMeterAnchorPrefab != null)
            {
                backendAnchor = Instantiate(BackendAnchorPrefab) as GameObject;
                kickMeterAnchor = Instantiate(KickMeterAnchorPrefab) as GameObject;

                if (backendAnchor != null)
                {
                    backendAnchor.transform.parent = cam.transform;
                }

                if (kickMeterAnchor != null)
                {
                    Transform anchor = cam.transform.FindChild("Anchor");
                    kickMeterAnchor.transform.parent = anchor;
                }
            }

            // Init does not start directly here; it starts from the callback of the screen-fade
            // transition.
            GameplayTransitionManager.StartTransition<ScreenFadeTransition>(() => { StartCoroutine(Init()); });
        }

        /// <summary>
        /// Called when InitTransitionToGame finishes, on either of its paths.
        /// </summary>
        protected void HideLoadingScreen()
        {
            StaticLoadingScreen.ClearAllLoadingIcons();
        }

        private void ShowLoadingScreen()
        {
            StaticLoadingScreen.SetVisible(true);
        }

        /// <summary>
        /// Start runs before Init has loaded anything, so the HUD receives whatever scores are set
        /// at that moment.
        /// </summary>
        private void Start()
        {
            // The practice subclass skips the initial score broadcast.
            if (!(this is PracticeReferee))
            {
                // Initialize hud score based on team score
                GameEventManager.Instance.FireEvent<ScoreChange>(new ScoreChange { HomeScore = HomeTeamScore, AwayScore = AwayTeamScore });
            }
            // Clear team momentum
            if (TeamMomentumManager.GetInstance() != null)
            {
                TeamMomentumManager.GetInstance().ResetTeamsMomentum();
            }
        }

        /// <summary>
        /// Loads the match over many frames. Rules and the state table are set up before any event
        /// handler is registered. Teams are built before team tunables and controllers, and players
        /// are activated only after the stadium and transition scene have loaded. Per-frame updates
        /// are added last, so RefereeUpdate never runs against a half-built match. The GC.Collect
        /// calls come between the heavy steps.
        /// </summary>
        protected virtual IEnumerator Init()
        {
            if (TunablesManager.Exists())
            {
                yield return (StartCoroutine(TunablesManager.GetInstance().Init()));
            }

            GameManager gameManager = GameManager.GetInstance();

            GameObject obj;
            // gameMenuManager stays null when no InGameMenus object exists.
            obj = GameObject.Find("InGameMenus");
            if (obj != null)
            {
                gameMenuManager = obj.GetComponent<InGameMenuManager>();
            }

            // The HUD panel is pushed only when nothing tagged GameHud is already in the scene,
            // and Init waits for the push to finish.
            if (GameObject.FindGameObjectWithTag("GameHud") == null)
            {
                // Bring up game hud.  Game HUD is not on the stack by default, because we
                // don't want to be loading its assets when not in game.
                yield return StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.GameHud));
            }

            // Lets the quit methods act again in this instance.
            isQuittingGame = false;
            GC.Collect();

            GameSettings gamesettings = gameManager.GetGameSettings();

            // The state table must exist before InitFirstPlay sets the first state. RulesManager
            // must exist before RegisterEventHandlers, because several handlers read it as soon as
            // they fire.
            InitGameStates();
            InitMatchRules();

            yield return null; yield return null;

            GC.Collect();

            RegisterEventHandlers();

            yield return StartCoroutine(InitTeamInformation());

            yield return null; yield return null;
            GC.Collect();

            if (TunablesManager.Exists())
            {
                yield return StartCoroutine(TunablesManager.GetInstance().InitTeamSpecificTunables(HomeTeam, AwayTeam));
            }

            // Controller setup needs both teams, so it runs only after InitTeamInformation and the
            // team-specific tunables.
            RugbyGame.GetInstance().ControllerManager.Init(HomeTeam, AwayTeam);

            FormationReferee = new FormationReferee();

            yield return StartCoroutine(InitStadiumAndPitch());

            yield return null; yield return null;
            GC.Collect();

            AsyncOperation loadTransition = Application.LoadLevelAdditiveAsync("Transition04");
            while (!loadTransition.isDone)
            {
                yield return null;
            }

            AwayTeam.ActivatePlayers();
            HomeTeam.ActivatePlayers();

            yield return StartCoroutine(Ball.Init());

            // The spiral camera pass runs only when the player LOD range holds more than one
            // level.
            if (Player.GetFirstLOD() - Player.GetLastLOD() != 0)
            {
                yield return StartCoroutine(ViewAllLods());
            }

            GameObject transitionBars = GameObject.Find("TransitionBars");
            GameObject transitionCamera = GameObject.Find("TransitionSceneCamera");

            // The transition bars and camera are handed to the transition manager, and the bars
            // are hidden. Nothing is handed over when the bars are missing; the camera may be
            // null.
            if (transitionBars != null && GameplayTransitionManager.Exists())
            {
                GameplayTransitionManager.GetInstance().TransitionEffectObject = transitionBars;
                GameplayTransitionManager.GetInstance().TransitionEffectCamera = transitionCamera;

                transitionBars.SetActive(false);
            }

            // The practice referee always gives the ball to the home team. Otherwise possession is
            // a 50% random draw, and a separate 50% draw decides whether the teams swap ends, both
            // in play and on the HUD.
            if (this is PracticeReferee)
            {
                PossessionTeam = HomeTeam;
            }
            else
            {
                PossessionTeam = UnityEngine.Random.value < 0.5f
                    ? HomeTeam
                    : AwayTeam;

                if (UnityEngine.Random.value < 0.5f)
                {
                    SwitchTeamSides();
                    GameHudViewController.GetInstance().SwitchTeamSides();
                }
            }

            // Below ground, so it can be told apart from any real kick position, which
            // OnBallKicked stores at y = 0.
            BallKickedPosition = Vector3.down;

            if (this is PracticeReferee)
            {
                GameEventManager.Instance.FireEvent<MatchStarted>(new MatchStarted {IsPractice = true});
            }
            else
            {
                GameEventManager.Instance.FireEvent<MatchStarted>(new MatchStarted {IsPractice = false});
            }

            // The clock is created only after the teams and ball exist. Its half length comes from
            // the current game settings, and the HUD gets it straight away through UpdateClock.
            matchClock = new MatchClock();
            matchClock.SetHalfLengthInRealTime(gamesettings.CurrentHalfLength);

            GameEventManager.Instance.FireEvent<UpdateClock>(new UpdateClock { Clock = matchClock });

            yield return null; yield return null;
            GC.Collect();

            // Instantiate the necessary detector components for conversion kicks
            GameObject goalPost = GameObject.Find("GoalPostCollider1");
            // Each goal post collider that is found gets the ConversionTrigger layer plus a
            // goal-kick detector and a drop-goal detector. A missing post gets neither.
            if (goalPost != null)
            {
                goalPost.layer = LayerMask.NameToLayer("ConversionTrigger");
                DetectGoalKick sc = goalPost.AddComponent("DetectGoalKick") as DetectGoalKick;
                sc.Init();

                DetectDropGoal dropGoalDetector = goalPost.AddComponent("DetectDropGoal") as DetectDropGoal;
                dropGoalDetector.Init();
            }

            goalPost = GameObject.Find("GoalPostCollider2");
            if (goalPost != null)
            {
                goalPost.layer = LayerMask.NameToLayer("ConversionTrigger");
                DetectGoalKick sc = goalPost.AddComponent("DetectGoalKick") as DetectGoalKick;
                sc.Init();

                DetectDropGoal dropGoalDetector = goalPost.AddComponent("DetectDropGoal") as DetectDropGoal;
                dropGoalDetector.Init();
            }

            // placeKicks must exist before any Conversion or PenaltyKickForGoal state is entered
            // or left, because OnChangeState calls into it.
            placeKicks = new PlaceKicks();
            placeKicks.RegisterEventListeners();

            // Enters PreGame, which positions both teams.
            InitFirstPlay();

            yield return null; yield return null;
            GC.Collect();

            yield return StartCoroutine(InitWeather());

            yield return null; yield return null;
            GC.Collect();

            yield return StartCoroutine(InitAdboards());

            // Unloads assets that are no longer referenced after all the scene, texture and
            // material loads, waiting for the unload to finish.
            AsyncOperation waitForCleanup = Resources.UnloadUnusedAssets();
            while (!waitForCleanup.isDone) yield return null;
            waitForCleanup = null;

            GC.Collect();

            // Registering these last means the referee, team and player updates start only after
            // everything above has loaded. OnDestroy removes the referee's two entries.
            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, RefereeUpdate);
            FrameUpdateManager.AddLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, RefereeLateUpdate);
            HomeTeam.AddTeamUpdate();
            AwayTeam.AddTeamUpdate();
            HomeTeam.AddPlayerUpdate();
            AwayTeam.AddPlayerUpdate();
            HomeTeam.PathfindingInitialization();
            AwayTeam.PathfindingInitialization();

            GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
            GameEventManager.Instance.FireEvent<SettingsChanged>(new SettingsChanged());

            // Marks loading as finished before the transition-to-game step decides whether to show
            // the tutorial.
            gameManager.IsGameLoading = false;
            gameManager.IsGameLoaded = true;

            yield return StartCoroutine(InitTransitionToGame());
        }

        /// <summary>
        /// Creates a fresh RulesManager and copies the rule switches into RulesTunables. With rules
        /// disabled, every switch is turned off. With rules enabled, knock-ons, forward passes and
        /// offside enforcement follow the game options; without options, knock-ons and forward
        /// passes default to on and EnforceOffsides keeps its value. In both enabled cases,
        /// advantage, infringements, illegal kickoffs and offside checks are turned on.
        /// </summary>
        protected virtual void InitMatchRules()
        {
            // Create the rules manager.
            RulesManager = new RulesManager();
            RulesManager.Initialize();

            GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
            if (gameSettings.CurrentRulesCondition == GameSettings.EnableRules.DISABLED)
            {
                RulesTunables.GetInstance().EnableRules = false;
                RulesTunables.GetInstance().KnockOns = false;
                RulesTunables.GetInstance().ForwardPass = false;
                RulesTunables.GetInstance().AwardAdvantage = false;
                RulesTunables.GetInstance().EnforceInfringements = false;
                RulesTunables.GetInstance().IllegalKickoffs = false;
                RulesTunables.GetInstance().CheckForOffsides = false;
            }
            else
            {
                RulesTunables.GetInstance().EnableRules = true;

                GameOptions gameOptions = GameManager.GetInstance().GetGameOptions();
                if (gameOptions != null)
                {
                    RulesTunables.GetInstance().KnockOns = gameOptions.KnockOnsEnabled;
                    RulesTunables.GetInstance().ForwardPass = gameOptions.ForwardPassingEnabled;
                    RulesTunables.GetInstance().EnforceOffsides = gameOptions.OffsidesEnabled;
                }
                else
                {
                    RulesTunables.GetInstance().KnockOns = true;
                    RulesTunables.GetInstance().ForwardPass = true;
                }

                RulesTunables.GetInstance().AwardAdvantage = true;
                RulesTunables.GetInstance().EnforceInfringements = true;
                RulesTunables.GetInstance().IllegalKickoffs = true;
                RulesTunables.GetInstance().CheckForOffsides = true;
            }
        }

        /// <summary>
        /// Builds both teams from the match data. It supplies a friendly match when none was set,
        /// loads the rosters, and zeroes the scores. It runs the two-stage team initialisation
        /// around a wait for player textures, then prepares pathfinding.
        /// </summary>
        protected virtual IEnumerator InitTeamInformation()
        {
            PathFindingFactory.CreateInstance();

            TeamData awayTeamData = new TeamData();
            TeamData homeTeamData = new TeamData();

            GameData matchData = GameManager.GetInstance().GetGameData();
            if (matchData == null)
            {
                // Happens when starting instant action.
                matchData = new GameData();

                // Grab teams from front end data manager.
                FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
                // When the front-end data manager exists and returns at least two teams, the first
                // becomes home and the second away. Otherwise no teams are assigned here.
                if (frontEndDataManager != null)
                {
                    yield return StartCoroutine(frontEndDataManager.Init());
                    yield return (StartCoroutine(frontEndDataManager.LoadBackendRoster(1, 2)));

                    List<TeamData> teamList = frontEndDataManager.GetTeamDataList();
                    if (teamList.Count >= 2)
                    {
                        matchData.HomeTeam = teamList[0];
                        matchData.AwayTeam = teamList[1];
                    }
                }

                // The fallback match is always a friendly, and it is stored in the game manager so
                // that later reads of the game data find it.
                matchData.GameCondition = GameData.GameType.FRIENDLY_MATCH;
                GameManager.GetInstance().SetGameData(matchData);
            }

            awayTeamData = matchData.AwayTeam;
            homeTeamData = matchData.HomeTeam;

            awayTeamData.LoadRosterFromDB();
            homeTeamData.LoadRosterFromDB();

            AwayTeamScore = 0;
            HomeTeamScore = 0;

            HomeTeam.OtherTeam =  AwayTeam;
            AwayTeam.OtherTeam = HomeTeam;

            // Init1 runs on both teams, away first. The loop then waits until player textures
            // finish loading, and only then does Init2 run.
            AwayTeam.Init1(awayTeamData, false);
            HomeTeam.Init1(homeTeamData, true);

            yield return null;

            while(PlayerTextureLoader.GetInstance().IsLoading())
            {
                yield return null;
            }

            yield return StartCoroutine(AwayTeam.Init2());
            yield return StartCoroutine(HomeTeam.Init2());

            // Home is team index 0 and away is index 1.
            HomeTeam.SetTeamIndex(0);
            AwayTeam.SetTeamIndex(1);
            HomeTeam.Defense.ResetDefense();
            AwayTeam.Defense.ResetDefense();

            if(PlayerTextureLoader.Exists())
            {
                PlayerTextureLoader.GetInstance().CleanupIntermediate();
            }

            // Pathfinding is initialised only after both teams are fully built.
            if(PathFindingFactory.Exists())
            {
                PathFindingFactory.GetInstance().Initialize();
            }
        }

        /// <summary>
        /// Moves the main camera along an outward, rising spiral for 30 frames, always looking at
        /// (0, 1, 0), so the scene is viewed from a widening range of distances.
        /// </summary>
        protected virtual IEnumerator ViewAllLods()
        {
            GameObject gameplayCameraObject = GameObject.FindGameObjectWithTag("MainCamera");
            if (gameplayCameraObject == null)
            {
                yield break;
            }

            BroadcastController controller = gameplayCameraObject.GetComponent<BroadcastController>();
            Camera gameplayCamera = gameplayCameraObject.GetComponent<Camera>();

            if (gameplayCameraObject == null || gameplayCamera == null)
            {
                yield break;
            }

            // The broadcast controller is switched off for the sweep and switched back on
            // afterwards only if it had been on before.
            bool isEnabled = controller.enabled;
            if (isEnabled)
            {
                controller.enabled = false;
            }

            for (int i = 0; i < 30; ++i)
            {
                // Worked values: at i = 0 the camera sits at (0.5, 1.5, 0). At i = 29 it is 96.2
                // from the centre at height 7.3. The angle grows by an eighth of pi per frame, so
                // one turn takes 16 frames.
                float jump = 0.5f + (0.4f + 0.1f * i) * (float)i;
                float angle = 0.125f * i * 3.1415926545f;
                float x = jump * Mathf.Cos(angle);
                float y = 0.2f * i + 1.5f;
                float z = jump * Mathf.Sin(angle);

                gameplayCamera.transform.position = new Vector3(x, y, z);
                gameplayCamera.transform.LookAt(new Vector3(0, 1, 0));
                yield return null;
            }

            if (isEnabled)
            {
                controller.enabled = true;
            }
        }

        /// <summary>
        /// Loads the stadium scene chosen by stadium id, time of day and weather, and then applies
        /// a matching pitch material loaded from Resources.
        /// </summary>
        protected virtual IEnumerator InitStadiumAndPitch()
        {
            GameSettings settings = GameManager.GetInstance().GetGameSettings();
            GameSettings.WeatherType weather = settings.CurrentWeather;

            // Discern Gamesettings stadium selection vs game data stadium selection.
            if (settings.CurrentStadiumData != null)
            {
                Stadium = settings.CurrentStadiumData;
            }

            // The numeric value of the stadium type becomes the scene number.
            int stadiumID = (int) settings.CurrentStadiumType;

            // Low-detail environments always load stadium 1, whatever stadium was selected.
            if (GraphicsSettings.UseLowDetailEnvironments())
            {
                stadiumID = 1;
            }

            StringBuilder stadiumNameStringBuilder = new StringBuilder();
            // D2 pads the number to two digits, so id 3 gives Stadium03.
            stadiumNameStringBuilder.Append(string.Format("Stadium{0:D2}", stadiumID));

            // The suffix depends on time and weather. Night gives NightRain or Night; afternoon
            // gives Rain, OverCast or Sunset; any other time gives Rain, OverCast or Sunny. For
            // example, id 3 at night in rain loads Stadium03NightRain.
            if (settings.CurrentTime == GameSettings.TimeType.TIME_NIGHT)
            {
                switch (weather)
                {
                    case GameSettings.WeatherType.CONDITIONS_RAIN:
                        stadiumNameStringBuilder.Append("NightRain");
                        break;

                    case GameSettings.WeatherType.CONDITIONS_CLEAR:
                    case GameSettings.WeatherType.CONDITIONS_OVERCAST:
                    default:
                        stadiumNameStringBuilder.Append("Night");
                        break;
                }
            }
            else if (settings.CurrentTime == GameSettings.TimeType.TIME_AFTERNOON)
            {
                switch (weather)
                {
                    case GameSettings.WeatherType.CONDITIONS_RAIN:
                        stadiumNameStringBuilder.Append("Rain");
                        break;

                    case GameSettings.WeatherType.CONDITIONS_OVERCAST:
                        stadiumNameStringBuilder.Append("OverCast");
                        break;

                    case GameSettings.WeatherType.CONDITIONS_CLEAR:
                    default:
                        stadiumNameStringBuilder.Append("Sunset");
                        break;
                }
            }
            else
            {
                switch (weather)
                {
                    case GameSettings.WeatherType.CONDITIONS_RAIN:
                        stadiumNameStringBuilder.Append("Rain");
                        break;

                    case GameSettings.WeatherType.CONDITIONS_OVERCAST:
                        stadiumNameStringBuilder.Append("OverCast");
                        break;

                    case GameSettings.WeatherType.CONDITIONS_CLEAR:
                    default:
                        stadiumNameStringBuilder.Append("Sunny");
                        break;
                }
            }

            string stadiumSceneName = stadiumNameStringBuilder.ToString();

            // The scene render manager is told the id and scene name before the load starts.
            if (SceneRenderManager.Exists())
            {
                SceneRenderManager.GetInstance().StadiumId = stadiumID;
                SceneRenderManager.GetInstance().StadiumSceneName = stadiumSceneName;
            }

            AsyncOperation loadStadium = null;
            loadStadium = Application.LoadLevelAdditiveAsync(stadiumSceneName);
            while(loadStadium.isDone == false)
            {
                yield return null;
            }

            string pitchMaterialName = String.Empty;

            int pitchWear = 0;
            int pitchType = 0;

            // When referee gets created, settings could have already been read from quick match.
            if (Stadium != null)
            {
                // Without stadium data, the pitch type stays 0.
                pitchType = Stadium.PitchMowId;
            }

            // Currently only 1 set of rain pitches.
            if (weather == GameSettings.WeatherType.CONDITIONS_RAIN)
            {
                // Worked path: pitch type 2 in rain at night gives
                // Artwork/Environments/pitches/Types/DryWear0Mow2/Materials/WetNight.
                pitchMaterialName =
                    "Artwork/Environments/pitches/Types/DryWear" + pitchWear + "Mow" +
                    pitchType + "/Materials/Wet";
            }
            else
            {
                pitchMaterialName =
                    "Artwork/Environments/pitches/Types/DryWear" + pitchWear + "Mow" +
                    pitchType + "/Materials/Dry";
            }
            if (settings.CurrentTime == GameSettings.TimeType.TIME_NIGHT)
            {
                pitchMaterialName += "Night";
            }

            // If the load returns no material, the pitch keeps the material it already has.
            ResourceRequest pitchMaterialAsync = Resources.LoadAsync(pitchMaterialName, typeof(Material));
            while (!pitchMaterialAsync.isDone)
            {
                yield return null;
            }
            pitchMaterial = pitchMaterialAsync.asset as Material;
            pitchMaterialAsync = null;
            if (pitchMaterial != null)
            {
                GameObject pitchGameObject = GameObject.Find("Pitch");
                if (pitchGameObject != null)
                {
                    pitchGameObject.renderer.material = pitchMaterial;

                    MipMapBias mipBias = pitchGameObject.GetComponent<MipMapBias>();
                    // The mip bias is applied only when the pitch object has a MipMapBias
                    // component.
                    if (mipBias != null) mipBias.ApplyBias(true, true);
                }
            }
        }

        /// <summary>
        /// Records the team that currently has possession as the opening kicker and enters PreGame.
        /// Entering PreGame positions both teams and sets the one-second pre-game delay.
        /// </summary>
        protected virtual void InitFirstPlay()
        {
            openingKickoffTeam = possessionTeam;
            State = GameState.PreGame;
        }

        /// <summary>
        /// Applies weather to the scene render manager and waits until its environment reload
        /// finishes. Nothing happens when no render manager exists.
        /// </summary>
        protected virtual IEnumerator InitWeather()
        {
            if (SceneRenderManager.Exists())
            {
                GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
                GameSettings.WeatherType weather = gameSettings.CurrentWeather;

                SceneRenderManager sceneRenderManager = SceneRenderManager.GetInstance();

                // Player breath and particle effects are switched on for night matches that are
                // not in rain.
                if (gameSettings.CurrentTime == GameSettings.TimeType.TIME_NIGHT && weather != GameSettings.WeatherType.CONDITIONS_RAIN)
                {
                    DebugFlags.GetInstance().ShowPlayerBreath = true;
                    DebugFlags.GetInstance().ShowPlayerParticles = true;
                }

                if(weather == GameSettings.WeatherType.CONDITIONS_RAIN)
                {
                    sceneRenderManager.Weather = SceneRenderManager.SceneWeatherState.Raining;
                }
                else
                {
                    sceneRenderManager.Weather = SceneRenderManager.SceneWeatherState.Clear;
                }

                sceneRenderManager.OnEnvironmentChange();

                while (sceneRenderManager.Loading)
                {
                    yield return null;
                }

                sceneRenderManager = null;
            }
        }

        /// <summary>
        /// Picks an ad board configuration for the game mode, then loads it in two texture stages,
        /// waiting between them until the first stage reports loaded.
        /// </summary>
        protected virtual IEnumerator InitAdboards()
        {
            if (AdBoardManager.Exists)
            {
                string configId = "Generic";

                switch (FrontEndDataManager.GetInstance().GameMode)
                {
                    case FrontEndDataManager.GameModes.PRO12_CUP:
                        configId = "Pro12";
                        break;

                    case FrontEndDataManager.GameModes.TOP14_CUP:
                        configId = "Top14";
                        break;

                    case FrontEndDataManager.GameModes.PROD2_CUP:
                        configId = "ProD2";
                        break;

                    case FrontEndDataManager.GameModes.AVIVA_CUP:
                        configId = "Aviva";
                        break;

                    case FrontEndDataManager.GameModes.CUSTOM_CUP:
                    case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
                    case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
                    case FrontEndDataManager.GameModes.FRIENDLY_MATCH:
                        // For the custom, friendly and national-cup modes the id comes from the
                        // stadium's goal post pad id, so Stadium must be set. Pad 0, pads 3 and 4,
                        // pads 15 and 2, and pad 1 each map to a different id; any other pad keeps
                        // Generic.
                        if (Stadium.GoalPostPadId == 0)
                        {
                            configId = "Aviva";
                        }
                        else if (Stadium.GoalPostPadId == 3 ||
                                 Stadium.GoalPostPadId == 4)
                        {
                            configId = "Top14";
                        }
                        else if (Stadium.GoalPostPadId == 15 ||
                                 Stadium.GoalPostPadId == 2)
                        {
                            configId = "ProD2";
                        }
                        else if (Stadium.GoalPostPadId == 1)
                        {
                            configId = "Pro12";
                        }
                        // Don't worry about the other goalpads for now.
                        break;
                }

                AdBoardManager.Instance.LoadConfiguration(configId);

                AdBoardManager.Instance.LoadTextures1();

                while (!AdBoardManager.Instance.IsLoaded())
                {
                    yield return null;
                }

                // The second texture stage starts only after IsLoaded reports the first stage
                // done, and Init is called last.
                AdBoardManager.Instance.LoadTextures2();

                // Have to wait until game manager is loaded.
                AdBoardManager.Instance.Init();
            }
        }

        /// <summary>
        /// Starts the match right away when the tutorial has been seen and no popup is showing or
        /// awaited. Otherwise it shows the tutorial, and the start is deferred to
        /// OnShowTutorialsComplete.
        /// </summary>
        protected virtual IEnumerator InitTransitionToGame()
        {
            // Briefly nag, or not.
            if (GameManager.GetInstance().GetGameOptions().HasTutorialBeenDisplayed)
            {
                // While we have a message box queued up (from online login) show the request for
                // game load to complete, otherwise the nag popup could crush it.
                if (!WidgetOverlayStack.Exists() || ( !WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.GenericPopUp) &&
                    !WidgetOverlayStack.GetInstance().WaitingForPopup))
                {
                    triggerPreGame = true;
                    GameEventManager.Instance.FireEvent<GameReadyToStart>(new GameReadyToStart());
                    HideLoadingScreen();
                    yield break;
                }
            }

            // Reaching this line means either the tutorial has not been shown yet, or a popup is
            // up or pending. In both cases the tutorial is shown, and triggerPreGame stays false
            // until it completes.
            triggerPreGame = false;

            yield return StartCoroutine(ShowTutorial());

            HideLoadingScreen();
            yield return null;
        }

        /// <summary>
        /// Removes the event listeners first, then place-kick listeners, prefab references, anchors
        /// and frame updates, and finally drops references to teams, ball, clock, rules, formations
        /// and the state table.
        /// </summary>
        protected virtual void OnDestroy()
        {
            ReleaseEventHandlers();

            if (placeKicks != null)
            {
                placeKicks.RemoveEventListeners();
                placeKicks = null;
            }

            // Dropping the callback means no pending restart can run after this point.
            FinalizeInjuryProcessing = null;

            formationIndicatorPrefab = null;
            lineoutIndicatorPrefab = null;
            playerIndicatorPrefab = null;
            formationLocationPrefab = null;
            directionalPassPrefab = null;
            directionIndicatorPrefab = null;
            backendAnchorPrefab = null;
            kickMeterAnchorPrefab = null;
            animatorControllerPrefab = null;

            if (backendAnchor != null)
            {
                DestroyObject(backendAnchor);
                backendAnchor = null;
            }

            if (kickMeterAnchor != null)
            {
                DestroyObject(kickMeterAnchor);
                kickMeterAnchor = null;
            }

            // These removals match the two registrations made at the end of Init.
            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, RefereeUpdate);
			FrameUpdateManager.RemoveLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, RefereeLateUpdate);

            pitchMaterial = null;

            if (Maul.GetInstance() != null)
            {
                Maul.GetInstance().ReleaseReferences();
            }

            if (Ruck.GetInstance() != null)
            {
                Ruck.GetInstance().ReleaseReferences();
            }

            if (Scrum.GetInstance() != null)
            {
                Scrum.GetInstance().ReleaseReferences();
            }

            HomeTeam = null;
            AwayTeam = null;
            Ball = null;
            Stadium = null;
            gameMenuManager = null;
            matchClock = null;
            LineoutTeam = null;

            // Clear Referee variables for resetting play
            PossessionTeam = null;
            openingKickoffTeam = null;

            // Clear infringement variables
            if (RulesManager != null)
            {
                RulesManager.Destroy();
                RulesManager = null;
            }

            // Empties every slot before the table itself is dropped.
            for (int i = 0; i < gameStates.Length;i++)
            {
                if (gameStates[i] != null)
                {
                    gameStates[i] = null;
                }
            }

            gameStates = null;

            defaultState = null;

            // Destroys the pathfinding instance that InitTeamInformation created.
            PathFindingFactory.DestroyInstance();
        }

        #region Update

        // Update is called once per frame
        protected void RefereeUpdate(float deltaTime)
        {
            // The clock advances only after Init has created it and while no set piece has paused
            // it. During place kicks it is driven by the conversion sub-state rather than by
            // State.
            if (matchClock != null && !pauseMatchClock)
            {
                if (State == GameState.Conversion ||
                    State == GameState.PenaltyKickForGoal)
                {
                    matchClock.UpdateMatchTime(ConversionKickState);
                }
                else
                {
                    matchClock.UpdateMatchTime(State);
                }
            }

            TimeInState += deltaTime;
            TimeSinceLastFormation += deltaTime;

            // Only the listed states get per-frame work. All others, including Kickoff, DropOut
            // and the break states, wait for events or outside calls.
            switch (State)
            {
                case GameState.OpenPlay:
                    OpenPlayUpdate(deltaTime);
                    break;
                case GameState.PendingLineout:
                case GameState.Lineout:
                case GameState.QuickLineout:
                    LineoutUpdate(deltaTime);
                    break;
                case GameState.Ruck:
                    FormationReferee.RuckUpdate(deltaTime);
                    break;
                case GameState.Scrum:
                    FormationReferee.ScrumUpdate(deltaTime);
                    break;
                case GameState.Maul:
                    FormationReferee.MaulUpdate(deltaTime);
                    break;
                case GameState.Penalty:
                case GameState.FreeKick:
                case GameState.ScrumInfringement:
                    InfringementUpdate(deltaTime);
                    break;
                case GameState.QuickPenalty:
                    QuickPenaltyUpdate(deltaTime);
                    break;
                case GameState.PostTry:
                    PostTryUpdate(deltaTime);
                    break;
                case GameState.PreGame:
                    PreGameUpdate(deltaTime);
                    break;
                case GameState.ProcessInjuries:
                    UpdateProcessInjuries(deltaTime);
                    // Leaves ProcessInjuries once the wait has run out and gameplay is not paused.
                    // DoneProcessingInjuries then runs the pending callback on the next referee
                    // update.
                    if (injuryProcessingDelay <= 0 && !FrameUpdateManager.IsGameplayPaused)
                    {
                        State = GameState.DoneProcessingInjuries;
                    }
                    break;
                case GameState.DoneProcessingInjuries:
                    UpdateDoneProcessingInjuries();
                    break;
                default:
                    break;
            }

            // Pathfinding updates on every frame, whatever the state.
            if(PathFindingFactory.Exists())
            {
                PathFindingFactory.GetInstance().Update(deltaTime);
            }
        }

        /// <summary>
        /// Late-frame work: pathfinding late update and the wind update, each only when its manager
        /// exists.
        /// </summary>
        protected void RefereeLateUpdate(float delta)
        {
            if(PathFindingFactory.Exists())
            {
                PathFindingFactory.GetInstance().LateUpdate(delta);
            }
            if(GameManager.Exists())
            {
                GameManager.GetInstance().UpdateWind(delta);
            }
        }

        /// <summary>
        /// Infringement checks run on every frame, but only in open play.
        /// </summary>
        private void OpenPlayUpdate(float deltaTime)
        {
            RulesManager.Update();
        }

        /// <summary>
        /// Waits while a transition is playing. Then it either starts a quick lineout, when
        /// eligible and the throwing team is human-controlled, or schedules a full lineout behind
        /// injury processing and a diagonal-bar transition.
        /// </summary>
        private void PendingLineoutUpdate()
        {
            if (!GameplayTransitionManager.IsPlayingTransition)
            {
                if (EligibleForQuickLineout &&
                    PossessionTeam.QuickLineoutTaker != null &&
                    PossessionTeam.IsHumanControlled)
                {
                    Lineout.GetInstance().SetupLineout();
                    SetupQuickLineout();
                }
                else
                {
                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();

                    // The state check means only a lineout that is still pending gets scheduled.
                    // The scheduled callback performs substitutions, enters Lineout and sets it up
                    // inside the transition callback, then reports the hidden task done.
                    if (State == GameState.PendingLineout)
                    {
                        FinalizeInjuryProcessing = () => GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                            {
                                CheckSubstitutions();

                                State = GameState.Lineout;
                                Lineout.GetInstance().SetupLineout();

                                GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                            });

                        ProcessInjuriesIfNeeded();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the quick lineout. While the ball is loose, it falls back to a full lineout as soon
        /// as the lineout stops being eligible. While the taker holds the ball, it shows the prompt
        /// near the mark and falls back when time runs out or opponents come into range.
        /// </summary>
        private void QuickLineoutUpdate(float deltaTime)
        {
            if (!Ball.IsHeld)
            {
                // With the ball loose, eligibility is recomputed every frame, which also reloads
                // quickLineoutTimeLimit while eligible. The countdown therefore only runs once the
                // taker has the ball.
                DetermineQuickLineOutEligibility();

                if (!EligibleForQuickLineout && !Lineout.GetInstance().HasStartedThrow && State == GameState.QuickLineout)
                {
                    FinalizeInjuryProcessing = () => GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                        {
                            CheckSubstitutions();

                            State = GameState.Lineout;
                            Lineout.GetInstance().SetupLineout();

                            GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                        });

                    ProcessInjuriesIfNeeded();
                }
            }
            else if (PossessionTeam.QuickLineoutTaker.HasBall && !GameplayTransitionManager.IsPlayingTransition)
            {
                // The prompt appears once, for a human-controlled team, when the taker is within
                // its movement tolerance of the throw spot on the flat plane.
                if (PossessionTeam.QuickLineoutTaker.Position.FlatEquals(QuickLineoutPosition, possessionTeam.QuickLineoutTaker.MovementLogic.CloseEnough) &&
                    PossessionTeam.IsHumanControlled && !showQuickLineoutPrompt)
                {
                    showQuickLineoutPrompt = true;

                    // Show the button prompt when the quick line out taker is close enough.
                    ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                    ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                    GameHudViewController.GetInstance().controlPromptManager.AddQuickLineoutControls((possessionTeam != HomeTeam));
                }

                if (showQuickLineoutPrompt)
                {
                    ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(possessionTeam.QuickLineoutTaker.Position);
                }

                // The countdown stops once the throw has started. Until then, running out of time
                // or an opponent coming within the tunable range forces a full lineout.
                if (!Lineout.GetInstance().HasStartedThrow)
                {
                    quickLineoutTimeLimit -= deltaTime;
                    if (quickLineoutTimeLimit <= 0 ||
                        possessionTeam.OtherTeam.ArePlayersInRange(QuickLineoutPosition, RulesTunables.GetInstance().QuickLineoutValidOpposisionRange))
                    {
                        if (State == GameState.QuickLineout)
                        {
                            FinalizeInjuryProcessing = () => GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                                {
                                    // The ball is taken from the quick taker before the full
                                    // lineout is set up.
                                    Ball.SetHeldOverride(null);

                                    CheckSubstitutions();

                                    State = GameState.Lineout;
                                    Lineout.GetInstance().SetupLineout();

                                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                                });

                            ProcessInjuriesIfNeeded();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Teleports the players when the countdown is 0. At -2 it also runs the full lineout
        /// setup, moves both pass and support lines, fires the lineout camera transition and sets
        /// the lineout cursors. It then decrements the countdown.
        /// </summary>
        private void LineoutSetupUpdate()
        {
            if (lineoutFrameDelay == 0)
            {
                TeleportToLineout();
            }

            if (lineoutFrameDelay == delayFrames)
            {
                Lineout.GetInstance().SetupLineout();
                HomeTeam.TeleportPasslineForLineout(RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                AwayTeam.TeleportPasslineForLineout(RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);

                HomeTeam.TeleportSupportLineForLineout(RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                AwayTeam.TeleportSupportLineForLineout(RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition() {Type = CameraTransition.TransitionType.TransitionToLineout});
                HomeTeam.LineoutTeam.SetCursorStartPosition();
                AwayTeam.LineoutTeam.SetCursorStartPosition();
            }

            lineoutFrameDelay--;
        }

        /// <summary>
        /// The state checks run one after another, so a PendingLineout that turns into QuickLineout
        /// during this frame also gets QuickLineoutUpdate in the same frame.
        /// </summary>
        private void LineoutUpdate(float deltaTime)
        {
            if (State == GameState.PendingLineout)
            {
                PendingLineoutUpdate();
            }

            if (State == GameState.QuickLineout)
            {
                QuickLineoutUpdate(deltaTime);
            }

            // -1 is bumped straight to -2 here, so the full setup in LineoutSetupUpdate comes on
            // the frame right after the teleport.
            if (lineoutFrameDelay == -1)
            {
                lineoutFrameDelay--;
            }

            if (State == GameState.Lineout && lineoutFrameDelay >= delayFrames)
            {
                LineoutSetupUpdate();
            }

            Lineout.GetInstance().LineoutUpdate();
            // A finished lineout clears the prompts and returns to open play.
            if (Lineout.GetInstance().State == LineoutState.Finished)
            {
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                State = GameState.OpenPlay;
            }
            else if (Lineout.GetInstance().State == LineoutState.HasBeenCaughtByFrontPod && TriggerMaul)
            {
                // When the front pod catches with TriggerMaul set, the catcher starts a maul and
                // their lineout logic is reset.
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                QuickLineoutPosition = Vector3.down;

                Maul.GetInstance().TriggerMaul(Ball.HoldingPlayer, null);
                Ball.HoldingPlayer.LineoutLogic.Reset();
            }
            // The out-of-bounds flag is cleared on every frame spent in a lineout state.
            RulesManager.OutOfBoundsHelper.BallOutOfBounds = false;
        }
        /// <summary>
        /// In ScrumInfringement, it starts the scrum unless a human substitution is pending, and
        /// fires the scrum stoppage on every frame once scrumDelay has run out. Penalty and
        /// FreeKick hand the frame to the rules manager.
        /// </summary>
        private void InfringementUpdate(float deltaTime)
        {
            if (State == GameState.ScrumInfringement)
            {
                if (!pendingSubstitution)
                {
                    Scrum.GetInstance().StartScrum();
                }

                if (scrumDelay <= 0.0f)
                {
                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage() {StoppageType = StoppageTypes.Scrum});
                }
                scrumDelay -= deltaTime;
            }
            else
            {
                RulesManager.InfringementUpdate(deltaTime);
            }
        }

        /// <summary>
        /// If the quick penalty is still not taken when the fail-safe timer runs out, quick
        /// penalties are withdrawn and play moves to a normal Penalty.
        /// </summary>
        private void QuickPenaltyUpdate(float deltaTime)
        {
            quickPenaltyFailSafeTimer -= deltaTime;

            if (quickPenaltyFailSafeTimer <= 0)
            {
                RulesManager.EligibleForQuickPenalty = false;
                State = GameState.Penalty;
            }
        }

        /// <summary>
        /// After a try, it waits out any celebration, then postTryDelay, then a diagonal-bar
        /// transition. While that transition plays, it may start an instant replay. Once the
        /// transition is over, it moves on to the conversion, or ends the period in sudden death.
        /// </summary>
        private void PostTryUpdate(float deltaTime)
        {
            if(WaitForTryCelebration)
            {
                return;
            }

            // The replay end marker is updated on every frame until the celebration wait clears.
            if (ReplayManager.Exists())
            {
                ReplayManager.Instance.SetEndReplayMarker();
            }

            postTryDelay -= deltaTime;
            if (postTryDelay <= 0)
            {
                if (!waitForTransition)
                {
                    // Create callback for when transition to converions kick happens.
                    GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                        {
                            waitForTransition = true;

                            GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                        });
                }
                else if (GameplayTransitionManager.IsPlayingTransition)
                {
                    // If we are in the second half we want to display the controls and instant replay prompt.
                    if (GameplayTransitionManager.GetInstance().CurrentState == GameplayTransitionManager.GameplayTransitionState.SecondHalf)
                    {
                        if(ReplayManager.Exists() && !ReplayManager.Instance.IsShowingReplay())
                        {
                            ReplayManager.Instance.ForcePause = false;
                            ReplayManager.Instance.StartPlayback(ReplayManager.PlaybackMode.InstantReplay);
                        }
                    }
                }
                else
                {
                    if(ReplayManager.Exists())
                    {
                        ReplayManager.Instance.ForcePause = true;
                    }

                    // In sudden death, a try ends the period at once and there is no conversion.
                    if (SuddenDeathCount > 0)
                    {
                        State = GameState.EndOfHalf;
                        GameEventManager.Instance.FireEvent<SuddenDeath>(new SuddenDeath { SuddenDeathCount = matchClock.suddenDeathCount });
                    }
                    else
                    {
                        // The conversion starts only after any injuries or suspensions have been
                        // processed.
                        FinalizeInjuryProcessing = () => State = GameState.Conversion;

                        ProcessInjuriesIfNeeded();
                    }
                }
            }
        }

        /// <summary>
        /// Counts preGameDelay down only while triggerPreGame is set, and pans once the delay has
        /// reached zero. With a 0.5 s frame, 1.0 becomes 0.5 and then 0.0, and the pan fires on the
        /// third frame.
        /// </summary>
        private void PreGameUpdate(float deltaTime)
        {
            if (triggerPreGame)
            {
                if (preGameDelay <= 0.0f)
                {
                    TriggerCameraPan(CameraTransition.TransitionType.TransitionToPreGame);
                    triggerPreGame = false;
                }

                preGameDelay -= deltaTime;
            }
        }

        #endregion


        /// <summary>
        /// Places the throw spot at x = ±31.92, taking the sign from the ball's x, at the ball's z.
        /// The lineout is eligible when the possession team is in range and the opponents are not,
        /// the ball's |x| minus 31.82 is within the tunable range, and |z| is short of the goal
        /// line. A debug flag can force eligibility. For example, a ball at (-33, y, 10) gives the
        /// spot (-31.92, 0, 10) and a ball margin of 1.18.
        /// </summary>
        private void DetermineQuickLineOutEligibility()
        {
            QuickLineoutPosition = new Vector3(31.92f * Mathf.Sign(Ball.Position.x), 0.0f, Ball.Position.z);

            if ((PossessionTeam.ArePlayersInRange(QuickLineoutPosition,
                RulesTunables.GetInstance().QuickLineoutValidPossesionRange) &&
                !PossessionTeam.OtherTeam.ArePlayersInRange(QuickLineoutPosition,
                RulesTunables.GetInstance().QuickLineoutValidOpposisionRange) &&
                (Mathf.Abs(Ball.Position.x) - 31.82f <=
                RulesTunables.GetInstance().QuickLineoutValidBallRange &&
                Mathf.Abs(Ball.Position.z) < FieldConstants.GoalLineZ))
                || DebugFlags.GetInstance().ForceQuickLineouts)
            {
                // A taker is chosen only if none is set yet. Without a taker, the lineout is not
                // eligible, even when the debug flag forces it.
                if (PossessionTeam.QuickLineoutTaker == null)
                {
                    PossessionTeam.DetermineQuickLineoutTaker();
                }

                if (PossessionTeam.QuickLineoutTaker != null)
                {
                    EligibleForQuickLineout = true;
                    quickLineoutTimeLimit = RulesTunables.GetInstance().QuickLineoutTimeLimit;
                }
                else
                {
                    EligibleForQuickLineout = false;
                }
            }
            else
            {
                EligibleForQuickLineout = false;
            }
        }

        #region Game flow

        /// <summary>
        /// Covers penalty, free kick and the four penalty-option states; ScrumInfringement is not
        /// included.
        /// </summary>
        public bool IsInInfringementState()
        {
            if (State == GameState.Penalty ||
                State == GameState.FreeKick ||
                State == GameState.QuickPenalty ||
                State == GameState.PenaltyRun ||
                State == GameState.PenaltyPunt ||
                State == GameState.PenaltyKickForGoal)
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// A ball out of bounds at the end of a half ends the half; otherwise a lineout becomes
        /// pending. Subclasses can override this.
        /// </summary>
        public virtual void HandleBallOutOfBounds(bool endHalf)
        {
            if (endHalf)
            {
                State = GameState.EndOfHalf;
            }
            else
            {
                State = GameState.PendingLineout;
            }
        }

		/// <summary>
		/// Called from the PossessionTeam setter while State is still the current state. It resets
		/// momentum and re-enables drop goals during open play.
		/// </summary>
		private void OnChangeOfPossession()
		{
            if(TeamMomentumManager.GetInstance() != null)
            {
                TeamMomentumManager.GetInstance().ResetTeamsMomentum();
            }

            if (State == GameState.OpenPlay && !allowDropGoals)
            {
                allowDropGoals = true;
            }

            // During a lineout, both sides choose a new tactic whenever possession changes. The
            // ReferenceEquals check skips this when possession is cleared to null.
            if (State == GameState.Lineout && !ReferenceEquals(PossessionTeam, null))
            {
                // Ensure that both teams choose their tactic for the lineout.
                PossessionTeam.ChooseTactic();
                PossessionTeam.OtherTeam.ChooseTactic();
            }
        }

        /// <summary>
        /// Turns an infringement into its restart. A ruck in progress is ended first. Knock-on and
        /// forward-pass style offences give a scrum, or end the half in extra time. Scrum offences
        /// always give a scrum. Offside and foul-play offences give an immediate Penalty.
        /// </summary>
        public void InfringementStoppage(RulesManager.InfringementState infringement)
        {
            // Handle ruck stoppages.
            if (State == GameState.Ruck)
            {
                Ruck.GetInstance().EndRuck();
            }

            // Handle free kick infringements (scrum).
            switch (infringement)
            {
                case RulesManager.InfringementState.ForwardPass:
                case RulesManager.InfringementState.ForwardPassIntercepted:
                case RulesManager.InfringementState.ForwardPassGrounded:
                case RulesManager.InfringementState.KnockOn:
                case RulesManager.InfringementState.RuckNotPlayingBall:
                case RulesManager.InfringementState.MaulBallUnplayable:
                    if (matchClock.InExtraTime)
                    {
                        State = GameState.EndOfHalf;
                    }
                    else
                    {
                        // The scrum setup reads the infringement position and advantage team
                        // before the infringements are cleared, and all of it waits for injury
                        // processing.
                        FinalizeInjuryProcessing = () =>
                            {
                                State = GameState.ScrumInfringement;
                                Scrum.GetInstance().SetupScrum(RulesManager.InfringementPosition, RulesManager.AdvantageTeam);
                                RulesManager.ClearInfringements();
                            };

                        ProcessInjuriesIfNeeded();
                    }

                    break;
                case RulesManager.InfringementState.ScrumCollapseIncidental:
                case RulesManager.InfringementState.ScrumNotPlayingBall:
                    FinalizeInjuryProcessing = () =>
                        {
                            State = GameState.ScrumInfringement;
                            Scrum.GetInstance().SetupScrum(RulesManager.InfringementPosition, RulesManager.AdvantageTeam);
                            RulesManager.ClearInfringements();
                        };

                    ProcessInjuriesIfNeeded();
                    break;
                // Penalty offences enter Penalty at once, without injury processing.
                case RulesManager.InfringementState.Offside:
                case RulesManager.InfringementState.RuckNotReleasingBall:
                case RulesManager.InfringementState.RuckIllegalRucking:
                case RulesManager.InfringementState.MaulCollapsePenalty:
                case RulesManager.InfringementState.ScrumCollapsePenalty:
                    State = GameState.Penalty;
                    break;
            }
        }

        public void ResetTeams()
        {
            HomeTeam.ResetTeam();
            AwayTeam.ResetTeam();
        }

        #endregion

        #region Restarts

        /// <summary>
        /// Announces the mark for the possession team, enters FreeKick (which turns drop goals
        /// off), and clears pending infringements.
        /// </summary>
        public void MarkCalled()
        {
            GameHudViewController.Side side =  GameHudViewController.GetInstance().GetPossessionTeamGUISide();

            GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_FREE_KICK"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_MARK", possessionTeam.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);

            State = GameState.FreeKick;

            RulesManager.ClearInfringements();
        }

        /// <summary>
        /// True only when both teams report all their players within the given distance.
        /// </summary>
        public bool ArePlayersInPosition(float closeEnough)
        {
            return (HomeTeam.ArePlayersInPosition(closeEnough) && AwayTeam.ArePlayersInPosition(closeEnough));
        }

        public bool IsHomeTeam(Team team)
        {
            return (HomeTeam == team);
        }

        #endregion

        /// <summary>
        /// Writes the stats of every player in both squads to the game database, one call per
        /// player; a null team is skipped.
        /// </summary>
        private void UpdatePlayerStats()
        {
            GameManager gameManager = GameManager.GetInstance();
            SQLiteDB gameDatabase = DatabaseManager.GetGameDatabase();

            if (HomeTeam != null)
            {
                for (int i = 0; i < HomeTeam.Players.Length; ++i)
                {
                    gameManager.UpdatePlayersStats(gameDatabase, HomeTeam.Players[i]);
                }
            }

            if (AwayTeam != null)
            {
                for (int i = 0; i < AwayTeam.Players.Length; ++i)
                {
                    gameManager.UpdatePlayersStats(gameDatabase, AwayTeam.Players[i]);
                }
            }
        }

        /// <summary>
        /// Scores a forfeit as 0 for the side that quit and 30 for the other; for example, homeQuit
        /// true gives a home score of 0 and an away score of 30. The match is then marked
        /// completed.
        /// </summary>
        private void ResetTeamDataForForfeit(bool homeQuit)
        {
            TeamGameStats homeStats = new TeamGameStats();
            TeamGameStats awayStats = new TeamGameStats();

            homeStats.TeamScore = (homeQuit) ? 0 : 30;
            awayStats.TeamScore = (homeQuit) ? 30 : 0;

            GameManager game = GameManager.GetInstance();

            game.SetHomeGameStats(homeStats);
            game.SetAwayGameStats(awayStats);

            GameData gameData = game.GetGameData();
            gameData.Completed = true;

            homeStats.TeamName = gameData.HomeTeam.GetTeamName();
            awayStats.TeamName = gameData.AwayTeam.GetTeamName();
        }

        /// <summary>
        /// Copies the live scores into each team's stats and hands them to the game manager. It
        /// records the clock text and fills in the team names. The match is marked completed once
        /// the clock shows 80 or more total minutes.
        /// </summary>
        protected virtual void CalculateTeamData()
        {
            TeamGameStats homeStats, awayStats;
            homeStats = HomeTeam.GetTeamStats();
            awayStats = AwayTeam.GetTeamStats();

            homeStats.TeamScore = HomeTeamScore;
            awayStats.TeamScore = AwayTeamScore;

            GameManager game = GameManager.GetInstance();
            // Uses the game manager's implicit truth test, so a missing manager skips everything
            // below.
            if (game)
            {
                game.SetHomeGameStats(homeStats);
                game.SetAwayGameStats(awayStats);

                GameData gameData = game.GetGameData();
                if(gameData != null)
                {
                    gameData.SetCurrentTime(matchClock.ToString());
                    if(matchClock.TotalMinutes >= 80.0)
                    {
                        gameData.Completed = true;
                    }

                    if(gameData.HomeTeam != null)
                    {
                        homeStats.TeamName = gameData.HomeTeam.GetTeamName();
                    }

                    if (gameData.AwayTeam != null)
                    {
                        awayStats.TeamName = gameData.AwayTeam.GetTeamName();
                    }
                }
            }
        }

        #region Set play / transitions

        /// <summary>
        /// Restarts with a kickoff. The order is: hide the tee, make substitutions, reset the gain
        /// line, hand over possession, place both teams, clear infringements, and enter Kickoff.
        /// Entering Kickoff switches the camera, arms the illegal-kickoff check and clears
        /// IsEndOfHalf. A human kicking team also gets a button prompt over its kickoff taker.
        /// </summary>
        public void ResetToKickoff(Team possessionTeam)
        {
            Ball.HideTee();
            CheckSubstitutions();
            GainLinePosition = Vector3.zero;
            PossessionTeam = possessionTeam;

            HomeTeam.PositionPlayersForKickoff((possessionTeam == HomeTeam));
            AwayTeam.PositionPlayersForKickoff((possessionTeam == AwayTeam));

            RulesManager.ClearInfringements();
            State = GameState.Kickoff;

            GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition() {Type = CameraTransition.TransitionType.TransitionToKickoff});

            if (possessionTeam.IsHumanControlled)
            {
                // Show the button prompt when the possession team has the kick off.
                ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(possessionTeam.KickoffTaker.Position);
            }
        }

        public void ResetToOpenPlay()
        {
        }

        /// <summary>
        /// Entering Lineout resets the frame countdown, so LineoutSetupUpdate teleports the players
        /// again two frames later.
        /// </summary>
        public virtual void ResetToLineout()
        {
            TeamMomentumManager.GetInstance().CalculateTeamsMomentum();

            State = GameState.Lineout;
            TeleportToLineout();
        }

        public void ResetLineoutDelay()
        {
            lineoutFrameDelay = ONE_FRAME;
        }

        /// <summary>
        /// Gives possession to LineoutTeam, places both teams around the out-of-bounds spot, and
        /// hands the ball to that team's hooker. LineoutTeam must therefore have a player in the
        /// hooker role.
        /// </summary>
        public void TeleportToLineout()
        {
            RulesManager.ClearInfringements();

            PossessionTeam = LineoutTeam;
            Player hooker = PossessionTeam.GetPlayerByCurrentRole(PlayerRole.Hooker);
            HomeTeam.PositionPlayersForLineout(PossessionTeam == HomeTeam, RulesManager.OutOfBoundsHelper.OutOfBoundsPosition, PossessionTeam == HomeTeam ? hooker : null);
            AwayTeam.PositionPlayersForLineout(PossessionTeam == AwayTeam, RulesManager.OutOfBoundsHelper.OutOfBoundsPosition, PossessionTeam == AwayTeam ? hooker : null);

            // A ball held by anyone other than the hooker is released first, so the hooker can
            // take it.
            if (!hooker.HasBall &&
                Ball.IsHeld)
            {
                Ball.SetHeldOverride(null);
            }

            hooker.HoldBall(false);
            hooker.Animator.Play(PlayerAnimator.LineoutHookerIdleState);

            GainLinePosition = RulesManager.OutOfBoundsHelper.OutOfBoundsPosition;
        }

        /// <summary>
        /// Resets both teams and lines them up for a conversion, with the possession team as the
        /// kicking side.
        /// </summary>
        public void TeleportToConversionLineup()
        {
            ResetTeams();
            HomeTeam.PositionPlayersForConversionKick((possessionTeam == HomeTeam));
            AwayTeam.PositionPlayersForConversionKick((possessionTeam == AwayTeam));
        }

        /// <summary>
        /// The kick spot becomes the infringement position, and the place-kick sequence is told to
        /// position the ball for the possession team's place kicker.
        /// </summary>
        public void TeleportToKickAtGoal(Vector3 kickPosition)
        {
            RulesManager.InfringementPosition = kickPosition;
            HomeTeam.PositionPlayersForPenaltyKickAtGoal((possessionTeam == HomeTeam));
            AwayTeam.PositionPlayersForPenaltyKickAtGoal((possessionTeam == AwayTeam));

            GameEventManager.Instance.FireEvent<PlaceKickPlayerMessage>(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.PositionBall, KickingPlayer = possessionTeam.PlaceKickTaker });
        }

        /// <summary>
        /// Sets up a scrum at the origin for the current possession team without changing state;
        /// SetupScrum below is the variant that also enters Scrum.
        /// </summary>
        public void ResetToScrum()
        {
            Scrum.GetInstance().SetupScrum(Vector3.zero, possessionTeam);
        }

        /// <summary>
        /// The gain line is read from the scrum's current position, so the scrum must already have
        /// been placed before this call.
        /// </summary>
        public void SetupScrum(Team teamWithPossession)
        {
            ResetTeams();
            RulesManager.ClearInfringements();
            PossessionTeam = teamWithPossession;

            State = GameState.Scrum;
            GainLinePosition = Scrum.GetInstance().ScrumPosition;
        }

        /// <summary>
        /// Withdraws the quick-penalty offer, picks a taker if none is set, and enters
        /// QuickPenalty. The penalty is taken immediately when the taker is already within range of
        /// the mark.
        /// </summary>
        public void SetupQuickPenalty()
        {
            RulesManager.EligibleForQuickPenalty = false;
            TakeQuickPenaltyImmidiately = false;
            ButtonPromptManager.GetInstance().HideButtonPrompts();

            // If the ball is held by an opponent, it is released and a new taker is chosen. If it
            // is held by a teammate, that player becomes the taker. If it is loose, a taker is
            // chosen.
            if (possessionTeam.QuickPenaltyTaker == null)
            {
                if (Ball.IsHeld)
                {
                    if (Ball.HoldingPlayer.Team != possessionTeam)
                    {
                        Ball.SetHeldOverride(null);
                        possessionTeam.DetermineQuickPenaltyTaker();
                    }
                    else
                    {
                        possessionTeam.QuickPenaltyTaker = Ball.HoldingPlayer;
                    }
                }
                else
                {
                    possessionTeam.DetermineQuickPenaltyTaker();
                }
            }

            // Assumes a taker has been found by the steps above.
            if (Vector3.Distance(possessionTeam.QuickPenaltyTaker.Position, RulesManager.InfringementPosition) <= RulesTunables.GetInstance().ImmidiateQuickPenaltyRange)
            {
                TakeQuickPenaltyImmidiately = true;
            }

            State = GameState.QuickPenalty;
        }

        /// <summary>
        /// Takes the quick lineout offer, so PendingLineoutUpdate does not set it up again, and
        /// makes sure a taker exists before entering QuickLineout.
        /// </summary>
        public void SetupQuickLineout()
        {
            EligibleForQuickLineout = false;
            ButtonPromptManager.GetInstance().HideButtonPrompts();

            if (possessionTeam.QuickLineoutTaker == null)
            {
                possessionTeam.DetermineQuickLineoutTaker();
            }

            State = GameState.QuickLineout;
        }

        /// <summary>
        /// Schedules a drop out for the given team behind injury processing and a transition, with
        /// a button prompt over the kicker for human teams.
        /// </summary>
        public void ResetTo22DropOut(Team team)
        {
            FinalizeInjuryProcessing = () => GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    // Does nothing if the match has moved into EndOfHalf, Halftime or Fulltime by
                    // the time the transition callback runs.
                    if (State != GameState.EndOfHalf &&
                        State != GameState.Halftime &&
                        State != GameState.Fulltime)
                    {
                        CheckSubstitutions();
                        ResetTeams();
                        RulesManager.ClearInfringements();
                        PossessionTeam = team;
                        HomeTeam.PositionPlayersFor22DropOut((possessionTeam == HomeTeam));
                        AwayTeam.PositionPlayersFor22DropOut((possessionTeam == AwayTeam));

                        State = GameState.DropOut;

                        GainLinePosition = DropOutPosition;

                        GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                        GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition() {Type = CameraTransition.TransitionType.TransitionToDropout});
                        if (possessionTeam.IsHumanControlled)
                        {
                            // Show the button prompt when the possession team has the drop out.
                            ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(possessionTeam.KickoffTaker.Position);
                        }
                    }
                });

            ProcessInjuriesIfNeeded();
        }

        /// <summary>
        /// A kick at goal needs no transition. After injury processing it clears infringements,
        /// frees the ball and enters PenaltyKickForGoal at the infringement spot.
        /// </summary>
        public void ResetToKickAtGoal(Team teamWithPossession)
        {
            FinalizeInjuryProcessing = () =>
                {
                    RulesManager.ClearInfringements();
                    Ball.SetHeldOverride(null);

                    NextActionPosition = RulesManager.InfringementPosition;
                    PossessionTeam = teamWithPossession;

                    State = GameState.PenaltyKickForGoal;

                    GainLinePosition = RulesManager.InfringementPosition;
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                };

            ProcessInjuriesIfNeeded();
        }

        /// <summary>
        /// Schedules a penalty punt behind injury processing and a transition. It resets both
        /// teams, places them for the punt and enters PenaltyPunt at the infringement spot.
        /// </summary>
        public void ResetToPunt(Team teamWithPossession)
        {
            FinalizeInjuryProcessing = () =>
                GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                    {
                        CheckSubstitutions();

                        RulesManager.ClearInfringements();
                        ResetTeams();
                        PossessionTeam = teamWithPossession;

                        // Worked case: with TargetDirection 1 and the infringement at z = -30, the
                        // first test holds. If State is still FreeKick when the callback runs,
                        // BallKickedFromFreeKick is set.
                        if ((possessionTeam.TargetDirection == 1 &&
                             RulesManager.InfringementPosition.z < -28.0f)
                            || (possessionTeam.TargetDirection == -1 &&
                                RulesManager.InfringementPosition.z > 28.0f))
                        {
                            if (State == GameState.FreeKick)
                            {
                                BallKickedFromFreeKick = true;
                            }
                        }

                        HomeTeam.PositionPlayersForPenaltyPunt((possessionTeam == HomeTeam));
                        AwayTeam.PositionPlayersForPenaltyPunt((possessionTeam == AwayTeam));
                        State = GameState.PenaltyPunt;

                        GainLinePosition = RulesManager.InfringementPosition;
                        GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                        GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition() {Type = CameraTransition.TransitionType.TransitionToPenaltyPunt});

                        if (possessionTeam.IsHumanControlled)
                        {
                            // Show the button prompt when the possession team has the penalty.
                            ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(possessionTeam.PuntTaker.Position);
                        }
                    });

            ProcessInjuriesIfNeeded();
        }

        /// <summary>
        /// Like ResetToPunt, but it enters PenaltyRun and places players for a run. The prompt
        /// still follows the punt taker.
        /// </summary>
        public void ResetToRun(Team teamWithPossession)
        {
            FinalizeInjuryProcessing = () =>
                GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                    {
                        CheckSubstitutions();
                        RulesManager.ClearInfringements();
                        ResetTeams();
                        PossessionTeam = teamWithPossession;

                        HomeTeam.PositionPlayersForPenaltyRun((possessionTeam == HomeTeam));
                        AwayTeam.PositionPlayersForPenaltyRun((possessionTeam == AwayTeam));

                        GainLinePosition = RulesManager.InfringementPosition;
                        State = GameState.PenaltyRun;

                        if (possessionTeam.IsHumanControlled)
                        {
                            // Show the button prompt when the possession team has the penalty.
                            ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                            ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(possessionTeam.PuntTaker.Position);
                        }

                        GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                    });

            ProcessInjuriesIfNeeded();
        }

        /// <summary>
        /// Flips both teams' target directions; halftime, fulltime, extra time and sudden death all
        /// call it.
        /// </summary>
        public void SwitchTeamSides()
        {
            HomeTeam.SwitchTeamTargetDirection();
            AwayTeam.SwitchTeamTargetDirection();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Every listener added here has a matching removal in ReleaseEventHandlers. Adding one
        /// without the other leaves it attached after OnDestroy.
        /// </summary>
        protected virtual void RegisterEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<Halftime>(OnHalftime);
            GameEventManager.Instance.AddEventListener<Fulltime>(OnFulltime);
            GameEventManager.Instance.AddEventListener<ExtraTime>(OnExtraTime);
            GameEventManager.Instance.AddEventListener<SuddenDeath>(OnSuddenDeath);
            GameEventManager.Instance.AddEventListener<BallInPlay>(OnBallInPlay);
            GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
            GameEventManager.Instance.AddEventListener<PlayerInjured>(OnPlayerInjured);
            GameEventManager.Instance.AddEventListener<BallTouchedDown>(OnBallTouchedDown);
            GameEventManager.Instance.AddEventListener<BallHeld>(OnBallHeld);
            GameEventManager.Instance.AddEventListener<BallBounce>(OnBounceBall);
            GameEventManager.Instance.AddEventListener<ScrumEnded>(OnScrumEnded);
            GameEventManager.Instance.AddEventListener<MaulEnded>(OnMaulEnded);
            GameEventManager.Instance.AddEventListener<MaulStart>(OnMaulFormed);
            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChanged);
            GameEventManager.Instance.AddEventListener<KickAtGoalMissed>(OnKickAtGoalMissed);
            GameEventManager.Instance.AddEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignedOut);
        }

        /// <summary>
        /// Does nothing when the event manager no longer exists.
        /// </summary>
        protected virtual void ReleaseEventHandlers()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<Halftime>(OnHalftime);
                GameEventManager.Instance.RemoveEventListener<Fulltime>(OnFulltime);
                GameEventManager.Instance.RemoveEventListener<ExtraTime>(OnExtraTime);
                GameEventManager.Instance.RemoveEventListener<SuddenDeath>(OnSuddenDeath);
                GameEventManager.Instance.RemoveEventListener<BallInPlay>(OnBallInPlay);
                GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
                GameEventManager.Instance.RemoveEventListener<PlayerInjured>(OnPlayerInjured);
                GameEventManager.Instance.RemoveEventListener<BallTouchedDown>(OnBallTouchedDown);
                GameEventManager.Instance.RemoveEventListener<BallHeld>(OnBallHeld);
                GameEventManager.Instance.RemoveEventListener<BallBounce>(OnBounceBall);
                GameEventManager.Instance.RemoveEventListener<ScrumEnded>(OnScrumEnded);
                GameEventManager.Instance.RemoveEventListener<MaulEnded>(OnMaulEnded);
                GameEventManager.Instance.RemoveEventListener<MaulStart>(OnMaulFormed);
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChanged);
                GameEventManager.Instance.RemoveEventListener<KickAtGoalMissed>(OnKickAtGoalMissed);
                GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignedOut);
            }
        }

        /// <summary>
        /// Reapplies the knock-on, offside and forward-pass switches from the game options. It
        /// resets the ruck offside line when markers are turned off during a ruck.
        /// </summary>
        public void OnSettingsChanged(SettingsChanged eventData)
        {
            GameManager game = GameManager.GetInstance();
            if (game != null)
            {
                GameOptions gameOptions = game.GetGameOptions();
                if (gameOptions != null)
                {
                    RulesTunables.GetInstance().KnockOns = gameOptions.KnockOnsEnabled;
                    RulesTunables.GetInstance().EnforceOffsides = gameOptions.OffsidesEnabled;
                    RulesTunables.GetInstance().ForwardPass = gameOptions.ForwardPassingEnabled;

                    if (State == GameState.Ruck)
                    {
                        if (!gameOptions.OffsideMarkersEnabled)
                        {
                            RulesManager.OffsideHelper.ResetRuckOffsideLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Team stats are taken before the sides switch. Health is then updated for the break, and
        /// the end-of-half camera pan runs.
        /// </summary>
        public void OnHalftime(Halftime eventData)
        {
            GameplayTransitionManager.StartTransition<ScreenFadeTransition>(() =>
                {
                    CalculateTeamData();

                    State = GameState.Halftime;

                    SwitchTeamSides();
                    HomeTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.Halftime);
                    AwayTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.Halftime);

                    TriggerCameraPan(CameraTransition.TransitionType.TransitionToEndOfHalf);
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// The team that did not take the opening kickoff restarts the second half.
        /// </summary>
        public void ResumeFromHalftime()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    ResetToKickoff(openingKickoffTeam.OtherTeam);
                    matchClock.SetupSecondHalf();
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// Starts the next period from the opening kicker and prepares the clock according to the
        /// tie-break setting. With no tie-break, the clock is left as it is.
        /// </summary>
        public void ResumeFromFulltime()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    ResetToKickoff(openingKickoffTeam);
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });

            GameManager game = GameManager.GetInstance();
            if (game != null)
            {
                GameSettings gameSettings = game.GetGameSettings();

                if (gameSettings != null)
                {
                    switch (gameSettings.CurrentTieBreakSetting)
                    {
                        case GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME:
                            matchClock.SetupFirstExtraTime();
                            break;
                        // Each sudden death period raises the count, and the clock is given the
                        // same value.
                        case GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_SUDDEN_DEATH:
                            ++SuddenDeathCount;
                            matchClock.suddenDeathCount = SuddenDeathCount;
                            matchClock.SetupSuddenDeath();
                            break;
                        case GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH:
                            matchClock.SetupFirstExtraTime();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The second extra-time period is kicked off by the team that did not open the match.
        /// </summary>
        public void ResumeFromFirstExtraTime()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    ResetToKickoff(openingKickoffTeam.OtherTeam);
                    matchClock.SetupSecondExtraTime();
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        public void ResumeFromSecondExtraTime()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    ResetToKickoff(openingKickoffTeam);
                    SuddenDeathCount++;
                    matchClock.suddenDeathCount = SuddenDeathCount;
                    matchClock.SetupSuddenDeath();
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// The kicker alternates with the count. An even count gives the restart to the team that
        /// did not open, an odd count to the opening kicker; for example, count 1 gives it to the
        /// opener and count 2 to the other team.
        /// </summary>
        public void ResumeFromSuddenDeath()
        {
            GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                {
                    if (SuddenDeathCount % 2 == 0)
                    {
                        ResetToKickoff(openingKickoffTeam.OtherTeam);
                    }
                    else
                    {
                        ResetToKickoff(openingKickoffTeam);
                    }
                    matchClock.SetupSuddenDeath();
                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// Sides switch before stats are calculated. Player stats are written for every game type
        /// except a friendly (FRIENDLY_MATCH).
        /// </summary>
        public void OnFulltime(Fulltime eventData)
        {
            GameplayTransitionManager.StartTransition<ScreenFadeTransition>(() =>
                {
                    State = GameState.Fulltime;

                    SwitchTeamSides();
                    CalculateTeamData();
                    GameManager game = GameManager.GetInstance();
                    if (game != null)
                    {
                        GameData gameData = game.GetGameData();
                        if (gameData != null && gameData.GameCondition != GameData.GameType.FRIENDLY_MATCH)
                        {
                            UpdatePlayerStats();
                        }
                    }

                    // The match ends here when IsGameOver allows it. Otherwise the camera pans,
                    // and PresentationFinished later opens the full-time menu.
                    if (IsGameOver())
                    {
                        EndMatch();
                    }
                    else
                    {
                        TriggerCameraPan(CameraTransition.TransitionType.TransitionToEndOfHalf);
                    }

                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so any SuddenDeathCount above zero goes straight to
        /// the score check. Otherwise State must be Fulltime, ExtraTime2 or SuddenDeath with the
        /// clock in extra time. Unequal scores end the match. Level scores end it only with no
        /// tie-break, or with the extra-time-only setting in ExtraTime2. For example, a count of 1
        /// and 15-12 gives true, while 15-15 under a sudden death setting gives false.
        /// </summary>
        public bool IsGameOver()
        {
            bool bMatchComplete = false;

            GameManager game = GameManager.GetInstance();
            if (game != null)
            {
                if ((State == GameState.Fulltime || State == GameState.ExtraTime2 || State == GameState.SuddenDeath) && MatchClock.InExtraTime || SuddenDeathCount > 0)
                {
                    if (HomeTeamScore == AwayTeamScore)
                    {
                        GameSettings gameSettings = game.GetGameSettings();
                        if (gameSettings != null)
                        {
                            if (gameSettings.CurrentTieBreakSetting == GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_NONE ||
                                (gameSettings.CurrentTieBreakSetting == GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME && State == GameState.ExtraTime2))
                            {
                                bMatchComplete = true;
                            }
                        }
                    }
                    else
                    {
                        bMatchComplete = true;
                    }
                }
            }

            return bMatchComplete;
        }

        /// <summary>
        /// Takes stats, switches sides and applies the extra-time health change. The first
        /// extra-time break pans the camera; the second can end the match.
        /// </summary>
        public void OnExtraTime(ExtraTime eventData)
        {
            GameplayTransitionManager.StartTransition<ScreenFadeTransition>(() =>
                {
                    CalculateTeamData();
                    SwitchTeamSides();
                    HomeTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.ExtraTime);
                    AwayTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.ExtraTime);

                    if (eventData.ExtraTimeCount == 1)
                    {
                        State = GameState.ExtraTime1;
                        TriggerCameraPan(CameraTransition.TransitionType.TransitionToEndOfHalf);
                    }
                    else if (eventData.ExtraTimeCount == 2)
                    {
                        State = GameState.ExtraTime2;

                        if (IsGameOver())
                        {
                            EndMatch();
                        }
                        else
                        {
                            TriggerCameraPan(CameraTransition.TransitionType.TransitionToEndOfHalf);
                        }
                    }

                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// Enters SuddenDeath and raises the count before IsGameOver runs, so a decided score ends
        /// the match at this break.
        /// </summary>
        public void OnSuddenDeath(SuddenDeath eventData)
        {
            GameplayTransitionManager.StartTransition<ScreenFadeTransition>(() =>
                {
                    CalculateTeamData();

                    State = GameState.SuddenDeath;

                    SwitchTeamSides();
                    SuddenDeathCount++;
                    matchClock.suddenDeathCount = SuddenDeathCount;
                    HomeTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.ExtraTime);
                    AwayTeam.UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent.ExtraTime);

                    if (IsGameOver())
                    {
                        EndMatch();
                    }
                    else
                    {
                        TriggerCameraPan(CameraTransition.TransitionType.TransitionToEndOfHalf);
                    }

                    GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                });
        }

        /// <summary>
        /// Reports a completed match that was not forfeited and pans to the game-over view.
        /// </summary>
        private void EndMatch()
        {
            GameEventManager.Instance.FireEvent<MatchComplete>(new MatchComplete { ForeFeit = false });
            TriggerCameraPan(CameraTransition.TransitionType.TransitionToGameOver);
        }

        /// <summary>
        /// Any ball-in-play event restarts the clock, whatever paused it.
        /// </summary>
        public void OnBallInPlay(BallInPlay eventData)
        {
            pauseMatchClock = false;
        }

        /// <summary>
        /// Only permanent injuries on human-controlled teams mark a substitution as pending.
        /// </summary>
        public void OnPlayerInjured(PlayerInjured eventData)
        {
            if (eventData.InjuryType == Player.PlayerInjuryTypes.Permanent && eventData.InjuredPlayer.Team.IsHumanControlled)
            {
                pendingSubstitution = true;
            }
        }

        /// <summary>
        /// A repeat call is ignored once quitting has begun. If no application flow exists, the
        /// flag is still set and nothing else happens.
        /// </summary>
        public void RestartMatch()
        {
            if (!isQuittingGame)
            {
                isQuittingGame = true;
                if (Static.ApplicationFlow != null)
                {
                    CleanUpGame();
                    StartCoroutine(WaitToQuit(QuitDestination.NewMatch));
                }
            }
        }

        public void QuitToMenu()
        {
            if (!isQuittingGame)
            {
                isQuittingGame = true;
                if (Static.ApplicationFlow != null)
                {
                    CleanUpGame();
                    StartCoroutine(WaitToQuit(QuitDestination.MainMenu));
                }
            }
        }

        public void QuitToSeasonMenu()
        {
            if (!isQuittingGame)
            {
                isQuittingGame = true;
                if (Static.ApplicationFlow != null)
                {
                    CleanUpGame();
                    StartCoroutine(WaitToQuit(QuitDestination.SeasonMenu));
                }
            }
        }

        /// <summary>
        /// This one sets the flag without checking it first, so it proceeds even if another quit is
        /// already under way.
        /// </summary>
        public void QuitToTitle()
        {
            isQuittingGame = true;
            if (Static.ApplicationFlow != null)
            {
                CleanUpGame();
                StartCoroutine(WaitToQuit(QuitDestination.Title));
            }
        }

        /// <summary>
        /// Shows the loading screen, marks the game as not loaded, and broadcasts the cleanup event
        /// before the scene changes.
        /// </summary>
        public void CleanUpGame()
        {
            ShowLoadingScreen();
            GameManager.GetInstance().IsGameLoaded = false;
            GameEventManager.Instance.FireEvent<GameOverCleanup>(new GameOverCleanup());
        }

        /// <summary>
        /// Waits one frame and then for any achievement save in progress, before queueing the state
        /// transition for the destination. None and Max queue nothing.
        /// </summary>
        public IEnumerator WaitToQuit(QuitDestination destination)
        {
            yield return null;

            // Let any pending save finish before leaving the match.
            while (AchievementManager.IsSaveInProgress())
            {
                yield return null;
            }

            switch (destination)
            {
                case QuitDestination.NewMatch:
                    Static.ApplicationFlow.QueueTransitionTo((ApplicationFlow.State) Static.States.matchLoadingState);
                    break;
                case QuitDestination.MainMenu:
                    Static.ApplicationFlow.QueueTransitionTo((ApplicationFlow.State) Static.States.menuLoadingState);
                    break;
                case QuitDestination.SeasonMenu:
                    Static.ApplicationFlow.QueueTransitionTo((ApplicationFlow.State) Static.States.seasonHubLoadingState);
                    break;
                case QuitDestination.Title:
                    Static.ApplicationFlow.QueueTransitionTo((ApplicationFlow.State) Static.States.titleLoadingState);
                    break;
            }
        }

        public void OnQuitToTitle(InputData obj)
        {
            GenericPopUpViewController.CloseWindow(obj);
            QuitToTitle();
        }

        /// <summary>
        /// Leaving to the season menu counts a non-friendly match as completed.
        /// </summary>
        public void OnQuitToSeasonMenu()
        {
            GameData gameData = GameManager.GetInstance().GetGameData();
            if (gameData.GameCondition != GameData.GameType.FRIENDLY_MATCH)
            {
                gameData.Completed = true;
            }

            QuitToSeasonMenu();
        }

        /// <summary>
        /// Only non-friendly matches get forfeit stats; a friendly is left unchanged.
        /// </summary>
        public void ForfeitTournamentMatch(bool homeQuit)
        {
            GameData gameData = GameManager.GetInstance().GetGameData();
            if (gameData.GameCondition != GameData.GameType.FRIENDLY_MATCH)
            {
                ResetTeamDataForForfeit(homeQuit);
            }
        }

        public void CheckInjuriesAndCards()
        {
            HomeTeam.ProcessInjuriesAndCards();
            AwayTeam.ProcessInjuriesAndCards();
        }

        public void ClearInjuries()
        {
            HomeTeam.ClearInjuries();
            AwayTeam.ClearInjuries();
        }

        /// <summary>
        /// Lets CPU teams choose their own substitutions, performs any pending substitutions and
        /// refreshes role players. It then clears every remaining injury in the first
        /// Team.NumPlayers slots of both teams.
        /// </summary>
        public void CheckSubstitutions()
        {
            if (!HomeTeam.IsHumanControlled)
            {
                HomeTeam.CheckForCPUSubstitutions(true);
            }

            if (!AwayTeam.IsHumanControlled)
            {
                AwayTeam.CheckForCPUSubstitutions(false);
            }

            if (HomeTeam.PendingSubstitutions)
            {
                HomeTeam.PerformSubstitutions();
                HomeTeam.UpdateRolePlayers();
            }

            if (AwayTeam.PendingSubstitutions)
            {
                AwayTeam.PerformSubstitutions();
                AwayTeam.UpdateRolePlayers();
            }

            for (int i = 0; i < Team.NumPlayers; i++)
            {
                if (HomeTeam.Players[i].IsInjured)
                {
                    HomeTeam.Players[i].ClearInjury();
                    HomeTeam.ClearInjury(HomeTeam.Players[i]);
                }

                if (AwayTeam.Players[i].IsInjured)
                {
                    AwayTeam.Players[i].ClearInjury();
                    AwayTeam.ClearInjury(AwayTeam.Players[i]);
                }
            }
        }

        /// <summary>
        /// During a ruck, picking up the ball ends the ruck and starts offside enforcement. The one
        /// exception is a scrum half carrying out a kick action. In open play, the holder's
        /// position becomes the put-onside anchor while that check is active.
        /// </summary>
        public void OnBallHeld(BallHeld eventData)
        {
            switch (State)
            {
                case GameState.Ruck:
                    if (!eventData.Player.ScrumHalfLogic.IsPerformingScrumHalfAction ||
                        eventData.Player.Team.FormationScrumHalfAction != Team.ScrumHalfAction.Kick)
                    {
                        RulesManager.OffsideHelper.CanEnforceRuckOffside = true;
                        RulesManager.OffsideHelper.CheckForOffsideRuck();
                        EndRuck();
                    }
                    break;
                case GameState.OpenPlay:
                    if (RulesManager.OffsideHelper.CheckForPutOnside)
                    {
                        RulesManager.OffsideHelper.PutOnsideAnchor = eventData.Player.Position;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Records the kick, then handles it by state: open play with offside kickers, the penalty
        /// options (which return to open play), or everything else, including restarts, box kicks
        /// and place kicks.
        /// </summary>
        public void OnBallKicked(BallKicked eventData)
        {
            BallKickedPosition = new Vector3(Ball.Position.x, 0.0f, Ball.Position.z);
            BallKickedFromStoppage = false;
            LastKickType = eventData.KickType;

            if (State == GameState.OpenPlay && PossessionTeam.HasPlayersOffside)
            {
                RulesManager.OffsideHelper.CheckForPutOnside = true;

                // Players in front of the kicker within ten metres of where the ball lands are offside.
                RulesManager.OffsideHelper.TenMeterLawLine = Ball.GetNextBounce().z - 10.0f * PossessionTeam.TargetDirection;
                for (int i = 0; i < Team.NumPlayers; i++)
                {
                    if (PossessionTeam.Players[i].IsOffside &&
                        PossessionTeam.Players[i].Position.z * PossessionTeam.TargetDirection > RulesManager.OffsideHelper.TenMeterLawLine * PossessionTeam.TargetDirection)
                    {
                        RulesManager.OffsideHelper.UseTenMeterLaw = true;
                        break;
                    }
                }

                Ball.InitializeBallLandingIndicator();
                Ball.UpdateKickedBallMarkEligibility();
                Kicking.DetermineMarkEligibleKickType(LastKickType);
            }
            else if (State == GameState.PenaltyPunt || State == GameState.PenaltyRun || State == GameState.QuickPenalty)
            {
                State = GameState.OpenPlay;
            }
            else
            {
                // An open-play kick with nobody offside also reaches this branch. It then skips
                // these restart checks and still sets up the landing indicator and mark
                // eligibility below.
                if (eventData.KickType == Kicking.KickType.Kickoff || eventData.KickType == Kicking.KickType.DropOut)
                {
                    BallKickedFromStoppage = true;
                    State = GameState.OpenPlay;
                }

                // A box kick from a ruck, scrum or maul ends that formation through the same path
                // the formation would use itself.
                if (eventData.KickType == Kicking.KickType.ScrumHalfBox)
                {
                    if (State == GameState.Ruck)
                    {
                        RulesManager.OffsideHelper.CanEnforceRuckOffside = true;
                        RulesManager.OffsideHelper.CheckForOffsideRuck();
                        EndRuck();
                    }

                    if (State == GameState.Scrum)
                    {
                        GameEventManager.Instance.FireEvent<ScrumEnded>(new ScrumEnded());
                    }

                    if (State == GameState.Maul)
                    {
                        GameEventManager.Instance.FireEvent<MaulEnded>(new MaulEnded { PlayerId = eventData.KickingPlayer.PlayerId, EndReason = Maul.EndMaulReason.BallPlayed });
                    }
                }

                if (eventData.KickType == Kicking.KickType.Conversion)
                {
                    Player kicker = eventData.KickingPlayer;
                    if (kicker == null && PossessionTeam.PlaceKickTaker != null)
                    {
                        kicker = PossessionTeam.PlaceKickTaker;
                    }

                    // The count is raised when this kick event arrives. In the practice referee
                    // every such kick counts as a conversion.
                    if (kicker != null && kicker.GameStats != null)
                    {
                        if (State == GameState.PenaltyKickForGoal && !(this is PracticeReferee))
                        {
                            kicker.GameStats.NumberOfPenaltyGoals++;
                        }
                        else
                        {
                            kicker.GameStats.NumberOfConversions++;
                        }
                    }
                }
                else
                {
                    Ball.InitializeBallLandingIndicator();
                    Ball.UpdateKickedBallMarkEligibility();
                    Kicking.DetermineMarkEligibleKickType(LastKickType);
                }
            }
        }

        /// <summary>
        /// A bounce in open play ends any chance to call a mark and clears the prompts. It also
        /// triggers the forward-pass check when the ball was last passed.
        /// </summary>
        public void OnBounceBall(BallBounce eventData)
        {
            if (State == GameState.OpenPlay)
            {
                RulesManager.MarkHelper.CanDeclareMark = false;
                HomeTeam.CanCallForMark = false;
                AwayTeam.CanCallForMark = false;
                RulesManager.MarkHelper.ClearMark();
                ButtonPromptManager.GetInstance().HideButtonPrompts();
                Kicking.DetermineMarkEligibleKickType(Kicking.KickType.None);

                if (Ball.WasPassedWhenLastHeld)
                {
                    RulesManager.ForwardPassHelper.CheckForForwardPass();
                }
            }
        }

        /// <summary>
        /// Ignored during break and end-of-half states. A grounding in the opponents' end zone
        /// scores a try when nothing is pending or the scorer's team holds the advantage, unless a
        /// scrum infringement or penalty is under way. A grounding in the team's own end zone gives
        /// a drop out, or a scrum via OnBallGroundedInOwnGoal, depending on whether the team ever
        /// left that zone.
        /// </summary>
        public void OnBallTouchedDown(BallTouchedDown eventData)
        {
            if (State == GameState.EndOfHalf ||
                State == GameState.ExtraTime1 ||
                State == GameState.ExtraTime2 ||
                State == GameState.Halftime ||
                State == GameState.Fulltime ||
                State == GameState.SuddenDeath)
            {
                return;
            }

            Player player = eventData.Player;

            if ((player.HasBall || player.Animator.IsInStandingTryState()) &&
                player.IsInOpponentEndZone(0.0f) && Ball.IsInBounds() && Ball.IsInEndZone())
            {
                if (RulesManager.PendingInfringement == RulesManager.InfringementState.None ||
                    ReferenceEquals(RulesManager.AdvantageTeam, player.Team))
                {
                    if (State != GameState.ScrumInfringement && State != GameState.Penalty)
                    {
                        ScoreTry(player);
                    }
                }
            }
            else if (player.HasBall && player.IsInOwnEndZone() && Ball.IsInBounds() && Ball.IsInEndZone())
            {
                if (player.Team.NeverLeftOwnEndzone)
                {
                    GameHudViewController.Side side = GameHudViewController.Side.NONE;

                    if (PossessionTeam == HomeTeam)
                    {
                        side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
                    }
                    else if (PossessionTeam == AwayTeam)
                    {
                        side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
                    }

                    GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_DROP_OUT"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_TOUCH_DOWN", player.Team.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);

                    // In extra time, the grounding ends the half instead of restarting play.
                    if (matchClock.InExtraTime)
                    {
                        State = GameState.EndOfHalf;
                    }
                    else
                    {
                        State = GameState.PendingDropout;
                        GameEventManager.Instance.FireEvent<AudioStoppage>(new AudioStoppage { StoppageType = AudioStoppageType.DropOut, StoppageReason = AudioStoppageReason.Touchdown, Team = player.Team });

                        DropOutPosition = new Vector3(0.0f, 0.0f, -28.0f * player.TargetGoalDirection);
                        ResetTo22DropOut(player.Team);
                    }
                }
                else
                {
                    OnBallGroundedInOwnGoal(player);
                }
            }
        }

        /// <summary>
        /// Awards the other team a scrum after the ball is grounded in the defending team's own
        /// goal. x is clamped to ±26.82 and z = -TargetDirection × 44.82. For example, a player at
        /// x = -30 with direction 1 gives a scrum at (-26.82, 0, -44.82). In extra time the half
        /// ends instead. Subclasses can override this.
        /// </summary>
        protected virtual void OnBallGroundedInOwnGoal(Player groundingPlayer)
        {
            float posX = 0.0f;

            if (groundingPlayer.Position.x < -26.82f)
            {
                posX = -26.82f;
            }
            else if (groundingPlayer.Position.x > 26.82f)
            {
                posX = 26.82f;
            }
            else
            {
                posX = groundingPlayer.Position.x;
            }

            GameHudViewController.Side side = GameHudViewController.Side.NONE;

            if (PossessionTeam == HomeTeam)
            {
                side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
            }
            else if (PossessionTeam == AwayTeam)
            {
                side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
            }

            GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_TOUCH_DOWN", groundingPlayer.Team.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);

            if (matchClock.InExtraTime)
            {
                State = GameState.EndOfHalf;
            }
            else
            {
                GameEventManager.Instance.FireEvent<AudioStoppage>(new AudioStoppage { StoppageType = AudioStoppageType.Scrum, StoppageReason = AudioStoppageReason.Touchdown, Team = groundingPlayer.Team.OtherTeam });

                FinalizeInjuryProcessing =
                () => Scrum.GetInstance().SetupScrum(new Vector3(posX, 0,
                    (-groundingPlayer.Team.TargetDirection *
                     44.82f)),
                groundingPlayer.Team.OtherTeam);

                ProcessInjuriesIfNeeded();
            }
        }

        #endregion

        /// <summary>
        /// Exit work for the old state runs first, then entry work for the new one, then
        /// TimeInState is zeroed. State still returns currentState throughout this method.
        /// </summary>
        private void OnChangeState(GameState currentState, GameState newState)
        {
            switch (currentState)
            {
                case GameState.Conversion:
                case GameState.PenaltyKickForGoal:
                    // Leaving a place-kick state ends the place-kick sequence and clears the
                    // free-kick infringement flag.
                    placeKicks.ExitState();

                    // Set FreeKickInfringement to false when exiting penalty kick states
                    RulesManager.MarkHelper.FreeKickInfringement = false;
                    break;
                case GameState.OpenPlay:
                    HomeTeam.ResetDecisionFlags();
                    AwayTeam.ResetDecisionFlags();
                    break;
                case GameState.PendingLineout:
                    break;
                case GameState.Lineout:
                    HomeTeam.LineoutTeam.LineoutFinished();
                    AwayTeam.LineoutTeam.LineoutFinished();
                    break;
                case GameState.Penalty:
                    // A penalty that began from a ruck ends that ruck and its offside line when
                    // the penalty is left. Any exit from Penalty marks the next kick as coming
                    // from a penalty.
                    if (RulesManager.PenaltyFromRuck)
                    {
                        Ruck.GetInstance().EndRuck();
                        RulesManager.OffsideHelper.ResetRuckOffsideLine();
                    }
                    RulesManager.PenaltyFromRuck = false;

                    BallKickedFromPenalty = true;
                    break;
                case GameState.PenaltyRun:
                case GameState.PenaltyPunt:
                    RulesManager.MarkHelper.FreeKickInfringement = false;
                    break;
                case GameState.Scrum:
                    RulesManager.MarkHelper.FreeKickInfringement = false;
                    TimeSinceLastFormation = 0.0f;
                    break;
                case GameState.Ruck:
                case GameState.Maul:
                    TimeSinceLastFormation = 0.0f;
                    break;
            }

            switch (newState)
            {
                case GameState.Ruck:
                    RulesManager.OffsideHelper.CanEnforceRuckOffside = false;
                    allowDropGoals = true;
                    RulesManager.OffsideHelper.PutOnsideAnchor = Vector3.down;
                    RulesManager.DenyQuickPenalties = true;

                    GameEventManager.Instance.FireEvent<RuckStart>(new RuckStart());
                    break;
                case GameState.Scrum:
                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();

                    pauseMatchClock = true;

                    // A scrum chosen from a free kick keeps drop goals off; any other scrum turns
                    // them back on.
                    if (currentState != GameState.FreeKick)
                    {
                        allowDropGoals = true;
                    }

                    GameEventManager.Instance.FireEvent<ScrumStart>(new ScrumStart());
                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage() {StoppageType = StoppageTypes.Scrum});
                    break;
                case GameState.Maul:
                    allowDropGoals = true;
                    break;
                case GameState.PendingLineout:
                    // Sets up the lineout and clears prompts and the mark chance. Quick lineout
                    // eligibility is checked, except in practice, and the prompt flag is reset.
                    Lineout.GetInstance().SetupLineout();

                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                    ButtonPromptManager.GetInstance().HideButtonPrompts();

                    RulesManager.MarkHelper.CanDeclareMark = false;
                    HomeTeam.CanCallForMark = false;
                    AwayTeam.CanCallForMark = false;
                    
                    // No need to determine quick lineoutees here for the practice scene.
                    if (!(this is PracticeReferee))
                    {
                        DetermineQuickLineOutEligibility();
                    }

                    allowDropGoals = true;
                    showQuickLineoutPrompt = false;
                    break;
                case GameState.Lineout:
                    pauseMatchClock = true;

                    ButtonPromptManager.GetInstance().HideButtonPrompts();
                    ResetTeams();
                    HomeTeam.LineoutTeam.ResetLineoutOffense();
                    AwayTeam.LineoutTeam.ResetLineoutOffense();
                    // Restarts the frame countdown that LineoutUpdate uses to teleport and set up
                    // the players.
                    ResetLineoutDelay();
                    break;
                case GameState.PostTry:
                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                    postTryDelay = Tunables.GetInstance().ScoreTryTransitionDelay;
                    waitForTransition = false;
                    break;
                case GameState.Conversion:
                    placeKicks.EnterConversionState();
                    break;
                case GameState.Kickoff:
                    CameraManager.GetInstance().SwitchToSelectedCamera();

                    GameEventManager.Instance.FireEvent<KickOffState>(new KickOffState());

                    NextActionPosition = Vector3.zero;
                    RulesManager.IllegalKickoffHelper.CheckForIllegalKickOff = true;

                    allowDropGoals = true;
                    IsEndOfHalf = false;
                    break;
                case GameState.DropOut:
                    CameraManager.GetInstance().SwitchToSelectedCamera();
                    NextActionPosition = DropOutPosition;

                    allowDropGoals = true;
                    break;
                case GameState.OpenPlay:
                    pauseMatchClock = false;
                    pendingSubstitution = false;
                    CameraManager.GetInstance().SwitchToSelectedCamera();
                    break;
                case GameState.Penalty:
                    InGameHUDManager.GetInstance().HideAllControlUI();
                    allowDropGoals = true;
                    // Remembers that this penalty came from a ruck, so leaving Penalty later ends
                    // that ruck.
                    if (currentState == GameState.Ruck)
                    {
                        RulesManager.PenaltyFromRuck = true;
                    }

                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage() { StoppageType = StoppageTypes.Penalty });
                    break;
                case GameState.FreeKick:
                    InGameHUDManager.GetInstance().HideAllControlUI();
                    // Drop goals stay off until possession changes in open play or one of the
                    // states listed on allowDropGoals is entered.
                    allowDropGoals = false;
                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage() {StoppageType = StoppageTypes.FreeKick});
                    break;
                case GameState.ScrumInfringement:
                    scrumDelay = Tunables.GetInstance().ScrumInfringementDelay;
                    break;
                case GameState.QuickPenalty:
                case GameState.PenaltyRun:
                case GameState.PenaltyPunt:
                    if (newState == GameState.QuickPenalty)
                    {
                        quickPenaltyFailSafeTimer = RulesTunables.GetInstance().QuickPenaltyFailSafeTime;
                    }

                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage {StoppageType = StoppageTypes.Penalty});
                    break;
                case GameState.PenaltyKickForGoal:
                    GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage {StoppageType = StoppageTypes.Penalty});
                    placeKicks.EnterKickAtGoalState();
                    break;
                case GameState.EndOfHalf:
                    IsEndOfHalf = true;
                    ClearInjuries();
                    // Ending a ruck here calls the State setter again from inside this method. The
                    // nested call briefly switches to OpenPlay, and the outer setter then
                    // overwrites it with EndOfHalf.
                    if (currentState == GameState.Ruck)
                    {
                        EndRuck();
                    }
                    else if (currentState == GameState.Scrum)
                    {
                        HomeTeam.ScrumTeam.EndScrum();
                        AwayTeam.ScrumTeam.EndScrum();
                    }
                    else if (currentState == GameState.Maul)
                    {
                        HomeTeam.MaulTeam.EndMaul();
                        AwayTeam.MaulTeam.EndMaul();
                    }

                    break;
                case GameState.Halftime:
                case GameState.Fulltime:
                case GameState.ExtraTime1:
                case GameState.ExtraTime2:
                case GameState.SuddenDeath:
                    // IsEndOfHalf is raised for a break state only when the clock has signalled
                    // the end of the half.
                    if (matchClock.HalfSignaled)
                    {
                        IsEndOfHalf = true;
                    }

                    break;
                case GameState.PreGame:
                    // Home is positioned with true and away with false, then the one-second
                    // pre-game delay begins.
                    HomeTeam.PositionPlayersForPreGame(true);
                    AwayTeam.PositionPlayersForPreGame(false);
                    preGameDelay = 1.0f;
                    break;
                case GameState.ProcessInjuries:
                    // The wait applies only when someone is injured. Suspensions alone give 0, so
                    // cards are checked on the first update.
                    if (HomeTeam.HasInjuredPlayer || AwayTeam.HasInjuredPlayer)
                    {
                        injuryProcessingDelay = StandardInjuryProcessingDelay;
                    }
                    else
                    {
                        injuryProcessingDelay = 0;
                    }
                    break;
                default:
                    break;
            }

            TimeInState = 0.0f;
        }

        /// <summary>
        /// Counts the injury wait down only when no replay holds it back, that is, when no replay
        /// is showing, its marker has been reached, or it is not force-paused. Injuries and cards
        /// are checked once, on the frame the wait drops below zero.
        /// </summary>
        private void UpdateProcessInjuries(float deltaTime)
        {
            if (!ReplayManager.Exists() || !ReplayManager.IsShowingReplaySafe() || ReplayManager.Instance.IsMarkerReached || !ReplayManager.Instance.ForcePause)
            {
                if (injuryProcessingDelay >= 0)
                {
                    injuryProcessingDelay -= deltaTime;
                    if (injuryProcessingDelay < 0)
                    {
                        CheckInjuriesAndCards();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the pending restart once and drops it. This happens while State is
        /// DoneProcessingInjuries, so a callback that sets no state leaves the match there.
        /// </summary>
        private void UpdateDoneProcessingInjuries()
        {
            if (FinalizeInjuryProcessing != null)
            {
                FinalizeInjuryProcessing();
            }

            FinalizeInjuryProcessing = null;
        }

        /// <summary>
        /// When either team has an injured or suspended player, this enters ProcessInjuries and
        /// leaves the callback for later. Otherwise, or when injuries are already being processed,
        /// it runs the callback now and clears it.
        /// </summary>
        public void ProcessInjuriesIfNeeded()
        {
            if (State != GameState.ProcessInjuries && State != GameState.DoneProcessingInjuries
                && (HomeTeam.HasInjuredPlayer || AwayTeam.HasInjuredPlayer || HomeTeam.HasSuspendedPlayer || AwayTeam.HasSuspendedPlayer))
            {
                State = GameState.ProcessInjuries;
            }
            else
            {
                if (FinalizeInjuryProcessing != null)
                {
                    FinalizeInjuryProcessing();
                }

                FinalizeInjuryProcessing = null;
            }
        }

        /// <summary>
        /// Only a maul ended by the ball being played returns to open play; other end reasons leave
        /// the state alone.
        /// </summary>
        public void OnMaulEnded(MaulEnded eventData)
        {
            if (eventData.EndReason == Maul.EndMaulReason.BallPlayed)
            {
                State = GameState.OpenPlay;
            }
        }

        /// <summary>
        /// Any maul start moves the match into Maul, whatever the current state.
        /// </summary>
        public void OnMaulFormed(MaulStart data)
        {
            ballReleaseTimer = 0.0f;
            State = GameState.Maul;
        }

        public void OnScrumEnded(ScrumEnded eventData)
        {
            // Don't process the fact that the scrum ended if we aren't in the scrum state.
            if (State == GameState.Scrum)
            {
                State = GameState.OpenPlay;
            }
        }

        /// <summary>
        /// A missed kick at goal hides the tee, stops the kick and returns to open play.
        /// </summary>
        public void OnKickAtGoalMissed(KickAtGoalMissed eventData)
        {
            Ball.HideTee();
            Ball.IsBeingKicked = false;
            State = GameState.OpenPlay;
        }

        /// <summary>
        /// Pauses the game and shows a single-button popup whose button quits to the title.
        /// </summary>
        public void OnPrimaryUserSignedOut(PrimaryUserSignedOut eventData)
        {
            GameEventManager.Instance.FireEvent<PauseGameplay>(new PauseGameplay()
            {
                ShowPauseMenu = true
            });

            List<CallOutButtonData> buttons = new List<CallOutButtonData>();
            buttons.Add(new CallOutButtonData()
            {
                ButtonText = "STR_CONTINUE",
                InputButton = InputType.aButton,
                ButtonCallback = OnQuitToTitle
            });
            // The text key ends with the platform enum's name and is then upper-cased, so on
            // WindowsPlayer it becomes STR_POPUP_LEADPROFILESIGNEDOUT_WINDOWSPLAYER.
            string popupText = "STR_POPUP_LEADPROFILESIGNEDOUT_" + Application.platform;
            popupText = popupText.ToUpper();
            GenericPopUpViewController.ShowNewPopUp(buttons, GenericPopUpViewController.ButtonAlignment.Vertical, popupText, (Action) null, true);
        }

        #endregion

        /// <summary>
        /// Resets the formation referee before entering Ruck. The gain line comes from the ruck's
        /// current position.
        /// </summary>
        public void SetupRuck()
        {
            FormationReferee.Reset();

            State = GameState.Ruck;
            GainLinePosition = Ruck.GetInstance().RuckPosition;
        }

        /// <summary>
        /// Ends the ruck and its offside line, and returns to open play. Put-onside checks are
        /// armed when the opponents have offside players and no infringement is pending.
        /// </summary>
        private void EndRuck()
        {
            Ruck.GetInstance().EndRuck();
            RulesManager.OffsideHelper.ResetRuckOffsideLine();

            if (possessionTeam.OtherTeam.HasPlayersOffside &&
                RulesManager.PendingInfringement == RulesManager.InfringementState.None)
            {
                RulesManager.OffsideHelper.CheckForPutOnside = true;
            }
            State = GameState.OpenPlay;
        }

        /// <summary>
        /// The team that did not have possession kicks off next. The hidden-task event fires only
        /// when a transition is playing.
        /// </summary>
        public void PostConversionReset()
        {
            if (possessionTeam == HomeTeam)
            {
                ResetToKickoff(AwayTeam);
            }
            else
            {
                ResetToKickoff(HomeTeam);
            }

            if (GameplayTransitionManager.IsPlayingTransition)
            {
                GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
            }
        }

        /// <summary>
        /// Waits the given seconds of scaled frame time, then ends the period in sudden death or
        /// extra time, or else transitions back to a kickoff.
        /// </summary>
        protected virtual IEnumerator DelayConversionReset(float delay)
        {
            while (delay > 0.0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (SuddenDeathCount > 0)
            {
                State = GameState.EndOfHalf;
                GameEventManager.Instance.FireEvent<SuddenDeath>(new SuddenDeath {SuddenDeathCount = matchClock.suddenDeathCount});
            }
            else if (!MatchClock.InExtraTime)
            {
                GameplayTransitionManager.StartTransition<DiagonalBarTransition>(PostConversionReset);
            }
            else
            {
                State = GameState.EndOfHalf;
            }
        }

        /// <summary>
        /// The wait length comes from the tunable for how long the conversion is shown.
        /// </summary>
        public void ConversionReset()
        {
            float delay = Tunables.GetInstance().ConversionKickPresentationTimeOut;
            StartCoroutine(DelayConversionReset(delay));
        }

        /// <summary>
        /// Adds the try to the scorer's stats and score, clears infringements and broadcasts the
        /// try and the new score. It shows a single or multiple try message, sets the conversion
        /// spot and enters PostTry. The HUD side follows PossessionTeam rather than the scorer's
        /// team. Subclasses can override this.
        /// </summary>
        protected virtual void ScoreTry(Player player)
        {
            if (player.GameStats != null)
            {
                ++player.GameStats.NumberOfTries;
            }

            if (player.Team == HomeTeam)
            {
                HomeTeamScore += TRY_VALUE;
            }
            else
            {
                AwayTeamScore += TRY_VALUE;
            }

            RulesManager.ClearInfringements();

            // Worked values: a carry that started furthest back at z = -20 and scored at z = 50
            // has a distance of 70. With TargetGoalDirection 1, the relative start is -20.
            float distance = Mathf.Abs(player.FarthestBackZWithBall - Ball.Position.z);
            GameEventManager.Instance.FireEvent<ScoreTry>(new ScoreTry { ScorerId = player.PlayerId,
                                                                         Distance = distance,
                                                                         RelativeZStartPosition = player.FarthestBackZWithBall * player.TargetGoalDirection,
                                                                         HomeTeamScore = HomeTeamScore, AwayTeamScore = AwayTeamScore,
                                                                         DidHomeTeamScore = player.Team == HomeTeam });
            GameEventManager.Instance.FireEvent<ScoreChange>(new ScoreChange { HomeScore = HomeTeamScore, AwayScore = AwayTeamScore });

            if (player.GameStats != null && player.GameStats.NumberOfTries > 1)
            {
                GameHudViewController.Side side = GameHudViewController.Side.NONE;
                if (PossessionTeam == HomeTeam)
                {
                    side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
                }
                else if (PossessionTeam == AwayTeam)
                {
                    side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
                }

                List<string> buttonParamaterList = new List<string> { player.Name, player.GameStats.NumberOfTries.ToString() };
                GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_TRY_SCORED"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_TRY_SCORED_MULTI", buttonParamaterList), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
            }
            else
            {
                GameHudViewController.Side side = GameHudViewController.Side.NONE;
                if (PossessionTeam == HomeTeam)
                {
                    side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
                }
                else if (PossessionTeam == AwayTeam)
                {
                    side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
                }
                GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_TRY_SCORED"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_TRY_SCORED", player.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
            }

            GameEventManager.Instance.FireEvent<RefereeStoppage>(new RefereeStoppage() { StoppageType = StoppageTypes.Try});
            Vector3 nextPosition = Extensions.Flattened(Ball.Position);
            // The conversion spot keeps the ball's x and is placed at z = 35 × the team's
            // TargetDirection. Human teams keep this spot; the CPU picks its own.
            nextPosition.z = 35.0f * player.Team.TargetDirection;
            nextPosition.y = 0;
            // Human controlled teams keep the position where the ball was grounded;
            // the CPU picks its own place kick position.
            if (!player.Team.IsHumanControlled)
            {
                nextPosition = player.Team.DeterminePlaceKickPosition(nextPosition);
            }

            NextActionPosition = nextPosition;
            player.Team.TryScorer = player;

            if(player.Animator.IsInDivingTryState())
            {
                // Set before PostTry is entered, so PostTryUpdate waits from its first frame.
                WaitForTryCelebration = true;
            }

            State = GameState.PostTry;
        }

        /// <summary>
        /// Adds the drop goal to the scorer's stats and score and broadcasts it. A drop goal in
        /// extra time or sudden death ends the period. Otherwise, after injury processing, the
        /// other team kicks off. Subclasses can override this.
        /// </summary>
        public virtual void DropGoalDetected(Player player, float distance)
        {
            if (player.GameStats != null)
            {
                ++player.GameStats.NumberOfSuccessfulDropGoals;
            }

            if (player.Team == HomeTeam)
            {
                HomeTeamScore += DROP_GOAL_VALUE;
            }
            else
            {
                AwayTeamScore += DROP_GOAL_VALUE;
            }

            RulesManager.ClearInfringements();
            GameEventManager.Instance.FireEvent<ScoreDropGoal>(new ScoreDropGoal { ScorerId = player.PlayerId, HomeTeamScore = HomeTeamScore, AwayTeamScore = AwayTeamScore, DidHomeTeamScore = player.Team == HomeTeam, Distance = distance });
            GameEventManager.Instance.FireEvent<ScoreChange>(new ScoreChange { HomeScore = HomeTeamScore, AwayScore = AwayTeamScore });

            GameHudViewController.Side side = GameHudViewController.Side.NONE;
            if (PossessionTeam == HomeTeam)
            {
                side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
            }
            else if (PossessionTeam == AwayTeam)
            {
                side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
            }
            GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_DROP_GOAL_SCORED"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_DROP_GOAL_SCORED", player.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);

            // In extra time, a drop goal ends the half at once.
            if (matchClock.InExtraTime)
            {
                State = GameState.EndOfHalf;
            }
            else if (SuddenDeathCount > 0)
            {
                State = GameState.EndOfHalf;
                GameEventManager.Instance.FireEvent<SuddenDeath>(new SuddenDeath { SuddenDeathCount = matchClock.suddenDeathCount });
            }
            else
            {
                // The callback captures the scorer, so the kickoff goes to the side that did not
                // score.
                FinalizeInjuryProcessing = () =>
                {
                    State = GameState.PostDropGoal;

                    GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                        {
                            ResetTeams();

                            if (player.Team == HomeTeam)
                            {
                                ResetToKickoff(AwayTeam);
                            }
                            else
                            {
                                ResetToKickoff(HomeTeam);
                            }

                            GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                        });
                };

                ProcessInjuriesIfNeeded();
            }
        }

        /// <summary>
        /// Called when a presentation finishes. From PreGame it starts the opening kickoff; from a
        /// break state it opens the matching menu, or the game-over menu once IsGameOver holds.
        /// PresentationFinished fires whatever the state.
        /// </summary>
        public void PresentationFinished()
        {
            switch (State)
            {
                case GameState.PreGame:
                    GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
                    {
                        ResetToKickoff(openingKickoffTeam);
                        GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
                    });
                    break;
                case GameState.Halftime:
                    gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.HalfTime);
                    break;
                case GameState.Fulltime:
                    if (IsGameOver())
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.GameOver);
                    }
                    else
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.FullTime);
                    }
                    break;
                case GameState.ExtraTime1:
                    gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.ExtraTime1);
                    break;
                case GameState.ExtraTime2:
                    if (IsGameOver())
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.GameOver);
                    }
                    else
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.ExtraTime2);
                    }
                    break;
                case GameState.SuddenDeath:
                    if (IsGameOver())
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.GameOver);
                    }
                    else
                    {
                        gameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.SuddenDeath);
                    }
                    break;
            }

            GameEventManager.Instance.FireEvent<PresentationFinished>(new PresentationFinished { GameState = State });
        }

        /// <summary>
        /// Fires the camera transition and then switches to the selected camera.
        /// </summary>
        private void TriggerCameraPan(CameraTransition.TransitionType type)
        {
            GameEventManager.Instance.FireEvent<CameraTransition>(new CameraTransition() { Type = type });
            CameraManager.GetInstance().SwitchToSelectedCamera();
        }
        
        /// <summary>
        /// Pauses gameplay only after the tutorial panel has finished being pushed;
        /// OnShowTutorialsComplete resumes it.
        /// </summary>
        private IEnumerator ShowTutorial()
        {
            // Clear out the help bar so it doesn't show up over the tutorial.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);

            TutorialViewController.TutorialCompleteCallback = OnShowTutorialsComplete;
            yield return StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Tutorial00));

            FrameUpdateManager.PauseGameplay(true);
        }

        /// <summary>
        /// Resumes gameplay unless a pause or side-select panel is up. It records that the tutorial
        /// was shown, marks the profile for update at the end of the game, and lets PreGameUpdate
        /// start the match.
        /// </summary>
        public void OnShowTutorialsComplete()
        {
            // If an undesired panel was pushed on top in the mean time, wait for it to pop off.
            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause) &&
                !WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.SelectSides))
            {
                FrameUpdateManager.ResumeGameplay();
            }

            GameOptions gameOptions = GameManager.GetInstance().GetGameOptions();
            if (gameOptions != null)
            {
                gameOptions.HasTutorialBeenDisplayed = true;
                GameManager.GetInstance().SetGameOptions(gameOptions);
            }

            updateUserProfileAtEndOfGame = true;

            triggerPreGame = true;
            GameEventManager.Instance.FireEvent<GameReadyToStart>(new GameReadyToStart());
        }

        /// <summary>
        /// Enters PendingDropout without setting up the drop out.
        /// </summary>
        public void PrepareForDropout()
        {
            State = GameState.PendingDropout;
        }

        /// <summary>
        /// Team stats are recalculated before any menu opens. Side select takes priority over the
        /// pause menu, and a squad menu request clears the pending substitution.
        /// </summary>
        public void PauseMatch(PauseGameplay pauseData)
        {
            // Do not show select sides or pause menu if there's a popup
            // on the screen.
            if (pauseData.ForceNewMenu && FrameUpdateManager.IsGameplayPaused
                && WidgetOverlayStack.Exists()
                && WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause))
            {
                // An open pause menu is closed first when the new request forces a fresh menu
                // while gameplay is paused.
                GameMenuManager.CloseAllPauseMenus();
            }

            CalculateTeamData();
            if (pauseData.ShowSideSelect)
            {
                GameMenuManager.SpawnTeamSelect();
            }
            else if (pauseData.ShowPauseMenu)
            {
                GameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.Pause);
            }
            if (pauseData.ShowSquadMenu)
            {
                pendingSubstitution = false;
            }
        }

        /// <summary>
        /// Does nothing once the match is over; outside the break states it also does nothing.
        /// </summary>
        public void ResumeMatch()
        {
            if (IsGameOver())
            {
                return;
            }

            switch (State)
            {
                case GameState.Halftime:
                    ResumeFromHalftime();
                    break;
                case GameState.Fulltime:
                    ResumeFromFulltime();
                    break;
                case GameState.ExtraTime1:
                    ResumeFromFirstExtraTime();
                    break;
                case GameState.ExtraTime2:
                    ResumeFromSecondExtraTime();
                    break;
                case GameState.SuddenDeath:
                    ResumeFromSuddenDeath();
                    break;
            }
        }

        #region States

        /// <summary>
        /// Match phases. The values index gameStates and Count sizes it, so a new phase must go
        /// before Count and be given a handler in InitGameStates.
        /// </summary>
        public enum GameState
        {
            None = 0,
            Init,
            Kickoff,
            OpenPlay,
            PendingLineout,
            Lineout,
            QuickLineout,
            PostTry,
            PostDropGoal,
            Conversion,
            Scrum,
            Ruck,
            DropOut,
            Maul,
            Halftime,
            Fulltime,
            ExtraTime1,
            ExtraTime2,
            SuddenDeath,
            Penalty,
            FreeKick,
            QuickPenalty,
            PenaltyRun,
            PenaltyPunt,
            PenaltyKickForGoal,
            ScrumInfringement,
            EndOfHalf,
            PreGame,
            PendingDropout,
            ProcessInjuries,
            DoneProcessingInjuries,
            Count,
        }

        /// <summary>
        /// Place-kick sub-steps read through ConversionKickState; None is -1 so that it sits
        /// outside the steps counted from Init = 0.
        /// </summary>
        public enum ConversionState
        {
            None = -1,
            Init = 0,
            Setup,
            PlaceBall,
            ReadyToKickBall,
            BallIsKicked,
            KickIsGood,
            KickFailed,
            ResetToKickOff,
            SetupKickAtGoal,
            ReturnToOpenPlay,
        }

        /// <summary>
        /// Type of FinalizeInjuryProcessing: a parameterless restart action.
        /// </summary>
        public delegate void FinishProcessInjuries();

        #endregion

        #region Restart Messages
    
        public enum ILLEGAL_RUCK_MESSAGES
        {
            STR_REF_MSG_RUCK_HANDLE,
            STR_REF_MSG_RUCK_FOUL_PLAY,
            STR_REF_MSG_RUCK_LEAVING_FEET,
            MAX
        }
        #endregion

        #region Variables

        #region Constants
        /// <summary>
        /// Where WaitToQuit sends the game. None and Max queue no transition.
        /// </summary>
        public enum QuitDestination
        {
            None = 0,
            NewMatch,
            MainMenu,
            SeasonMenu,
            Title,
            Max
        }

        /// <summary>
        /// Stoppage kinds carried by RefereeStoppage events; this class fires Try, Penalty,
        /// FreeKick and Scrum.
        /// </summary>
        public enum StoppageTypes
        {
            Try = 0,
            Penalty,
            FreeKick,
            OutOfBounds,
            Scrum
        }

        #endregion
        #endregion
    }
}
