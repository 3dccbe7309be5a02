/*
 * Holds one side's fifteen players in a Unity rugby match and drives them every frame. Init1 sets
 * default tactics, builds the kit and creates the passline, defense and set-piece helpers; the
 * Init2 coroutine then spawns the indicators and one player object per frame, binds roster data
 * and resolves the captain and kickers. TeamUpdate, registered by AddTeamUpdate, reads the Referee
 * and dispatches to open play, ruck, scrum, maul, lineout or CPU restart decisions, while
 * OnChangeState reacts to each game-state change. Positioning methods turn tunable tables into
 * field positions mirrored by TargetDirection, and the injury, substitution and card code keeps
 * players, PlayerGameObjects and the TeamData roster in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Gameplay.BehaviourTree;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// One team as a MonoBehaviour. Most queries go through Referee, which is fetched from the
    /// RugbyGame singleton on every access, so nearly every member needs a running match. The
    /// opposing side is reached through OtherTeam, which the code here reads but never assigns
    /// except to clear it on destroy.
    /// </summary>
    public class Team : MonoBehaviour
    {
        /// <summary>
        /// Read by ChoosePenaltyAction. Backs lets the CPU gamble on a run from its own half and
        /// own 22. Forwards or Balanced makes it kick at goal when it is well ahead in the middle
        /// period. Init1 sets Balanced.
        /// </summary>
        public enum Tactics
        {
            Backs,      // Backs tactic                         - Moves in tight then becomes expansive
            Balanced,   // Balanced tactic                      - All players have the same strategy
            Forwards     // Forwards tactic                      - Forwards takes the lead more
        }

        /// <summary>
        /// Order matters: IncrementTacticOffense and DecrementTacticOffense step through these
        /// values by their integer codes and wrap between Expansive and Kick. ChooseTacticOffense
        /// only ever picks one of the first seven, so Kick is reached only by cycling.
        /// </summary>
        public enum OffensiveTactic
        {
            Expansive, // Three Forwards, quick ball to backs
            CrashBall, // Two Forwards, first 5 backs get ball, then backwards
            PickAndGo, // One Forwards, 2 backs, backwards
            SetPlayOne,
            SetPlayTwo,
            SetPlayThree,
            SetPlayFour,
            Kick // Kick
        }

        /// <summary>
        /// Count sits past Kick but is never reached by cycling, because IncrementTacticDefense
        /// wraps from Kick to Drift and DecrementTacticDefense wraps from Drift to Kick. The cycle
        /// order is Drift, Blitz, ManOnMan, Kick. ChooseTacticDefense picks only Drift, ManOnMan or
        /// Blitz.
        /// </summary>
        public enum DefensiveTactic
        {
            Drift, // Poise, as per original. Backs spread along passline.
            Blitz, // Lots of players sit on passline.
            ManOnMan,
            Kick, // Kick.
            Count
        }

        /// <summary>
        /// Produced by GetCurrentFieldPosition from the ball's z multiplied by TargetDirection,
        /// with bands split at 28 and 0 and -28.
        /// </summary>
        public enum FieldPosition
        {
            Opponent22,
            OpponentHalf,
            OwnHalf,
            Own22
        }

        /// <summary>
        /// The numeric values match the +1 or -1 that TargetDirection holds.
        /// </summary>
        public enum GoalDirection
        {
            ToLeft = -1,
            ToRight = 1
        }

        /// <summary>
        /// Set by SetupFormationPass to Pass and cleared to None by ResetTeam. When a ruck, scrum
        /// or maul ends, OnChangeState reads the other team's value: if it is Run, nearby defenders
        /// are given a forced reaction time.
        /// </summary>
        public enum ScrumHalfAction
        {
            None,
            Pass,
            Kick,
            Run,
            PickUp
        }

        /// <summary>
        /// Sets the same defaults as the field initializers at the end of the class.
        /// cpuTakeControlDelayFrames of 10 matches what SetupCPUTakeControl uses, and -1 in
        /// timeOfLastCPUSubMinutes marks that no CPU substitution has happened yet.
        /// </summary>
        public Team()
        {
            timeOfLastCPUSubMinutes = -1;
            suspendedPlayers = new List<Player>();
            firstCardableOffence = true;

            // indicators
            FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.None;
            FormationScrumHalfKickVelocity = Vector3.zero;
            FormationScrumHalfKickAngularVelocity = Vector3.zero;
            FormationScrumHalfKickDirection = Vector3.zero;
            FormationScrumHalfLeftStick = Vector3.zero;
            FormationScrumHalfRightStick = Vector3.zero;

            injuriesEnabled = true;
            infringementDecisionDelay = -1;
            cpuTakeControlDelayFrames = 10; // Delay CPU player from grabbing control of the game. Wait N frames first.
        }

        public ScrumHalfAction FormationScrumHalfAction
        {
            get{ return formationScrumHalfAction; }
            set{ formationScrumHalfAction = value; }
        }

        public TeamData Data 
        {
            get{ return teamData; } 
            set{ teamData = value; } 
        }

        /// <summary>
        /// Used as the sign of the attacking direction along z, so it must hold 1 or -1. With 1 the
        /// team attacks toward +z: IsInOpposition22 tests z * TargetDirection &gt; 28. The backing
        /// field starts at 0, so it has to be set before Init2, which uses it for facing and for
        /// the offside line.
        /// </summary>
        public int TargetDirection
        {
            get{ return targetDirection; }  
            set{ targetDirection = value; }
        }

        public Tactics TeamTactic
        {
            get; set;
        }

        public TeamTacticLogic TacticLogic
        {
            get; private set;
        }

        public Player[] Players
        {
            get{ return players; }
        }

        public FormationLocationRig FormationLocationRig
        {
            get; private set;
        }

        public DirectionalPassIndicator[] DirectionalPassIndicators
        {
            get{ return directionalPassIndicators; }
        }

        public DirectionalPassIndicator SelectedDirectionalPassIndicator
        {
            get; set;
        }

        public DirectionIndicator DirectionIndicator
        {
            get; set;
        }

        public RuckTeam RuckTeam
        {
            get; set;
        }

        public ScrumTeam ScrumTeam
        {
            get; set;
        }

        public MaulTeam MaulTeam
        {
            get; set;
        }

        public LineoutTeam LineoutTeam
        {
            get; set;
        }

        /// <summary>
        /// The setter only acts when the player actually changes. The HUD side is LEFT when
        /// TargetDirection is 1 and RIGHT otherwise. The info bar is filled for a human-controlled
        /// player or a ball carrier. It is hidden when the team is CPU-controlled and the new
        /// player is null or neither. A human team that switches to a player who is neither keeps
        /// its old bar.
        /// </summary>
        public Player ActivePlayer
        {
            get
            { 
                return activePlayer; 
            } 
            set
            { 
                if (value != activePlayer) 
                {
                    activePlayer = value;

                    GameHudViewController.Side teamSide;
                    if(TargetDirection == 1) {
                        teamSide = GameHudViewController.Side.LEFT;
                    } else {
                        teamSide = GameHudViewController.Side.RIGHT;
                    }

                    if (activePlayer != null && (activePlayer.IsHuman || activePlayer.HasBall)) {
                        var gameHUD = GameHudViewController.GetInstance();
                        if(gameHUD != null) {
                            gameHUD.SetNewPlayerInfo(teamSide, activePlayer.JerseyNumber.ToString(), activePlayer.Name);
                        }
                    } else if(IsHumanControlled == false) {
                        var gameHUD = GameHudViewController.GetInstance();
                        if(gameHUD != null) {
                            gameHUD.HidePlayerInfoBarHUD(teamSide);
                        }
                    }
                }
            }  
        }

        public Team OtherTeam
        {
            get; set;
        }

        public int TeamIndex
        {
            get; set;
        }

        public int SubstitutionCount
        {
            get; private set;
        }

        public int SubstitutionTime
        {
            get; private set;
        }

        public int PlayersOffside
        {
            get; set;
        }

        public bool HasPlayersOffside
        {
            get; set;
        }

        public float OffsideLine
        {
            get; set;
        }

        public Vector3 InitialOffsidePosition
        {
            get; set;
        }

        // Refers to the passline
        public Passline Passline
        {
            get { return passline; }
        }

        public Defense Defense
        {
            get { return defense; }
        }

        public OffensiveTactic OffenseTactic
        {
            get;set;
        }

        public DefensiveTactic DefenseTactic
        {
            get;set;
        }

        /// <summary>
        /// Fetched from RugbyGame on every read rather than cached, so it always follows the
        /// current game's referee.
        /// </summary>
        public Referee Referee
        { 
            get {return RugbyGame.GetInstance().Referee; }
        }

        public TeamControllerManager TeamControllerManager
        {
            get; set;
        }

        /// <summary>
        /// Returns false when no TeamControllerManager is attached, so a bare team counts as
        /// CPU-controlled.
        /// </summary>
        public bool IsHumanControlled
        {
            get 
            {
                if(TeamControllerManager != null) {
                    return TeamControllerManager.IsHumanControlled;
                }
                return false;
            }
        }

        public bool IsHome
        {
            get{ return Referee.IsHomeTeam(this); }
        }

        public bool IsAway
        {
            get{ return !IsHome; }
        }

        public PlayerIndicator CpuIndicator
        {
            get { return cpuIndicator; }
        }

        public bool NeverLeftOwnEndzone
        {
            get; set;
        }

        public bool NeverLeftOwn22
        {
            get; set;
        }

        /// <summary>
        /// Prefers the roster-chosen kickTaker and falls back to the fixed slot Players[8]. Returns
        /// null while Players is still null, which lasts until Init2 finishes.
        /// </summary>
        public Player KickoffTaker
        {
            get
            {
                return Players != null ? 
                    (kickTaker != null ? kickTaker : Players[KickoffTakerIndex])
                    : null;
            }
        }

        /// <summary>
        /// Same choice as KickoffTaker, but kickTaker is checked before Players. A set kickTaker is
        /// therefore returned even before the players array exists.
        /// </summary>
        public Player DropoutTaker
        {
            get 
            { 
                return kickTaker != null ? 
                    kickTaker : 
                    Players != null ? Players[KickoffTakerIndex] : null; 
            }
        }

        /// <summary>
        /// Picks the short punter when the infringement lies in the opposition half and the long
        /// punter otherwise. Either one falls back to slot Players[8] when unset.
        /// </summary>
        public Player PuntTaker
        {
            get 
            {
                if (IsInOppositionHalf(Referee.RulesManager.InfringementPosition)) {
                    return shortPunter != null ? shortPunter : Players != null ? Players[PuntTakerIndex] : null;
                } else {
                    return longPunter != null ? longPunter : Players != null ? Players[PuntTakerIndex] : null;
                }
            }
        }

        /// <summary>
        /// After a conversion has been judged good or failed, returns whoever kicked the ball.
        /// Otherwise the ball's distance to the centre of the attacked goal line decides. For
        /// example, with TargetDirection 1 the target point is (0, 0, GoalLineZ); a ball 30 units
        /// away is under 40, so the short goal kicker is used. Further out, the long goal kicker is
        /// used, with slot Players[9] as fallback.
        /// </summary>
        public Player PlaceKickTaker
        {
            get
            {
                if ((Referee.ConversionKickState == Referee.ConversionState.KickIsGood) || (Referee.ConversionKickState == Referee.ConversionState.KickFailed)) {
                    if (Referee.Ball.KickedBy != null) {
                        return Referee.Ball.KickedBy;
                    }
                }

                if (Vector3.Distance(Referee.Ball.Position, new Vector3(0, 0, FieldConstants.GoalLineZ * TargetDirection)) < 40) {
                    
                    return shortGoalKicker != null ? shortGoalKicker : Players != null ? Players[PlaceKickTakerIndex] : null;
                }

                if (Referee.ConversionKickState == Referee.ConversionState.PlaceBall) {
                    shortGoalKicker.Position = longGoalKicker != null ? longGoalKicker.Position : Players != null ? Players[PlaceKickTakerIndex].Position : new Vector3(0f, 0f, 15f * -targetDirection);
                }
                return longGoalKicker != null ? longGoalKicker : Players != null ? Players[PlaceKickTakerIndex] : null;
            }
        }

        public Player QuickPenaltyTaker
        {
            get; set;
        }

        public Player QuickLineoutTaker
        {
           get; set;
        }

        public Player KickReceiver
        {
            get; set;
        }

        public Player TryScorer
        {
            get; set;
        }

        public Player MarkCaller
        {
            get; set;
        }

        public bool HasPossession
        {
            // Identity comparison against the referee's possession team, so exactly one of the two
            // teams is the offense at any moment. With no possession team, both count as defense.
            get { return object.ReferenceEquals(Referee.PossessionTeam, this); }
        }

        public bool IsOffense
        {
            get { return HasPossession; }
        }

        public bool IsDefense
        {
            get { return !IsOffense; }
        }

        public bool WasTapKickTakenThisPhase
        {
            get; set;
        }

        public bool CanCallForMark
        {
            get; set;
        }

        /// <summary>
        /// Listeners are added on Awake and removed in OnDestroy, so state-change, full-time and
        /// settings events reach the team even before Init1 runs.
        /// </summary>
        public void Awake()
        {
            RegisterEventListeners();
        }

        // Use this for initialization
        public void Start() 
        {
        }

        /// <summary>
        /// TeamUpdate runs only after this registration. OnDestroy removes it by building an equal
        /// delegate for the same method and target, which C# delegate equality matches.
        /// </summary>
        public void AddTeamUpdate()
        {
            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, new FrameUpdateManager.OnFrameUpdate(TeamUpdate));
        }

        /// <summary>
        /// Needs the players array built by Init2; null slots are skipped.
        /// </summary>
        public void AddPlayerUpdate()
        {
            for (int playerIdx = 0; playerIdx < players.Length; playerIdx++)
            {
                Player player = players[playerIdx];
                if (player != null)
                {
                    player.AddPlayerUpdate();
                }
            }
        }

        /// <summary>
        /// Fallback slots when no roster-chosen kicker exists. GetPlayerByOriginalRole maps role
        /// value r to index r - 1, so index 8 is the player whose original role has value 9, and
        /// index 9 the one with value 10.
        /// </summary>
        public const int KickoffTakerIndex = 8;
        public const int PuntTakerIndex = 8;
        public const int PlaceKickTakerIndex = 9;

        /// <summary>
        /// Home ids start at 10000 and away ids at 20000. A substitute first increments
        /// SubstitutionCount and stamps SubstitutionTime in match seconds, then adds count * 100.
        /// Examples: home starter at index 5 gives 10005; the away side's second substitute at
        /// index 3 gives 20000 + 200 + 3 = 20203.
        /// </summary>
        private int GenerateUniqueId(int playerIndex, bool isSub)
        {
            if( isSub) {
                SubstitutionCount++;
                SubstitutionTime = (int)Referee.MatchClock.TotalSeconds;
            }
            var uniqueId = (Referee.IsHomeTeam(this) ? (10000) : (20000)) 
                            + (isSub ? (SubstitutionCount * 100) : 0) 
                            + playerIndex;

            return uniqueId;
        }

        /// <summary>
        /// None means no probability band matched. ChoosePenaltyAction then turns it into Run.
        /// </summary>
        public enum PenaltyChoice
        {
            None,
            KickAtGoal,
            Run,
            Scrum,
            Punt,
        }

        /// <summary>
        /// The Conditional attribute removes every call site unless DEBUGBUILD is defined. The body
        /// is empty in any case.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string s)
        {
        }

        /// <summary>
        /// Size of directionalPassIndicators. UpdateDirectionalPassIndicators indexes this array
        /// with the passer's option index one to one, so a passer's option array must not be longer
        /// than four.
        /// </summary>
        const int MaxDirectionalOptions = 4;

        const int LeftOptionIndex = 0;
        const int RightOptionIndex = 1;
        const int FirstSupportOptionIndex = 2;
        const int SecondSupportOptionIndex = 3;

        /// <summary>
        /// Roster indices 0 to 14 are the on-field fifteen and 15 to 22 the bench. SubstitutePlayer
        /// rejects any roster index at or above NumPlayers + NumPotentialSubstitutes, which is 23.
        /// </summary>
        public const int NumPlayers = 15;
        public const int NumPotentialSubstitutes = 8;

        /// <summary>
        /// First setup stage, which must run before Init2. Init2 fills the PlayerGameObjects array
        /// allocated here and relies on playerJersey, the tackle database and the player texture
        /// loading started here. Referee.IsHomeTeam must already recognise this team, because the
        /// CPU indicator's name depends on it.
        /// </summary>
        public void Init1(TeamData data, bool isHome)
        {
            // Setup injuries and cards.
            InitSubstitutions();

            // Set the team data - this should reference the roster
            teamData = data;

            // Set the default tacting
            TeamTactic = Tactics.Balanced;
            OffenseTactic = OffensiveTactic.Expansive;
            DefenseTactic = DefensiveTactic.Drift;

            // TacticLogic, Passline and Defense all take this team, so they exist before any
            // player does; their per-frame Update calls in TeamUpdate tolerate nulls only for
            // Passline and Defense.
            TacticLogic = new TeamTacticLogic(this);
            
            passline = new Passline(this);

            // For this we want 15 game objects, each in a different team colour.
            PlayerGameObjects = new GameObject[NumPlayers];

            defense = new Defense(this);

            // Setup jerseys.
            playerJersey = GetComponent<TeamJersey>();

            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameData gameData = gameManager.GetGameData();
                if (gameData != null)
                {
                    // We need to determine which kit to use. We check whether the team has primary or away kits
                    // available, taking into account whether we are the home or away team, and then access any
                    // special overriding kits.
                    int kitIndex = 0;
                    // Only when both sides are the same team does isHome decide the kit, so the
                    // two sides cannot wear identical shirts. Otherwise the team's own
                    // UseAwayKitColors flag decides.
                    if (gameData.HomeTeam.id == gameData.AwayTeam.id)
                    {
                        if (isHome) 	// Playing primary, use kit 0.
                        {
                            kitIndex = 0;
                        }
                        else 			// Playing away, use kit 1.
                        {
                            kitIndex = 1;
                        }
                    }
                    else // Otherwise check the away checkbox.
                    {
                        if (teamData.UseAwayKitColors == true)
                        {
                            kitIndex = 1;
                        }
                        else
                        {
                            kitIndex = 0;
                        }
                    }

                    // Grab the jersey storage, and we can use only its relevant data.
                    TeamJersey.JerseyInformation jerseyInfo = gameManager.LoadTeamJersey(teamData.id, kitIndex, (int)gameData.TournamentCondition);
                    // An id of -1 means no stored shirt or shorts for that kit. The TeamJersey
                    // keeps whatever assets it already had for that piece.
                    if (jerseyInfo.ShirtId != -1)
                    {
                        playerJersey.AssetShirt = jerseyInfo.ShirtId;
                        playerJersey.ShirtColors = jerseyInfo.ShirtColors;
                        playerJersey.ShirtDecals = jerseyInfo.shirtDecals;
                        playerJersey.GenericShirt = jerseyInfo.ShirtColors.UseTransform;
                        playerJersey.AssetNumbers = jerseyInfo.NumbersId;
                    }

                    if (jerseyInfo.ShortId != -1)
                    {
                        playerJersey.AssetShorts = jerseyInfo.ShortId;
                        playerJersey.ShortsColors = jerseyInfo.ShortColors;
                        playerJersey.ShortsDecals = jerseyInfo.shortDecals;
                        playerJersey.GenericShorts = jerseyInfo.ShortColors.UseTransform;
                    }
                }
            }
            // Runs after any kit assignment so the compositors use the chosen assets. It also runs
            // when no GameManager or GameData exists, with the jersey's existing values.
            playerJersey.InitCompositors();

            // Create player indicator for CPU team.
            GameObject tempPlayerIndicatorObject = (GameObject)Instantiate(Referee.PlayerIndicatorPrefab);
            cpuIndicator = tempPlayerIndicatorObject.GetComponent<PlayerIndicator>();
            if (Referee.IsHomeTeam(this)) {
                cpuIndicator.name = "PlayerIndicator(CpuHome)";
            } else {
                cpuIndicator.name = "PlayerIndicator(CpuAway)";
            }
            cpuIndicator.SetUserId(PlayerIndicator.UserIdType.PLAYER_CPU, true);

            //load tackle animation data
            tackleAnimationDatabse.Initialize();

            // create team ruck logic.
            this.RuckTeam = new RuckTeam();
            // Each set-piece helper gets this team through Init. LineoutTeam also takes it in its
            // constructor.
            this.RuckTeam.Init(this);

            // create team maul logic
            this.MaulTeam = new MaulTeam(); 
            this.MaulTeam.Init(this);
            
            // create team scrum logic
            this.ScrumTeam = new ScrumTeam();
            this.ScrumTeam.Init(this);
            
            // create team lineout logic
            this.LineoutTeam = new LineoutTeam(this);
            this.LineoutTeam.Init(this);

            if(PlayerTextureLoader.Exists())
            {
                // Loading starts here, while Init2 later calls InstantiatePlayer on the same
                // loader, so Init1 must come first.
                PlayerTextureLoader.GetInstance().LoadPlayerAsync();
            }

            // Preload the materials for each player. We don't consider any player specific textures info, because we 
            // don't actually know how many will end up in the game.
            for(int i = 0; i < NumPlayers; ++i) 
            {
                if (playerJersey != null) 
                {
                    // A non-empty roster is read at indices 0 to 14, so it must hold at least
                    // fifteen entries.
                    if (teamData.Roster.Count > 0)
                    {
                        int blendAverage = teamData.Roster[i].player.PlayerRender.BlendAverage;
                        int blendThick = teamData.Roster[i].player.PlayerRender.BlendThick;
                        playerJersey.PreloadPlayerMaterials(teamData.Roster[i].player.PlayerRender.HeadModel, teamData.Roster[i].player.PlayerRender.HeadTexture, teamData.Roster[i].player.PlayerRender.UnderArmor, blendAverage, blendThick);
                    }
                    else
                    {
                        // Preload the materials for each player. We don't consider any player specific textures info, because we 
                        // don't actually know how many will end up in the game.
                        int blendAverage = i * 10 % 100;
                        // Synthetic values per slot when there is no roster. For slot 7:
                        // blendAverage 70, blendThick 210 % 100 = 10, underArmor 3 % 4 = 3,
                        // skinTone 8 % 8 = 0. The head model cycles every three slots within 0 to
                        // HeadModelCount. Init2 repeats these formulas so the preloaded materials
                        // match the ones it applies.
                        int blendThick = i * 30 % 100;
                        int underArmor = i / 2 % 4;
                        int skinTone = (i + 1) % 8;
                        int headModel = i / 3 % (PlayerAccessories.GetInstance().HeadModelCount + 1);
                        playerJersey.PreloadPlayerMaterials(headModel, skinTone, underArmor, blendAverage, blendThick);
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine. The first yield defers all work by one frame, and the loop yields after each
        /// player, spreading the fifteen spawns over frames. The players array is assigned only
        /// after the loop, so Players, KickoffTaker and every player query see null or stale data
        /// until the coroutine completes.
        /// </summary>
        public IEnumerator Init2()
        {
            yield return null;
            
            GameObject formationLocationPrefab = Instantiate(Referee.FormationLocationPrefab) as GameObject;
            FormationLocationRig = formationLocationPrefab.GetComponent<FormationLocationRig>();

            // Four option indicators, one per directional pass option, all start unselected. The
            // next two objects are the highlighted chosen-receiver indicator and the run-direction
            // indicator.
            directionalPassIndicators = new DirectionalPassIndicator[MaxDirectionalOptions];
            for (int idx = 0; idx < MaxDirectionalOptions; ++idx)
            {
                GameObject directionalPassObject = Instantiate(Referee.DirectionalPassPrefab) as GameObject;
                directionalPassIndicators[idx] = directionalPassObject.GetComponent<DirectionalPassIndicator>();
                directionalPassIndicators[idx].SetupPassIndicator();
                directionalPassIndicators[idx].SetSelected(false, false);
            }

            // Create an additional pass indicator to show the "chosen" receiving player.
            GameObject selectedDirectionalPassObject = Instantiate(Referee.DirectionalPassPrefab) as GameObject;
            SelectedDirectionalPassIndicator = selectedDirectionalPassObject.GetComponent<DirectionalPassIndicator>();
            SelectedDirectionalPassIndicator.SetupPassIndicator();
            SelectedDirectionalPassIndicator.SetSelected(true, false);
            
            // Create an additional pass indicator to show the direction the player is trying to run
            GameObject directionIndicatorObject = Instantiate(Referee.DirectionIndicatorPrefab) as GameObject;
            DirectionIndicator = directionIndicatorObject.GetComponent<DirectionIndicator>();
            DirectionIndicator.SetupFormationIndicator(false);
            
            // Instantiate players.
            for(int i = 0; i < NumPlayers; ++i)
            {
                // Get a player object
                PlayerGameObjects[i] = PlayerTextureLoader.GetInstance().InstantiatePlayer();
                // Players are parented under the team object. UpdateDirectionalPassIndicators and
                // the layer copy below rely on this hierarchy only through gameObject.
                PlayerGameObjects[i].transform.parent = gameObject.transform;

                if (PlayerAccessories.GetInstance() != null)
                {
                    if (teamData.Roster.Count > 0) {
                        PlayerAccessories.GetInstance().SetPlayerHead(PlayerGameObjects[i], teamData.Roster[i].player.PlayerRender.HeadModel);
                        // Hair accessory and hair colour are passed one higher than the roster
                        // values. SubstitutePlayerForOffFieldPlayer applies the same offset.
                        PlayerAccessories.GetInstance().SetPlayerAccessories(PlayerGameObjects[i], teamData.Roster[i].player.PlayerRender.ArmAccessory, teamData.Roster[i].player.PlayerRender.LegAccessory, teamData.Roster[i].player.PlayerRender.HeadAccessory, teamData.Roster[i].player.PlayerRender.HairAccessory + 1, teamData.Roster[i].player.PlayerRender.HairColor + 1);
                    } else {
                        int headModel = i / 3 % (PlayerAccessories.GetInstance().HeadModelCount + 1);
                        PlayerAccessories.GetInstance().SetPlayerHead(PlayerGameObjects[i], headModel);
                        // Each synthetic choice is taken modulo count + 1, so it stays within 0 to
                        // that count. Example: slot 2 with ArmAccessoryCount 3 gives 2 % 4 = 2.
                        // The leg, head, hair and colour picks are shifted by 1 to 4 so the slots
                        // vary independently.
                        PlayerAccessories.GetInstance().SetPlayerAccessories(PlayerGameObjects[i], i % (PlayerAccessories.GetInstance().ArmAccessoryCount + 1), (i + 1) % (PlayerAccessories.GetInstance().LegAccessoryCount + 1), (i + 2) % (PlayerAccessories.GetInstance().HeadAccessoryCount + 1), (i + 3) % (PlayerAccessories.GetInstance().HairModelCount + 1), (i + 4) % (PlayerAccessories.GetInstance().HairColorCount + 1));
                    }
                }

                // If playerjersey is null, then that's ok. We only settup the texture for that dude.
                if (playerJersey != null)
                {
                    // In case we don't have a roster.
                    if (teamData.Roster.Count > 0)
                    {
                        int blendAverage = teamData.Roster[i].player.PlayerRender.BlendAverage;
                        int blendThick = teamData.Roster[i].player.PlayerRender.BlendThick;
                        playerJersey.SetPlayerMaterials(PlayerGameObjects[i], teamData.Roster[i].player.PlayerRender.HeadModel, teamData.Roster[i].player.PlayerRender.HeadTexture, teamData.Roster[i].player.PlayerRender.UnderArmor, blendAverage, blendThick);
                        playerJersey.ConfigureMeshAttributes(PlayerGameObjects[i], blendAverage, blendThick);
                    }
                    else
                    {
                        int blendAverage = i * 10 % 100;
                        int blendThick = i * 30 % 100;
                        int underArmor = i / 2 % 4;
                        int skinTone = (i + 1) % 8;
                        int headModel = i / 3 % (PlayerAccessories.GetInstance().HeadModelCount + 1);
                        playerJersey.SetPlayerMaterials(PlayerGameObjects[i], headModel, skinTone, underArmor, blendAverage, blendThick);
                        playerJersey.ConfigureMeshAttributes(PlayerGameObjects[i], blendAverage, blendThick);
                    }
                }
                
                // Attach a player component
                Player player = PlayerGameObjects[i].AddComponent<Player>();
                // Starters pass 0 as the last argument. Substitutes pass the match clock in
                // seconds there instead.
                player.Initialize(this, i, GenerateUniqueId(i, false), 0);
                player.Animator.RuntimeAnimatorController = Referee.AnimatorController;
                player.MovementLogic.MoveVector = new Vector3(0, 0, TargetDirection);
                // Atan2(0, 1) is 0 and Atan2(0, -1) is pi, so every player starts facing the
                // direction the team attacks.
                float facingAngle = Mathf.Atan2(0, TargetDirection);
                player.SetFacingImmediate(facingAngle);
                player.TargetGoalDirection = TargetDirection;
                player.TackleLogic.TackleAnimator = PlayerGameObjects[i].AddComponent<AnimatorEx>();
                player.TackleLogic.TackleDB = tackleAnimationDatabse;

                // Mud model.
                if (GraphicsSettings.UsePlayerDirt()) {
                    PlayerDirt playerDirt = PlayerGameObjects[i].AddComponent<PlayerDirt>();
                    playerDirt.MeshRoot = PlayerGameObjects[i];
                }

                // Player number.
                PlayerNumbers playerNumbers = PlayerGameObjects[i].AddComponent<PlayerNumbers>();
                playerNumbers.MeshRoot = PlayerGameObjects[i];
                playerNumbers.PlayerNumber = i + 1;

                Util.SetLayerForChildren(PlayerGameObjects[i], gameObject.layer);
                
                // Inactivate the player until the ball is kicked off.
                PlayerGameObjects[i].SetActive(false);

                yield return null;
            }

            // Get the rug player components and store them.
            players = new Player[PlayerGameObjects.Length];
            for (int objIdx = 0; objIdx < PlayerGameObjects.Length; objIdx++)
            {
                players[objIdx] = PlayerGameObjects[objIdx].GetComponent<Player>();
            }
            
            // With a roster, names, ids and attributes come from it. Without one, each player gets
            // random stats and a name built from the team object's name plus the slot number, and
            // PlayerId is set to UniqueId so UpdateRolePlayers still has ids to match.
            bool useRosterStats = teamData.Roster.Count > 0;
            for (int plrIdx = 0; plrIdx < NumPlayers; plrIdx++)
            {
                if (useRosterStats) {
                    UpdatePlayerAttributes(players[plrIdx], teamData.Roster[plrIdx].player);
                }
                else
                {
                    PlayerGameObjects[plrIdx].name = name + "Player" + (plrIdx + 1);
                    // Use some random attributes since we don't have a roster.
                    players[plrIdx].Attributes.GenerateRandomPlayerStats();
                    players[plrIdx].Name = name + "Player" + (plrIdx + 1);
                    players[plrIdx].PlayerId = players[plrIdx].UniqueId; // By default there is no playerId to uniqueId link.
                }
                // Roster jersey numbers come from the position id; without a roster slot 0 wears
                // 1, slot 14 wears 15.
                players[plrIdx].JerseyNumber = useRosterStats ? teamData.Roster[plrIdx].position.id : plrIdx + 1;
            }

            InitialOffsidePosition = Vector3.down;
            // Starts at z = 64.15 on the team's own end: -64.15 when TargetDirection is 1. 64.15
            // is the same z extent used by CanDeclareMark and the scrum-half clamp.
            OffsideLine = 64.15f * -TargetDirection;
            HasInjuredPlayer = false;
            HasSuspendedPlayer = false;

            // Needs players, so it can only run at the end of Init2.
            UpdateRolePlayers();
        }

        /// <summary>
        /// Lets each player's path finder, when present, reset after the team has been moved or
        /// rebuilt. SubstitutePlayerForOffFieldPlayer calls it on both teams.
        /// </summary>
        public void PathfindingInitialization()
        {
            for (int i = 0; i < players.Length; ++i)
            {
                Player player = players [i];
                if (player.MovementLogic.PathFinding != null)
                {
                    player.MovementLogic.PathFinding.OnGameplayReset();
                }
            }
        }

        /// <summary>
        /// Skips null slots. Substitutes built later are already active, since only Init2
        /// deactivates objects.
        /// </summary>
        public void ActivatePlayers()
        {
            if (PlayerGameObjects != null)
            {
                for (int i = 0; i < NumPlayers; ++i)
                {
                    if(PlayerGameObjects[i] != null)
                    {
                        PlayerGameObjects[i].SetActive(true);
                    }
                }
            }            
        }
        
        /// <summary>
        /// First pass matches each roster role id against PlayerId. The role fields are not cleared
        /// beforehand, so a field keeps its previous player when no id matches. Replacements are
        /// then computed: highest overall rating for captain, best goal kicking for both goal
        /// kickers, best kicking accuracy for punters and kickoff taker. Any holder that is missing
        /// or suspended is replaced, and the chosen player's id is written back into teamData.
        /// </summary>
        public void UpdateRolePlayers()
        {
            for (int playerIndex = 0; playerIndex < Players.Length; ++playerIndex)
            {
                if (Players[playerIndex].PlayerId == teamData.CaptainId) { captain = Players[playerIndex]; }

                if (Players[playerIndex].PlayerId == teamData.LongGoalKickerId) { longGoalKicker = Players [playerIndex]; }
                if (Players[playerIndex].PlayerId == teamData.ShortGoalKickerId) { shortGoalKicker = Players [playerIndex]; }
                if (Players[playerIndex].PlayerId == teamData.ShortPunterId) { shortPunter = Players [playerIndex]; }
                if (Players[playerIndex].PlayerId == teamData.LongPunterId) { longPunter = Players [playerIndex]; }
                if (Players[playerIndex].PlayerId == teamData.KickoffTakerId) { kickTaker = Players [playerIndex]; }
            }

            Player replacementCaptain = FindReplacementPlayer(TeamData.PlayerRole.CAPTAIN);
            Player replacementKicker = FindReplacementPlayer(TeamData.PlayerRole.LONGGOALKICKER);
            Player replacementKickoffTaker = FindReplacementPlayer(TeamData.PlayerRole.KICKOFFTAKER);

            if (captain == null || captain.IsSuspended) {
                captain = replacementCaptain;
                teamData.CaptainId = replacementCaptain.PlayerId;
            }

            if (longGoalKicker == null || longGoalKicker.IsSuspended) {
                longGoalKicker = replacementKicker;
                teamData.LongGoalKickerId = replacementKicker.PlayerId;
            }

            if (shortGoalKicker == null || shortGoalKicker.IsSuspended) {
                shortGoalKicker = replacementKicker;
                teamData.ShortGoalKickerId = replacementKicker.PlayerId;
            }

            if (shortPunter == null || shortPunter.IsSuspended) {
                shortPunter = replacementKickoffTaker;
                teamData.ShortPunterId = shortPunter.PlayerId;
            }

            if (longPunter == null || longPunter.IsSuspended) {
                longPunter = replacementKickoffTaker;
                teamData.LongPunterId = longPunter.PlayerId;
            }

            if (kickTaker == null || kickTaker.IsSuspended) {
                kickTaker = replacementKickoffTaker;
                teamData.KickoffTakerId = replacementKickoffTaker.PlayerId;
            }
        }

        /// <summary>
        /// The GameObject name puts the role code first as two digits, for example role 7 with name
        /// N gives "07 N", so objects sort by role in the hierarchy.
        /// </summary>
        private void UpdatePlayerAttributes(Player player, PlayerData playerdata)
        {
            player.Attributes.PopulatePlayerAttributes(playerdata);
            player.PlayerId = playerdata.id;
            player.Name = playerdata.name;
            player.name = string.Format("{0} {1}", ((int)player.Role).ToString("D2"), playerdata.name);
        }

        /// <summary>
        /// Applies the same health event to every player; no null checks, so players must be fully
        /// built.
        /// </summary>
        public void UpdateAllPlayerHealth(PlayerAttributes.HealthModifyingEvent healthEvent)
        {
            for (int i = 0; i < players.Length; ++i)
            {
                players[i].UpdatePlayerHealth(healthEvent);
            }
        }

        /// <summary>
        /// Copies each on-field player's live GameStats into the matching roster entry, found by
        /// PlayerId; players missing from the roster are skipped. Called on every state change,
        /// before team stats are read and before substitutions, so an outgoing player's stats are
        /// saved.
        /// </summary>
        private void UpdatePlayerStats()
        {
            var roster = teamData.Roster;
            for (int i = 0; i < NumPlayers; ++i)
            {
                var findPlayer = roster.FindPlayer(players[i].PlayerId);

                if (findPlayer != null)
                {
                    findPlayer.player.PlayerStats = players[i].GameStats;
                }
            }
        }

        /// <summary>
        /// Per-frame entry point registered by AddTeamUpdate. The order is replay check, possession
        /// flags, human input, HUD bars, practice early-out, fullback check, passline and defense
        /// updates, pass indicators, then dispatch on Referee.State. deltaTime is stored in a field
        /// so the state handlers read the same value.
        /// </summary>
        public void TeamUpdate(float delta)
        {
            // While a replay is shown, no team logic runs, not even deltaTime storage.
            if( ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay() ) {
               return; 
            }

            deltaTime = delta;

            // If player still has the ball, update NeverLeftOwn22 and NeverLeftOwnEndzone
            if (Referee.Ball.IsHeld && Referee.Ball.HoldingPlayer.Team == this) {
                if (Referee.Ball.HoldingPlayer.IsInOwn22() == false && 
                    Referee.Ball.HoldingPlayer.IsInOwnEndZone() == false)
                {
                    NeverLeftOwn22 = false;
                }

                if (Referee.Ball.HoldingPlayer.IsInOwnEndZone() == false)
                {
                    NeverLeftOwnEndzone = false;
                }
            }

            // Input is processed before controllers update, so the controllers act on this frame's
            // input; vibration is advanced by the same delta.
            if (IsHumanControlled && TeamControllerManager != null) 
            {
                // Process input
                TeamControllerManager.ProcessControllerInput();
                
                // Update all controllers
                TeamControllerManager.UpdateControllers();

                // Update vibrations
                TeamControllerManager.VibrationUpdate(deltaTime);
            }

            var gameHUD = GameHudViewController.GetInstance();
            if (gameHUD != null)
            {
                GameHudViewController.Side teamSide;
                if(TargetDirection == 1) {
                    teamSide = GameHudViewController.Side.LEFT;
                } else {
                    teamSide = GameHudViewController.Side.RIGHT;
                }
                
                if (activePlayer != null)
                {
                    // Energy and health are treated as values out of 100, so an energy of 65 shows
                    // as 0.65.
                    gameHUD.SetEnergyPercentage(teamSide, activePlayer.Attributes.Energy / 100f);
                    gameHUD.SetHealthPercentage(teamSide, activePlayer.Attributes.Health / 100f);
                }    
            }

            if (GameManager.GetInstance().GetGameData().GameCondition == GameData.GameType.PRACTICE)
            {
                // In the free-play practice drill the team returns here, so fullback checks,
                // passline, defense, indicators and every state handler are skipped.
                if (Referee is PracticeReferee && (Referee as PracticeReferee).CurrentDrillType == PracticeReferee.DrillType.FREEPLAY)
                {
                    // We skip the CPU updates, just to be safe.
                    return;
                }
            }

            // Runs before Passline and Defense update, so both see any fullback swap made this
            // frame.
            SanityCheckFullback();
            if (Passline != null)
            {
                Passline.Update();
            }
            if (Defense != null)
            {
                Defense.Update();
            }

            UpdateSelectedDirectionalPassIndicator();

            switch (Referee.State)
            {
            case Referee.GameState.OpenPlay:
                OpenPlayUpdate();
                // While a tackle is happening, the ruck helper prepares every frame. Once no
                // tackle is happening and a ruck had formed, the helper is reset.
                if (Referee.IsTackleOccuring()) {
                    RuckTeam.PreRuckUpdate(deltaTime);
                } else if (!Referee.IsTackleOccuring() && RuckTeam.HasRuckFormed) {
                    RuckTeam.Reset();
                }

                break;
            case Referee.GameState.Ruck:
                RuckTeam.RuckUpdate(delta);
                break;
            case Referee.GameState.Scrum:
                ScrumTeam.ScrumUpdate();
                break;
            case Referee.GameState.Maul:
                MaulTeam.MaulUpdate();
                break;
            case Referee.GameState.Penalty:
            case Referee.GameState.FreeKick:
                // The delay is set from tunables when the penalty or free kick starts and counts
                // down here. Clearing shouldMakeStateBasedDecision first makes
                // MakeInfringementDecision run only once per infringement.
                infringementDecisionDelay -= deltaTime;
                if (infringementDecisionDelay <= 0 && shouldMakeStateBasedDecision)
                {
                    shouldMakeStateBasedDecision = false;
                    MakeInfringementDecision();
                }
                break;
            case Referee.GameState.PendingLineout:
                // The quick lineout decision is taken on the first update after PendingLineout
                // begins.
                if (shouldMakeStateBasedDecision)
                {
                    shouldMakeStateBasedDecision = false;
                    MakeQuickLineoutDecision();
                }
                break;
            case Referee.GameState.Lineout:
                LineoutTeam.LineoutUpdate(deltaTime);
                break;
            case Referee.GameState.Conversion:
                // Takes the chance to control the game away once a human player is detected.
                if (IsHumanControlled && cpuTakeControl)
                {
                    cpuTakeControl = false;
                }

                // SetupCPUTakeControl sets the counter to 10, and a human team cancels it. The
                // counter reads 10, 9, ..., 0 over eleven updates; the place-kick message fires on
                // the eleventh, after which cpuTakeControl is false and counting stops.
                if (cpuTakeControl)
                {
                    if (cpuTakeControlDelayFrames == 0)
                    {
                        cpuTakeControl = false;
                        GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage
                            { 
                                PlaceKickStep = PlaceKicks.PlaceKickSignal.PositionBall, 
                                KickingPlayer = PlaceKickTaker
                            });
                    }
                    cpuTakeControlDelayFrames--;
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Plain setter for TeamIndex.
        /// </summary>
        public void SetTeamIndex(int teamIndex)
        {
            TeamIndex = teamIndex;
        }

        /// <summary>
        /// Strict comparison, so a draw counts as not leading for either side.
        /// </summary>
        public bool IsInTheLead()
        {
            if(this == Referee.HomeTeam)
            {
                if(Referee.HomeTeamScore > Referee.AwayTeamScore)
                {
                    return true;
                }
            }
            else
            {
                if(Referee.HomeTeamScore < Referee.AwayTeamScore)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each player keeps one random offset within plus or minus half the tunable range, cached
        /// by TunableOffsetValid, so repeated calls return the same spot until a caller clears the
        /// flag. The possession team uses -TargetDirection as the sign, the other team
        /// TargetDirection. The whole vector, offset included, is flipped before adding the base x
        /// and z; the base y is ignored. Example: X = 5, Z = -10, no offset, possession,
        /// TargetDirection 1 gives (-5, 0, 10); base (2, 0, 20) gives (-3, 0, 30).
        /// </summary>
        private Vector3 GetTunablePosition(TunablePosition tunablePosition, Player player, bool hasPossession, Vector3 basePos)
        {
            float directionSign = hasPossession ? -1 * TargetDirection : TargetDirection;

            Vector3 position;

            if (player.TunableOffsetValid)
            {
                position = new Vector3(tunablePosition.X + player.TunableXOffset, 0, tunablePosition.Z + player.TunableZOffset);
                position *= directionSign;
                position.x += basePos.x;
                position.z += basePos.z;
            }
            else
            {
                float xoffset = UnityEngine.Random.Range(-tunablePosition.XRange / 2, tunablePosition.XRange / 2);
                float zoffset = UnityEngine.Random.Range(-tunablePosition.ZRange / 2, tunablePosition.ZRange / 2);

                player.TunableXOffset = xoffset;
                player.TunableZOffset = zoffset;
                player.TunableOffsetValid = true;

                position = new Vector3(tunablePosition.X + xoffset, 0, tunablePosition.Z + zoffset);
                position *= directionSign;
                position.x += basePos.x;
                position.z += basePos.z;
            }
            
            return position;
        }

        /// <summary>
        /// Index form: tunable row and player share the same index, so the table must hold at least
        /// NumPlayers rows.
        /// </summary>
        private Vector3 GetTunablePosition(TunablePosition[] tunablePositions, int playerIndex, bool hasPossession, Vector3 centrePos)
        {
            return GetTunablePosition(tunablePositions[playerIndex], Players[playerIndex], hasPossession, centrePos);
        }

        /// <summary>
        /// Slots 0 to 8 come from the table. z is flipped by -TargetDirection and added to the
        /// out-of-bounds z. x is multiplied by minus the sign of the out-of-bounds x, so a positive
        /// table X points infield. Example: out-of-bounds x 31, table X 3 gives -3, then 28. Slots
        /// 9 and up stand on the passline target of the player whose original role value is slot +
        /// 1.
        /// </summary>
        private Vector3 GetTunableDefaultLineoutPosition(TunablePosition[] tunablePositions, int playerIndex, bool hasPossession, Vector3 outOfBoundsPosition)
        {
            float directionSign = -1 * TargetDirection;

            if (playerIndex < 9)
            {
                Player player = Players[playerIndex];
                Vector3 position;

                if (player.TunableOffsetValid)
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    position = new Vector3(thisTunable.X + player.TunableXOffset, 0, thisTunable.Z + player.TunableZOffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                else
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    float xoffset = UnityEngine.Random.Range(-thisTunable.XRange / 2, thisTunable.XRange / 2);
                    float zoffset = UnityEngine.Random.Range(-thisTunable.ZRange / 2, thisTunable.ZRange / 2);

                    player.TunableXOffset = xoffset;
                    player.TunableZOffset = zoffset;
                    player.TunableOffsetValid = true;

                    position = new Vector3(thisTunable.X + xoffset, 0, thisTunable.Z + zoffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                
                return position;
            }
            else
            {
                Player passlinePlayer = GetPlayerByOriginalRole((PlayerRole)(playerIndex + 1));
                return passlinePlayer.PasslineLogic.GetPasslineTarget();
            }
        }

        /// <summary>
        /// Only slots 0 to 5 and slot 8 use the table; the rest stand on their passline targets.
        /// Slot 8 is redirected to the table's last row, MaxIndex, and takes the offset of whoever
        /// currently plays scrum half rather than the slot's original player. The x and z mirroring
        /// matches the seven-man version.
        /// </summary>
        private Vector3 GetTunableFiveManLineoutPosition(TunablePosition[] tunablePositions, int playerIndex, bool hasPossession, Vector3 outOfBoundsPosition)
        {
            float directionSign = -1 * TargetDirection;

            if (playerIndex < 6 || playerIndex == 8)
            {
                Player player = Players[playerIndex];

                // Special case for scrum half
                if (playerIndex == 8)
                {
                    playerIndex = LineoutPositionFiveManTunables.GetInstance().MaxIndex;
                    player = GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
                }

                Vector3 position;
                
                if (player.TunableOffsetValid)
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    position = new Vector3(thisTunable.X + player.TunableXOffset, 0, thisTunable.Z + player.TunableZOffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                else
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    float xoffset = UnityEngine.Random.Range(-thisTunable.XRange / 2, thisTunable.XRange / 2);
                    float zoffset = UnityEngine.Random.Range(-thisTunable.ZRange / 2, thisTunable.ZRange / 2);

                    player.TunableXOffset = xoffset;
                    player.TunableZOffset = zoffset;
                    player.TunableOffsetValid = true;

                    position = new Vector3(thisTunable.X + xoffset, 0, thisTunable.Z + zoffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                
                return position;
            }
            else
            {
                Player passlinePlayer = GetPlayerByOriginalRole((PlayerRole)(playerIndex + 1));
                return passlinePlayer.PasslineLogic.GetPasslineTarget();
            }
        }

        /// <summary>
        /// Uses the table only for slots 0, 1, 4 and 8. Slot 8 reads row MaxIndex with the current
        /// scrum half, and slot 4 reads row MaxIndex - 1 with the current Number5Lock. Every other
        /// slot stands on its passline target.
        /// </summary>
        private Vector3 GetTunableTwoManLineoutPosition(TunablePosition[] tunablePositions, int playerIndex, bool hasPossession, Vector3 outOfBoundsPosition)
        {
            float directionSign = -1 * TargetDirection;

            if (playerIndex < 2 || playerIndex == 8 || playerIndex == 4)
            {
                Player player = Players[playerIndex];

                // Special case for scrum half
                if (playerIndex == 8)
                {
                    playerIndex = LineoutPositionTwoManTunables.GetInstance().MaxIndex;
                    player = GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
                }
                // Special case for second lock
                else if (playerIndex == 4)
                {
                    playerIndex = LineoutPositionTwoManTunables.GetInstance().MaxIndex - 1;
                    player = GetPlayerByCurrentRole(PlayerRole.Number5Lock);
                }

                Vector3 position;
                
                if (player.TunableOffsetValid)
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    position = new Vector3(thisTunable.X + player.TunableXOffset, 0, thisTunable.Z + player.TunableZOffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                else
                {
                    TunablePosition thisTunable = tunablePositions[playerIndex];
                    float xoffset = UnityEngine.Random.Range(-thisTunable.XRange / 2, thisTunable.XRange / 2);
                    float zoffset = UnityEngine.Random.Range(-thisTunable.ZRange / 2, thisTunable.ZRange / 2);

                    player.TunableXOffset = xoffset;
                    player.TunableZOffset = zoffset;
                    player.TunableOffsetValid = true;

                    position = new Vector3(thisTunable.X + xoffset, 0, thisTunable.Z + zoffset);
                    position.z *= directionSign;
                    position.z += outOfBoundsPosition.z;
                    position.x *= -Mathf.Sign(outOfBoundsPosition.x);
                    position.x += outOfBoundsPosition.x;
                }
                
                return position;
            }
            else
            {
                Player passlinePlayer = GetPlayerByOriginalRole((PlayerRole)(playerIndex + 1));
                return passlinePlayer.PasslineLogic.GetPasslineTarget();
            }
        }

        // Core logic for positioning players at various breaks in play
        public void PositionPlayersForStoppage(FullTeamPositionTunables tunables, bool hasPossession, Vector3 centrePos, Player centrePlayer)
        {
            // Uses AvoidAll pathfinding by default.
            PositionPlayersForStoppage(tunables, hasPossession, centrePos, centrePlayer, MovementLogic.PathfindingLevel.AvoidAll);
        }

        // Core logic for positioning players at various breaks in play
        public void PositionPlayersForStoppage(FullTeamPositionTunables tunables, bool hasPossession, Vector3 centrePos, Player centrePlayer, MovementLogic.PathfindingLevel pathfindingLevel)
        {
            // The possession team uses the PossessionTeam table with BallHolder as the centre
            // player's offset, and shows the centre player on the HUD except during Init and
            // PreGame. The other team uses the OtherTeam table with no centre player, so its
            // ActivePlayer becomes null.
            if (hasPossession)
            {
                if (centrePlayer != null)
                {
                    GameHudViewController.Side teamSide;
                    if(TargetDirection == 1) {
                        teamSide = GameHudViewController.Side.LEFT;
                    } else {
                        teamSide = GameHudViewController.Side.RIGHT;
                    }

                    var gameHUD = GameHudViewController.GetInstance();
                    if (gameHUD != null && Referee.State != Referee.GameState.Init && Referee.State != Referee.GameState.PreGame)
                    {
                        gameHUD.SetNewPlayerInfo(teamSide, centrePlayer.JerseyNumber.ToString(), centrePlayer.Name);
                    }
                }
                PositionPlayersForStoppage(tunables.PossessionTeam, hasPossession, centrePos, tunables.BallHolder, centrePlayer, pathfindingLevel);
            }
            else
            {
                PositionPlayersForStoppage(tunables.OtherTeam, hasPossession, centrePos, null, null, pathfindingLevel);
            }
        }

        /// <summary>
        /// Same HUD-side rule as ActivePlayer. The update is suppressed during Init and PreGame.
        /// </summary>
        public void UpdatePlayerInfoForKick(Player kicker) {

            GameHudViewController.Side teamSide;
            if(TargetDirection == 1) {
                teamSide = GameHudViewController.Side.LEFT;
            } else {
                teamSide = GameHudViewController.Side.RIGHT;
            }

            var gameHUD = GameHudViewController.GetInstance();
            if (gameHUD != null && Referee.State != Referee.GameState.Init && Referee.State != Referee.GameState.PreGame)
            {
                gameHUD.SetNewPlayerInfo(teamSide, kicker.JerseyNumber.ToString(), kicker.Name);
            }
        }

        // Core logic for positioning players at various breaks in play
        public void PositionPlayersForStoppage(TunablePosition[] positions, bool hasPossession, Vector3 centrePos, TunablePosition centreOffset, Player centrePlayer, MovementLogic.PathfindingLevel pathfindingLevel)
        {
            Vector3 clonedCentrePos = centrePos;
            float distFromGainLine = 1;
            
            switch (Referee.State)
            {
            case Referee.GameState.Penalty:
            case Referee.GameState.FreeKick:
            case Referee.GameState.PenaltyRun:
            case Referee.GameState.PenaltyPunt:
            case Referee.GameState.PenaltyKickForGoal:
                float extremeX = 0;
                // Finds the furthest x toward the touchline on the centre's side. The first pass
                // also caches each player's random offset, so the placement loop below reproduces
                // the same positions.
                for (int i = 0; i < NumPlayers; ++i)
                {
                    Vector3 pos = GetTunablePosition(positions, i, hasPossession, centrePos);
                    if (centrePos.x > 0)
                    {
                        if (pos.x > extremeX)
                        {
                            extremeX = pos.x;
                        }
                    }
                    else if (pos.x < extremeX)
                    {
                        extremeX = pos.x;
                    }
                }

                // Shifts the whole formation back inside. Example: centre x 25 with an extreme at
                // 35 moves the centre to 25 - 4.18 = 20.82.
                if (centrePos.x > 0 && extremeX > 30.82f)
                {
                    centrePos.x -= (extremeX - 30.82f);
                }
                else if (extremeX < -30.82f)
                {
                    centrePos.x -= (extremeX + 30.82f);
                }
                if (centrePos.x > 0)
                {
                    // The factor grows with distance from the middle: at |x| = 15.91 it is (15.91
                    // + 31.82) / 31.82 = 1.5. Outside penalty states it stays 1.
                    distFromGainLine = (centrePos.x + 31.82f) / 31.82f;
                }
                else
                {
                    distFromGainLine = (-centrePos.x + 31.82f) / 31.82f;
                }
                clonedCentrePos.x = Referee.RulesManager.InfringementPosition.x;

                break;
            }

            float theta = Mathf.Atan2(0, TargetDirection);

            for (int i = 0; i < NumPlayers; ++i)
            {
                // Find our default pos.
                Vector3 pos = GetTunablePosition(positions, i, hasPossession, centrePos);

                // Adjust accordingly to reflect where we're going relevant to gain line.
                float xDiff = pos.x - centrePos.x;
                // Only players on the infield side of the centre, where the offset's sign differs
                // from the centre's, are stretched. Example: centre x 15.91, factor 1.5, player at
                // 5.91: the offset -10 becomes -15, so x becomes 0.91.
                if (Mathf.Sign(pos.x - centrePos.x) != Mathf.Sign(centrePos.x))
                {
                    xDiff *= distFromGainLine;
                    pos.x = centrePos.x + xDiff;
                }

                Player player = Players[i];
                // Reset before placement so no leftover movement or action state carries into the
                // restart.
                player.ResetPlayer();

                if (Referee.State != Referee.GameState.Conversion)
                {
                    // Outside conversions, nobody may start behind their own goal line. The own
                    // line is at -GoalLineZ when TargetDirection is 1 and at +GoalLineZ when it is
                    // -1, and positions past it are put on it.
                    if (TargetDirection == -1 && pos.z > FieldConstants.GoalLineZ || TargetDirection == 1 && pos.z < -FieldConstants.GoalLineZ)
                    {
                        pos.z = FieldConstants.GoalLineZ * -TargetDirection;
                    }
                }

                // A spot within 1.3 units of a goal post in the XZ plane is pushed 1.3 further
                // from halfway along z, away from the post.
                if (pos.z > 0)
                {
                    if (FieldConstants.Structures.GoalPostPlusPlus.DistXZSqr(pos) < 1.3f * 1.3f ||
                        FieldConstants.Structures.GoalPostMinusPlus.DistXZSqr(pos) < 1.3f * 1.3f)
                    {
                        pos.z += Mathf.Sign(pos.z) * 1.3f;
                    }
                }
                else
                {
                    if (FieldConstants.Structures.GoalPostPlusMinus.DistXZSqr(pos) < 1.3f * 1.3f ||
                        FieldConstants.Structures.GoalPostMinusMinus.DistXZSqr(pos) < 1.3f * 1.3f)
                    {
                        pos.z += Mathf.Sign(pos.z) * 1.3f;
                    }
                }

                // In the Init state the tunables give each side's facing in degrees, converted
                // here to radians. In every other state theta stays at the attack direction.
                if (Referee.State == Referee.GameState.Init)
                {
                    theta = hasPossession ? PreGameLineupPositionTunables.GetInstance().FacingDirectionPossessionTeam : PreGameLineupPositionTunables.GetInstance().FacingDirectionOtherTeam;
                    theta *= Mathf.Deg2Rad;
                }              

                player.SetPositionFacingImmediate(pos, theta);
                player.MovementLogic.LevelOfPathfinding = pathfindingLevel;
            }

            // Only for Penalty and FreeKick, the centre player goes back to the infringement x,
            // undoing the touchline shift that moved the rest of the team.
            if (Referee.State == Referee.GameState.Penalty || Referee.State == Referee.GameState.FreeKick)
            {
                centrePos.x = Referee.RulesManager.InfringementPosition.x;
            }

            // The centre player's offset is re-rolled from centreOffset. Its position, movement
            // target and LockedPositionForKickoff all get the same point.
            if (centrePlayer != null)
            {
                centrePlayer.TunableOffsetValid = false;
                Vector3 centrePlayerPos = GetTunablePosition(centreOffset, centrePlayer, hasPossession, centrePos);
                centrePlayer.Position = centrePlayerPos;
                centrePlayer.MovementLogic.Target = centrePlayerPos;
                centrePlayer.LockedPositionForKickoff = centrePlayerPos;
            }            

            // Assigned even when null, so the ActivePlayer setter's HUD logic runs.
            ActivePlayer = centrePlayer;

            // Reset ruck position
            RuckTeam.Reset();
        }

        /// <summary>
        /// Dispatches on the lineout team's formation. For any other formation value no one is
        /// placed, but the ruck helper is still reset.
        /// </summary>
        public void PositionPlayersForLineout(bool hasPossession, Vector3 oobPos, Player hooker)
        {
            switch (LineoutTeam.Formation)
            {
            case LineoutTeam.LineoutFormation.SevenMan:
                PositionPlayersForDefaultLineout(hasPossession, oobPos, hooker);
                break;
            case LineoutTeam.LineoutFormation.FiveMan:
                PositionPlayersForFiveManLineout(hasPossession, oobPos, hooker);
                break;
            case LineoutTeam.LineoutFormation.TwoMan:
                PositionPlayersForTwoManLineout(hasPossession, oobPos, hooker);
                break;
            }

            // Reset ruck position
            RuckTeam.Reset();
        }

        /// <summary>
        /// Walks formation indices, using LineoutTeam.GetPlayerAtFormationIndex to find the player.
        /// Roles up to ScrumHalf stand in the lineout from the table, the fullback uses its own
        /// rule, and everyone else takes a passline slot. The passline is reset first so slots
        /// start empty; passline players are then moved onto their targets. Suspended players are
        /// skipped in every group. hookerOffset is null for the non-throwing team, so that team
        /// must pass a null hooker.
        /// </summary>
        private void PositionPlayersForDefaultLineout(bool hasPossession, Vector3 oobPos, Player hooker)
        {
            TunablePosition[] positions = hasPossession ? LineoutPositionTunables.GetInstance().ThrowingTeam : LineoutPositionTunables.GetInstance().OtherTeam;
            TunablePosition hookerOffset = hasPossession ? LineoutPositionTunables.GetInstance().ThrowingHooker : null;

            Passline.ResetAll();

            for (int i = 0; i < NumPlayers; ++i)
            {
                Player player = LineoutTeam.GetPlayerAtFormationIndex(i);

                if (player == null)
                {
                    continue;
                }

                if (player.CurrentRole <= PlayerRole.ScrumHalf)
                {
                    if (player.IsSuspended == false) 
                    {
                        // Player position.
                        Vector3 pos = GetTunableDefaultLineoutPosition(positions, i, hasPossession, oobPos);
                        player.Position = pos;
                        player.MovementLogic.Target = pos;

                        // Record the position of the Back-pod
                        if (player.CurrentRole == PlayerRole.NumberEight)
                        {
                            // The number eight's spot becomes the back-pod position for the
                            // lineout helper.
                            LineoutTeam.BackPodPosition = pos;
                        }

                        // Player facing direction. 
                        Vector3 forward = oobPos - pos;

                        // The forwards ahead of the number eight face forward.
                        if (player.CurrentRole < PlayerRole.NumberEight) 
                        {
                            // Forwards ahead of the number eight face the attack direction. The
                            // number eight and scrum half keep facing the touch point.
                            forward = new Vector3(0, 0, TargetDirection);
                        }

                        player.SetFacingImmediateWithForward(forward);

                        // Setup head of passline.
                        if (player.CurrentRole == PlayerRole.ScrumHalf)
                        {
                            // The scrum half heads the passline, so the slots handed out
                            // afterwards line up behind that player.
                            Passline.SetHeadPlayer(player);
                        }
                    }
                }
                else if (player.CurrentRole == PlayerRole.FullBack)
                {
                    // Position fullback
                    if (player.IsSuspended == false) 
                    {
                        PositionFullbackForLineout(player, oobPos);
                    }
                }
                else
                {
                    if (player.IsSuspended == false) 
                    {
                        PositionPasslinePlayerForLineout(player);
                    }
                }
            }

            SetupPasslineForLineout(oobPos);

            // If we haven't specified a player to take the ball, location of hooker is not defined
            if (hooker != null) 
            {
                PositionHookerForLineout(hooker, oobPos, hookerOffset, hasPossession);
            }
        }

        /// <summary>
        /// In the five-man formation, roles before OpensideFlanker plus the scrum half stand in the
        /// lineout, the openside flanker goes to the support line, the fullback uses its own rule
        /// and the remaining backs take passline slots. The Number5Lock spot is recorded as the
        /// back pod. Support players join the line in the order they are met.
        /// </summary>
        private void PositionPlayersForFiveManLineout(bool hasPossession, Vector3 oobPos, Player hooker)
        {
            TunablePosition[] positions = hasPossession ? LineoutPositionFiveManTunables.GetInstance().ThrowingTeam : LineoutPositionFiveManTunables.GetInstance().OtherTeam;
            TunablePosition hookerOffset = hasPossession ? LineoutPositionFiveManTunables.GetInstance().ThrowingHooker : null;

            Passline.ResetAll();
            List<Player> supportPlayers = new List<Player>();

            for (int i = 0; i < NumPlayers; ++i)
            {
                Player player = LineoutTeam.GetPlayerAtFormationIndex(i);

                if (player == null)
                {
                    continue;
                }

                if (player.CurrentRole < PlayerRole.OpensideFlanker || player.CurrentRole == PlayerRole.ScrumHalf)
                {                    
                    if (player.IsSuspended == false) 
                    {
                        // Player position
                        Vector3 pos = GetTunableFiveManLineoutPosition(positions, i, hasPossession, oobPos);
                        player.Position = pos;
                        player.MovementLogic.Target = pos;

                        // Record the position of the Back-pod
                        if (player.CurrentRole == PlayerRole.Number5Lock)
                        {
                            LineoutTeam.BackPodPosition = pos;
                        }

                        // Player facing direction.
                        Vector3 forward = oobPos - pos;

                        // The hooker, tighthead, number four lock and blindside face forward.
                        if ((player.CurrentRole < PlayerRole.Number5Lock && player.CurrentRole > PlayerRole.LooseheadProp) ||
                            player.CurrentRole == PlayerRole.BlindsideFlanker) 
                        {
                            // Roles strictly between LooseheadProp and Number5Lock, and the
                            // blindside flanker, face forward. Everyone else in the lineout faces
                            // the touch point.
                            forward = new Vector3(0f, 0f, TargetDirection);
                        }

                        player.SetFacingImmediateWithForward(forward);

                        // Setup head of passline.
                        if (player.CurrentRole == PlayerRole.ScrumHalf)
                        {
                            Passline.SetHeadPlayer(player);
                        }
                    }
                }
                else if (player.CurrentRole == PlayerRole.FullBack)
                {
                    // Position fullback
                    if (player.IsSuspended == false) 
                    {
                        PositionFullbackForLineout(player, oobPos);
                    }
                }
                else
                {
                    if (player.IsSuspended == false) 
                    {
                        if (player.CurrentRole == PlayerRole.OpensideFlanker)
                        {
                            supportPlayers.Add(player);
                        }
                        else
                        {
                            PositionPasslinePlayerForLineout(player);
                        }
                    }
                }
            }

            PositionSupportLinePlayersForLineout(supportPlayers);

            SetupPasslineForLineout(oobPos);
            SetupSupportLineForLineout(oobPos);

            // If we haven't specified a player to take the ball, location of hooker is not defined
            if (hooker != null) 
            {
                PositionHookerForLineout(hooker, oobPos, hookerOffset, hasPossession);
            }
        }

        /// <summary>
        /// In the two-man formation, roles before TightheadProp, the scrum half and the Number5Lock
        /// stand in the lineout. Remaining roles from TightheadProp up to before OpensideFlanker go
        /// to the support line, and the others take passline slots or the fullback rule. Every
        /// lineout player faces the touch point.
        /// </summary>
        private void PositionPlayersForTwoManLineout(bool hasPossession, Vector3 oobPos, Player hooker)
        {
            TunablePosition[] positions = hasPossession ? LineoutPositionTwoManTunables.GetInstance().ThrowingTeam : LineoutPositionTwoManTunables.GetInstance().OtherTeam;
            TunablePosition hookerOffset = hasPossession ? LineoutPositionTwoManTunables.GetInstance().ThrowingHooker : null;

            Passline.ResetAll();
            List<Player> supportPlayers = new List<Player>();

            for (int i = 0; i < NumPlayers; ++i)
            {
                Player player = LineoutTeam.GetPlayerAtFormationIndex(i);

                if (player == null)
                {
                    continue;
                }

                if (player.CurrentRole < PlayerRole.TightheadProp || player.CurrentRole == PlayerRole.ScrumHalf || player.CurrentRole == PlayerRole.Number5Lock)
                {
                    if (player.IsSuspended == false) 
                    {
                        // Player position
                        Vector3 pos = GetTunableTwoManLineoutPosition(positions, i, hasPossession, oobPos);
                        player.Position = pos;
                        player.MovementLogic.Target = pos;

                        // Record the position of the Back-pod
                        if (player.CurrentRole == PlayerRole.Number5Lock)
                        {
                            LineoutTeam.BackPodPosition = pos;
                        }

                        // Player facing direction.
                        Vector3 forward = oobPos - pos;
                        player.SetFacingImmediateWithForward(forward);

                        // Setup head of passline.
                        if (player.CurrentRole == PlayerRole.ScrumHalf)
                        {
                            Passline.SetHeadPlayer(player);
                        }
                    }
                }
                else if (player.CurrentRole == PlayerRole.FullBack)
                {
                    // Position fullback
                    if (player.IsSuspended == false) 
                    {
                        PositionFullbackForLineout(player, oobPos);
                    }
                }
                else
                {
                    if (player.IsSuspended == false) 
                    {
                        if (player.CurrentRole >= PlayerRole.TightheadProp && player.CurrentRole < PlayerRole.OpensideFlanker)
                        {
                            supportPlayers.Add(player);
                        }
                        else
                        {
                            PositionPasslinePlayerForLineout(player);
                        }
                    }
                }
            }

            PositionSupportLinePlayersForLineout(supportPlayers);

            SetupPasslineForLineout(oobPos);
            SetupSupportLineForLineout(oobPos);

            // If we haven't specified a player to take the ball, location of hooker is not defined
            if (hooker != null) 
            {
                PositionHookerForLineout(hooker, oobPos, hookerOffset, hasPossession);
            }
        }

        /// <summary>
        /// Joins the slot Passline rates best for this player; the signed angle it also reports is
        /// not used.
        /// </summary>
        private void PositionPasslinePlayerForLineout(Player player)
        {
            float signedAngle;
            int slotIndex = Passline.GetIdealPasslineSlot(player, out signedAngle);
            player.PasslineLogic.JoinPasslineIndex(slotIndex);
        }

        /// <summary>
        /// Support-line slot numbers follow list order, starting at 0.
        /// </summary>
        private void PositionSupportLinePlayersForLineout(List<Player> supportPlayers)
        {
            for (int i = 0; i < supportPlayers.Count; ++i)
            {
                supportPlayers[i].PasslineLogic.JoinSupportLineIndex(i);
            }
        }

        /// <summary>
        /// Teleports each passline player onto its theoretical slot target facing the touch point,
        /// then resets them so they start the lineout standing.
        /// </summary>
        private void SetupPasslineForLineout(Vector3 oobPos)
        {
            for (int i = 0; i < Passline.PasslineCount; ++i)
            {
                Player passlinePlayer = Passline.GetPasslinePlayer(i);
                Vector3 passlineTarget = passlinePlayer.PasslineLogic.GetPasslineTheoreticalTarget();

                passlinePlayer.Position = passlineTarget;
                passlinePlayer.MovementLogic.Target = passlineTarget;
                passlinePlayer.SetFacingImmediateWithForward(oobPos - passlineTarget);
                passlinePlayer.ResetPlayer();
            }
        }

        /// <summary>
        /// Same as the passline setup, but uses each support player's support-line target.
        /// </summary>
        private void SetupSupportLineForLineout(Vector3 oobPos)
        {
            for (int i = 0; i < Passline.SupportLineCount; i++)
            {
                Player supportPlayer = Passline.GetSupportPlayer(i);
                Vector3 supportTarget = supportPlayer.PasslineLogic.GetSupportLineTarget();

                supportPlayer.Position = supportTarget;
                supportPlayer.MovementLogic.Target = supportTarget;
                supportPlayer.SetFacingImmediateWithForward(oobPos - supportTarget);
                supportPlayer.ResetPlayer();
            }    
        }

        /// <summary>
        /// Position comes from FullbackActions for this touch point, facing it. The suspension
        /// check repeats the callers' own.
        /// </summary>
        private void PositionFullbackForLineout(Player player, Vector3 oobPos)
        {
            if (player.IsSuspended == false)
            {
                Vector3 pos = FullbackActions.GetFullbackLineoutPosition(oobPos, player);
                player.Position = pos;
                player.MovementLogic.Target = pos;
                player.SetFacingImmediateWithForward(oobPos - player.Position);
                player.ResetPlayer();
            }
        }

        /// <summary>
        /// The flip writes into the tunable object itself, so its stored X keeps the last
        /// orientation between calls. Combined with the possession sign in GetTunablePosition, the
        /// hooker always ends |X| beyond the touch x, on the outer side, plus a fresh random
        /// offset. Example: TargetDirection 1, touch x 31, X 2: the X flips to -2, the sign -1
        /// makes it +2, giving 33.
        /// </summary>
        private void PositionHookerForLineout(Player hooker, Vector3 oobPos, TunablePosition hookerOffset, bool hasPossession)
        {
            hooker.TunableOffsetValid = false;

            // We need to flip the X-axis if the ball is going out on the Left Side Only
            // And the Team is Attacking Left
            // OR the Ball is going out on the Right-Side only and the team is Attacking Right
            if (TargetDirection == 1 &&
                Mathf.Sign(oobPos.x) == Mathf.Sign(hookerOffset.X))
            {
                hookerOffset.X *= -1;
            }
            else if (TargetDirection != 1 &&
                Mathf.Sign(oobPos.x) != Mathf.Sign(hookerOffset.X))
            {
                hookerOffset.X *= -1;
            }

            Vector3 hookerPos = GetTunablePosition(hookerOffset, hooker, hasPossession, oobPos);
            hooker.Position = hookerPos;
            hooker.MovementLogic.Target = hookerPos;

            // The forward vector points from the hooker straight across to x = 0, so the hooker
            // faces infield along x.
            Vector3 hookerForward = hooker.Position;
            hookerForward.x = 0;
            hooker.SetFacingImmediateWithForward(hookerForward - hookerPos);
        }

        /// <summary>
        /// Each side is centred on its own tunable point. The possession side's original number
        /// eight is the centre player and becomes ActivePlayer.
        /// </summary>
        public void PositionPlayersForPreGame(bool hasPossession)
        {
            Vector3 centreForPossessionTeam = PreGameLineupPositionTunables.GetInstance().CenterPositionPossessionTeam;
            Vector3 centreForOtherTeam = PreGameLineupPositionTunables.GetInstance().CenterPositionOtherTeam;
            Vector3 centrePos = hasPossession ? centreForPossessionTeam : centreForOtherTeam;

            PositionPlayersForStoppage(PreGameLineupPositionTunables.GetInstance(), hasPossession, centrePos, GetPlayerByOriginalRole(PlayerRole.NumberEight));
        }

        public void PositionPlayersForKickoff(bool hasPossession)
        {
            // Centred on the field origin, with the kickoff taker as centre player.
            PositionPlayersForStoppage(KickoffPositionTunables.GetInstance(), hasPossession, Vector3.zero, KickoffTaker);
        }

        public void PositionPlayersFor22DropOut(bool hasPossession)
        {
            // Centred on the referee's drop-out position, with the kickoff taker as centre player.
            PositionPlayersForStoppage(DropoutPositionTunables.GetInstance(), hasPossession, Referee.DropOutPosition, KickoffTaker);
        }

        public void PositionPlayersForPenaltyRun(bool hasPossession)
        {
            // Centred on the infringement, with the punt taker holding the ball.
            PositionPlayersForStoppage(PenaltyPositionTunables.GetInstance(), hasPossession, Referee.RulesManager.InfringementPosition, PuntTaker);
        }

        public void PositionPlayersForPenaltyKickAtGoal(bool hasPossession)
        {
            // No centre player, so ActivePlayer becomes null.
            PositionPlayersForStoppage(PenaltyKickAtGoalPositionTunables.GetInstance(), hasPossession, Referee.RulesManager.InfringementPosition, null);

            // Only the defending side is staggered. Each player whose z distance from the kick
            // exceeds StaggerPositionThreshold is pulled toward the kick: slots 0 to 7 by
            // ForwardBaseRatio, slots 8 to 11 by BacksBaseRatio, each with a random z jitter and
            // an x spread factor. Slots 12 to 14 keep their z. Example: kick z 20, player z 40,
            // ratio 0.5 gives 30 plus or minus the range.
            if (!hasPossession)
            {
                float kickZ = Referee.RulesManager.InfringementPosition.z;

                PenaltyKickAtGoalPositionTunables tunables = PenaltyKickAtGoalPositionTunables.GetInstance();

                for (int i = 0; i < NumPlayers; i++)
                {
                    if (Mathf.Abs(kickZ - Players[i].Position.z) > tunables.StaggerPositionThreshold)
                    {
                        // Just reposition the first pod
                        if (i < 8)
                        {
                            float zPos = kickZ + (Players[i].Position.z - kickZ) * tunables.ForwardBaseRatio + UnityEngine.Random.Range(-tunables.ForwardRange, tunables.ForwardRange);
                            float xPos = Players[i].Position.x * tunables.ForwardSpreadFactor;
                            Vector3 staggeredPos = new Vector3(xPos, 0, zPos);
                            Players[i].SetPositionImmediate(staggeredPos);
                        }
                        else if (i < 12)
                        {
                            float zPos = kickZ + (Players[i].Position.z - kickZ) * tunables.BacksBaseRatio + UnityEngine.Random.Range(-tunables.BacksRange, tunables.BacksRange);
                            float xPos = Players[i].Position.x * tunables.BacksSpreadFactor;
                            Vector3 staggeredPos = new Vector3(xPos, 0, zPos);
                            Players[i].SetPositionImmediate(staggeredPos);
                        }

                        // Nested inside the threshold test, so only players that were beyond the
                        // threshold get it. Anyone now nearer than MinDistFromKick is pushed to
                        // that distance on the side -TargetDirection points to.
                        if (Mathf.Abs(kickZ - Players[i].Position.z) < tunables.MinDistFromKick)
                        {
                            float zPos = kickZ + tunables.MinDistFromKick * -TargetDirection;
                            float xPos = Players[i].Position.x;
                            Vector3 staggeredPos = new Vector3(xPos, 0, zPos);
                            Players[i].SetPositionImmediate(staggeredPos);
                        }
                    }
                }

                // Both bounds start at 0, so the team shifts only when someone passes ±30.82. Only
                // one side is corrected: the +x side is checked first.
                float maxX = 0;
                float minX = 0;

                for (int i = 0; i < NumPlayers; ++i)
                {
                    if (Players[i].Position.x > maxX)
                    {
                        maxX = Players[i].Position.x;
                    }
                    if (Players[i].Position.x < minX)
                    {
                        minX = Players[i].Position.x;
                    }
                }

                if (maxX > 30.82f)
                {
                    float xShift = 30.82f - maxX;
                    for (int i = 0; i < NumPlayers; ++i)
                    {
                        Vector3 shiftedPos = new Vector3(Players[i].Position.x + xShift, 0, Players[i].Position.z);
                        Players[i].SetPositionImmediate(shiftedPos);
                    }
                }
                else if (minX < -30.82f)
                {
                    float xShift = -30.82f - minX;
                    for (int i = 0; i < NumPlayers; ++i)
                    {
                        Vector3 shiftedPos = new Vector3(Players[i].Position.x + xShift, 0, Players[i].Position.z);
                        Players[i].SetPositionImmediate(shiftedPos);
                    }
                }
            }
        }

        public void PositionPlayersForPenaltyPunt(bool hasPossession)
        {
            PositionPlayersForStoppage(PenaltyPuntPositionTunables.GetInstance(), hasPossession, Referee.RulesManager.InfringementPosition, PuntTaker);
        }

        /// <summary>
        /// Conversions use AvoidProps pathfinding, centre the formation on the origin and have no
        /// centre player.
        /// </summary>
        public void PositionPlayersForConversionKick(bool hasPossession)
        {
            PositionPlayersForStoppage(ConversionPositionTunables.GetInstance(), hasPossession, Vector3.zero, null, MovementLogic.PathfindingLevel.AvoidProps);
        }

        public void PositionPlayersForRuckDrill(bool hasPossession)
        {
            // The original fly half is the centre player for the ruck drill.
            PositionPlayersForStoppage(RuckDrillPositionTunables.GetInstance(), hasPossession, Vector3.zero, GetPlayerByOriginalRole(PlayerRole.FlyHalf));
        }

        /// <summary>
        /// Uses each player's live passline target rather than the theoretical one used in
        /// SetupPasslineForLineout. Current and target facing are both set, so the player does not
        /// turn after the teleport.
        /// </summary>
        public void TeleportPasslineForLineout(Vector3 oobPos)
        {
            for (int i = 0; i < Passline.PasslineCount; ++i)
            {
                // Find our default pos.
                Player player = Passline.GetPasslinePlayer(i);
                Vector3 pos = player.PasslineLogic.GetPasslineTarget();

                player.Position = pos;
                player.MovementLogic.Target = pos;
                float facingAngle = Util.GetAngleToPoint(player.Position, oobPos);

                player.MovementLogic.FacingDirectionRadians = facingAngle;
                player.MovementLogic.TargetFacingDirectionRadians = facingAngle;

                player.ResetPlayer();
            }
        }

        /// <summary>
        /// Support-line counterpart of TeleportPasslineForLineout.
        /// </summary>
        public void TeleportSupportLineForLineout(Vector3 oobPos)
        {
            for (int i = 0; i < Passline.SupportLineCount; ++i)
            {
                Player player = Passline.GetSupportPlayer(i);
                Vector3 pos = player.PasslineLogic.GetSupportLineTarget();

                player.Position = pos;
                player.MovementLogic.Target = pos;
                float facingAngle = Util.GetAngleToPoint(player.Position, oobPos);

                player.MovementLogic.FacingDirectionRadians = facingAngle;
                player.MovementLogic.TargetFacingDirectionRadians = facingAngle;

                player.ResetPlayer();    
            }
        }

        /// <summary>
        /// Array length follows PlayerGameObjects, while the positions are read from Players, so
        /// the two arrays must be the same length.
        /// </summary>
        public Vector3[] GetPlayersPosition()
        {
            Vector3[] positions = new Vector3[PlayerGameObjects.Length];
            for (int i = 0; i < PlayerGameObjects.Length; ++i)
            {
                positions[i] = Players[i].Position;
            }

            return positions;
        }

        /// <summary>
        /// Human-controlled players are ignored, so a human standing out of position never holds up
        /// the restart. Returns true for an empty team.
        /// </summary>
        public bool ArePlayersInPosition(float closeEnough)
        {
            for (int i = 0; i < Players.Length; ++i)
            {
                Player player = Players[i];

                if (player.Position.FlatEquals(player.MovementLogic.Target, closeEnough) == false && player.IsHuman == false)
                {
                    // This player is not in position. Have them headed there.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records the scrum half's pass intent. The kick fields and FormationScrumHalfDropGoal are
        /// left as they were.
        /// </summary>
        public void SetupFormationPass(Vector3 leftStickCameraRelative, Vector3 rightStickCameraRelative, PassCatchLogic.PassType passType, PassCatchLogic.PassDirection passDirection, OffTheBallInfo offTheBallInfo)
        {
            FormationScrumHalfAction = ScrumHalfAction.Pass;
            FormationScrumHalfPassType = passType;
            FormationScrumHalfPassDirection = passDirection;
            FormationScrumHalfLeftStick = leftStickCameraRelative;
            FormationScrumHalfRightStick = rightStickCameraRelative;
            FormationScrumHalfOffTheBallInfo = offTheBallInfo;
        }

        /// <summary>
        /// Each case reuses the player's cached tunable offset. States without a case return
        /// NextActionPosition unchanged.
        /// </summary>
        public Vector3 GetActionPosition(Referee.GameState type, Player player)
        {
            switch (type)
            {
            case Referee.GameState.Kickoff:
                return GetTunablePosition(KickoffPositionTunables.GetInstance().BallHolder, player, true, Referee.NextActionPosition);

            case Referee.GameState.DropOut:
                return GetTunablePosition(DropoutPositionTunables.GetInstance().BallHolder, player, true, Referee.NextActionPosition);

            case Referee.GameState.Lineout:
                return GetTunablePosition(LineoutPositionTunables.GetInstance().ThrowingHooker, player, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);

            case Referee.GameState.Conversion:
                return GetTunablePosition(ConversionPositionTunables.GetInstance().BallHolder, player, true, Vector3.zero);
            }

            return Referee.NextActionPosition;
        }

        /// <summary>
        /// Looks up the pre-placement spot for one player by slot index. Kickoff and conversion
        /// centre on the origin, lineout uses the touch point and the team's formation, and other
        /// states return the zero vector.
        /// </summary>
        public Vector3 GetLineUpPosition(Referee.GameState type, Player player)
        {
            int playerIdx = player.Index;
            int lookupIdx = playerIdx;

            if (player.Team != Referee.PossessionTeam)
            {
                lookupIdx += NumPlayers;
            }

            switch (type)
            {
            case Referee.GameState.Kickoff:
                if (player.Team == Referee.PossessionTeam)
                {
                    return GetTunablePosition(KickoffPositionTunables.GetInstance().PossessionTeam, playerIdx, true, new Vector3(0, 0, 0));
                }
                else
                {
                    return GetTunablePosition(KickoffPositionTunables.GetInstance().OtherTeam, playerIdx, false, new Vector3(0, 0, 0));
                }

            case Referee.GameState.Lineout:
                if (player.Team == Referee.PossessionTeam)
                {
                    switch (player.Team.LineoutTeam.Formation)
                    {
                    case LineoutTeam.LineoutFormation.FiveMan:
                        return GetTunableFiveManLineoutPosition(LineoutPositionFiveManTunables.GetInstance().ThrowingTeam, playerIdx, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    case LineoutTeam.LineoutFormation.TwoMan:
                        return GetTunableTwoManLineoutPosition(LineoutPositionTwoManTunables.GetInstance().ThrowingTeam, playerIdx, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    default:
                        return GetTunableDefaultLineoutPosition(LineoutPositionTunables.GetInstance().ThrowingTeam, playerIdx, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    }
                }
                else
                {
                    switch (player.Team.LineoutTeam.Formation)
                    {
                    case LineoutTeam.LineoutFormation.FiveMan:
                        return GetTunableFiveManLineoutPosition(LineoutPositionFiveManTunables.GetInstance().OtherTeam, playerIdx, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    case LineoutTeam.LineoutFormation.TwoMan:
                        return GetTunableTwoManLineoutPosition(LineoutPositionTwoManTunables.GetInstance().OtherTeam, playerIdx, true, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    default:
                        return GetTunableDefaultLineoutPosition(LineoutPositionTunables.GetInstance().OtherTeam, playerIdx, false, Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition);
                    }
                }

            case Referee.GameState.Conversion:
                if (player.Team == Referee.PossessionTeam)
                {
                    return GetTunablePosition(ConversionPositionTunables.GetInstance().PossessionTeam, playerIdx, true, new Vector3(0, 0, 0));
                }
                else
                {
                    return GetTunablePosition(ConversionPositionTunables.GetInstance().OtherTeam, playerIdx, false, new Vector3(0, 0, 0));
                }
            }

            return new Vector3();
        }

        /// <summary>
        /// Starts at the ball on the ground. The depth depends on the situation: the defense
        /// offset, a different one once an opposing carrier is past the gain line by the tunable
        /// threshold, or the offense offset. The depth is multiplied by TargetDirection, then z is
        /// clamped to the goal lines, x to ±30.82, and the point is moved clear of the posts.
        /// Example: ball z 10, offset -20, TargetDirection 1 gives z -10.
        /// </summary>
        public Vector3 GetFullbackDefaultPosition()
        {
            Vector3 pos = Referee.Ball.Position;
            pos.y = 0;

            // How far back are we aiming for?
            float zOffset = DefensiveTunables.GetInstance().FullbackDefenseOffset;

            if (Referee.PossessionTeam != this)
            {
                // Are they holding the ball and are they broken the gainline?
                if (Referee.Ball.IsHeld && Referee.Ball.HoldingPlayer.IsPastGainLine(DefensiveTunables.GetInstance().FullbackDefenseBrokeGainLineThreshold))
                {
                    zOffset = DefensiveTunables.GetInstance().FullbackDefenseBallCarrierBrokeGainLineOffset;
                }
            }
            else
            {
                // We're going to support
                zOffset = DefensiveTunables.GetInstance().FullbackOffenseOffset;
            }

            pos.z += zOffset * TargetDirection;

            // Clamp between the try line and the 22
            pos.z = Mathf.Clamp(pos.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
            pos.x = Mathf.Clamp(pos.x, -30.82f, 30.82f);

            Defense.AdjustTargetAroundGoalPosts(ref pos, pos);

            return pos;
        }

        /// <summary>
        /// Same pattern as the fullback position, using the formation tunables. During mauls and
        /// scrums z may reach ±64.15 instead of stopping at the goal lines.
        /// </summary>
        public Vector3 GetScrumHalfHangBackPosition()
        {
            Vector3 pos = Referee.Ball.Position;
            pos.y = 0;

            // How far back are we aiming for?
            float zOffset = FormationTunables.GetInstance().ScrumHalfHangBackOffenseOffset;

            if (Referee.PossessionTeam != this)
            {
                zOffset = FormationTunables.GetInstance().ScrumHalfHangBackDefenseOffset;
            }

            pos.z += zOffset * TargetDirection;

            // Clamp between the center line and the try line
            if (Referee.State != Referee.GameState.Maul && Referee.State != Referee.GameState.Scrum)
            {
                pos.z = Mathf.Clamp(pos.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
            }
            else
            {
                pos.z = Mathf.Clamp(pos.z, -64.15f, 64.15f);
            }
            
            pos.x = Mathf.Clamp(pos.x, -30.82f, 30.82f);

            return pos;
        }

        /// <summary>
        /// A candidate is rejected when it is unavailable, heading into a ruck or maul, the scrum
        /// half by original or current role, or standing right next to the passline head. Example:
        /// head index 3, candidate at index 2 or 4.
        /// </summary>
        private bool IsValidFullbackReplacement(Player player)
        {
            // Make sure the player is not next to the head of the Passline
            int playerIndexInPasslineArray = -1;
            int indexOfHeadInPasslineArray = -1;
            bool wantsToInsertChaser = false;

            if (Passline.Head != null)
            {
                playerIndexInPasslineArray = Passline.GetPasslinePlayerIndex(player);
                indexOfHeadInPasslineArray = Passline.HeadIndex;

                if (playerIndexInPasslineArray >= 0)
                {
                    // Move 1 position away
                    wantsToInsertChaser = (Mathf.Abs(playerIndexInPasslineArray - indexOfHeadInPasslineArray) == 1);
                }
            }

            return player.IsAvailable && player.ShouldJoinRuck == false && player.ShouldJoinMaul == false &&
                wantsToInsertChaser == false && player.Role != PlayerRole.ScrumHalf && player.CurrentRole != PlayerRole.ScrumHalf;
        }

        /// <summary>
        /// Runs only in open play and rucks. When the original fullback is free again, it takes the
        /// role back unless an opponent carrier has clearly broken the gain line. When the current
        /// fullback is unavailable or joining a ruck, a replacement is found: the fly half, then
        /// the outside centre, then the valid player nearest the fullback's default spot.
        /// </summary>
        public void SanityCheckFullback()
        {
            // Run check when open play starts and whenever a ruck/maul/scrum forms
            if (Referee.State != Referee.GameState.OpenPlay && Referee.State != Referee.GameState.Ruck)
            {
                return;
            }
            
            Player currentFullback = GetPlayerByCurrentRole(PlayerRole.FullBack);
            Player originalFullback = GetPlayerByOriginalRole(PlayerRole.FullBack);

            if (currentFullback != originalFullback &&
                originalFullback.IsAvailable && originalFullback.ShouldJoinRuck == false)
            {
                // Use an extra check to keep the fullback when we've only won our tackle recently.
                bool shouldSwapFullbackBack = true;

                // Scenario: We won our tackle recently as a team & the ball carrier has CLEARLY broken the gain line.
                // Action: Keep the dude coming in as the backup fullback.
                if (Referee.PossessionTeam != this && Referee.Ball.IsHeld && Referee.Ball.HoldingPlayer.IsPastGainLine(DefensiveTunables.GetInstance().FullbackDefenseBrokeGainLineThreshold))
                {
                    shouldSwapFullbackBack = false;
                }

                // After swapping back, the original fullback is pulled out of any passline or
                // support slot, the defensive wall and any marking duty, so only fullback
                // behaviour drives it.
                if (shouldSwapFullbackBack)
                {
                    // We need to swap back
                    SwapRole(currentFullback, originalFullback);

                    // If the player is in the passline / wall, move them out
                    bool isInSupportLine = false;
                    int passlinePlayerIndex = -1;
                    if (Passline.IsIncluded(originalFullback, ref isInSupportLine, ref passlinePlayerIndex))
                    {
                        if (isInSupportLine)
                        {
                            Passline.RemoveSupportPlayer(passlinePlayerIndex);
                        }
                        else
                        {
                            Passline.RemovePasslinePlayer(passlinePlayerIndex);
                        }
                    }
                    // Silly check, but the player shouldn't in the wall, in defense.
                    if (Defense.IsPlayerInWall(originalFullback))
                    {
                        Defense.RemoveFromWall(originalFullback);
                    }

                    // Sanity checks for in offense or defense
                    if (Defense.GetMarkee(originalFullback) != null)
                    {
                        Defense.RemoveMark(originalFullback);
                    }
                }
            }
            else if (currentFullback.IsAvailable == false || currentFullback.ShouldJoinRuck)
            {
                // Quick check for flyhalf, closes in most scenarios.
                Player replacementFullback = null;
                // The fly half is tried first. On that path the passline and defense cleanup below
                // is not run.
                Player flyHalf = GetPlayerByOriginalRole(PlayerRole.FlyHalf);

                if (IsValidFullbackReplacement(flyHalf))
                {
                    SwapRole(currentFullback, flyHalf);
                    replacementFullback = flyHalf;
                }
                else
                {
                    Player outsideCentre = GetPlayerByOriginalRole(PlayerRole.OutsideCentre);

                    if (IsValidFullbackReplacement(outsideCentre))
                    {
                        SwapRole(currentFullback, outsideCentre);
                        replacementFullback = outsideCentre;
                    }
                    else
                    {
                        // Find someone nearby.
                        float closestDist = float.MaxValue;
                        Player closestPlayer = null;
                        Vector3 fullbackDefaultPosition = GetFullbackDefaultPosition();

                        // Squared distances are enough to pick the nearest valid player.
                        for (int i = 0; i < NumPlayers; i++)
                        {
                            Player individualReferenceToCompare = Players[i];
                            float dist = individualReferenceToCompare.Position.DistXZSqr(fullbackDefaultPosition);
                            if (IsValidFullbackReplacement(individualReferenceToCompare) && dist < closestDist)
                            {
                                closestDist = dist;
                                closestPlayer = individualReferenceToCompare;
                            }
                        }

                        if (closestPlayer != null)
                        {
                            SwapRole(currentFullback, closestPlayer);
                            replacementFullback = closestPlayer;
                        }
                    }

                    // If the player is in the passline / support, move them out
                    bool isInSupportLine = false;
                    int passlinePlayerIndex = -1;
                    if (Passline.IsIncluded(replacementFullback, ref isInSupportLine, ref passlinePlayerIndex))
                    {
                        if (isInSupportLine)
                        {
                            Passline.RemoveSupportPlayer(passlinePlayerIndex);
                        }
                        else
                        {
                            Passline.RemovePasslinePlayer(passlinePlayerIndex);
                        }
                    }

                    // Sanity checks for in offense / defense.
                    if (Defense.IsPlayerInWall(replacementFullback))
                    {
                        Defense.RemoveFromWall(replacementFullback);
                    }

                    // Sanity checks for in offense / defense.
                    if (Defense.GetMarkee(replacementFullback) != null)
                    {
                        Defense.RemoveMark(replacementFullback);
                    }
                }
            }
        }

        // Debugging aid
        public Player GetPlayerByPlayerID(int playerID)
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (Players[i].PlayerId == playerID)
                {
                    return Players[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Syncs live stats into the roster first, then sums every entry of the game roster into a
        /// new totals object.
        /// </summary>
        public TeamGameStats GetTeamStats()
        {
            UpdatePlayerStats();

            TeamGameStats stats = new TeamGameStats();
            Roster roster = Data.GetGameRoster();

            for (int i = 0; i < roster.Count; i++)
            {
                stats.NumOfConversionAttempts += roster[i].player.PlayerStats.NumberOfConversions;
                stats.NumOfConversions += roster[i].player.PlayerStats.NumberOfConversionsSucceeded;
                stats.NumOfDropGoals += roster[i].player.PlayerStats.NumberOfSuccessfulDropGoals;
                stats.NumOfPenalties += roster[i].player.PlayerStats.NumberOfPenaltyGoalsSucceeded;
                stats.NumOfPenaltyAttempts += roster[i].player.PlayerStats.NumberOfPenaltyGoals;
                stats.NumOfTries += roster[i].player.PlayerStats.NumberOfTries;
                stats.OverTimeShootOutScore += roster[i].player.PlayerStats.OverTimeShootOutScore;
            }

            return stats;
        }

        public Player GetPlayerByIndex(int index)
        {
            return Players[index];
        }

        /// <summary>
        /// Role values start at 1, so role value r maps to index r - 1: role 10 gives Players[9].
        /// Swaps through SwapPlayersOnField keep this mapping, because they also swap array slots.
        /// </summary>
        public Player GetPlayerByOriginalRole(PlayerRole role)
        {
            return Players[((int)role) - 1];
        }

        /// <summary>
        /// Returns the first player whose current role matches, or null.
        /// </summary>
        public Player GetPlayerByCurrentRole(PlayerRole role)
        {
            for (int i = 0; i < Players.Length; ++i)
            {
                if (Players[i].CurrentRole == role)
                {
                    return Players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses original roles. The given player takes the original role of the slot that
        /// originally owned role, and that slot's player takes the given player's original role.
        /// </summary>
        public void SwapRole(Player player, PlayerRole role)
        {
            player.CurrentRole = players[((int)role) - 1].Role;
            players[((int)role) - 1].CurrentRole = player.Role;
        }

        /// <summary>
        /// Exchanges current roles directly, whatever they were.
        /// </summary>
        public void SwapRole(Player player1, Player player2)
        {
            PlayerRole role1 = player1.CurrentRole;
            player1.CurrentRole = player2.CurrentRole;
            player2.CurrentRole = role1;
        }

        /// <summary>
        /// Clears the passline, resets every player and drops per-phase state such as the tap-kick
        /// flag, mark call, off-the-ball and scissor players, try scorer and scrum-half action.
        /// </summary>
        public void ResetTeam()
        {
            Passline.ResetAll();

            for (int i = 0; i < NumPlayers; ++i)
            {
                players[i].ResetPlayer();
            }

            WasTapKickTakenThisPhase = false;
            CanCallForMark = false;
            OffTheBallPlayer = null;
            ScissorPlayer = null;
            TryScorer = null;
            FormationScrumHalfAction = ScrumHalfAction.None;
        }

        public void ResetDecisionFlags()
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                players[i].BehaviourLogic.DecidedOnBehaviour = false;
            }
        }

        /// <summary>
        /// Gives every player their original role back, undoing all swaps.
        /// </summary>
        public void ResetRoles()
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                players[i].CurrentRole = players[i].Role;
            }
        }

        public void ClearOffsides()
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                players[i].IsOffside = false;
            }
            // Clears the team-level flag too. PlayersOffside is left unchanged.
            HasPlayersOffside = false;
        }

        // This is a little wasteful: we could just store the results in an array
        public Player GetClosestOpposingPlayer()
        {
            float closestDist = float.MaxValue;
            int closestIndex = 0;
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (OtherTeam.Players[i] != ActivePlayer)
                {
                    float dist = Vector3.Distance(OtherTeam.Players[i].Position, Referee.Ball.Position);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestIndex = i;
                    }
                }
            }

            return OtherTeam.Players[closestIndex];
        }

        // This is a little wasteful: we could just store the results in an array
        public Player GetClosestAvailableOpposingPlayer()
        {
            return GetClosestAvailableOpposingPlayer(Referee.Ball.Position);
        }

        /// <summary>
        /// Only available opponents count. If none qualifies, OtherTeam.Players[0] is returned
        /// whatever its state.
        /// </summary>
        public Player GetClosestAvailableOpposingPlayer(Vector3 position)
        {
            float closestDist = float.MaxValue;
            int closestIndex = 0;
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (OtherTeam.Players[i] != ActivePlayer && OtherTeam.Players[i].IsAvailable)
                {
                    float dist = Vector3.Distance(OtherTeam.Players[i].Position, position);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestIndex = i;
                    }
                }
            }

            return OtherTeam.Players[closestIndex];
        }

        /// <summary>
        /// Own players other than ActivePlayer qualify when they are more than
        /// QuickLineoutPlayerRange in from the touch line at x = ±31.82, and behind the quick
        /// lineout taker in the attack direction. Example: range 5, player at x 28: 31.82 - 28 =
        /// 3.82 is not over 5, so excluded. Returns null when nobody qualifies.
        /// </summary>
        public Player GetClosestEligibleQuickLineoutReceiver()
        {
            float closestDist = float.MaxValue;
            int closestIndex = -1;

            for (int i = 0; i < NumPlayers; ++i)
            {
                if (players[i] != ActivePlayer) 
                {
                    if (31.82f - Mathf.Abs(players[i].Position.x) > RulesTunables.GetInstance().QuickLineoutPlayerRange)
                    {
                        float dist = Vector3.Distance(players[i].Position, QuickLineoutTaker.Position);
                        if (dist < closestDist)
                        {
                            if (players[i].Position.z * TargetDirection < QuickLineoutTaker.Position.z * TargetDirection) 
                            {
                                closestDist = dist;
                                closestIndex = i;
                            }
                        }
                    }
                }
            }

            if (closestIndex < 0)
            {
                return null;
            }

            return players[closestIndex];
        }

        /// <summary>
        /// True when the given player is the non-active teammate nearest the ball. When no one
        /// qualifies, index 0 is compared.
        /// </summary>
        public bool IsClosestPlayer(Player player)
        {
            float dist = float.MaxValue;
            int closestIndex = 0;
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (Players[i] != ActivePlayer)
                {
                    float distToPlayer = Vector3.Distance(Players[i].Position, Referee.Ball.Position);
                    if (distToPlayer < dist)
                    {
                        dist = distToPlayer;
                        closestIndex = i;
                    }
                }
            }

            return (players[closestIndex] == player);
        }

        /// <summary>
        /// Scans the half-open range [start, end) and returns -1 if nobody qualifies. Excludes the
        /// current scrum half, players not in the Free state, players tackling or being tackled, and
        /// players joining a maul.
        /// </summary>
        public int FindAvailableClosestPlayer(int start, int end, Vector3 position)
        {
            int closestIndex = -1;
            float closestDist = float.MaxValue;
            for (int i = start; i < end; ++i)
            {
                if (players[i].CurrentRole != PlayerRole.ScrumHalf &&
                    players[i].State == Player.PlayerState.Free &&
                    !players[i].TackleLogic.IsTackling && !players[i].TackleLogic.IsBeingTackled &&
                    !players[i].ShouldJoinMaul)
                {
                    float dist = Vector3.Distance(position, players[i].Position);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestIndex = i;
                    }
                }
            }

            return closestIndex;
        }

        /// <summary>
        /// Only suspended players are excluded. Returns -1 for an empty range or when all are
        /// suspended.
        /// </summary>
        public int FindClosestPlayer(int start, int end, Vector3 position)
        {
            int closestIndex = -1;
            float closestDist = float.MaxValue;
            for (int i = start; i < end; ++i)
            {
                float dist = Vector3.Distance(position, players[i].Position);
                if (dist < closestDist && players[i].IsSuspended == false)
                {
                    closestDist = dist;
                    closestIndex = i;
                }
            }

            return closestIndex;
        }

        /// <summary>
        /// Left is judged in the player's attack frame: x * TargetGoalDirection must not exceed the
        /// reference's. With TargetGoalDirection 1 that means x at or below position.x. A player
        /// exactly level qualifies for both the left and right searches.
        /// </summary>
        public int FindLeftClostestPlayer(int start, int end, Vector3 position)
        {
            int closestIndex = -1;
            float closestDist = float.MaxValue;
            for (int i = start; i < end; ++i)
            {
                if (players[i].CurrentRole != PlayerRole.ScrumHalf &&
                    players[i].State == Player.PlayerState.Free)
                {
                    if (players[i].Position.x * players[i].TargetGoalDirection <= position.x * players[i].TargetGoalDirection &&
                        !players[i].TackleLogic.IsTackling && !players[i].TackleLogic.IsBeingTackled &&
                        !players[i].ShouldJoinMaul && !players[i].IsSuspended)
                    {
                        float dist = Vector3.Distance(position, players[i].Position);
                        if (dist < closestDist)
                        {
                            closestDist = dist;
                            closestIndex = i;
                        }
                    }
                }
            }

            return closestIndex;
        }

        /// <summary>
        /// Mirror of FindLeftClostestPlayer using &gt;=, with the same exclusions.
        /// </summary>
        public int FindRightClostestPlayer(int start, int end, Vector3 position)
        {
            int closestIndex = -1;
            float closestDist = float.MaxValue;
            for (int i = start; i < end; ++i)
            {
                if (players[i].CurrentRole != PlayerRole.ScrumHalf &&
                    players[i].State == Player.PlayerState.Free)
                {
                    if (players[i].Position.x * players[i].TargetGoalDirection >= position.x * players[i].TargetGoalDirection &&
                        !players[i].TackleLogic.IsTackling && !players[i].TackleLogic.IsBeingTackled &&
                        !players[i].ShouldJoinMaul && !players[i].IsSuspended)
                    {
                        float dist = Vector3.Distance(position, players[i].Position);
                        if (dist < closestDist)
                        {
                            closestDist = dist;
                            closestIndex = i;
                        }
                    }
                }
            }

            return closestIndex;
        }

        /// <summary>
        /// Tries slots 8 down to 0 first, then slots 9 to 14, skipping the current scrum half. The
        /// first available player, within DistanceThresholdForChoosingScrumHalf of the ruck when
        /// distance counts, swaps current roles with it. Returns false when no one qualifies.
        /// </summary>
        public bool FindScrumHalfReplacement(Player currentScrumHalf, bool takeDistanceIntoAccount)
        {
            for (int i = 9; i >= 1; --i)
            {
                if (!object.ReferenceEquals(currentScrumHalf, players[i - 1]))
                {
                    float distToRuck = Vector3.Distance(players[i - 1].Position, Ruck.GetInstance().RuckPosition);
                    if (players[i - 1].IsAvailable)
                    {
                        if (!takeDistanceIntoAccount || distToRuck <= RuckTunables.GetInstance().DistanceThresholdForChoosingScrumHalf)
                        {
                            SwapRole(currentScrumHalf, players[i - 1]);
                            return true;
                        }
                    }
                }
            }

            for (int i = 10; i <= NumPlayers; ++i)
            {
                if (!object.ReferenceEquals(currentScrumHalf, players[i - 1]))
                {
                    float distToRuck = Vector3.Distance(players[i - 1].Position, Ruck.GetInstance().RuckPosition);
                    if (players[i - 1].IsAvailable)
                    {
                        if (!takeDistanceIntoAccount || distToRuck <= RuckTunables.GetInstance().DistanceThresholdForChoosingScrumHalf)
                        {
                            SwapRole(currentScrumHalf, players[i - 1]);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Skips suspended players and keeps the strictly highest score, so ties go to the lower
        /// slot. Captain uses overall rating, goal kickers goal kicking, and every other role
        /// kicking accuracy. Returns null when no unsuspended player scores above 0.
        /// </summary>
        public Player FindReplacementPlayer(TeamData.PlayerRole role)
        {
            Player replacementPlayer = null;
            float replacementPlayerVal = 0;

            for (int i = 0; i < NumPlayers; i++)
            {
                if (!players[i].IsSuspended)
                {
                    float newVal = 0;
                    switch (role)
                    {
                    case TeamData.PlayerRole.CAPTAIN:
                        newVal = players[i].Attributes.GetCurrentOVR();
                        break;
                    case TeamData.PlayerRole.LONGGOALKICKER:
                    case TeamData.PlayerRole.SHORTGOALKICKER:
                        newVal = players[i].Attributes.GetGoalKicking();
                        break;
                    case TeamData.PlayerRole.LONGPUNTER:
                    case TeamData.PlayerRole.SHORTPUNTER:
                    case TeamData.PlayerRole.KICKOFFTAKER:
                    default:
                        newVal = players[i].Attributes.GetKickingAccuracy();
                        break;
                    }

                    if (newVal > replacementPlayerVal)
                    {
                        replacementPlayerVal = newVal;
                        replacementPlayer = players[i];
                    }
                }
            }

            return replacementPlayer;
        }

        /// <summary>
        /// True as soon as any player is within range, inclusive.
        /// </summary>
        public bool ArePlayersInRange(Vector3 position, float range)
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (Vector3.Distance(players[i].Position, position) <= range)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test, skipping ignorePlayer.
        /// </summary>
        public bool ArePlayersInRange(Vector3 position, float range, Player ignorePlayer)
        {
            for (int i = 0; i < NumPlayers; ++i)
            {
                if (Vector3.Distance(players[i].Position, position) <= range && players[i] != ignorePlayer)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses the available player nearest the ball as QuickPenaltyTaker.
        /// </summary>
        public void DetermineQuickPenaltyTaker()
        {
            int closestIndex = -1;
            float closestDist = float.MaxValue;
            for (int i = 0; i < NumPlayers; ++i)
            {
                float dist = Vector3.Distance(Referee.Ball.Position, players[i].Position);
                if (dist < closestDist && players[i].IsAvailable)
                {
                    closestDist = dist;
                    closestIndex = i;
                }
            }

            QuickPenaltyTaker = players[closestIndex];
        }

        /// <summary>
        /// The kick receiver takes priority. Otherwise the available player nearest the ball's next
        /// bounce is chosen, or null when nobody is available. A chosen taker also becomes the
        /// passline head.
        /// </summary>
        public void DetermineQuickLineoutTaker()
        {
            if (KickReceiver != null)
            {
                QuickLineoutTaker = KickReceiver;
            }
            else
            {
                int closestIndex = -1;
                float closestDist = float.MaxValue;
                for (int i = 0; i < NumPlayers; ++i)
                {
                    float dist = Vector3.Distance(Referee.Ball.GetNextBounce(), players[i].Position);
                    if (dist < closestDist && players[i].IsAvailable)
                    {
                        closestDist = dist;
                        closestIndex = i;
                    }
                }

                if (closestIndex >= 0 && closestIndex < Team.NumPlayers)
                {
                    QuickLineoutTaker = players[closestIndex];
                }
                else
                {
                    QuickLineoutTaker = null;
                }
            }

            if (QuickLineoutTaker != null)
            {
                Passline.SetHeadPlayer(QuickLineoutTaker);
            }
        }

        /// <summary>
        /// Flips the sign and pushes it to every player's TargetGoalDirection. Positions and
        /// OffsideLine are left unchanged.
        /// </summary>
        public void SwitchTeamTargetDirection()
        {
            targetDirection *= -1;
            for (int i = 0; i < Players.Length; ++i)
            {
                Player plr = Players[i];
                plr.TargetGoalDirection = targetDirection;
            }
        }

        /// <summary>
        /// Only against an opposing kick, outside the post-drop-goal state and without possession,
        /// and only when the next bounce lands within |z| &lt; 64.15. The result is stored in
        /// CanCallForMark, which OpenPlayUpdate reads to show the mark prompt.
        /// </summary>
        public bool CanDeclareMark()
        {
            // We can declare a mark if
            //  - a tap kick hasn't been intercepted,
            //  - someone from my team is in my own 22 area,
            //  - they're kicking. 
            if (Referee.State != Referee.GameState.PostDropGoal &&
                Referee.Ball.KickedBy != null &&
                Referee.Ball.KickedBy.Team != this &&
                Referee.PossessionTeam != this)
            {
                // Sanity check. Just ensure the ball comes down inside the field of play.
                if (Mathf.Abs(Referee.Ball.GetNextBounce().z) < 64.15f)
                {
                    // Loop through and find anyone in the endzone
                    for (int i = 0; i < Players.Length; i++)
                    {
                        if (players[i].IsInOwn22() || players[i].IsInOwnEndZone())
                        {
                            CanCallForMark = true;
                            return CanCallForMark;
                        }
                    }
                }
            }

            CanCallForMark = false;
            return CanCallForMark;
        }

        /// <summary>
        /// Bands on ball z * targetDirection: 28 and up is Opponent22, 0 to under 28 OpponentHalf,
        /// -28 to under 0 OwnHalf, below -28 Own22. Example: TargetDirection -1 and ball z 30 gives
        /// -30, so Own22. These bands have no outer limit, unlike IsInOwn22 and IsInOpposition22.
        /// </summary>
        public FieldPosition GetCurrentFieldPosition()
        {
            float locationInZ = Referee.Ball.Position.z * targetDirection;
            if (locationInZ >= 28f)
            {
                return FieldPosition.Opponent22;
            }

            if (locationInZ < 28f && locationInZ >= 0)
            {
                return FieldPosition.OpponentHalf;
            }

            if (locationInZ < 0 && locationInZ >= -28f)
            {
                return FieldPosition.OwnHalf;
            }

            return FieldPosition.Own22;
        }

        /// <summary>
        /// Human teams keep their tactics. CPU teams pick offense or defense by possession.
        /// </summary>
        public void ChooseTactic()
        {
            if (!IsHumanControlled)
            {
                if (this == Referee.PossessionTeam)
                {
                    ChooseTacticOffense();
                }
                else
                {
                    ChooseTacticDefense();
                }
            }
        }

        /// <summary>
        /// Cumulative bands drawn from a single roll in [0, 1]. Example: Expansive 0.3 and
        /// CrashBall 0.2 with roll 0.45 falls in 0.3 to 0.5, so CrashBall. A roll beyond every band
        /// gives SetPlayFour. The table is chosen by field position and currentFormation, which
        /// OnChangeState sets before calling ChooseTactic.
        /// </summary>
        private void ChooseTacticOffense()
        {
            AttackTacticChoiceTunables.TacticsFormationTunables thisTactic = TunablesManager.GetInstance().GetAttackTacticChoiceTunables(this).GetTactic(GetCurrentFieldPosition(), currentFormation);
            float dieRoll = UnityEngine.Random.value;

            if (dieRoll < thisTactic.Expansive)
            {
                OffenseTactic = OffensiveTactic.Expansive;
            }
            else if (dieRoll < (thisTactic.Expansive + thisTactic.CrashBall))
            {
                OffenseTactic = OffensiveTactic.CrashBall;
            }
            else if (dieRoll < (thisTactic.Expansive + thisTactic.CrashBall + thisTactic.PickAndGo))
            {
                OffenseTactic = OffensiveTactic.PickAndGo;
            }
            else if (dieRoll < (thisTactic.Expansive + thisTactic.CrashBall + thisTactic.PickAndGo + thisTactic.CreativeA))
            {
                OffenseTactic = OffensiveTactic.SetPlayOne;
            }
            else if (dieRoll < (thisTactic.Expansive + thisTactic.CrashBall + thisTactic.PickAndGo + thisTactic.CreativeA + thisTactic.CreativeB))
            {
                OffenseTactic = OffensiveTactic.SetPlayTwo;
            }
            else if (dieRoll < (thisTactic.Expansive + thisTactic.CrashBall + thisTactic.PickAndGo + thisTactic.CreativeA + thisTactic.CreativeB + thisTactic.CreativeC))
            {
                OffenseTactic = OffensiveTactic.SetPlayThree;
            }
            else
            {
                OffenseTactic = OffensiveTactic.SetPlayFour;
            }
        }

        /// <summary>
        /// Same cumulative scheme: Drift, then ManOnMan, with everything beyond both bands going to
        /// Blitz.
        /// </summary>
        private void ChooseTacticDefense()
        {
            DefenseTacticChoiceTunables.TacticsFieldPositionTunables thisTactic = TunablesManager.GetInstance().GetDefenseTacticChoiceTunables(this).GetTactic(GetCurrentFieldPosition());
            float dieRoll = UnityEngine.Random.value;

            if (dieRoll < thisTactic.Drift)
            {
                DefenseTactic = DefensiveTactic.Drift;
            }
            else if (dieRoll < (thisTactic.Drift + thisTactic.ManonMan))
            {
                DefenseTactic = DefensiveTactic.ManOnMan;
            }
            else
            {
                DefenseTactic = DefensiveTactic.Blitz;
            }
        }


        /// <summary>
        /// Steps forward through the enum, wrapping from Kick to Expansive.
        /// </summary>
        public void IncrementTacticOffense()
        {
            if (OffenseTactic == OffensiveTactic.Kick)
            {
                OffenseTactic = OffensiveTactic.Expansive;
            }
            else
            {
                OffenseTactic = (OffensiveTactic)((int)OffenseTactic + 1);
            }
        }

        /// <summary>
        /// Steps back through the enum, wrapping from Expansive to Kick.
        /// </summary>
        public void DecrementTacticOffense()
        {
            if (OffenseTactic == OffensiveTactic.Expansive)
            {
                OffenseTactic = OffensiveTactic.Kick;
            }
            else
            {
                OffenseTactic = (OffensiveTactic)((int)OffenseTactic - 1);
            }
        }

        /// <summary>
        /// Forward cycle with the wrap at Kick, so Count is skipped.
        /// </summary>
        public void IncrementTacticDefense()
        {
            if (DefenseTactic == DefensiveTactic.Kick)
            {
                DefenseTactic = DefensiveTactic.Drift;
            }
            else
            {
                DefenseTactic = (DefensiveTactic)((int)DefenseTactic + 1);
            }
        }

        /// <summary>
        /// Backward cycle; Drift wraps to Kick.
        /// </summary>
        public void DecrementTacticDefense()
        {
            if (DefenseTactic == DefensiveTactic.Drift)
            {
                DefenseTactic = DefensiveTactic.Kick;
            }
            else
            {
                DefenseTactic = (DefensiveTactic)((int)DefenseTactic - 1);
            }
        }

        //
        // Event Handling
        //
        private void RegisterEventListeners()
        {
            // Paired with RemoveEventListeners in OnDestroy; the same handlers must be removed
            // there.
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
            GameEventManager.Instance.AddEventListener<Fulltime>(OnFullTime);
            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChange);
        }

        private void RemoveEventListeners()
        {
            // Checked with Exists so teardown never calls Instance once the manager is gone.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
                GameEventManager.Instance.RemoveEventListener<Fulltime>(OnFullTime);
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChange);
            }
        }

        /// <summary>
        /// Releases helpers and drops references in one pass. The frame update is unregistered
        /// here, so TeamUpdate stops before the helpers it uses are gone. Set-piece, passline and
        /// defense helpers each get ReleaseResources before being nulled.
        /// </summary>
        private void OnDestroy()
        {
            OnDestroySubstitutions();

            if (PlayerGameObjects != null)
            {
                for (int i = 0; i < PlayerGameObjects.Length; i++)
                {
                    PlayerGameObjects[i] = null;
                }
            }
            PlayerGameObjects = null;

            if (players != null)
            {
                for (int i = 0; i < players.Length; i++)
                {
                    players[i] = null;
                }
            }
            players = null;
            teamData = null;

            if (passline != null)
            {
                passline.ReleaseResources();
            }
            passline = null;

            if (defense != null)
            {
                defense.ReleaseResources();
            }
            defense = null;

            if (TeamControllerManager != null) 
            {
                TeamControllerManager.OnDestroy();
            }
            TeamControllerManager = null;

            // TackleAnimationDatabase
            tackleAnimationDatabse = null;

            RemoveEventListeners();

            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, new FrameUpdateManager.OnFrameUpdate(TeamUpdate));

            if (FormationLocationRig != null) 
            {
                Destroy(FormationLocationRig.gameObject);
            }
            FormationLocationRig = null;

            if (cpuIndicator != null)
            {
                Destroy(cpuIndicator.gameObject);
            }
            cpuIndicator = null;

            if (RuckTeam != null)
            {
                RuckTeam.ReleaseResources();
            }
            RuckTeam = null;

            if (MaulTeam != null) 
            {
                MaulTeam.ReleaseResources();
            }
            MaulTeam = null;

            if (ScrumTeam != null)
            {
                ScrumTeam.ReleaseResources();
            }
            ScrumTeam = null;

            if (LineoutTeam != null)
            {
                LineoutTeam.ReleaseResources();
            }
            LineoutTeam = null;

            OtherTeam = null;

            if (TacticLogic != null)
            {
                TacticLogic.OnDestroy();
            }
            TacticLogic = null;

            // Directional Passing Stuffs
            if (directionalPassIndicators != null)
            {
                for (int i = 0; i < directionalPassIndicators.Length; ++i)
                {
                    Destroy(directionalPassIndicators[i]);
                    directionalPassIndicators[i] = null;
                }
            }
            directionalPassIndicators = null;
            
            Destroy(SelectedDirectionalPassIndicator);
            SelectedDirectionalPassIndicator = null;
            
            Destroy(DirectionIndicator);
            DirectionIndicator = null;
            
            playerJersey = null;

            captain = null;
            longGoalKicker = null;
            shortGoalKicker = null;
            shortPunter = null;
            longPunter = null;
            kickTaker = null;
            activePlayer = null;
            Data = null;
            
            if (suspendedPlayers != null)
            {
                suspendedPlayers.Clear();
            }
            suspendedPlayers = null;
        }

        /// <summary>
        /// For a human team the controller is told who holds the ball. The CPU indicator is shown
        /// only when that holder was the requested off-the-ball catcher. For a CPU team the
        /// indicator always follows the holder.
        /// </summary>
        public void SetBallHeld(Player player)
        {
            Team team = player.Team;
            if (team == this && IsHumanControlled)
            {
                // Ball is with one of the human controlled players.
                // Notify our player.
                TeamControllerManager.SetBallHeld(player);

                // Setup any receive indicator details.
                if (player.Ball.PassInfo != null && 
                    player.Ball.PassInfo.OffTheBallInfo != null && 
                    player.Ball.PassInfo.OffTheBallInfo.IsOffTheBallRequested &&
                    object.ReferenceEquals(player.Ball.PassInfo.IntendedCatcher, player))
                {
                    cpuIndicator.SetEnabled(true);
                    cpuIndicator.SetParentTransform(player.transform);
                }
            }
            else
            {
                // Ball is with a CPU player
                // Setup an indicator to show it on the CPU player
                cpuIndicator.SetEnabled(true);
                cpuIndicator.SetParentTransform(player.transform);
            }
        }

        public void EnableDirectionalIndicators(bool enabled)
        {
            for (int i = 0; i < directionalPassIndicators.Length; i++)
            {
                directionalPassIndicators[i].SetEnabled(enabled);
            }
        }

        /// <summary>
        /// Indicator i follows option i. Empty options and the chosen receiver are hidden, since
        /// SelectedDirectionalPassIndicator marks the receiver instead. A null passer or inactive
        /// directional passing hides them all.
        /// </summary>
        public void UpdateDirectionalPassIndicators(Player passer, Player receiver)
        {
            if (passer == null || passer.PassCatchLogic.IsDirectionalPassingActive == false)
            {
                EnableDirectionalIndicators(false);
                return;
            }

            // Align all with the passer's options.
            Player[] options = null;
            options = passer.PassCatchLogic.DirectionalPassOptions;

            for (int i = 0; i < options.Length; i++)
            {
                Player plr = options[i];
                if (plr != null)
                {
                    directionalPassIndicators[i].SetPosition(plr.Position.x, plr.Position.z);
                    if (plr != receiver)
                    {
                        directionalPassIndicators[i].SetEnabled(true);
                        directionalPassIndicators[i].SetPlayerNumber(string.Empty);
                    }
                    else
                    {
                        directionalPassIndicators[i].SetEnabled(false);
                    }
                }
                else
                {
                    directionalPassIndicators[i].SetEnabled(false);
                }
            }
        }

        /// <summary>
        /// Turns the camera-relative input into a yaw about the up axis measured from world
        /// forward. The indicator sits 0.2 above the ground at the carrier's feet.
        /// </summary>
        public void UpdateDirectionIndicator(Player ballCarrier, Vector3 cameraRelativeDirection, bool lockedOn)
        {
            float signedAngle = Util.GetSignedAngleBetweenVectors(Vector3.forward, cameraRelativeDirection);
            Quaternion rotation = Quaternion.AngleAxis(signedAngle, Vector3.up);
            DirectionIndicator.SetEnabled(true);
            DirectionIndicator.SetupFormationIndicator(lockedOn);

            DirectionIndicator.transform.SetLocalPositionRotation(new Vector3(ballCarrier.Position.x, 0.2f, ballCarrier.Position.z), rotation);
        }

        /// <summary>
        /// Three cases when directional passing is on. A directional pass in flight from this human
        /// team highlights its intended catcher and hides the other indicators. Possession by this
        /// human team shows options for the ball holder, or the current scrum half during rucks,
        /// scrums and mauls. Otherwise the options are hidden. With the option off, everything is
        /// hidden.
        /// </summary>
        public void UpdateSelectedDirectionalPassIndicator()
        {
            if (GameManager.Exists() && GameManager.GetInstance().GetGameOptions().UseDirectionalPassing) 
            {
                // We default it to NO player but in cases where we are trying to aim our pass, force the selected target to be someone.
                bool isPassing = false;
                Player selectedDirectionalPassTarget = null;

                if (Referee.Ball.PassInfo != null && Referee.Ball.PassInfo.WasDirectionalPass && Referee.Ball.PassInfo.Passer != null && 
                    Referee.Ball.PassInfo.Passer.Team == this && Referee.Ball.PassInfo.Passer.Team.IsHumanControlled == true)
                {
                    isPassing = true;
                    selectedDirectionalPassTarget = Referee.Ball.PassInfo.IntendedCatcher;

                    // Disable the other ones.
                    EnableDirectionalIndicators(false);
                    DirectionIndicator.SetEnabled(false);
                }
                else if (Referee.PossessionTeam == this && Referee.PossessionTeam.IsHumanControlled == true)
                {
                    Player playerToUpdateWith = null;

                    // Updated the pass options for the ball holder.
                    if (Referee.Ball.HoldingPlayer != null)
                    {
                        playerToUpdateWith = Referee.Ball.HoldingPlayer;
                    }
                    else if (Referee.State == Referee.GameState.Ruck || Referee.State == Referee.GameState.Scrum || Referee.State == Referee.GameState.Maul)
                    {
                        playerToUpdateWith = GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
                    }

                    if (playerToUpdateWith != null && playerToUpdateWith.PassCatchLogic.CurrentDirectionalPassTarget != null)
                    {
                        selectedDirectionalPassTarget = playerToUpdateWith.PassCatchLogic.CurrentDirectionalPassTarget;
                    }

                    UpdateDirectionalPassIndicators(playerToUpdateWith, selectedDirectionalPassTarget);
                }
                else
                {
                    EnableDirectionalIndicators(false);
                }

                if (selectedDirectionalPassTarget != null) 
                {
                    SelectedDirectionalPassIndicator.SetEnabled(true);
                    SelectedDirectionalPassIndicator.SetPosition(selectedDirectionalPassTarget.Position.x, selectedDirectionalPassTarget.Position.z);
                    SelectedDirectionalPassIndicator.SetPlayerNumber(string.Empty + (selectedDirectionalPassTarget.JerseyNumber));
                    SelectedDirectionalPassIndicator.SetSelected(true, isPassing);
                }
                else 
                {
                    SelectedDirectionalPassIndicator.SetEnabled(false);
                }
            }
            else
            {
                // Change the selected appearance.
                EnableDirectionalIndicators(false);
                SelectedDirectionalPassIndicator.SetEnabled(false);
            }
        }

        /// <summary>
        /// The first switch prepares for the state being entered (NewState). The second handles the
        /// state being left (CurrentState), such as ending a ruck, scrum or maul. Off-the-ball
        /// helpers are cleared and live stats saved on every change.
        /// </summary>
        private void OnChangeState(GameStateChange eventData)
        {
            OffTheBallPlayer = null;
            ScissorPlayer = null;

            UpdatePlayerStats();

            switch (eventData.NewState)
            {
            case Referee.GameState.Kickoff:
            case Referee.GameState.DropOut:
            
                Defense.ResetDefense();
                // Runs for human and CPU teams alike, so the possessing side needs a
                // TeamControllerManager here. The ball is forced into the kicker's hands.
                if (Referee.PossessionTeam == this)
                {
                    TeamControllerManager.SetBallHeld(KickoffTaker);
                    ActivePlayer = KickoffTaker;
                    Referee.Ball.SetHeldOverride(ActivePlayer);
                }
                
                GameHudViewController gameHUD = GameHudViewController.GetInstance();
                if (gameHUD != null)
                {
                    gameHUD.ShowHUD();
                }
                break;
            case Referee.GameState.OpenPlay:
                if (Passline != null)
                {
                    // Passline urgency is 10 in open play, 5 in rucks and mauls and 0 in scrums
                    // and penalty restarts.
                    Passline.Urgency = 10;
                }

                QuickLineoutTaker = null;
                QuickPenaltyTaker = null;
                // Back to no formation, so the next ChooseTacticOffense uses the table for the
                // formation set later.
                currentFormation = FormationType.None;

                if (!IsHumanControlled) 
                {
                    if (Referee.Ball.IsHeld == false || this != Referee.PossessionTeam) 
                    {
                        GameHudViewController.Side teamSide;
                        if(TargetDirection == 1) {
                            teamSide = GameHudViewController.Side.LEFT;
                        } else {
                            teamSide = GameHudViewController.Side.RIGHT;
                        }

                        var hud = GameHudViewController.GetInstance();
                        if (hud != null)
                        {
                            hud.HidePlayerInfoBarHUD(teamSide);
                        }
                    }
                }

                break;
            case Referee.GameState.Ruck:
                Defense.ResetDefense();
                Passline.Urgency = 5;
                Passline.SetHeadPlayer(GetPlayerByCurrentRole(PlayerRole.ScrumHalf));
                ActivePlayer = null;

                for (int i = 0; i < NumPlayers; ++i)
                {
                    // Each player re-rolls passline radius and reaction time when a formation
                    // starts, so CPU timing varies between phases.
                    Players[i].MovementLogic.ChooseCloseEnoughPasslineRadius();
                    Players[i].MovementLogic.ChooseReactionTime(false);
                }
                // The formation is set before ChooseTactic because the offense tables are chosen
                // by it. The tactic flags are reset afterwards so TacticLogic picks a fresh play.
                currentFormation = FormationType.Ruck;
                ChooseTactic();

                TacticLogic.PlayChosen = false;
                TacticLogic.HasDecidedOnTactic = false;
                break;
            case Referee.GameState.Scrum:
                Defense.ResetDefense();
                Passline.Urgency = 0;
                ActivePlayer = null;
                for (int i = 0; i < NumPlayers; ++i)
                {
                    Players[i].MovementLogic.ChooseCloseEnoughPasslineRadius();
                    Players[i].MovementLogic.ChooseReactionTime(false);
                }
                currentFormation = FormationType.Scrum;
                ChooseTactic();
                TacticLogic.PlayChosen = false;
                TacticLogic.HasDecidedOnTactic = false;
                break;
            case Referee.GameState.Maul:
                Defense.ResetDefense();
                Passline.Urgency = 5;
                ActivePlayer = null;
                for (int i = 0; i < NumPlayers; ++i)
                {
                    Players[i].MovementLogic.ChooseCloseEnoughPasslineRadius();
                    Players[i].MovementLogic.ChooseReactionTime(false);
                }
                currentFormation = FormationType.Maul;
                ChooseTactic();
                TacticLogic.PlayChosen = false;
                TacticLogic.HasDecidedOnTactic = false;
                MaulTeam.FormMaul();
                break;
            case Referee.GameState.Penalty:
            case Referee.GameState.FreeKick:
                EnableDirectionalIndicators(false);
                // The actual decision waits for this delay in TeamUpdate.
                infringementDecisionDelay = Tunables.GetInstance().AIPenaltyDecisionDelay;
                shouldMakeStateBasedDecision = true;
                break;
            case Referee.GameState.PenaltyRun:
            case Referee.GameState.PenaltyPunt:
                Defense.ResetDefense();
                Passline.Urgency = 0;
                // The punt taker holds the ball for the possessing side; the other side controls
                // its current scrum half.
                if (Referee.PossessionTeam == this)
                {
                    ActivePlayer = PuntTaker;
                    Referee.Ball.SetHeldOverride(ActivePlayer);
                }
                else
                {
                    ActivePlayer = GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
                }

                break;
            case Referee.GameState.PendingLineout:
                shouldMakeStateBasedDecision = true;
                break;
            case Referee.GameState.Lineout:
                currentFormation = FormationType.Lineout;
                ChooseTactic();
                break;
            }

            switch (eventData.CurrentState)
            {
            case Referee.GameState.OpenPlay:
                EnableDirectionalIndicators(false);
                break;
            case Referee.GameState.Ruck:
                for (int i = 0; i < NumPlayers; ++i)
                {
                    // When the opponent's scrum half chose to run, each non-participant within
                    // NearFormationThreshold of the ruck is given a forced reaction time. Wall,
                    // chaser and marking defenders wait for their reaction time in any case.
                    if (!HasPossession && OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
                    {
                        bool isForcedReactionTime = Extensions.DistXZ(Players[i].Position, Ruck.GetInstance().RuckPosition) <= DefensiveTunables.GetInstance().GetDifficultyTunables(IsHumanControlled).NearFormationThreshold;
                        if (isForcedReactionTime && Players[i].IsInRuck() == false)
                        {
                            Players[i].MovementLogic.ChooseReactionTime(true);
                        }
                    }

                    if (Defense.IsPlayerInWall(Players[i]) || Defense.IsAChaser(Players[i]) || Defense.GetMarkingInfo(Players[i]) != null)
                    {
                        Players[i].MovementLogic.WaitForReactionTime = true;
                    }
                }

                RuckTeam.EndRuck();

                // Just switch to the nearest player from the ruck as we're not in possession.
                if (this != Referee.PossessionTeam && IsHumanControlled) {
                    TeamControllerManager.SwitchToPlayerClosestToBall();
                }
                
                break;
            case Referee.GameState.Scrum:
                for (int i = 0; i < NumPlayers; ++i)
                {
                    if (!HasPossession && OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
                    {
                        bool isForcedReactionTime = Extensions.DistXZ(Players[i].Position, Scrum.GetInstance().ScrumPosition) <= DefensiveTunables.GetInstance().GetDifficultyTunables(IsHumanControlled).NearFormationThreshold;
                        if (isForcedReactionTime && Players[i].IsInScrum() == false)
                        {
                            Players[i].MovementLogic.ChooseReactionTime(true);
                        }
                    }
                    
                    if (Defense.IsPlayerInWall(Players[i]) || Defense.IsAChaser(Players[i]) || Defense.GetMarkingInfo(Players[i]) != null)
                    {
                        Players[i].MovementLogic.WaitForReactionTime = true;
                    }
                }

                // The scrum is ended here only when the rules manager does not delay it.
                if (Referee.RulesManager.DelayScrumEnd == false) 
                {
                    ScrumTeam.EndScrum();
                }

                // Switch to the scrum half for consistency rather than leaving player switching entirely up to TackleUpdate.
                if (IsHumanControlled) {
                    TeamControllerManager.SwitchToPlayer(players[8]);
                }

                // Just switch to the nearest player from the scrum as we're not in possession.
                if (this != Referee.PossessionTeam && IsHumanControlled) {
                    TeamControllerManager.SwitchToPlayerClosestToBall();
                }
                break;
            case Referee.GameState.Maul:
                for (int i = 0; i < NumPlayers; ++i)
                {
                    if (!HasPossession && OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
                    {
                        bool isForcedReactionTime = Extensions.DistXZ(Players[i].Position, Maul.GetInstance().MaulPosition) <= DefensiveTunables.GetInstance().GetDifficultyTunables(IsHumanControlled).NearFormationThreshold;
                        if (isForcedReactionTime && Players[i].IsInMaul() == false)
                        {
                            Players[i].MovementLogic.ChooseReactionTime(true);
                        }
                    }

                    if (Defense.IsPlayerInWall(Players[i]) || Defense.IsAChaser(Players[i]) || Defense.GetMarkingInfo(Players[i]) != null)
                    {
                        Players[i].MovementLogic.WaitForReactionTime = true;
                    }
                }

                // The maul is ended here only when the rules manager does not delay it.
                if (Referee.RulesManager.DelayMaulEnd == false) 
                {
                    MaulTeam.EndMaul();
                }

                // Just switch to the nearest player from the maul as we're not in possession.
                if (this != Referee.PossessionTeam && IsHumanControlled) {
                    TeamControllerManager.SwitchToPlayerClosestToBall();
                }
                break;
            case Referee.GameState.Lineout:

                // Already handled in maul team end function
                if (eventData.NewState != Referee.GameState.Maul)
                {
                    LineoutTeam.ClearLineoutPlayerState();
                }

                break;
            }
        }

        /// <summary>
        /// Keeps the CPU indicator and passline head in step with this team's carrier. The
        /// indicator updates when the team is CPU or the carrier is the off-the-ball player, and is
        /// hidden otherwise. For human teams, the mark prompt appears when a mark can be called and
        /// the kick receiver is within ShowMarkPromptRange of the next bounce.
        /// </summary>
        private void OpenPlayUpdate()
        {
            if (Referee.Ball.IsHeld && Referee.Ball.HoldingPlayer.Team == this)
            {
                if (IsHumanControlled == false || 
                    object.ReferenceEquals(Referee.Ball.HoldingPlayer, OffTheBallPlayer))
                {
                    Player holder = Referee.Ball.HoldingPlayer;
                    if (holder != null)
                    {
                        cpuIndicator.Update();
                    }
                }
                else
                {
                    cpuIndicator.SetEnabled(false);
                }

                if (Referee.Ball.HoldingPlayer != Passline.HeadPlayer)
                {
                    Passline.SetHeadPlayer(Referee.Ball.HoldingPlayer);
                }
            }
            else if (cpuIndicator != null)
            {
                cpuIndicator.SetEnabled(false);
            }

            if (IsHumanControlled)
            {
                // Mark Declarations
                if (CanCallForMark && Referee.RulesManager.MarkHelper.MarkDeclared == false && KickReceiver != null && 
                    Vector3.Distance(KickReceiver.Position, Referee.Ball.GetNextBounce()) <= Tunables.GetInstance().ShowMarkPromptRange)
                {
                    ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
                    ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
                    ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(KickReceiver.Position);

                    GameSettings.ControllerSettings controllerSettings = GameSettings.ControllerSettings.HOME;
                    if (this == Referee.AwayTeam)
                    {
                        controllerSettings = GameSettings.ControllerSettings.AWAY;
                    }

                    // The prompt appears on the side of the HUD assigned to this team's controller
                    // settings.
                    bool leftSide = true;
                    if (GameHudViewController.GetInstance().GetTeamGUISide(controllerSettings) == GameHudViewController.Side.RIGHT)
                    {
                        leftSide = false;
                    }

                    GameHudViewController.GetInstance().controlPromptManager.AddMarkControls(leftSide);
                }
            }
        }

        /// <summary>
        /// A human conversion keeps the chosen spot, as does a penalty kick at goal inside the
        /// centre radius. Otherwise, a spot in the opposition half moves onto the radius circle at
        /// the same x. Example: radius 10 and x 6 gives z = 8 * TargetDirection. Spots in the own
        /// half are kept.
        /// </summary>
        public Vector3 DeterminePlaceKickPosition(Vector3 currentPosition)
        {
            Vector3 kickLocation = Vector3.zero;

            if (Referee.State == Referee.GameState.Conversion && IsHumanControlled)
            {
                kickLocation = currentPosition;
            }
            // Is the ball within a radius from center of field, then restrict its movement 
            // Is it still in this half, if so then we need to position it in a smart way
            else if (Vector3.Distance(currentPosition, kickLocation) < Tunables.GetInstance().RadiusFromCenterOfField &&
                     Referee.State == Referee.GameState.PenaltyKickForGoal)
            {
                kickLocation = currentPosition;
            }
            // The ball is in the opposition's half, so place it on the edge of the radius.
            else if (Mathf.Sign(currentPosition.z) == Mathf.Sign(TargetDirection))
            {
                float radius = Tunables.GetInstance().RadiusFromCenterOfField;
                kickLocation.x = currentPosition.x;
                kickLocation.z = Mathf.Sqrt(radius * radius - (kickLocation.x * kickLocation.x)) * TargetDirection;
            }
            else
            {
                kickLocation = currentPosition;
            }

            return kickLocation;
        }

        /// <summary>
        /// Only a CPU team in possession decides: quick penalty when eligible and a coin flip
        /// agrees, else the penalty choice, a punt after a declared mark, or a free-kick choice.
        /// The mark is cleared for whichever team runs this, in every case.
        /// </summary>
        private void MakeInfringementDecision()
        {
            if (!IsHumanControlled && this == Referee.PossessionTeam)
            {
                if (Referee.RulesManager.EligibleForQuickPenalty && ShouldChooseQuickPenalty())
                {
                    Referee.SetupQuickPenalty();
                }
                else if (Referee.State == Referee.GameState.Penalty)
                {
                    ChoosePenaltyAction();
                }
                else if (Referee.RulesManager.MarkHelper.MarkDeclared)
                {
                    Referee.ResetToPunt(this);
                }
                else
                {
                    ChooseFreeKickAction();
                }
            }

            Referee.RulesManager.MarkHelper.ClearMark();
        }

        /// <summary>
        /// Only for a CPU team in possession that is eligible for a quick lineout, after a coin
        /// flip.
        /// </summary>
        private void MakeQuickLineoutDecision()
        {
            if (!IsHumanControlled && this == Referee.PossessionTeam && Referee.EligibleForQuickLineout && ShouldExecuteQuickLineout())
            {
                Referee.SetupQuickLineout();
            }
        }

        /// <summary>
        /// Even chance, true below 0.5.
        /// </summary>
        private bool ShouldChooseQuickPenalty()
        {
            float choice = UnityEngine.Random.value;
            if (choice < 0.5f)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Even chance as well; here a roll of 0.5 or above returns true.
        /// </summary>
        public bool ShouldExecuteQuickLineout()
        {
            float choice = UnityEngine.Random.value;
            if (choice < 0.5f)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Unity's Mathf.Sign returns 1 for zero, so z = 0 counts as the opposition half when
        /// TargetDirection is 1 and as the own half when it is -1.
        /// </summary>
        public bool IsInOppositionHalf(Vector3 position)
        {
            return Mathf.Sign(position.z) == TargetDirection;
        }

        public bool IsInOwnHalf(Vector3 position)
        {
            return !IsInOppositionHalf(position);
        }

        /// <summary>
        /// z * TargetDirection in (28, GoalLineZ], so the in-goal area beyond is excluded.
        /// </summary>
        public bool IsInOpposition22(Vector3 position)
        {
            return position.z * TargetDirection > 28f && 
                    position.z * TargetDirection <= FieldConstants.GoalLineZ;
        }

        /// <summary>
        /// z * TargetDirection in [-GoalLineZ, -28).
        /// </summary>
        public bool IsInOwn22(Vector3 position)
        {
            return position.z * TargetDirection >= -FieldConstants.GoalLineZ && 
                    position.z * TargetDirection < -28f;
        }

        /// <summary>
        /// The four time bands are before MatchTimeMedium, from Medium to Late inclusive, above
        /// Late up to Added inclusive, and after Added, all from the difficulty tunables. With
        /// Medium ≤ Late ≤ Added each minute falls in exactly one band.
        /// </summary>
        public bool IsMatchTimeEarly()
        {
            return Referee.MatchClock.TotalMinutes < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeMedium;
        }

        public bool IsMatchTimeMedium()
        {
            return (Referee.MatchClock.TotalMinutes >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeMedium &&
            Referee.MatchClock.TotalMinutes <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate);
        }

        public bool IsMatchTimeLate()
        {
            return (Referee.MatchClock.TotalMinutes > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate &&
            Referee.MatchClock.TotalMinutes <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeAdded);
        }

        public bool IsMatchInAddedTime()
        {
            return Referee.MatchClock.TotalMinutes > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeAdded;
        }

        /// <summary>
        /// Requires a strict lead and a ScoreDifferential of at least WinningScoreHigh.
        /// </summary>
        public bool IsWinningHigh()
        {
            if ((this == Referee.HomeTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.AwayTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreHigh)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strict lead with ScoreDifferential in [WinningScoreMedium, WinningScoreHigh).
        /// </summary>
        public bool IsWinningMedium()
        {
            if ((this == Referee.HomeTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.AwayTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreMedium &&
                Referee.ScoreDifferential < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreHigh)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strict lead with ScoreDifferential in [WinningScoreClose, WinningScoreMedium).
        /// </summary>
        public bool IsWinningClose()
        {
            if ((this == Referee.HomeTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.AwayTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose &&
                Referee.ScoreDifferential < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreMedium)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other winning checks, a level score counts here, with ScoreDifferential in
        /// [WinningScoreTight, WinningScoreClose).
        /// </summary>
        public bool IsWinningTight()
        {
            if ((this == Referee.HomeTeam &&
            Referee.HomeTeamScore >= Referee.AwayTeamScore) ||
            (this == Referee.AwayTeam &&
            Referee.AwayTeamScore >= Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreTight &&
                Referee.ScoreDifferential < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsWinning()
        {
            return IsWinningHigh() || IsWinningMedium() || IsWinningClose() || IsWinningTight();
        }

        /// <summary>
        /// Requires the other side strictly ahead and ScoreDifferential at least LosingScoreHigh.
        /// </summary>
        public bool IsLosingHigh()
        {
            if ((this == Referee.AwayTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.HomeTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreHigh)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Other side strictly ahead, with ScoreDifferential at most LosingScoreMedium and above
        /// LosingScoreClose.
        /// </summary>
        public bool IsLosingMedium()
        {
            if ((this == Referee.AwayTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.HomeTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreMedium &&
                Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreClose)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Other side strictly ahead, with ScoreDifferential at most LosingScoreClose and above
        /// LosingScoreTight.
        /// </summary>
        public bool IsLosingClose()
        {
            if ((this == Referee.AwayTeam &&
            Referee.HomeTeamScore > Referee.AwayTeamScore) ||
            (this == Referee.HomeTeam &&
            Referee.AwayTeamScore > Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreClose &&
                Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreTight)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A level score counts, with ScoreDifferential at most LosingScoreTight.
        /// </summary>
        public bool IsLosingTight()
        {
            if ((this == Referee.AwayTeam &&
            Referee.HomeTeamScore >= Referee.AwayTeamScore) ||
            (this == Referee.HomeTeam &&
            Referee.AwayTeamScore >= Referee.HomeTeamScore))
            {
                if (Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().LosingScoreTight)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsTied()
        {
            return (Referee.ScoreDifferential == 0);
        }

        public bool IsHoldingBall()
        {
            return (Referee.Ball.IsHeld && Referee.Ball.HoldingPlayer.Team == this);
        }

        /// <summary>
        /// Cumulative bands on one roll: kick at goal, then run, then scrum. A roll beyond all
        /// three gives None, which ChoosePenaltyAction turns into a run.
        /// </summary>
        private PenaltyChoice GetOpposition22Choice1(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll < tunables.Opp22Choice1KickAtGoalChance)
            {
                return PenaltyChoice.KickAtGoal;
            }
            else if (diceRoll <= tunables.Opp22Choice1KickAtGoalChance + tunables.Opp22Choice1RunChance)
            {
                return PenaltyChoice.Run;
            }
            else if (diceRoll <= tunables.Opp22Choice1KickAtGoalChance + tunables.Opp22Choice1RunChance + tunables.Opp22Choice1ScrumChance)
            {
                return PenaltyChoice.Scrum;
            }

            return PenaltyChoice.None;
        }

        /// <summary>
        /// Run then scrum bands only, used when the kick at goal is ruled out.
        /// </summary>
        private PenaltyChoice GetOpposition22Choice2(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll < tunables.Opp22Choice2RunChance)
            {
                return PenaltyChoice.Run;
            }
            else if (diceRoll <= tunables.Opp22Choice2RunChance + tunables.Opp22Choice2ScrumChance)
            {
                return PenaltyChoice.Scrum;
            }
            return PenaltyChoice.None;
        }

        /// <summary>
        /// Four cumulative bands ending with punt. Each boundary is inclusive.
        /// </summary>
        private PenaltyChoice GetOppositionHalfChoice1(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll <= tunables.OppHalfChoice1KickAtGoalChance)
            {
                return PenaltyChoice.KickAtGoal;
            }
            else if (diceRoll <= tunables.OppHalfChoice1KickAtGoalChance + tunables.OppHalfChoice1RunChance)
            {
                return PenaltyChoice.Run;
            }
            else if (diceRoll <= tunables.OppHalfChoice1KickAtGoalChance + tunables.OppHalfChoice1RunChance + tunables.OppHalfChoice1ScrumChance)
            {
                return PenaltyChoice.Scrum;
            }
            else if (diceRoll <= tunables.OppHalfChoice1KickAtGoalChance + tunables.OppHalfChoice1RunChance + tunables.OppHalfChoice1ScrumChance + tunables.OppHalfChoice1PuntChance)
            {
                return PenaltyChoice.Punt;
            }
            return PenaltyChoice.None;
        }

        private PenaltyChoice GetOppositionHalfChoice2(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll <= tunables.OppHalfChoice2KickAtGoalChance)
            {
                return PenaltyChoice.KickAtGoal;
            }
            else if (diceRoll <= tunables.OppHalfChoice2KickAtGoalChance + tunables.OppHalfChoice2RunChance)
            {
                return PenaltyChoice.Run;
            }
            else if (diceRoll <= tunables.OppHalfChoice2KickAtGoalChance + tunables.OppHalfChoice2RunChance + tunables.OppHalfChoice2ScrumChance)
            {
                return PenaltyChoice.Scrum;
            }
            else if (diceRoll <= tunables.OppHalfChoice2KickAtGoalChance + tunables.OppHalfChoice2RunChance + tunables.OppHalfChoice2ScrumChance + tunables.OppHalfChoice2PuntChance)
            {
                return PenaltyChoice.Punt;
            }
            return PenaltyChoice.None;
        }

        /// <summary>
        /// Only punt and run bands; a roll past both gives None and so a run.
        /// </summary>
        private PenaltyChoice GetOwnHalfChoice1(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll <= tunables.OwnHalfChoice1PuntChance)
            {
                return PenaltyChoice.Punt;
            }
            else if (diceRoll <= tunables.OwnHalfChoice1PuntChance + tunables.OwnHalfChoice1RunChance)
            {
                return PenaltyChoice.Run;
            }
            // This can only be punt or run in this case. There's not going to be an opposition scrum
            return PenaltyChoice.None;
        }

        /// <summary>
        /// Same punt-then-run bands as in the own half, using the own-22 tunables.
        /// </summary>
        private PenaltyChoice GetOwn22Choice1(PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables, float diceRoll)
        {
            if (diceRoll <= tunables.Own22Choice1PuntChance)
            {
                return PenaltyChoice.Punt;
            }
            else if (diceRoll <= tunables.Own22Choice1PuntChance + tunables.Own22Choice1RunChance)
            {
                return PenaltyChoice.Run;
            }
            return PenaltyChoice.None;
        }

        /// <summary>
        /// A single roll feeds every band lookup and the late-game override. The choice depends on
        /// where the infringement lies, the match-time band, the score state and TeamTactic. Any
        /// None becomes a run, then the choice is handed to the Referee or the Scrum singleton.
        /// </summary>
        private void ChoosePenaltyAction()
        {
            float diceRoll = UnityEngine.Random.value;
            PenaltyChoice choice = PenaltyChoice.None;

            PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables = PenaltyChoiceTunables.GetInstance().GetDifficultyTunables();

            // In the opposition half: early, kick. Medium: kick unless well ahead with a Backs
            // tactic, which uses the second-choice bands. Late: close losers use the first-choice
            // bands, big margins either way the second, everyone else kicks. In added time no
            // branch matches, so None leads to a run unless the override below applies.
            if (IsInOppositionHalf(Referee.RulesManager.InfringementPosition))
            {
                if (IsMatchTimeEarly())
                {
                    // Always take the three points early.
                    choice = PenaltyChoice.KickAtGoal;
                }
                else if (IsMatchTimeMedium())
                {
                    if (IsWinningHigh() || IsWinningMedium())
                    {
                        // Kick at goal if we're a tight pack. Otherwise, do a choice 2.
                        if ((TeamTactic == Team.Tactics.Forwards || TeamTactic == Team.Tactics.Balanced))
                        {
                            choice = PenaltyChoice.KickAtGoal;
                        }
                        else if (IsInOpposition22(Referee.RulesManager.InfringementPosition))
                        {
                            choice = GetOpposition22Choice2(tunables, diceRoll);
                        }
                        else
                        {
                            choice = GetOppositionHalfChoice2(tunables, diceRoll);
                        }
                    }
                    else
                    {
                        // Kick at goal.
                        choice = PenaltyChoice.KickAtGoal;
                    }
                }
                else if (IsMatchTimeLate())
                {
                    if (IsLosingClose())
                    {
                        if (IsInOpposition22(Referee.RulesManager.InfringementPosition))
                        {
                            choice = GetOpposition22Choice1(tunables, diceRoll);
                        }
                        else
                        {
                            choice = GetOppositionHalfChoice1(tunables, diceRoll);
                        }
                    }
                    else if (IsLosingMedium() || IsLosingHigh() || IsWinningHigh())
                    {
                        if (IsInOpposition22(Referee.RulesManager.InfringementPosition))
                        {
                            choice = GetOpposition22Choice2(tunables, diceRoll);
                        }
                        else
                        {
                            choice = GetOppositionHalfChoice2(tunables, diceRoll);
                        }
                    }
                    else
                    {
                        // Kick at goal.
                        choice = PenaltyChoice.KickAtGoal;
                    }
                }
            }
            else if (IsInOwnHalf(Referee.RulesManager.InfringementPosition) && IsInOwn22(Referee.RulesManager.InfringementPosition) == false)
            {
                // We're somewhere in our own half, though not in our own 22.
                if (IsMatchTimeEarly() || IsMatchTimeMedium())
                {
                    // Punt is the starting choice here, changed only for the larger score gaps.
                    choice = PenaltyChoice.Punt;
                    if (IsLosingMedium() || IsLosingHigh())
                    {
                        // We should be attacking, but not really.
                        choice = GetOwnHalfChoice1(tunables, diceRoll);
                    }
                    else if (IsWinningMedium() || IsWinningHigh())
                    {
                        // We should also be attacking, but not really.
                        if (TeamTactic == Team.Tactics.Backs)
                        {
                            choice = GetOwnHalfChoice1(tunables, diceRoll);
                        }
                        else
                        {
                            choice = PenaltyChoice.Punt;
                        }
                    }
                }
                else if (IsMatchTimeLate() || IsMatchInAddedTime())
                {
                    // We're actually close now, so do a run.
                    if (IsWinningTight() || IsWinningClose() || IsWinningMedium())
                    {
                        choice = PenaltyChoice.Punt;
                    }
                    else
                    {
                        choice = GetOwnHalfChoice1(tunables, diceRoll);
                    }
                }
            }
            else if (IsInOwn22(Referee.RulesManager.InfringementPosition))
            {
                // We're right at our line. Incredibly dicey spot to be.
                if (IsMatchTimeEarly())
                {
                    choice = PenaltyChoice.Punt;
                }
                else if (IsMatchTimeMedium())
                {
                    // We might want to run if we're losing, but it's a bit dodgy.. So punt.
                    if (IsLosingHigh())
                    {
                        choice = GetOwn22Choice1(tunables, diceRoll);
                    }
                    else if (IsWinningHigh())
                    {
                        // We should also be attacking, but not really.
                        if (TeamTactic == Team.Tactics.Backs)
                        {
                            choice = GetOwn22Choice1(tunables, diceRoll);
                        }
                        else
                        {
                            choice = PenaltyChoice.Punt;
                        }
                    }
                    else
                    {
                        choice = PenaltyChoice.Punt;
                    }
                }
                else if (IsWinningTight() || IsWinningClose() || IsWinningMedium())
                {
                    // Always punt we're winning quite well in this half.
                    choice = PenaltyChoice.Punt;
                }
                else
                {
                    // We should run because we want to get out of here.
                    choice = GetOwn22Choice1(tunables, diceRoll);
                }
            }

            // We need to check conditions around it.
            if ((choice == PenaltyChoice.Punt || choice == PenaltyChoice.KickAtGoal) &&
            (IsLosingHigh() || IsLosingMedium() || IsLosingClose() || IsLosingTight() || IsTied()) &&
            (IsMatchTimeLate() || IsMatchInAddedTime()))
            {
                if (diceRoll <= tunables.LateGameLosingScrumChance)
                {
                    choice = PenaltyChoice.Scrum;
                }
                else if (diceRoll <= tunables.LateGameLosingRunChance)
                {
                    choice = PenaltyChoice.Run;
                }
            }

            if (choice == PenaltyChoice.None)
            {
                choice = PenaltyChoice.Run;
            }

            switch (choice)
            {
            case PenaltyChoice.Punt:
                Referee.ResetToPunt(this);
                break;
            case PenaltyChoice.KickAtGoal:
                Referee.ResetToKickAtGoal(this);
                break;
            case PenaltyChoice.Scrum:
                Scrum.GetInstance().SetupScrum(Referee.RulesManager.InfringementPosition, this);
                break;
            default:
                Referee.ResetToRun(this);
                break;
            }
        }

        /// <summary>
        /// A free kick in the own 22 is always punted. Elsewhere the roll picks a run or a scrum,
        /// and anything beyond both bands also runs.
        /// </summary>
        private void ChooseFreeKickAction()
        {
            if (IsInOwn22(Referee.RulesManager.InfringementPosition))
            {
                Referee.ResetToPunt(this);
                return;
            }

            float diceRoll = UnityEngine.Random.value;
            PenaltyChoiceTunables.DifficultyPenaltyChoiceTunables tunables = PenaltyChoiceTunables.GetInstance().GetDifficultyTunables();

            // Run or Scrum
            if (diceRoll <= tunables.FreeKickRunChance)
            {
                // Restart play with a run
                Referee.ResetToRun(this);
                return;
            }
            else if (diceRoll <= tunables.FreeKickRunChance + tunables.FreeKickScrumChance)
            {
                Scrum.GetInstance().SetupScrum(Referee.RulesManager.InfringementPosition, this);
                return;
            }

            // Restart play with a run.
            Referee.ResetToRun(this);
        }
        /// <summary>
        /// Starts the conversion countdown read in TeamUpdate.
        /// </summary>
        public void SetupCPUTakeControl()
        {
            cpuTakeControl = true;
            cpuTakeControlDelayFrames = 10;
        }

        #region Injuries + Substitutions
        public bool HasInjuredPlayer
        {
            get; set;
        }

        public int NumberOfTemporaryInjuries
        {
            get; set;
        }

        public int NumberOfPermanentInjuries
        {
            get; set;
        }

        /// <summary>
        /// True while the roster holds any queued substitution.
        /// </summary>
        public bool PendingSubstitutions
        {
            get { return teamData.Roster.PendingSubstitutions.Count > 0; }
        }

        /// <summary>
        /// Called first in Init1, so both injury lists exist before any player can be hurt.
        /// </summary>
        private void InitSubstitutions()
        {
            seriouslyInjuredPlayers = new List<Player>();
            processedSeriousInjuries = new List<Player>();
        }

        private void OnDestroySubstitutions()
        {
            if (seriouslyInjuredPlayers != null)
            {
                seriouslyInjuredPlayers.Clear();
            }
            seriouslyInjuredPlayers = null;

            if (processedSeriousInjuries != null)
            {
                processedSeriousInjuries.Clear();
            }
            processedSeriousInjuries = null;
        }

        /// <summary>
        /// Compares the edited roster slot by slot with the roster view that has queued
        /// substitutions applied. Each mismatch queues one substitution, rebuilds the view and
        /// restarts from slot 0, so later differences are judged after earlier swaps. The loop
        /// stops after 300 steps at most. Only the first players.Length slots are compared.
        /// </summary>
        public void DetermineNecessarySubstitutions(List<TeamPlayerLink> modifiedRoster)
        {
            RosterView rosterView = new RosterView();
            rosterView.ConstructViewSubsAppliedNoReserve(teamData.Roster);

            int playerIndex = 0;
            int iterations = 0;

            // Compare the modified roster against the current one, queueing a substitution for each difference.
            while (playerIndex < players.Length && iterations < 300)
            {
                iterations++;
                if (modifiedRoster[playerIndex].player.id != rosterView[playerIndex].player.id)
                {
                    teamData.Roster.EnqueueSubstitution(rosterView[playerIndex].player, modifiedRoster[playerIndex].player);
                    rosterView.ConstructViewSubsAppliedNoReserve(teamData.Roster);
                    playerIndex = 0;
                }
                else
                {
                    playerIndex++;
                }
            }

            UpdateRolePlayers();

            rosterView.Destroy();
            rosterView = null;
        }

        public void DropPlayerReferences()
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] != null)
                {
                    players[i].ResetPlayer();
                }
            }
        }

        /// <summary>
        /// The ball is released and reset first, then both teams reset their players, so no player
        /// is left holding the ball or referenced by it during the swap.
        /// </summary>
        public void PrepareForSubstitution()
        {
            Referee.Ball.SetHeldOverride(null);
            Referee.Ball.DropPlayerReferences();
            Referee.Ball.SetNotHeldState();

            DropPlayerReferences();
            OtherTeam.DropPlayerReferences();
        }

        /// <summary>
        /// Stats are saved before anyone leaves. Substitutions run in queue order and stop at the
        /// first failure. The whole queue is then cleared, including items not yet processed, and a
        /// PendingSubstitution event is fired with SubstitutionComplete set to false.
        /// </summary>
        public void PerformSubstitutions()
        {
            PrepareForSubstitution();
            UpdatePlayerStats();

            for (int i = 0; i < teamData.Roster.PendingSubstitutions.Count; i++)
            {
                Roster.PendingSubstitution pendingSubstitution = teamData.Roster.PendingSubstitutions[i];
                bool substituted = false;

                if (pendingSubstitution != null && pendingSubstitution.PlayerToSub != null && pendingSubstitution.Replacement != null)
                {
                    substituted = SubstitutePlayer(pendingSubstitution.PlayerToSub, pendingSubstitution.Replacement);
                }

                if (!substituted)
                {
                    break;
                }
            }

            teamData.Roster.PendingSubstitutions.Clear();

            GameEventManager.Instance.FireEvent(new PendingSubstitution { SubstitutionComplete = false });
        }

        /// <summary>
        /// Finds both players' roster indices (valid range 0 to 22) and the outgoing player on the
        /// field by PlayerId; any miss returns false without changes. A replacement already on the
        /// field (index under 15) just swaps slots; one from the bench gets a new player object.
        /// The roster swap follows, and the referee message appears only when someone actually
        /// leaves for the bench.
        /// </summary>
        public bool SubstitutePlayer(PlayerData playerToSub, PlayerData replacementData)
        {
            List<string> messageArgs = new List<string>();
            messageArgs.Add(replacementData.name);
            messageArgs.Add(playerToSub.name);

            int subOutIndex = -1;
            int subInIndex = -1;

            subOutIndex = teamData.Roster.FindPlayerIndex(playerToSub.id);
            subInIndex = teamData.Roster.FindPlayerIndex(replacementData.id);

            if (subOutIndex < 0 || subOutIndex >= NumPlayers + NumPotentialSubstitutes)
            {
                return false;
            }

            if (subInIndex < 0 || subInIndex >= NumPlayers + NumPotentialSubstitutes)
            {
                return false;
            }

            // Find the player on the field.
            Player playerOnField = null;
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].PlayerId == playerToSub.id)
                {
                    playerOnField = players[i];
                    break;
                }
            }

            if (playerOnField == null)
            {
                return false;
            }

            if (seriouslyInjuredPlayers.Contains(playerOnField))
            {
                seriouslyInjuredPlayers.Remove(playerOnField);
            }

            if (processedSeriousInjuries.Contains(playerOnField))
            {
                processedSeriousInjuries.Remove(playerOnField);
            }

            // Clear any roles the outgoing player held.
            if (playerOnField == captain) { captain = null; }
            if (playerOnField == longGoalKicker) { longGoalKicker = null; }
            if (playerOnField == shortGoalKicker) { shortGoalKicker = null; }
            if (playerOnField == longPunter) { longPunter = null; }
            if (playerOnField == shortPunter) { shortPunter = null; }
            if (playerOnField == kickTaker) { kickTaker = null; }

            if (subInIndex < NumPlayers)
            {
                SwapPlayersOnField(subOutIndex, subInIndex);
            }
            else
            {
                SubstitutePlayerForOffFieldPlayer(playerOnField, replacementData, subOutIndex, subInIndex);
            }

            PrintTeamRoster("Before sub in roster");
            bool subbedOff = PerformSubstitutionInRoster(subOutIndex, subInIndex);
            PrintTeamRoster("After sub in roster");

            if (subbedOff)
            {
                GameHudViewController.Side teamSide = GameHudViewController.Side.NONE;
                if (this == Referee.HomeTeam)
                {
                    teamSide = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
                }
                else if (this == Referee.AwayTeam)
                {
                    teamSide = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
                }

                GameHudViewController.GetInstance().SendRefereeMessage(teamSide, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_REPLACEMENT"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_REPLACEMENT", messageArgs), Referee.SubstitutionRefereeMessageDisplaytime, Menu.RefereeMessage.MessageColor.SUBSTITUTION, true);
            }

            return true;
        }

        /// <summary>
        /// Swaps the two roster links but keeps each slot's position object, so the newcomer
        /// inherits the outgoing player's position. Example: slots 4 and 17 swap players, and the
        /// player now in slot 4 keeps slot 4's position. Anyone moved to slot 15 or later is
        /// flagged HasBeenSubbedOut. The list is re-sorted by position id.
        /// </summary>
        private bool PerformSubstitutionInRoster(int subOutIndex, int subInIndex)
        {
            bool subbedOff = false;

            // Swap the players but keep the positions where they were.
            Position subOutPosition = teamData.Roster[subOutIndex].position;
            Position subInPosition = teamData.Roster[subInIndex].position;

            TeamPlayerLink subOutLink = teamData.Roster[subOutIndex];
            teamData.Roster[subOutIndex] = teamData.Roster[subInIndex];
            teamData.Roster[subInIndex] = subOutLink;

            teamData.Roster[subOutIndex].position = subOutPosition;
            teamData.Roster[subInIndex].position = subInPosition;

            if (subInIndex >= NumPlayers)
            {
                teamData.Roster[subInIndex].player.HasBeenSubbedOut = true;
                subbedOff = true;
            }

            teamData.Roster.Current.Sort((first, second) => first.position.id.CompareTo(second.position.id));

            return subbedOff;
        }

        /// <summary>
        /// Swaps both the objects and the Player references, then rewrites each player's Index so
        /// it matches its new slot. The path finder is told about the swap.
        /// </summary>
        private void SwapPlayersOnField(int subOutIndex, int subInIndex)
        {
            GameObject subOutObject = PlayerGameObjects[subOutIndex];
            PlayerGameObjects[subOutIndex] = PlayerGameObjects[subInIndex];
            PlayerGameObjects[subInIndex] = subOutObject;

            Player subOutPlayer = players[subOutIndex];
            players[subOutIndex] = players[subInIndex];
            players[subInIndex] = subOutPlayer;

            players[subOutIndex].Index = subOutIndex;
            players[subInIndex].Index = subInIndex;

            if (PathFindingFactory.Exists())
            {
                PathFindingFactory.GetInstance().SwapPlayer(players[subOutIndex], players[subInIndex]);
            }
        }

        /// <summary>
        /// Destroys the outgoing object at once and builds the replacement in the same slot, set up
        /// as in Init2. The new player gets a substitute unique id, the current match time, its
        /// original role and an already-active object. Roles, passlines, both defenses and both
        /// teams' pathfinding are then reset because slot contents changed.
        /// </summary>
        private void SubstitutePlayerForOffFieldPlayer(Player playerToSub, PlayerData replacementData, int subOutIdx, int subInIdx)
        {
            if (subInIdx != -1)
            {
                playerToSub.ResetPlayer();
                playerToSub.PrepareForSubstitution();

                DestroyImmediate(PlayerGameObjects[subOutIdx]);
                PlayerGameObjects[subOutIdx] = null;
                players[subOutIdx] = null;

                // Get a player object
                GameObject playerObject = PlayerTextureLoader.GetInstance().InstantiatePlayer();
                playerObject.transform.parent = gameObject.transform;

                if (PlayerAccessories.GetInstance() != null)
                {
                    PlayerAccessories.GetInstance().SetPlayerHead(playerObject, replacementData.PlayerRender.HeadModel);
                    PlayerAccessories.GetInstance().SetPlayerAccessories(playerObject, replacementData.PlayerRender.ArmAccessory, replacementData.PlayerRender.LegAccessory, replacementData.PlayerRender.HeadAccessory, replacementData.PlayerRender.HairAccessory + 1, replacementData.PlayerRender.HairColor + 1);
                }

                int blendAverage = replacementData.PlayerRender.BlendAverage;
                int blendThick = replacementData.PlayerRender.BlendThick;
                if (playerJersey != null)
                {
                    playerJersey.SetPlayerMaterials(playerObject, replacementData.PlayerRender.HeadModel, replacementData.PlayerRender.HeadTexture, replacementData.PlayerRender.UnderArmor, blendAverage, blendThick);
                    playerJersey.ConfigureMeshAttributes(playerObject, blendAverage, blendThick);
                }

                // Attach a player component
                Player player = playerObject.AddComponent<Player>();
                player.Initialize(this, subOutIdx, GenerateUniqueId(subOutIdx, true), (int)Referee.MatchClock.TotalSeconds);
                player.Animator.RuntimeAnimatorController = Referee.AnimatorController;
                player.CurrentRole = player.Role;
                player.MovementLogic.MoveVector = new Vector3(0, 0, TargetDirection);
                float facingAngle = Mathf.Atan2(0, TargetDirection);
                player.SetFacingImmediate(facingAngle);
                player.TargetGoalDirection = TargetDirection;
                player.TackleLogic.TackleAnimator = playerObject.AddComponent<AnimatorEx>();
                player.TackleLogic.TackleDB = tackleAnimationDatabse;
                player.StartRecording(500, true);

                // Mud model.
                if (GraphicsSettings.UsePlayerDirt())
                {
                    PlayerDirt playerDirt = playerObject.AddComponent<PlayerDirt>();
                    playerDirt.MeshRoot = playerObject;
                }

                // Player number.
                PlayerNumbers playerNumbers = playerObject.AddComponent<PlayerNumbers>();
                playerNumbers.MeshRoot = playerObject;
                // Reads the jersey number from the replacement's roster row, subInIdx, before
                // PerformSubstitutionInRoster swaps the rows.
                playerNumbers.PlayerNumber = teamData.Roster[subInIdx].jerseyNumber;

                Util.SetLayerForChildren(playerObject, gameObject.layer);

                if (PathFindingFactory.Exists())
                {
                    PathFindingFactory.GetInstance().SubstitutePlayer(player, subOutIdx);
                }

                PlayerGameObjects[subOutIdx] = playerObject;
                players[subOutIdx] = player;
                player.AddPlayerUpdate();

                // A full garbage collection is forced right after the old object is destroyed.
                System.GC.Collect();

                ResetRoles();
                Passline.ResetAll();
                Defense.ResetDefense();
                OtherTeam.Defense.ResetDefense();
                PathfindingInitialization();
                OtherTeam.PathfindingInitialization();

                if (SceneRenderManager.IsPlayerShadowModelVisible())
                {
                    player.SetShadowModelActive(true);
                }
            }

            players[subOutIdx].JerseyNumber = teamData.Roster[subInIdx].jerseyNumber;
            UpdatePlayerAttributes(players[subOutIdx], replacementData);
        }

        /// <summary>
        /// Permanent injuries are kept only while used, pending and already serious substitutions
        /// together stay below 8. Example: 5 used, 1 pending, 1 serious gives 7, allowed; the next
        /// gives 8, so that player plays on. Temporary injuries always clear. A human team is
        /// paused into the squad menu for the first serious injury; a CPU team queues replacements
        /// at once or clears the injury when none exists.
        /// </summary>
        private void ProcessPlayerInjuries()
        {
            for (int i = 0; i < NumPlayers; i++)
            {
                Player player = players[i];
                if (player.IsInjured)
                {
                    if (player.InjuryType == Player.PlayerInjuryTypes.Permanent)
                    {
                        if (SubstitutionCount + teamData.Roster.PendingSubstitutions.Count + seriouslyInjuredPlayers.Count < NumPotentialSubstitutes)
                        {
                            int rosterIndex = teamData.Roster.FindPlayerIndex(player.PlayerId);
                            if (teamData.Roster.Count > rosterIndex && rosterIndex >= 0)
                            {
                                teamData.Roster[rosterIndex].player.Injured = true;
                            }
                            seriouslyInjuredPlayers.Add(player);
                        }
                        else
                        {
                            // No substitutes left, so the player plays on.
                            player.ClearInjury();
                            NumberOfPermanentInjuries--;
                        }
                    }
                    else
                    {
                        player.ClearInjury();
                        NumberOfTemporaryInjuries--;
                    }
                }
            }

            if (IsHumanControlled)
            {
                if (seriouslyInjuredPlayers.Count > 0)
                {
                    GameEventManager.Instance.FireEvent(new PauseGameplay { ShowSquadMenu = true });

                    if (RugbyGame.Exists())
                    {
                        Player injuredPlayer = seriouslyInjuredPlayers[0];
                        RugbyGame.GetInstance().Referee.GameMenuManager.SpawnSquadManagementMenu(Data.id, injuredPlayer.Team.TeamControllerManager.GetControllerIdFromPlayer(injuredPlayer).SysIndex, true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < seriouslyInjuredPlayers.Count; i++)
                {
                    PlayerData replacement = FindReplacementForPosition(seriouslyInjuredPlayers[i].Role);
                    bool substituted = false;

                    if (replacement != null)
                    {
                        TeamPlayerLink injuredLink = teamData.Roster.FindPlayer(seriouslyInjuredPlayers[i].PlayerId);
                        if (injuredLink != null)
                        {
                            substituted = true;
                            teamData.Roster.EnqueueSubstitution(injuredLink.player, replacement);
                        }
                    }

                    if (!substituted)
                    {
                        ClearInjury(seriouslyInjuredPlayers[i]);
                        seriouslyInjuredPlayers[i].ClearInjury();
                    }

                    processedSeriousInjuries.Add(seriouslyInjuredPlayers[i]);
                }

                // The removal runs after the loop above so the list is not changed while being
                // walked by index.
                for (int i = 0; i < processedSeriousInjuries.Count; i++)
                {
                    if (seriouslyInjuredPlayers.Contains(processedSeriousInjuries[i]))
                    {
                        seriouslyInjuredPlayers.Remove(processedSeriousInjuries[i]);
                    }
                }
                processedSeriousInjuries.Clear();
            }
        }

        /// <summary>
        /// Clears only the roster flag; the Player's own injury state is cleared separately.
        /// </summary>
        public void ClearInjury(Player injuredPlayer)
        {
            int rosterIndex = teamData.Roster.FindPlayerIndex(injuredPlayer.PlayerId);
            if (teamData.Roster.Count > rosterIndex && rosterIndex >= 0)
            {
                teamData.Roster[rosterIndex].player.Injured = false;
            }
        }

        /// <summary>
        /// A new injury needs a free substitute slot after used, pending and permanent ones, and
        /// stays under the per-phase and per-team limits. The player must not already be seriously
        /// injured, suspended or the scrum half, injuries must be enabled and the game must not be
        /// in practice mode.
        /// </summary>
        public bool CanInjurePlayer(Player player)
        {
            int permanentInjuries = 0;
            for (int i = 0; i < NumPlayers; i++)
            {
                Player teamPlayer = players[i];
                if (teamPlayer.IsInjured && teamPlayer.InjuryType == Player.PlayerInjuryTypes.Permanent)
                {
                    permanentInjuries++;
                }
            }

            return SubstitutionCount + permanentInjuries + teamData.Roster.PendingSubstitutions.Count < NumPotentialSubstitutes &&
                permanentInjuries < Tunables.GetInstance().MaximumNumberOfInjuriesPerPhase &&
                NumberOfPermanentInjuries < Tunables.GetInstance().MaximumNumberOfInjuriesAtOneTimePerTeam &&
                NumberOfTemporaryInjuries < Tunables.GetInstance().MaximumNumberOfInjuriesAtOneTimePerTeam &&
                !seriouslyInjuredPlayers.Contains(player) &&
                !player.IsSuspended &&
                player.Role != PlayerRole.ScrumHalf &&
                player.CurrentRole != PlayerRole.ScrumHalf &&
                injuriesEnabled &&
                !RugbyGame.IsPracticeMode();
        }

        /// <summary>
        /// The suspension flag stays set while any yellow card is still running.
        /// </summary>
        public void ProcessInjuriesAndCards()
        {
            if (HasInjuredPlayer)
            {
                ProcessPlayerInjuries();
                HasInjuredPlayer = false;
            }

            if (HasSuspendedPlayer)
            {
                ProcessPlayerCards();
                if (NumberOfYellowCards == 0)
                {
                    HasSuspendedPlayer = false;
                }
            }
        }

        /// <summary>
        /// Clears every injury and decrements the matching counter.
        /// </summary>
        public void ClearInjuries()
        {
            for (int i = 0; i < NumPlayers; i++)
            {
                Player player = players[i];
                if (player.IsInjured)
                {
                    if (player.InjuryType == Player.PlayerInjuryTypes.Permanent)
                    {
                        player.ClearInjury();
                        NumberOfPermanentInjuries--;
                    }
                    else
                    {
                        player.ClearInjury();
                        NumberOfTemporaryInjuries--;
                    }
                }
            }
        }

        /// <summary>
        /// Outside friendly matches, seriously injured players still listed at full time are handed
        /// to the InjuryManager to commit.
        /// </summary>
        private void OnFullTime(Fulltime eventdata)
        {
            GameManager gameManager = GameManager.GetInstance();
            if (!object.ReferenceEquals(gameManager, null))
            {
                GameData gameData = gameManager.GetGameData();
                if (!object.ReferenceEquals(gameData, null) && gameData.GameCondition != GameData.GameType.FRIENDLY_MATCH && seriouslyInjuredPlayers.Count > 0)
                {
                    InjuryManager.GetInstance.DetermineAndCommitInjury(ref seriouslyInjuredPlayers);
                }
            }
        }

        /// <summary>
        /// Picks up the injuries option from the game options; it starts true.
        /// </summary>
        public void OnSettingsChange(SettingsChanged eventData)
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameOptions gameOptions = gameManager.GetGameOptions();
                if (gameOptions != null)
                {
                    injuriesEnabled = gameOptions.InjuriesEnabled;
                }
            }
        }

        /// <summary>
        /// Checks each player except the captain, queued players and suspended players. Kickers
        /// stay on late in a close game when the team is not ahead. A player qualifies past the
        /// time threshold under the last-sub spacing rule, or when health is at or below the force
        /// threshold. Forced cases always sub; otherwise health below the role's maximum and a
        /// random chance decide. At most MaxNumSubstitutionsAtOnce are queued per call.
        /// </summary>
        public void CheckForCPUSubstitutions(bool isHome)
        {
            double kickerSubTimeThreshold = SubstitutionTunables.GetInstance().TimeThresholdToPreventKickerSubInMinutes;
            double subTimeThreshold = SubstitutionTunables.GetInstance().TimeThresholdToSubInMinutes;
            double minTimeSinceLastSub = SubstitutionTunables.GetInstance().MinTimeSinceLastSubInMinutes;
            float energyThresholdToForceSub = SubstitutionTunables.GetInstance().EnergyThresholdToForceSub;
            float chanceToSub = SubstitutionTunables.GetInstance().ChanceToSub;
            int minScoreDifferentialToSubKicker = SubstitutionTunables.GetInstance().MinScoreDifferentialToSubKicker;
            int maxSubstitutionsAtOnce = SubstitutionTunables.GetInstance().MaxNumSubstitutionsAtOnce;

            float maxEnergyLevel = 0;
            bool keepKickers = false;
            int substitutionsQueued = 0;

            // Keep the kickers on in a close game when we're not ahead.
            if (Referee.ScoreDifferential <= minScoreDifferentialToSubKicker)
            {
                keepKickers = isHome ? Referee.HomeTeamScore <= Referee.AwayTeamScore : Referee.AwayTeamScore <= Referee.HomeTeamScore;
            }

            for (int i = 0; i < Players.Length; i++)
            {
                if (players[i].PlayerId == Data.CaptainId)
                {
                    continue;
                }

                if (keepKickers && Referee.MatchClock.TotalMinutes > kickerSubTimeThreshold &&
                    (players[i].PlayerId == Data.LongGoalKickerId || players[i].PlayerId == Data.ShortGoalKickerId))
                {
                    continue;
                }

                if (teamData.Roster.ContainsToSub(players[i]))
                {
                    continue;
                }

                if (players[i].IsSuspended)
                {
                    continue;
                }

                if (Referee.MatchClock.TotalMinutes > subTimeThreshold && (timeOfLastCPUSubMinutes < 0 || Referee.MatchClock.TotalMinutes - timeOfLastCPUSubMinutes < minTimeSinceLastSub) ||
                    players[i].Attributes.Health <= energyThresholdToForceSub)
                {
                    maxEnergyLevel = GetMaxEnergyLevelForCPUSub(players[i].Role);

                    bool shouldSub = false;
                    if (players[i].Attributes.Health <= energyThresholdToForceSub)
                    {
                        shouldSub = true;
                    }
                    else if (players[i].Attributes.Health < maxEnergyLevel && UnityEngine.Random.value < chanceToSub)
                    {
                        shouldSub = true;
                    }

                    if (shouldSub)
                    {
                        PlayerData replacement = FindReplacementForPosition(players[i].Role);
                        if (replacement != null)
                        {
                            TeamPlayerLink playerLink = teamData.Roster.FindPlayer(players[i].PlayerId);
                            if (playerLink != null)
                            {
                                teamData.Roster.EnqueueSubstitution(playerLink.player, replacement);
                                substitutionsQueued++;
                            }
                        }
                    }

                    if (substitutionsQueued >= maxSubstitutionsAtOnce)
                    {
                        break;
                    }
                }
            }

            // Role holders are recomputed once something is queued, so kickers and captain reflect
            // the outgoing players.
            if (PendingSubstitutions)
            {
                UpdateRolePlayers();
            }
        }

        /// <summary>
        /// Searches bench slots 15 to 22, skipping anyone already queued in or subbed out. A bench
        /// player whose first position equals the role is returned at once. Otherwise the best
        /// second-position fit wins, then the best third-position fit, each ranked by the role's
        /// key attribute. Next come the best players whose first position is a similar role, in
        /// preference order, and finally the best overall.
        /// </summary>
        private PlayerData FindReplacementForPosition(PlayerRole role)
        {
            SubstitutionData[] bestByPrimaryPosition = new SubstitutionData[NumPlayers];
            SubstitutionData bestSecondary = new SubstitutionData();
            SubstitutionData bestTertiary = new SubstitutionData();
            SubstitutionData bestOverall = new SubstitutionData();

            Roster roster = teamData.Roster;

            for (int i = NumPlayers; i < NumPlayers + NumPotentialSubstitutes; i++)
            {
                if (teamData.Roster.ContainsAsReplacement(roster[i].player) || roster[i].player.HasBeenSubbedOut)
                {
                    continue;
                }

                int attributeValue = GetValueOfMostRelevantAttributeForRole(role, roster[i].player);
                int position1 = roster[i].player.PlayerBio.Position1.id;
                int position2 = roster[i].player.PlayerBio.Position2.id;
                int position3 = roster[i].player.PlayerBio.Position3.id;

                // A natural at this position is always the first choice.
                if (position1 == (int)role)
                {
                    return roster[i].player;
                }

                if (position2 == (int)role && (bestSecondary.playerData == null || attributeValue > bestSecondary.targetAttibuteValue))
                {
                    bestSecondary.playerData = roster[i].player;
                    bestSecondary.targetAttibuteValue = attributeValue;
                }
                else if (position3 == (int)role && (bestTertiary.playerData == null || attributeValue > bestTertiary.targetAttibuteValue))
                {
                    bestTertiary.playerData = roster[i].player;
                    bestTertiary.targetAttibuteValue = attributeValue;
                }
                else if (bestByPrimaryPosition[position1 - 1].playerData == null || attributeValue > bestByPrimaryPosition[position1 - 1].targetAttibuteValue)
                {
                    bestByPrimaryPosition[position1 - 1].playerData = roster[i].player;
                    bestByPrimaryPosition[position1 - 1].targetAttibuteValue = attributeValue;
                }

                if (bestOverall.playerData == null || attributeValue > bestOverall.targetAttibuteValue)
                {
                    bestOverall.playerData = roster[i].player;
                    bestOverall.targetAttibuteValue = attributeValue;
                }
            }

            if (bestSecondary.playerData != null)
            {
                return bestSecondary.playerData;
            }

            if (bestTertiary.playerData != null)
            {
                return bestTertiary.playerData;
            }

            // Look for someone who plays a similar position.
            List<PlayerRole> rolesToCheck = new List<PlayerRole>(10);
            GetReplacementPositionsForInjuredPlayer(ref rolesToCheck, role);
            for (int i = 0; i < rolesToCheck.Count; i++)
            {
                PlayerRole similarRole = rolesToCheck[i];
                if (bestByPrimaryPosition[(int)similarRole - 1].playerData != null)
                {
                    return bestByPrimaryPosition[(int)similarRole - 1].playerData;
                }
            }

            return bestOverall.playerData;
        }

        /// <summary>
        /// Key attribute used to rank substitutes for a role: weight for props, hooker and locks;
        /// rucking for flankers; tackling for the number eight; passing for the scrum half;
        /// handling for the fly half, centres and fullback; speed for wings. Unknown roles score 0.
        /// </summary>
        private int GetValueOfMostRelevantAttributeForRole(PlayerRole role, PlayerData playerData)
        {
            int attributeValue = 0;
            switch (role)
            {
            case PlayerRole.LooseheadProp:
            case PlayerRole.Hooker:
            case PlayerRole.TightheadProp:
            case PlayerRole.Number4Lock:
            case PlayerRole.Number5Lock:
                attributeValue = playerData.PlayerBio.Weight;
                break;
            case PlayerRole.BlindsideFlanker:
            case PlayerRole.OpensideFlanker:
                attributeValue = playerData.Attributes.Rucking;
                break;
            case PlayerRole.NumberEight:
                attributeValue = playerData.Attributes.Tackling;
                break;
            case PlayerRole.ScrumHalf:
                attributeValue = playerData.Attributes.Passing;
                break;
            case PlayerRole.FlyHalf:
            case PlayerRole.InsideCentre:
            case PlayerRole.OutsideCentre:
            case PlayerRole.FullBack:
                attributeValue = playerData.Attributes.Handling;
                break;
            case PlayerRole.LeftWing:
            case PlayerRole.RightWing:
                attributeValue = playerData.Attributes.Speed;
                break;
            default:
                break;
            }
            return attributeValue;
        }

        /// <summary>
        /// Fills the list with fallback roles in preference order. For example, a hooker can be
        /// covered by either prop, and a lock by the flankers first, then the props, hooker and
        /// number eight.
        /// </summary>
        private void GetReplacementPositionsForInjuredPlayer(ref List<PlayerRole> rolesToCheck, PlayerRole injuredPlayerRole)
        {
            switch (injuredPlayerRole)
            {
            case PlayerRole.LooseheadProp:
            case PlayerRole.TightheadProp:
                rolesToCheck.Insert(0, PlayerRole.Hooker);
                break;
            case PlayerRole.Hooker:
                rolesToCheck.Insert(0, PlayerRole.LooseheadProp);
                rolesToCheck.Insert(1, PlayerRole.TightheadProp);
                break;
            case PlayerRole.Number4Lock:
            case PlayerRole.Number5Lock:
                rolesToCheck.Insert(0, PlayerRole.BlindsideFlanker);
                rolesToCheck.Insert(1, PlayerRole.OpensideFlanker);
                rolesToCheck.Insert(2, PlayerRole.LooseheadProp);
                rolesToCheck.Insert(3, PlayerRole.TightheadProp);
                rolesToCheck.Insert(4, PlayerRole.Hooker);
                rolesToCheck.Insert(5, PlayerRole.NumberEight);
                break;
            case PlayerRole.BlindsideFlanker:
            case PlayerRole.OpensideFlanker:
                rolesToCheck.Insert(0, PlayerRole.NumberEight);
                rolesToCheck.Insert(1, PlayerRole.Number4Lock);
                rolesToCheck.Insert(2, PlayerRole.Number5Lock);
                rolesToCheck.Insert(3, PlayerRole.InsideCentre);
                rolesToCheck.Insert(4, PlayerRole.OutsideCentre);
                rolesToCheck.Insert(5, PlayerRole.FullBack);
                break;
            case PlayerRole.NumberEight:
                rolesToCheck.Insert(0, PlayerRole.BlindsideFlanker);
                rolesToCheck.Insert(1, PlayerRole.OpensideFlanker);
                rolesToCheck.Insert(2, PlayerRole.Number4Lock);
                rolesToCheck.Insert(3, PlayerRole.Number5Lock);
                rolesToCheck.Insert(4, PlayerRole.ScrumHalf);
                rolesToCheck.Insert(5, PlayerRole.InsideCentre);
                rolesToCheck.Insert(6, PlayerRole.OutsideCentre);
                rolesToCheck.Insert(7, PlayerRole.FullBack);
                break;
            case PlayerRole.ScrumHalf:
                rolesToCheck.Insert(0, PlayerRole.FlyHalf);
                rolesToCheck.Insert(1, PlayerRole.NumberEight);
                break;
            case PlayerRole.FlyHalf:
                rolesToCheck.Insert(0, PlayerRole.ScrumHalf);
                rolesToCheck.Insert(1, PlayerRole.InsideCentre);
                rolesToCheck.Insert(2, PlayerRole.OutsideCentre);
                break;
            case PlayerRole.InsideCentre:
            case PlayerRole.OutsideCentre:
                rolesToCheck.Insert(0, PlayerRole.FlyHalf);
                rolesToCheck.Insert(1, PlayerRole.LeftWing);
                rolesToCheck.Insert(2, PlayerRole.RightWing);
                rolesToCheck.Insert(3, PlayerRole.FullBack);
                break;
            case PlayerRole.LeftWing:
            case PlayerRole.RightWing:
                rolesToCheck.Insert(0, PlayerRole.InsideCentre);
                rolesToCheck.Insert(1, PlayerRole.OutsideCentre);
                rolesToCheck.Insert(2, PlayerRole.FullBack);
                break;
            case PlayerRole.FullBack:
                rolesToCheck.Insert(0, PlayerRole.FlyHalf);
                rolesToCheck.Insert(1, PlayerRole.InsideCentre);
                rolesToCheck.Insert(2, PlayerRole.OutsideCentre);
                rolesToCheck.Insert(3, PlayerRole.LeftWing);
                rolesToCheck.Insert(4, PlayerRole.RightWing);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Maps roles to the health level below which a CPU substitution may be considered:
        /// forwards, halves, wings, centres and fullback each use their own tunable. Unknown roles
        /// return 0, which no health value is below.
        /// </summary>
        private float GetMaxEnergyLevelForCPUSub(PlayerRole role)
        {
            float energyThreshold = 0;
            switch (role)
            {
            case PlayerRole.LooseheadProp:
            case PlayerRole.Hooker:
            case PlayerRole.TightheadProp:
            case PlayerRole.Number4Lock:
            case PlayerRole.Number5Lock:
            case PlayerRole.BlindsideFlanker:
            case PlayerRole.OpensideFlanker:
            case PlayerRole.NumberEight:
                energyThreshold = SubstitutionTunables.GetInstance().EnergyThresholdToSubForward;
                break;
            case PlayerRole.ScrumHalf:
            case PlayerRole.FlyHalf:
                energyThreshold = SubstitutionTunables.GetInstance().EnergyThresholdToSubHalf;
                break;
            case PlayerRole.LeftWing:
            case PlayerRole.RightWing:
                energyThreshold = SubstitutionTunables.GetInstance().EnergyThresholdToSubWing;
                break;
            case PlayerRole.InsideCentre:
            case PlayerRole.OutsideCentre:
                energyThreshold = SubstitutionTunables.GetInstance().EnergyThresholdToSubCentre;
                break;
            case PlayerRole.FullBack:
                energyThreshold = SubstitutionTunables.GetInstance().EnergyThresholdToSubFullBack;
                break;
            default:
                break;
            }
            return energyThreshold;
        }

        private void PrintTeamRoster(string message)
        {
        }
        #endregion

        #region Cards
        public bool HasSuspendedPlayer
        {
            get; set;
        }

        public int NumberOfYellowCards
        {
            get; set;
        }

        public int NumberOfRedCards
        {
            get; set;
        }

        /// <summary>
        /// Adds the player to the suspended list, deactivates its object and moves it to the hidden
        /// position. IsSuspended and the card counters are not changed here.
        /// </summary>
        public void DisablePlayer(Player player)
        {
            suspendedPlayers.Add(player);

            for (int i = 0; i < players.Length; i++)
            {
                if (player == players[i])
                {
                    PlayerGameObjects[i].SetActive(false);
                    PlayerGameObjects[i].transform.position = Referee.HiddenPlayerPosition;
                }
            }
        }

        /// <summary>
        /// Reverses a yellow-card suspension: clears IsSuspended and the roster flag, decrements
        /// the yellow count, reactivates the object at the origin and fires an inactive CardGiven
        /// event.
        /// </summary>
        public void EnablePlayer(Player player)
        {
            suspendedPlayers.Remove(player);
            player.IsSuspended = false;
            NumberOfYellowCards--;

            TeamPlayerLink playerLink = teamData.Roster.FindPlayer(player.PlayerId);
            if (playerLink != null)
            {
                playerLink.player.YellowCarded = false;
            }

            for (int i = 0; i < players.Length; i++)
            {
                if (player == players[i])
                {
                    PlayerGameObjects[i].SetActive(true);
                    PlayerGameObjects[i].transform.position = new Vector3(0, 0, 0);

                    GameSettings.ControllerSettings teamType;
                    if (player.Team == Referee.HomeTeam)
                    {
                        teamType = GameSettings.ControllerSettings.HOME;
                    }
                    else
                    {
                        teamType = GameSettings.ControllerSettings.AWAY;
                    }

                    GameEventManager.Instance.FireEvent(new CardGiven
                        {
                            CardType = CardManager.CardType.Yellow,
                            Active = false,
                            TeamType = teamType,
                            PlayerId = player.PlayerId
                        });
                }
            }
        }

        /// <summary>
        /// The very first call per team returns false and uses up the free pass, whichever player
        /// it concerns. After that, cards require spare room under the per-team card limit and a
        /// player who is not already suspended, not injured and not the scrum half.
        /// </summary>
        public bool CanCardPlayer(Player player)
        {
            // The first cardable offence is always let off.
            if (firstCardableOffence)
            {
                firstCardableOffence = false;
                return false;
            }

            return NumberOfRedCards + NumberOfYellowCards < Tunables.GetInstance().MaximumNumberOfCardsAtOneTimePerTeam &&
                !suspendedPlayers.Contains(player) &&
                !player.IsInjured &&
                player.Role != PlayerRole.ScrumHalf &&
                player.CurrentRole != PlayerRole.ScrumHalf;
        }

        /// <summary>
        /// A yellow card ends once more than ten match minutes have passed since CardTime. Example:
        /// carded at 20.0 minutes, back when the clock passes 30.0. Role holders are recomputed
        /// when anyone returns.
        /// </summary>
        private void ProcessPlayerCards()
        {
            bool playerReturned = false;

            for (int i = 0; i < NumPlayers; i++)
            {
                Player player = players[i];

                // Yellow carded players return after ten minutes.
                if (player.IsSuspended && player.CardType == CardManager.CardType.Yellow &&
                    RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes - player.CardTime > 10)
                {
                    EnablePlayer(player);
                    playerReturned = true;
                }
            }

            if (playerReturned)
            {
                UpdateRolePlayers();
            }
        }
        #endregion

        /// <summary>
        /// Set by UpdateRolePlayers from roster ids, nulled by SubstitutePlayer for an outgoing
        /// player, and read by the kicker and punter properties.
        /// </summary>
        private Player captain = null;

        private Player longGoalKicker = null;

        private Player shortGoalKicker = null;

        private Player shortPunter = null;

        private Player longPunter = null;

        private Player kickTaker = null;

        /// <summary>
        /// Set in OnChangeState and used by ChooseTacticOffense to select the tactic table.
        /// </summary>
        private FormationType currentFormation = FormationType.None;

        #region Team's Offensive Formation
        /// <summary>
        /// Backing field for FormationScrumHalfAction.
        /// </summary>
        private ScrumHalfAction formationScrumHalfAction = ScrumHalfAction.None;

        public ScrumHalfAction LastFormationScrumHalfAction;

        public PassCatchLogic.PassType FormationScrumHalfPassType;

        public PassCatchLogic.PassDirection FormationScrumHalfPassDirection;

        public Vector3 FormationScrumHalfKickVelocity;

        public Vector3 FormationScrumHalfKickAngularVelocity;

        public Vector3 FormationScrumHalfKickDirection;

        public Vector3 FormationScrumHalfLeftStick;

        public Vector3 FormationScrumHalfRightStick;

        public bool FormationScrumHalfDropGoal;

        public OffTheBallInfo FormationScrumHalfOffTheBallInfo;

        /// <summary>
        /// Cleared on every state change and by ResetTeam.
        /// </summary>
        public Player OffTheBallPlayer;

        public Player ScissorPlayer;
        #endregion
        #region Creation
        /// <summary>
        /// Parallel to players, index for index; swaps and substitutions update both together.
        /// </summary>
        public GameObject[] PlayerGameObjects = null;

        private TeamJersey playerJersey;

        // Set from the game options.
        private bool injuriesEnabled = true;
        #endregion

        private PlayerIndicator cpuIndicator = null;

        // 1 = Left
        // -1 = Right
        [SerializeField]
        private int targetDirection = 0;

        private Passline passline = null;
        private Defense defense = null;

        // Data
        private TeamData teamData;
        private Player[] players = null;
        [SerializeField]
        private TackleAnimationDatabase tackleAnimationDatabse = null;

        private Player activePlayer = null;

        /// <summary>
        /// The flag is set by OnChangeState for penalties, free kicks and pending lineouts and
        /// cleared when TeamUpdate acts on it. The delay counts down only in Penalty and FreeKick.
        /// </summary>
        private bool shouldMakeStateBasedDecision = false;
        private float infringementDecisionDelay = -1;

        /// <summary>
        /// Armed by SetupCPUTakeControl and read during conversions in TeamUpdate.
        /// </summary>
        private bool cpuTakeControl = false;
        private int cpuTakeControlDelayFrames = 10;
        /// <summary>
        /// Delta of the latest TeamUpdate, shared by the state handlers in that frame.
        /// </summary>
        public float deltaTime = 0;

        private DirectionalPassIndicator[] directionalPassIndicators;

        #region Injuries + Substitutions
        /// <summary>
        /// Seriously injured players waiting for a substitution, and those handled in the current
        /// CPU pass, created in InitSubstitutions.
        /// </summary>
        List<Player> seriouslyInjuredPlayers;
        List<Player> processedSeriousInjuries;

        // CPU Subs
        private double timeOfLastCPUSubMinutes = -1;

        /// <summary>
        /// Players currently off the field with a card. DisablePlayer adds them and EnablePlayer
        /// removes them.
        /// </summary>
        public List<Player> suspendedPlayers = new List<Player>();
        /// <summary>
        /// Consumed by the first CanCardPlayer call.
        /// </summary>
        private bool firstCardableOffence = true;

        #region Sorting
        /// <summary>
        /// Value type, so bestByPrimaryPosition starts as fifteen entries with null playerData and
        /// 0 value, and each entry is updated in place through the array index.
        /// </summary>
        private struct SubstitutionData
        {
            public PlayerData playerData;
            public int targetAttibuteValue;
        }
        #endregion
        #endregion
    }
}
