/*
 * Drives a single rugby ball object: Unity's rigidbody does the flight, while this class adds
 * drag, pulls the ball back inside a play volume, and tracks who holds, passed or kicked it. Two
 * frame-manager callbacks registered in Awake do the per-tick work, and Unity's own Update steers
 * an off-screen arrow; all three return early while a replay is showing. Picking up parents the
 * ball kinematically to a hand, and a release hands it back to free physics through
 * SetNotHeldState. A kick either gives the flight to a BallPredictor, whose landing point and time
 * then answer GetNextBounce and GetTimeToBounce, or falls back to closed-form gravity-only arcs.
 * Pause, bounce and replay hooks save and restore the physics state around those events.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using static PELRILOR.Rugby.Gameplay.Kicking;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// class handles all things for the ball. It handles the physics for the
    /// ball including bounciness and drag and other physical features related to the ball.
    /// </summary>
    public class Ball : MonoBehaviour, IRecordable
    {
        /// <summary>
        /// Heights below this count as on the ground. The value picks the high angular drag in
        /// BallFixedUpdate, gates the stopped-ball check, and allows the early return in
        /// GetNextBounce.
        /// </summary>
        public const float OnGroundHeight = 0.2f;
        public const float BallRadius = 0.25f;

        /// <summary>
        /// Compared with the squared speed so no square root is needed; 0.1 means any speed under
        /// about 0.32 units per second counts as stopped.
        /// </summary>
        private const float StoppedSpeedSquared = 0.1f;
        /// <summary>
        /// Half-extents of the allowed area on x and z. BallFixedUpdate moves a ball that passes
        /// either limit back inside by PlaneBuffer and zeroes its velocity.
        /// </summary>
        private const float PlaneWidth = 130.0f;
        private const float PlaneLength = 162.0f;
        private const float PlaneBuffer = 1.0f;
        /// <summary>
        /// Upper y limit checked in BallFixedUpdate; a ball above it is reset to height 1 and
        /// stopped, the same as one below HeightUnderGround.
        /// </summary>
        private const float HeightOrbit = 200.0f; /// we may need this later for a flyover camera
		private const float HeightUnderGround = -1.0f; /// heights below this will teleport to up above
        /// <summary>
        /// Passed as the catch height to the predictor in PerformKick and to GetNextHeight in
        /// PerformKickNoWind, so the catch point stored in pass info sits at this y.
        /// </summary>
        private const float HighCatchHeight = 1.6f; /// the height to use for getting the next bounce for height


        /// <summary>
        /// Resources folder prefix; Init appends a per-competition suffix and loads the texture
        /// from the combined path.
        /// </summary>
        private const string ballTexturePath = "Artwork/Equipment/Ball/Textures/";

        public BallLandingIndicator BallLandingIndicator;
		public BallDirectionArrow BallDirectionArrow { get; set; }

        /// <summary>
        /// Only UpdateKickedBallMarkEligibility sets this true; a bounce or a new holder clears it
        /// again.
        /// </summary>
        public bool IsMarkEligible { get; private set; }
		/// <summary>
		/// Local offset and Euler rotation applied after SetHeld parents the ball to a right hand;
		/// the rotation is also reused for the left hand.
		/// </summary>
		public Vector3 BallToHandOffset = new Vector3(0.08f, -0.1f, 0.01f);
		public Vector3 BallToHandRotation = new Vector3(0, 270, 270);
        private Vector3 previousPositionOfHoldingPlayer;
        private Vector3 defaultBallScale;
        private bool hasLoggedStoppedError;

        // distances recording from replay system
        private float[] distances;
        private int distIndex;
        /// <summary>
        /// savedWasKinematic and the saved velocities carry the rigidbody state across a pause, and
        /// replay playback writes savedPosition, savedVelocity, savedAngularVelocity and
        /// savedTransform as well.
        /// </summary>
        private bool savedWasKinematic;
        private Vector3 savedPosition = Vector3.zero;
        private Vector3 savedVelocity = Vector3.zero;
        private Vector3 savedAngularVelocity = Vector3.zero;
        /// <summary>
        /// Time step given to BallPredictor.Predict; 0.033 is about one step per thirtieth of a
        /// second.
        /// </summary>
        private float predictFrequency = 0.033f;
        private Transform savedTransform;
        private BallPredictor ballPredictor;
        /// <summary>
        /// Landing point and the predictor's S value from the last PerformKick; GetNextBounce and
        /// GetTimeToBounce return these while prediction is on.
        /// </summary>
        private Vector3 kickTargetPrediction;
        private float kickTimeToTarget;

        private Vector3 kickOrigin;
        /// <summary>
        /// Cleared by PerformKick and by every bounce.
        /// </summary>
        private bool setupKicking;


        /// <summary>
        /// Reports the game-settings wind only when PerformKick judged the current kick high
        /// enough. Otherwise it returns zero, so both the predictor and the drag force in
        /// BallFixedUpdate see no wind on low kicks.
        /// </summary>
        public Vector3 Wind
        {
            get
            {
                if (applyWindDrag)
                {
                    GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
                    return gameSettings.Wind;
                }

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Switches between predictor-driven flight and plain physics. Turning it on zeroes the
        /// rigidbody angular drag, first saving the old value when wind open play is enabled;
        /// turning it off restores the saved value. Setting the value it already has does nothing,
        /// so a repeated true cannot overwrite the saved drag with zero.
        /// </summary>
        private bool UseBallPrediction {
            get {
                return ballPredictorUsed;
            }
            set {
                if (ballPredictorUsed != value)
                {
                    ballPredictorUsed = value;
                    if (ballPredictorUsed)
                    {
                        if (GameManager.GetInstance().UseWindOpenPlay())
                        {
                            angularDrag = rigidbody.angularDrag;
                        }
                        rigidbody.angularDrag = 0;
                    }
                    else
                    {
                        rigidbody.angularDrag = angularDrag;
                    }
                }
            }
        }

        /// <summary>
        /// Kinematic flag from before replay playback began; StopPlayBack restores it.
        /// </summary>
        private bool wasKinematic;
        /// <summary>
        /// Seconds the current WillBePickedUpByPlayer has waited; ValidatePickup drops the claim
        /// once this reaches ten.
        /// </summary>
        private float timeWaitingToBePickedUp;
        [SerializeField] private GameObject tee = null;
        [SerializeField] private GameObject ballShadow = null;
        /// <summary>
        /// Kept separately so Init can apply a visibility that was requested before the ball was
        /// first shown.
        /// </summary>
        private bool ballShadowActive;
        /// <summary>
        /// Set once per kick by PerformKick and read only through Wind.
        /// </summary>
        private bool applyWindDrag;
        private bool ballPredictorUsed;
        public Player HoldingPlayer { get; set; }
        // returns null if nobody is holding the ball

        public Player LastHoldingPlayer
        {
            get { return _lastHoldingPlayer; }
            // Assigning a non-null player also records its team. Assigning null keeps the previous
            // LastHoldingTeam, so the team stays set after DropPlayerReferences until it is
            // cleared on its own.
            set
            {
                _lastHoldingPlayer = value;
                if (_lastHoldingPlayer != null)
                    LastHoldingTeam = _lastHoldingPlayer.Team;
            }
        }

        /// <summary>
        /// Holder's ActualAverageSpeed, copied at the moment of release in SetHeld or
        /// SetHeldInLeftHand.
        /// </summary>
        public float LastHoldingPlayerSpeedOnRelease { get; set; }
        /// <summary>
        /// Holder at the start of replay playback; StopPlayBack reattaches the ball only if the
        /// same player still holds it.
        /// </summary>
        public Player ReplayHoldingPlayer { get; set; }
        public Team LastHoldingTeam { get; set; }
        public bool WasPassedWhenLastHeld { get; set; }
        /// <summary>
        /// LastFramePosition trails CurrentPositionCache by one BallUpdate, which gives the
        /// previous and current position of each frame.
        /// </summary>
        public Vector3 LastFramePosition { get; set; }
        public Vector3 CurrentPositionCache { get; set; }

        /// <summary>
        /// Saved rigidbody angular drag that is restored when ball prediction is switched off.
        /// </summary>
        private float angularDrag;
        private Player _lastHoldingPlayer;
        /// <summary>
        /// Serialized so it can be set in the editor, but Awake overwrites it with this object's
        /// own transform.
        /// </summary>
        [SerializeField]
        private Transform _cachedTransform;

        /// <summary>
        /// Copy of the transform position, refreshed only when the transform reports a change or
        /// the fixed update runs.
        /// </summary>
        private Vector3 _cachedPosition;

        public Transform CachedTransform { get { return _cachedTransform; } }

        public Vector3 Position
        {
            // Reads the transform only when its hasChanged flag is set, and
            // UpdateCachedTransformInfo clears that flag. The setter below writes the transform,
            // which raises the flag, so the next read after a move through it returns the new
            // value.
            get
            {
                if (CachedTransform.hasChanged)
                {
                    UpdateCachedTransformInfo();
                }
                return _cachedPosition;
            }
            set { CachedTransform.position = value; }
        }

        public Vector3 Velocity
        {
            get
            {
                return rigidbody.velocity;
            }
            set
            {
                rigidbody.velocity = value;
            }
        }

        public bool IsKinematic
        {
            get
            {
                return rigidbody.isKinematic;
            }
            set
            {
                rigidbody.isKinematic = value;
            }
        }

        // some special information used for kicking, calculating predicted apex, etc
        public Vector3 AngularVelocity { get; set; }

        // the position where this ball was picked up from the ground
        public Vector3 PickedUpPosition { get; set; }

        // prevent situation where ball flies through the air, but nobody grabs it, remembers what player is trying to catch it
        private Player pickupPlayer;
        /// <summary>
        /// Assigning a different player, null included, restarts the pick-up timer; assigning the
        /// same player again keeps the time already waited. ValidatePickup clears the claim on
        /// timeout or distance.
        /// </summary>
        public Player WillBePickedUpByPlayer
        {
            get { return pickupPlayer; }
            set {
                if (!ReferenceEquals(pickupPlayer, value))
                {
                    timeWaitingToBePickedUp = 0;
                }
                pickupPlayer = value;
            }
        }

        /// <summary>
        /// Holder's position at release; UpdateKickedBallMarkEligibility uses it as the point the
        /// kick was taken from.
        /// </summary>
        public Vector3 LastHeldPosition { get; set; }

        /// <summary>
        /// Tests the reference itself with ReferenceEquals rather than the == operator that the
        /// hand-over routines use.
        /// </summary>
        public bool IsHeld {
            get { return !ReferenceEquals(HoldingPlayer, null); }
        }

        private bool isBeingPassed;
        public bool IsBeingPassed
        {
            get { return isBeingPassed; }
            set { isBeingPassed = value; }
        }

		/// <summary>
		/// Set by the hold routines when a ball in a pass reaches its new holder; cleared by every
		/// bounce.
		/// </summary>
		public bool IsBeingCaught { get; set; }

        private bool isBeingKicked;
        public bool IsBeingKicked
        {
            get { return isBeingKicked; }
            set { isBeingKicked = value; }
        }

        public bool IsStopped
        {
            // Example: a velocity of (0.2, 0, 0.2) has a squared speed of 0.08, which is under
            // 0.1, so the ball counts as stopped.
            get { return Velocity.sqrMagnitude < StoppedSpeedSquared; }
        }

		/// <summary>
		/// True from a ground bounce that happens outside a kick until the next pick-up.
		/// </summary>
		public bool HasBounced { get; set; }
        public Player PassedBy { get; set; }
        public PassCatchLogic.PassDirection LastPassDirection { get; set; }

        private Player kickedBy;
        public Player KickedBy
        {
            get { return kickedBy; }
            set { kickedBy = value; }
        }

        /// <summary>
        /// TimeSinceVelocity counts per frame in BallUpdate and resets when a kick sets a velocity.
        /// TimeSinceHeld and TimeHeld count in the fixed update depending on whether anyone holds
        /// the ball, and TimeSinceKicked counts every fixed tick.
        /// </summary>
        public float TimeSinceVelocity { get; set; }
        public float TimeSinceHeld { get; set; }
        public float TimeSinceKicked { get; set; }
        public float TimeHeld { get; set; }

        public bool WasHumanAtHoldTime { get; set; }
        /// <summary>
        /// Apex height taken from GetTrajectory at a no-wind kick. Bounces and pick-ups zero it,
        /// and GetPredictedApex returns it when wind open play is off.
        /// </summary>
        public float ApexOfLastKickNoWind;

        private PassInfo passInfo;
        public PassInfo PassInfo {
            get { return passInfo; }
        }

        private float Mass
        {
            get { return gameObject.rigidbody.mass; }
        }

        public BallPredictor Predictor { get { return ballPredictor; } }

        /// <summary>
        /// Time.time at the most recent release by a holder.
        /// </summary>
        private float recentCarrierLostBall = 0.0f;
        /// <summary>
        /// Returns the last holder for a tunable window after a release, and null afterwards.
        /// Example: with a one-second window and a release at t = 10, reads until t = 11 return the
        /// player and later reads return null.
        /// </summary>
        public Player RecentCarrier
        {
            get
            {
                if (Time.time - recentCarrierLostBall < TackleTunables.GetInstance().maxTackleTimeAfterBallLoss)
                    return LastHoldingPlayer;
                else
                    return null;
            }
        }
        /// <summary>
        /// Caches the transform, resets the flight flags, and hides the ball until Init has loaded
        /// its texture. It also registers the fixed and frame callbacks and the pause and bounce
        /// listeners that OnDestroy removes, and it creates the predictor.
        /// </summary>
        public void Awake()
        {
            _cachedTransform = transform;
            HoldingPlayer = null;
            IsBeingKicked = false;
            IsBeingPassed = false;
            IsBeingCaught = false;
            hasLoggedStoppedError = false;
            renderer.enabled = false;
            if (tee != null)
            {
                tee.renderer.enabled = false;
            }


            FrameUpdateManager.AddFixedPhysicsUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, BallFixedUpdate);
            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, BallUpdate);
            GameEventManager.Instance.AddEventListener<GameEvents.GamePauseChange>(this.OnPauseChange);
            GameEventManager.Instance.AddEventListener<GameEvents.BallBounce>(this.OnBounceBall);

            defaultBallScale = CachedTransform.localScale;
            distances = new float[10];
            distIndex = 0;
            // The ball registers with the replay system only if that system already exists when
            // the ball wakes.
            if (ReplayManager.Exists())
            {
                ReplayManager.Instance.RegisterObjectForReplay(this);
            }
            ballPredictor = new BallPredictor(6);
            passInfo = null;
            WasPassedWhenLastHeld = false;
            // Starting angular drag, which is restored when prediction is switched off before any
            // kick has saved a different value.
            angularDrag = rigidbody.angularDrag;
        }

        /// <summary>
        /// Coroutine to run after setup. It caps angular speed, picks a texture folder from the
        /// game mode, and waits for the asynchronous load. It then puts the texture on the shared
        /// material, so every renderer using that material changes. Only after that does it show
        /// the ball and apply the requested shadow visibility. If the object has no MeshRenderer,
        /// the texture step is skipped and the ball is shown as it is.
        /// </summary>
        public IEnumerator Init()
        {
            // do all the initialization set up here
            rigidbody.maxAngularVelocity = BallTunables.GetInstance().MaxAngularVelocity;

            /// force load the ball texture first so we don't get the white ball issue
            Material ballMaterial = null;
            Texture2D ballTexture = null;

            MeshRenderer effectMesh = GetComponent<MeshRenderer>();
            if (effectMesh != null)
            {
                if (ballMaterial == null)
                {
                    ballMaterial = effectMesh.sharedMaterial;
                }

                StringBuilder materialPath = new StringBuilder(ballTexturePath.Length + 64); // 64 length should be plenty
                materialPath.Append(ballTexturePath);
                // Each competition mode appends a folder suffix; a mode not listed appends
                // nothing, so the load then uses the bare prefix.
                switch (FrontEndDataManager.GetInstance().GameMode)
                {
                    case FrontEndDataManager.GameModes.PRO12_CUP:
                        materialPath.Append("RaboDirect");
                        break;
                    case FrontEndDataManager.GameModes.TOP14_CUP:
                        materialPath.Append("Top14");
                        break;
                    case FrontEndDataManager.GameModes.PROD2_CUP:
                        materialPath.Append("ProD2");
                        break;
                    case FrontEndDataManager.GameModes.AVIVA_CUP:
                        materialPath.Append("Aviva");
                        break;
                    case FrontEndDataManager.GameModes.CUSTOM_CUP:
                    case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
                    case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
                        materialPath.Append("International");
                        break;
                    case FrontEndDataManager.GameModes.EUROPEAN_TROPHY:
                        materialPath.Append("EuropeanTrophy");
                        break;
                    case FrontEndDataManager.GameModes.SOUTHERN15_CUP:
                        materialPath.Append("Southern15");
                        break;
                    case FrontEndDataManager.GameModes.FRIENDLY_MATCH:
                        // For friendly matches the stadium's goal post pad id chooses the suffix,
                        // and an id outside the listed ones appends nothing.
                        Referee referee = RugbyGame.GetInstance().Referee;
                        if (referee.Stadium.GoalPostPadId == 0)
                        { // aviva
                            materialPath.Append("Aviva");
                        }
                        else if (referee.Stadium.GoalPostPadId == 3 || referee.Stadium.GoalPostPadId == 4)
                        { // topl4
                            materialPath.Append("Top14");
                        }
                        else if (referee.Stadium.GoalPostPadId == 15 || referee.Stadium.GoalPostPadId == 2)
                        {//  europe
                            materialPath.Append("ProD2");
                        }
                        else if (referee.Stadium.GoalPostPadId == 1)
                        {//rabo
                            materialPath.Append("RaboDirect");
                        }
                        break;
                    default:
                        break;
                }

                // Loads without blocking, and the loop yields one frame at a time until the
                // request finishes. If no texture is found at the path, the material keeps its
                // current texture.
                ResourceRequest request = Resources.LoadAsync(materialPath.ToString(), typeof(Texture2D));
                while (!request.isDone)
                {
                    yield return null;
                }
                ballTexture = request.asset as Texture2D;

                if (ballMaterial != null && ballTexture != null)
                {
                    ballMaterial.SetTexture("_MainTex", ballTexture);
                }
            }

            // Applies any shadow visibility set earlier through SetShadowModelActive.
            ballShadow.renderer.enabled = ballShadowActive;
            renderer.enabled = true;
        }

        /// <summary>
        /// Undoes what Awake registered and clears the references held to players, helpers and pass
        /// info. Event listeners are removed only if the event manager still exists at this point.
        /// </summary>
        public void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameEvents.GamePauseChange>(this.OnPauseChange);
                GameEventManager.Instance.RemoveEventListener<GameEvents.BallBounce>(this.OnBounceBall);
            }

            FrameUpdateManager.RemoveFixedPhysicsUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, BallFixedUpdate);
            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, BallUpdate);

            BallLandingIndicator = null;
            BallDirectionArrow = null;
            savedTransform = null;
            DropPlayerReferences();

            LastHoldingTeam = null;
            ballPredictor = null;
            ballShadow = null;
            tee = null;
            ClearPassInfo();
        }

        /// <summary>
        /// Clears each player reference the ball keeps, including the pick-up claim, but leaves
        /// LastHoldingTeam set. The claim field is cleared directly, so its wait timer is not reset
        /// here.
        /// </summary>
        public void DropPlayerReferences()
        {
            HoldingPlayer = null;
            LastHoldingPlayer = null;
            ReplayHoldingPlayer = null;
            PassedBy = null;
            KickedBy = null;
            hasLoggedStoppedError = false;
            pickupPlayer = null;
        }

        /// <summary>
        /// Stores the flag even when there is no shadow object, so Init can apply it later.
        /// </summary>
        public void SetShadowModelActive(bool visibility)
        {
            ballShadowActive = visibility;
            if (ballShadow != null)
            {
                ballShadow.renderer.enabled = visibility;
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the early return happens during a replay,
        /// without a valid camera, or without an arrow. Viewport x and y lie in 0..1 for an
        /// on-screen point. The arrow is shown and aimed only when the ball is outside that square
        /// with a positive z, which means in front of the camera; otherwise it is hidden.
        /// </summary>
        public void Update()
        {
            if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay() || !CameraManager.IsValid() || BallDirectionArrow == null) return;
            var screenPosition = CameraManager.GetInstance().ActiveCamera.WorldToViewportPoint(Position);

            if ((screenPosition.x < 0 || screenPosition.x > 1 || screenPosition.y < 0 || screenPosition.y > 1) && screenPosition.z > 0)
            {
                BallDirectionArrow.SetEnabled(true);
                BallDirectionArrow.UpdatePositionAndOrientation(screenPosition);
            }
            else if (BallDirectionArrow.IsEnabled())
            {
                BallDirectionArrow.SetEnabled(false);
            }
        }

        /// <summary>
        /// Runs each physics tick outside replays. It refreshes the position cache, sets angular
        /// drag and the drag force for the current flight mode, pulls an escaped ball back into the
        /// play volume, and advances the hold and kick timers.
        /// </summary>
        public void BallFixedUpdate(float fixedDelta)
        {
            if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
            {
                return;
            }

            UpdateCachedTransformInfo();
            // Without prediction, angular drag alone slows the spin: 1.5 at or below ground height
            // and 0.05 in the air.
            if (!UseBallPrediction)
            {
                // if ball is on ground have high drag, else apply low resistance in air
                if (this.Position.y <= OnGroundHeight)
                {
                    gameObject.rigidbody.angularDrag = 1.5f;
                }
                else
                {
                    gameObject.rigidbody.angularDrag = 0.05f;
                }
            }
            else
            {
                // In predicted flight the predictor's drag force is added every tick, and it
                // includes wind only when Wind is non-zero; angular drag drops to 0.01.
                gameObject.rigidbody.angularDrag = 0.01f;
                bool applyMagnus = false;
                // apply magnus force if enabled
                if (applyMagnus)
                {
                    Vector3 magnus = ballPredictor.CalculateMagnus(rigidbody.velocity, AngularVelocity);
                    rigidbody.AddForce(magnus);
                }
                // apply air drag & wind resistance
                Vector3 drag = ballPredictor.CalculateDrag(rigidbody.velocity, Wind.xz());
                rigidbody.AddForce(drag);
            }

            // keep ball within PlaneWidth, PlaneLength, and orbit height
            Vector3 position = Position;
            // Example: a ball at z = 170 exceeds 162 and moves to 161, an x of -131 becomes -129,
            // and any y below -1 or above 200 becomes 1. Any such correction also zeroes the
            // velocity, so the ball does not keep moving out.
            bool change = false;
            if (position.z > PlaneLength)
            {
                position.z = PlaneLength - PlaneBuffer;
                change = true;
            }
            else if (position.z < -PlaneLength)
            {
                position.z = -PlaneLength + PlaneBuffer;
                change = true;
            }
            if (position.x > PlaneWidth)
            {
                position.x = PlaneWidth - PlaneBuffer;
                change = true;
            }
            else if (position.x < -PlaneWidth)
            {
                position.x = -PlaneWidth + PlaneBuffer;
                change = true;
            }
			if (position.y < HeightUnderGround || position.y > HeightOrbit)
            {
                position.y = 1.0f;
                change = true;
            }
            if (change)
            {
                Position = position;
                Velocity = Vector3.zero;
            }

            // Position is read again here; the setter above raised hasChanged, so a ball that was
            // moved back reports its new position.
            if (HoldingPlayer == null)
            {
				if (Position.y < OnGroundHeight)
                {
					// Raises the flag once for a ball lying still on the ground while a kicker or
					// a kick receiver is recorded, except after a conversion or a penalty kick at
					// goal. Bounces, pick-ups and DropPlayerReferences clear the flag again.
					if (Velocity.sqrMagnitude < StoppedSpeedSquared && !hasLoggedStoppedError)
                    {
						if ((KickedBy != null) || 
						    (LastHoldingTeam != null && (LastHoldingTeam.KickReceiver != null || LastHoldingTeam.OtherTeam.KickReceiver != null)))
						{
							if (KickedBy == null || 
							    (KickedBy.Referee.State != Referee.GameState.Conversion &&
							 		KickedBy.Referee.State != Referee.GameState.PenaltyKickForGoal))
							{
								hasLoggedStoppedError = true;
							}
						}
					}
                }
                TimeSinceHeld += fixedDelta;
            }
            else
            {
                TimeHeld += fixedDelta;
            }
            TimeSinceKicked += fixedDelta;
        }

        /// <summary>
        /// Per-frame work outside replays. It shifts the position cache first so LastFramePosition
        /// gets the previous frame's value, then advances the pick-up timer.
        /// </summary>
        public void BallUpdate(float deltaTime)
        {
            if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
            {
                return;
            }

            LastFramePosition = CurrentPositionCache;
            CurrentPositionCache = Position;
            TimeSinceVelocity += deltaTime;

            ValidatePickup(deltaTime);
        }

        /// <summary>
        /// Clearing hasChanged makes later Position reads return this cached copy until the
        /// transform is written again.
        /// </summary>
        public void UpdateCachedTransformInfo()
        {
            CachedTransform.hasChanged = false;
            _cachedPosition = CachedTransform.position;
        }

        /// <summary>
        /// Drops a pending pick-up claim after 10 seconds, or once the ball is 20 units or more
        /// from the claiming player on the ground plane; the squared distance is compared with 400
        /// to avoid a square root. Example: 15 units across and 14 along gives 225 + 196 = 421, so
        /// the claim is dropped.
        /// </summary>
        private void ValidatePickup(float deltaTime)
        {
            if (WillBePickedUpByPlayer != null)
            {
                timeWaitingToBePickedUp += deltaTime;
                // time out for a time, or if ball gets too far away from this 
                // obviously this will only be heeded for an ai character
                if (timeWaitingToBePickedUp >= 10.0f ||
                    Extensions.DistXZSqr(WillBePickedUpByPlayer.Position, Position) >= 20.0f * 20.0f)
                {
                    WillBePickedUpByPlayer = null;
                }
            }
        }

        /// <summary>
        /// Runs on every BallBounce event. The pass flag is copied into WasPassedWhenLastHeld
        /// before it is cleared. Kick state (pass info, kicker, kick receivers and the stopped
        /// flag) is kept only through a bounce while IsBeingKicked is set. The other flight flags,
        /// prediction mode and the apex are reset either way, and switching prediction off restores
        /// the saved angular drag.
        /// </summary>
        private void OnBounceBall(GameEvents.BallBounce eventData)
        {
            if (IsBeingPassed)
            {
                WasPassedWhenLastHeld = true;
            }
            else
            {
                WasPassedWhenLastHeld = false;
            }

            if (!IsBeingKicked)
            {
                HasBounced = true;
                ClearPassInfo();
                KickedBy = null;
                hasLoggedStoppedError = false;
                if (LastHoldingTeam != null)
                {
                    LastHoldingTeam.KickReceiver = null;
                    LastHoldingTeam.OtherTeam.KickReceiver = null;
                }
            }
            IsBeingPassed = false;
            IsBeingCaught = false;
			IsMarkEligible = false;
            UseBallPrediction = false;
            setupKicking = false;
            ApexOfLastKickNoWind = 0;
        }

        /// <summary>
        /// Fires at most one event per collision: the first contact that matches the ground tag or
        /// a post or crossbar name decides, and later contacts are not checked.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                ContactPoint contact = collision.contacts[i];
                if (contact.otherCollider.CompareTag("Ground"))
                {
                    GameEventManager.Instance.FireEvent(new GameEvents.BallBounce { Ball = this });
                    break;
                }
                else if (contact.otherCollider.name == "Uprights1" || contact.otherCollider.name == "Uprights2")
                {
                    GameEventManager.Instance.FireEvent(new GameEvents.BallHitPost() { Ball = this });
                    break;
                }
                else if (contact.otherCollider.name == "Crossbar")
                {
                    GameEventManager.Instance.FireEvent(new GameEvents.BallHitCrossbar() { Ball = this });
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the given player is the current holder, so a release call from any
        /// other player leaves the ball where it is.
        /// </summary>
        public void ReleaseBall(Player player, bool carryOverPassInfo)
        {
            if (HoldingPlayer == player)
            {
                SetHeld(null, carryOverPassInfo);
            }
        }

        /// <summary>
        /// Only an unheld ball can be taken this way; SetHeldOverride hands it over whoever holds
        /// it.
        /// </summary>
        public void HoldBall(Player player, bool carryOverPassInfo)
        {
            if (HoldingPlayer == null)
            {
                SetHeld(player, carryOverPassInfo);
            }
        }

        public void HoldBallInLeftHand(Player player, bool carryOverPassInfo)
        {
            if (HoldingPlayer == null)
            {
                SetHeldInLeftHand(player, carryOverPassInfo);
            }
        }

        public string GetLogData()
        {
            return IsHeld ? "Held by " + HoldingPlayer.name : "Not held";
        }

        /// <summary>
        /// Calls to this are compiled away unless DEBUGBUILD is defined, and its body is empty.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string message)
        {
        }

        /// <summary>
        /// Skips the holder checks of HoldBall and ReleaseBall and always drops the pass info;
        /// passing null releases the ball from whoever holds it.
        /// </summary>
        public void SetHeldOverride(Player player)
        {
            SetHeld(player, false);
        }


		/// <summary>
		/// Central hand-over routine. It records the outgoing holder, updates referee and team
		/// possession for the incoming one, then either fixes the ball kinematically in the right
		/// hand or returns it to free physics; passing null releases it. The order matters:
		/// LastHoldingPlayer, and through it LastHoldingTeam, must take the old holder before
		/// HoldingPlayer is overwritten and before the team-change test reads it.
		/// </summary>
		private void SetHeld(Player player, bool carryOverPassInfo)
        {
            bool isDifferentPlayer = player != HoldingPlayer;
            // Any pick-up claim ends here, which also resets its wait timer if a claim was
            // pending.
            WillBePickedUpByPlayer = null;

            //----------------------------------------------------------
            // RELEASE BALL
            //----------------------------------------------------------
            if (HoldingPlayer != null && isDifferentPlayer)
            {
                // A player tackled for a try keeps animator layer 1 weight; everyone else has it
                // set to zero when they lose the ball.
                if (!HoldingPlayer.TackleLogic.TackledForTry)
                {
                    HoldingPlayer.Animator.SetLayerWeight(1, 0);
                }
                LastHoldingPlayer = HoldingPlayer;
                LastHeldPosition = LastHoldingPlayer.Position;
                LastHoldingPlayerSpeedOnRelease = HoldingPlayer.ActualAverageSpeed;
                LastHoldingPlayer.BehaviourLogic.DecidedOnBehaviour = false;
                recentCarrierLostBall = Time.time;
            }

            //----------------------------------------------------------
            // PICKUP BALL
            //----------------------------------------------------------
            WasHumanAtHoldTime = player != null ? player.IsHuman : false;
            HoldingPlayer = player;
            // Referee and team updates run only for a real player that has a referee. Free-kick,
            // penalty and penalty-punt states keep their kicked-from-penalty and free-kick flags,
            // and every other state clears them.
            if (player != null && player.Referee != null)
            {
                player.Referee.BallKickedFromStoppage = false;

                if (player.Referee.State != Referee.GameState.FreeKick &&
                    player.Referee.State != Referee.GameState.Penalty &&
                    player.Referee.State != Referee.GameState.PenaltyPunt)
                {
                    player.Referee.BallKickedFromPenalty = false;
                    player.Referee.BallKickedFromFreeKick = false;
                }

                player.Referee.PossessionTeam = player.Team;
                player.Team.ActivePlayer = player;
                player.Team.KickReceiver = null;
                player.Team.OtherTeam.KickReceiver = null;
                if (isDifferentPlayer)
                {
                    player.Team.SetBallHeld(player);
                }
                PickedUpPosition = Position;
                player.BehaviourLogic.DecidedOnBehaviour = false;


                // update endzone vars if the possession team changed since it was last reset
                if (LastHoldingTeam != player.Team)
                {
                    // this is based on the old camera range detector thingie
                    if (player.IsInOwnEndZone())
                    {
                        player.Team.NeverLeftOwnEndzone = true;
                    }
                    else
                    {
                        player.Team.NeverLeftOwnEndzone = false;
                    }

                    // Being in the end zone also counts as being in the 22 here, so a pick-up in
                    // the end zone sets both flags true. Example: a team takes the ball from the
                    // other side inside its own 22 but outside its end zone; NeverLeftOwnEndzone
                    // becomes false and NeverLeftOwn22 becomes true.
                    if (player.IsInOwn22() || player.IsInOwnEndZone())
                    {
                        player.Team.NeverLeftOwn22 = true;
                    }
                    else
                    {
                        player.Team.NeverLeftOwn22 = false;
                    }
                }
            }

            //------------------------------------------------------------------------------------
            // APPLY HELD STATE TO BALL
            //------------------------------------------------------------------------------------   
            if (HoldingPlayer != null)
            {
                // BallHeld fires and the hold timer restarts only on a real change of holder;
                // setting the same holder again just reapplies the hand attachment and flags.
                if (isDifferentPlayer)
                {
                    GameEventManager.Instance.FireEvent(new GameEvents.BallHeld { Player = HoldingPlayer });
                    TimeHeld = 0.0f;
                }
                if (!carryOverPassInfo)
                {
                    ClearPassInfo();
                }
                HoldingPlayer.Animator.SetLayerWeight(1, 1);
                HoldingPlayer.Animator.SetLayerWeight(2, 0);
                TimeSinceHeld = 0.0f;
                previousPositionOfHoldingPlayer = HoldingPlayer.Position;
                HasBounced = false;
                // A ball in a pass that reaches the new holder counts as a catch; any other
                // pick-up clears the passed flag.
                if (IsBeingPassed)
                {
                    IsBeingCaught = true;
                    WasPassedWhenLastHeld = true;
                }
                else
                {
                    WasPassedWhenLastHeld = false;
                }
                IsBeingPassed = false;
                PassedBy = null;
                KickedBy = null;
                hasLoggedStoppedError = false;
                IsMarkEligible = false;
                ApexOfLastKickNoWind = 0;

                if (HoldingPlayer.Referee != null)
                {
                    HoldingPlayer.Referee.BallKickedPosition = Vector3.down;
                    // An open-play maul forms only if mauls are allowed, the maul roll is under
                    // the tunable chance, the previous holder's last kick was of type UpUnder, and
                    // the holder's maul team has enough players within the tunable radius.
                    if (MaulTunables.GetInstance().AllowMaulsInOpenPlay &&
                        Maul.GetInstance().MaulChance < MaulTunables.GetInstance().ChanceOfOpenPlayMauls && 
                        LastHoldingPlayer != null && LastHoldingPlayer.KickLogic.LastKickType == KickType.UpUnder &&
                        HoldingPlayer.Team.MaulTeam.EnoughPlayersInRangeToFormMaul(HoldingPlayer.Position, MaulTunables.GetInstance().PlayerRadius))
                    {
                        HoldingPlayer.Referee.TriggerMaul = true;
                        HoldingPlayer.MaulLogic.FormMaul();
                    }
                }

                // With a hand as parent, a kinematic body, no interpolation and a disabled
                // collider, the animation carries the ball and neither physics nor collisions move
                // it.
                CachedTransform.parent = player.RightHand;
				CachedTransform.localRotation = Quaternion.Euler(BallToHandRotation);
				CachedTransform.localPosition = BallToHandOffset;
                IsKinematic = true;
                rigidbody.interpolation = RigidbodyInterpolation.None;
                collider.enabled = false;
            }
            else
            {
                // With no holder, the ball is detached and handed back to physics.
                SetNotHeldState();
            }
            // Prediction is switched off only when someone takes the ball; a release keeps
            // whatever flight mode was already set.
            if (player != null)
            {
                UseBallPrediction = false;
            }
        }


        /// <summary>
        /// Same hand-over as SetHeld, step for step, except that the ball is parented to the left
        /// hand at the left-hand offset from BallTunables; the rotation is still
        /// BallToHandRotation. A change to the possession logic in one routine needs the same
        /// change in the other.
        /// </summary>
        private void SetHeldInLeftHand(Player player, bool carryOverPassInfo)
        {
            bool isDifferentPlayer = player != HoldingPlayer;
            WillBePickedUpByPlayer = null;

            //----------------------------------------------------------
            // RELEASE BALL
            //----------------------------------------------------------
            if (HoldingPlayer != null && isDifferentPlayer)
            {
                if (!HoldingPlayer.TackleLogic.TackledForTry)
                {
                    HoldingPlayer.Animator.SetLayerWeight(1, 0);
                }
                LastHoldingPlayer = HoldingPlayer;
                LastHeldPosition = LastHoldingPlayer.Position;
                LastHoldingPlayerSpeedOnRelease = HoldingPlayer.ActualAverageSpeed;
                LastHoldingPlayer.BehaviourLogic.DecidedOnBehaviour = false;
                recentCarrierLostBall = Time.time;
            }

            //----------------------------------------------------------
            // PICKUP BALL
            //----------------------------------------------------------
            WasHumanAtHoldTime = player != null ? player.IsHuman : false;
            HoldingPlayer = player;
            if (player != null && player.Referee != null)
            {
                player.Referee.BallKickedFromStoppage = false;

                if (player.Referee.State != Referee.GameState.FreeKick &&
                    player.Referee.State != Referee.GameState.Penalty &&
                    player.Referee.State != Referee.GameState.PenaltyPunt)
                {
                    player.Referee.BallKickedFromPenalty = false;
                    player.Referee.BallKickedFromFreeKick = false;
                }
                player.Referee.PossessionTeam = player.Team;
                player.Team.ActivePlayer = player;
                player.Team.KickReceiver = null;
                player.Team.OtherTeam.KickReceiver = null;
                if (isDifferentPlayer)
                {
                    player.Team.SetBallHeld(player);
                }
                PickedUpPosition = Position;
                player.BehaviourLogic.DecidedOnBehaviour = false;

                // update endzone vars if the possession team changed since it was last reset
                if (LastHoldingTeam != player.Team)
                {
                    // this is based on the old camera range detector thingie
                    if (player.IsInOwnEndZone())
                    {
                        player.Team.NeverLeftOwnEndzone = true;
                    }
                    else
                    {
                        player.Team.NeverLeftOwnEndzone = false;
                    }

                    if (player.IsInOwn22() || player.IsInOwnEndZone())
                    {
                        player.Team.NeverLeftOwn22 = true;
                    }
                    else
                    {
                        player.Team.NeverLeftOwn22 = false;
                    }
                }
            }

            //------------------------------------------------------------------------------------
            // APPLY HELD STATE TO BALL
            //------------------------------------------------------------------------------------   
            if (HoldingPlayer != null)
            {
                if (isDifferentPlayer)
                {
                    GameEventManager.Instance.FireEvent(new GameEvents.BallHeld { Player = HoldingPlayer });
                    TimeHeld = 0.0f;
                }
                if (!carryOverPassInfo)
                {
                    ClearPassInfo();
                }
                HoldingPlayer.Animator.SetLayerWeight(1, 1);
                HoldingPlayer.Animator.SetLayerWeight(2, 0);
                TimeSinceHeld = 0.0f;
                previousPositionOfHoldingPlayer = HoldingPlayer.Position;
                HasBounced = false;
                if (IsBeingPassed)
                {
                    IsBeingCaught = true;
                    WasPassedWhenLastHeld = true;
                }
                else
                {
                    WasPassedWhenLastHeld = false;
                }
                IsBeingPassed = false;
                PassedBy = null;
                KickedBy = null;
                hasLoggedStoppedError = false;
                IsMarkEligible = false;
                ApexOfLastKickNoWind = 0;

                if (HoldingPlayer.Referee != null)
                {
                    HoldingPlayer.Referee.BallKickedPosition = Vector3.down;
                    if (MaulTunables.GetInstance().AllowMaulsInOpenPlay && 
                        Maul.GetInstance().MaulChance < MaulTunables.GetInstance().ChanceOfOpenPlayMauls && LastHoldingPlayer != null &&
                        LastHoldingPlayer.KickLogic.LastKickType == KickType.UpUnder &&
                        HoldingPlayer.Team.MaulTeam.EnoughPlayersInRangeToFormMaul(HoldingPlayer.Position, MaulTunables.GetInstance().PlayerRadius))
                    {
                        HoldingPlayer.Referee.TriggerMaul = true;
                        HoldingPlayer.MaulLogic.FormMaul();
                    }
                }
                CachedTransform.parent = player.LeftHand;
                CachedTransform.localRotation = Quaternion.Euler(BallToHandRotation);
                CachedTransform.localPosition = BallTunables.GetInstance().BallOffsetInLeftHand;
                IsKinematic = true;
                rigidbody.interpolation = RigidbodyInterpolation.None;
                collider.enabled = false;
            }
            else
            {
                SetNotHeldState();
            }
            if (player != null)
            {
                UseBallPrediction = false;
            }
        }


        /// <summary>
        /// Acts only while the ball has a parent, so calling it on a free ball leaves the physics
        /// settings alone. It restores the scale saved in Awake, turns kinematic off, interpolation
        /// on and the collider on. Clearing the parent keeps the ball's world position.
        /// </summary>
        public void SetNotHeldState()
        {
            if (CachedTransform.parent != null)
            {
                CachedTransform.parent = null;
                CachedTransform.localScale = defaultBallScale;
                IsKinematic = false;
                rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                collider.enabled = true;
            }
        }

        /// <summary>
        /// Throws a free ball toward a target. It switches prediction off, computes a gravity-only
        /// launch velocity for the given horizontal speed, orients the ball, then adds spin as an
        /// immediate change in angular velocity about the ball's local axes. A zero speed or a held
        /// ball returns at once, which also keeps the speed out of the division in
        /// CalculateVelocityToTarget.
        /// </summary>
        public void SendToTarget(Vector3 target, float horizontalSpeed, Vector3 angularVelocity, Vector3 rotationOffset, bool isPass)
        {
            if (horizontalSpeed.EqualsFloat(0) || HoldingPlayer != null)
            {
                return;
            }

            UseBallPrediction = false;

            Vector3 velocity = CalculateVelocityToTarget(target, horizontalSpeed);
            Velocity = velocity;
            // A pass points the ball along its velocity and then tips it 90 degrees about x. Other
            // throws look from the last holder's position along the velocity, replace the rotation
            // with the one that turns the current up axis onto the forward axis, then apply
            // rotationOffset; this path needs LastHoldingPlayer to be set.
            if (isPass)
            {
                CachedTransform.LookAt(Position + velocity);
                CachedTransform.Rotate(new Vector3(90,0,0));
            }
            else
            {
                CachedTransform.LookAt(LastHoldingPlayer.Position + velocity);
                // we desire a rotation that will have the point upright, but facing the right way, then rotate it around by the rotation offset
                CachedTransform.rotation = Quaternion.FromToRotation(CachedTransform.up, CachedTransform.forward);
                
                CachedTransform.Rotate(rotationOffset);
                
            }
            gameObject.rigidbody.AddRelativeTorque(angularVelocity, ForceMode.VelocityChange);
            
        }

        /// <summary>
        /// Clears the pass info and SHOULD clear references in it
        /// </summary>
        public void ClearPassInfo()
        {
            // Lets the old PassInfo drop its own references before the ball lets go of it; with
            // nothing stored, the call does nothing.
            if (passInfo != null)
            {
                passInfo.ClearReferences();
            }
            passInfo = null;
        }

        /// <summary>
        /// Storing the instance that is already held is ignored, so it is not cleared by its own
        /// replacement; otherwise the old one is cleared first.
        /// </summary>
        public void SetPassInfo(PassInfo newPassInfo)
        {
            if (!ReferenceEquals(newPassInfo, passInfo))
            {
                ClearPassInfo();
                passInfo = newPassInfo;
            }
        }

        /// <summary>
        /// Wind-aware kick. It switches to predictor flight, decides from the apex of the
        /// unadjusted velocity whether wind applies, and scales the horizontal velocity. It then
        /// runs the predictor to get the landing point, catch point and time, and stores them as
        /// new pass info before launching the ball. applyWindDrag must be set before Predict,
        /// because the Wind value passed in reads it.
        /// </summary>
        public void PerformKick(Vector3 velocity, Vector3 direction, Vector3 angularVelocity, KickType kickType)
        {
            UseBallPrediction = true;
            Vector3 directionNorm = direction.normalized;
            setupKicking = false; // clear variables used for box kick preparation
            // Example: with a threshold of 10, a velocity whose gravity-only apex is 12 turns wind
            // on, while a low kick with an apex of 5 flies without it.
            float height = BallTunables.GetInstance().WindHeightThreshold;
            Vector2 trajectory = GetTrajectory(velocity);
            applyWindDrag = trajectory.y > height;
            Vector3 adjustedVelocity = GetAdjustedVelocity(velocity, directionNorm);
            float timeToPredictCatch = 0;
            Vector3 predictedCatchPosition = Vector3.zero;
            // The start point is Position.Flattened(). The catch point at HighCatchHeight and its
            // time come back through the ref arguments, and the returned landing point and the
            // predictor's S value are kept for GetNextBounce and GetTimeToBounce.
            kickTargetPrediction = ballPredictor.Predict(Position.Flattened(),
                adjustedVelocity, angularVelocity, predictFrequency, Wind.xz(), HighCatchHeight, ref predictedCatchPosition, ref timeToPredictCatch, true);
            kickTimeToTarget = ballPredictor.S;


            // Passer takes KickedBy as it stands, so the kicker must be assigned before this call
            // for the pass info to name it; the origin is the referee's recorded kick position.
            PassInfo newPassInfo = new PassInfo
            {
                IntendedCatchTime = timeToPredictCatch,
                IntendedCatchPos = predictedCatchPosition,
                Passer = KickedBy,
                PassedFromPos = RugbyGame.GetInstance().Referee.BallKickedPosition
            };
            
            LastPassDirection = PassCatchLogic.PassDirection.None;
            TimeSinceVelocity = 0.0f;
            SetPassInfo(newPassInfo);

            Velocity = adjustedVelocity;
            AngularVelocity = angularVelocity;
            IsKinematic = false;
            TimeSinceKicked = 0.0f;

            // Punts spin about the ball's local axes; all other kick types spin about world axes.
            if (kickType == KickType.Punt)
            {
                gameObject.rigidbody.AddRelativeTorque(angularVelocity, ForceMode.VelocityChange);
            }
            else
            {
                gameObject.rigidbody.AddTorque(angularVelocity, ForceMode.VelocityChange);
            }
        }

        /// <summary>
        /// Gravity-only kick. It switches prediction off and scales the horizontal components by
        /// direction, with no normalising and no wind multiplier, and applies spin as PerformKick
        /// does. The apex and the catch point at 1.6 are then computed from the new velocity with
        /// closed-form arcs and stored as pass info.
        /// </summary>
        public void PerformKickNoWind(Vector3 velocity, Vector3 direction, Vector3 angularVelocity, KickType kickType)
        {
            UseBallPrediction = false;
            TimeSinceVelocity = 0.0f;
            Velocity = new Vector3(velocity.x * direction.x, velocity.y, velocity.z * direction.z);
            AngularVelocity = angularVelocity;
            IsKinematic = false;
            TimeSinceKicked = 0.0f;

            if (kickType == KickType.Punt)
            {
                gameObject.rigidbody.AddRelativeTorque(angularVelocity, ForceMode.VelocityChange);
            }
            else
            {
                gameObject.rigidbody.AddTorque(angularVelocity, ForceMode.VelocityChange);
            }
			// Must follow the velocity assignment, since both GetTrajectory and GetNextHeight read
			// Velocity. A catch height that is never reached leaves time -1 and the current
			// position in the pass info.
			ApexOfLastKickNoWind = GetTrajectory().y;

            float timeToCatch = 0;
            Vector3 nextCatchPos = Vector3.zero;
            GetNextHeight(HighCatchHeight, out nextCatchPos, out timeToCatch);
            PassInfo newPassInfo = new PassInfo
            {
                IntendedCatchTime = timeToCatch,
                IntendedCatchPos = nextCatchPos,
                Passer = KickedBy,
                PassedFromPos = RugbyGame.GetInstance().Referee.BallKickedPosition
            };
            SetPassInfo(newPassInfo);
        }

        public float GetPredictedApex()
        {
            // The source of the apex is chosen by the game setting for wind open play, not by the
            // kind of kick last made.
            if (GameManager.GetInstance().UseWindOpenPlay())
            {
                return ballPredictor.PredictedApex.y;
            }
            else
            {
                return ApexOfLastKickNoWind;
            }
            

        }

        public Vector2 GetTrajectory()
        {
            return GetTrajectory(Velocity);
        }

        /// <summary>
        /// Flat-ground projectile formulas: range = v² sin 2θ / |g| and apex = range × tanθ / 4,
        /// where θ is the climb angle above horizontal. Example: velocity (0, 10, 10) gives θ = 45°
        /// and v² = 200, so the range is about 20.4 and the apex about 5.1. Air drag, wind and
        /// starting height are ignored; x holds the range and y the apex.
        /// </summary>
        public Vector2 GetTrajectory(Vector3 velocity)
        {
            float gravity = Physics.gravity.y;
            float totalXZMagnitude = Extensions.MagXZ(velocity);
            float tanTheta = velocity.y / totalXZMagnitude;
            float theta = Mathf.Atan(tanTheta); // the angle the ball is moving upward if we were using units of Vector3.forward
            // knowing the arc of a sine wave, we know the position we're looking for is at theta for this wave and its value tells us the y position
            float distance = Mathf.Abs(velocity.sqrMagnitude / gravity * Mathf.Sin(2 * theta));
            float apex = distance * tanTheta / 4.0f;
            return new Vector2(distance, apex);
        }

        /// <summary>
        /// returns the time to bounce or till next height is reached, whichever is further into the future
        /// </summary>
        /// <returns></returns>
        public float GetTimeToBounce()
        {
            float timeToBounce;
            // In predicted flight the stored predictor time is returned. Otherwise y0 + v0y t + g
            // t²/2 = 0 is solved and the later root is taken. Example: y0 = 0 and v0y = 10 give
            // roots of 0 and about 2.04 seconds, so 2.04 is returned.
            if (UseBallPrediction)
            {
                timeToBounce = kickTimeToTarget;
            }
            else
            {
                float y0 = Position.y;
                float v0y = Velocity.y;
                float a = Physics.gravity.y / 2.0f;

                float timeToHeight1 = (-v0y + Mathf.Sqrt(v0y * v0y - 4.0f * y0 * a)) / (2.0f * a);
                float timeToHeight2 = (-v0y - Mathf.Sqrt(v0y * v0y - 4.0f * y0 * a)) / (2.0f * a);
                // one of these might be an imaginary number or an older time...
                // this correctly calculates the bounce time assuming no air resistance or bounce!
                timeToBounce = timeToHeight2 > timeToHeight1 ? timeToHeight2 : timeToHeight1;
            }

            return timeToBounce;
        }

        /// <summary>
        /// Flight time is the horizontal distance divided by the horizontal speed. The vertical
        /// speed is the one that brings start height + vy t + g t²/2 to the target height at that
        /// time. Example: 10 units away at speed 10 gives t = 1, and with equal heights and g =
        /// -9.81, vy = 4.905. The target must lie some horizontal distance away and the speed must
        /// be non-zero, or t is zero in the division.
        /// </summary>
        public static Vector3 CalculateVelocityToTarget(Vector3 target, float horizontalSpeed, Vector3 startPosition)
        {
            Vector3 deltaPos = target - startPosition;

            float gravity = Physics.gravity.y / 2.0f;
            Vector3 velocity = deltaPos;

            velocity.y = 0.0f;
            float timeToTarget = velocity.magnitude / horizontalSpeed;
            velocity.Normalize();
            Vector3 horizontalVelocity = velocity * horizontalSpeed;
            float verticalSpeed = (target.y - startPosition.y - (gravity * timeToTarget * timeToTarget)) / timeToTarget;
            horizontalVelocity.y = verticalSpeed;
            return horizontalVelocity;
        }

        /// <summary>
        /// Starts the arc from the ball's current position.
        /// </summary>
        public Vector3 CalculateVelocityToTarget(Vector3 target, float horizontalSpeed)
        {
            return CalculateVelocityToTarget(target, horizontalSpeed, Position);
        }

        /// <summary>
        /// This function will return the position on the ground of the ball when it hits next 
        /// If ball is on the ground, will return the current position
        /// NOTE: we don't have to worry about the half second behavior, because we'll be in the air when passes are called
        /// </summary>
        /// <returns></returns>
        public Vector3 GetNextBounce()
        {
            // Solves y0 - v0y t + g t²/2 = 0, with v0y the negated vertical speed, takes the later
            // root, moves the ball along its whole current velocity for that time, and sets y to
            // zero. Example: y0 = 2 and no vertical speed give roots of about ±0.64, so the bounce
            // lies 0.64 seconds of horizontal travel ahead. In predicted flight the predictor's
            // landing point is returned instead.
            Vector3 currentPos = Position;
            if (currentPos.y < OnGroundHeight && Velocity.y < 0.0f)
            {
                return Position; // we're on the ground before we've left it, report back right away
            }
            if (UseBallPrediction)
            {
                return kickTargetPrediction;
            }
            Vector3 velocity = Velocity;
            float y0 = currentPos.y;
            float v0y = -velocity.y; // I'm swapping sign so we don't have to constantly negate numbers
            float a = Physics.gravity.y;
            float determinant = Mathf.Sqrt(v0y * v0y - 2.0f * y0 * a);
            float time1 = (v0y + determinant) / a;
            float time2 = (v0y - determinant) / a;
            // the longer of these two times will be when we pass through zero into negative height, which means it has bounced on the ground
            float timeToUse = time2 > time1 ? time2 : time1;
            Vector3 velocityOverTime = velocity * timeToUse;
            Vector3 bouncePos = currentPos + velocityOverTime;
            bouncePos.y = 0.0f;
            return bouncePos;
        }

        /// <summary>
        /// Uses the same root choice as GetNextBounce, but against the given height. It returns
        /// false, with time -1 and the current position, when the later root is not positive or not
        /// finite. That covers a ball that never reaches the height, where the square root of a
        /// negative gives NaN, and one already below it and falling. Example: a ball at 5 with no
        /// vertical speed and a height of 1.6 gives y0 = 3.4 and a time of about 0.83 seconds.
        /// </summary>
        public bool GetNextHeight(float height, out Vector3 nextCatchPos, out float timeToCatch)
        {
            // try to provide a line marker for receiving a pass based on what the time will be of the catch
            Vector3 currentPos = Position;
            Vector3 velocity = Velocity;
            float y0 = currentPos.y - height;
            float v0y = -velocity.y; // I'm swapping sign so we don't have to constantly negate numbers
            float a = Physics.gravity.y;
            float determinant = Mathf.Sqrt(v0y * v0y - 2.0f * y0 * a);
            float time1 = (v0y + determinant) / a;
            float time2 = (v0y - determinant) / a;
            // this MIGHT report to how long to get to the height if we're on the way up
            // the longer of these two times will be when we pass through the height delta into the height, which means it has bounced on the ground or been caught
            float timeToUse = time2 > time1 ? time2 : time1;

            float timeMarker = timeToUse;
            if (timeMarker <= 0.0f || float.IsNaN(timeMarker) || float.IsInfinity(timeMarker)) // if we'll never get to this height
            {
                timeToCatch = -1.0f;
                nextCatchPos = currentPos;
                return false;
            }
            else
            {
                Vector3 velocityOverTime = velocity * timeToUse;
                Vector3 catchPos = currentPos + velocityOverTime;
                catchPos.y = height;
                timeToCatch = timeToUse;
                nextCatchPos = catchPos;
                return true;
            }
        }

        public bool IsInBounds()
        {
            // Tests fixed half-extents of 31.82 across and 64.15 along; a ball exactly on either
            // edge counts as in.
            return Mathf.Abs(Position.x) <= 31.82f && 
                Mathf.Abs(Position.z) <= 64.15f;
        }

        public bool IsInEndZone()
        {
            // In bounds and at or beyond the goal line at either end.
            return IsInBounds() && Mathf.Abs(Position.z) >= FieldConstants.GoalLineZ;
        }

        //This will check to see if the kicked ball can get a mark
        public void UpdateKickedBallMarkEligibility()
        {
            // Multiplying z by the team's TargetDirection measures both points toward that team's
            // target, so one test works at either end. A kicker being set requires LastHoldingTeam
            // to be set too. The method only ever sets the flag, and bounces and pick-ups clear
            // it. Example: with TargetDirection -1, a kick from z = -20 (20 < 28) landing at z =
            // -35 (35 > 28) with x = 10 makes the ball eligible.
            if(!IsHeld && KickedBy != null)
            {
                if(GetNextBounce().z * LastHoldingTeam.TargetDirection > 28.0f) // bounce point past 22
                {
                    if (LastHeldPosition.z * LastHoldingTeam.TargetDirection < 28.0f) //kicked between 22 and field origin
                    {
                        if(Mathf.Abs(GetNextBounce().x) < 31.82f) //Bounce not outside the line
                        {
                            IsMarkEligible = true;
                        }
                    }
                }
            }
        }

        public Vector3 GetPositionAtTime(float time) 
        {
            // For a free ball, it moves along the current horizontal velocity and applies the
            // gravity-only height formula. Drag, the ground and bounces are ignored, so a large
            // time can give a negative height. A held ball uses the holder's movement prediction
            // instead.
            if (!IsHeld)
            {
                Vector3 horizonalMovement = Velocity;
                horizonalMovement.y = 0;
                Vector3 positionNoGravity = horizonalMovement * time + Position;
                positionNoGravity.y = 0;

                float y0 = Position.y;
                float v0y = Velocity.y;
                float a = Physics.gravity.y;
                float calculatedYPosition = y0 + v0y * time + a / 2.0f * time * time;
                positionNoGravity.y = calculatedYPosition;
                return positionNoGravity;
            }
            else
            {
                return HoldingPlayer.MovementLogic.GetPositionAtTime(time);
            }
        }

        /// <summary>
        /// Scales x and z by the direction components and the tunable wind multiplier and leaves y
        /// as given. Example: velocity (20, 15, 20), direction (0.6, 0, 0.8) and a multiplier of 1
        /// give (12, 15, 16).
        /// </summary>
        public Vector3 GetAdjustedVelocity(Vector3 velocity, Vector3 direction)
        {
            float multiplier = BallTunables.GetInstance().WindVelocityMultiplier;
            return new Vector3(velocity.x * direction.x * multiplier, velocity.y, velocity.z * direction.z * multiplier);
        }

        public void OnPauseChange(GameEvents.GamePauseChange eventData)
        {
            // On pause the kinematic flag and both velocities are saved and the body is frozen. On
            // resume the flag is restored and the saved velocities are added back as immediate
            // velocity changes. Pause and resume must alternate, since a second pause in a row
            // overwrites the saved values.
            if (eventData.Paused)
            {
                // pause kinematic stuff here...get velocities and save them
                savedWasKinematic = IsKinematic;
                savedVelocity = rigidbody.velocity;
                savedAngularVelocity = rigidbody.angularVelocity;
                IsKinematic = true;
            }
            else
            {
                // unpause kinectmatic stuff here ... set velocities to prepaused state
                IsKinematic = savedWasKinematic;
                rigidbody.AddForce(savedVelocity, ForceMode.VelocityChange);
                rigidbody.AddTorque(savedAngularVelocity, ForceMode.VelocityChange);
            }
        }

        /// <summary>
        /// Shows the landing marker from the current position to the next bounce, so it only
        /// reflects a kick once its velocity or prediction has been set.
        /// </summary>
        public void InitializeBallLandingIndicator()
        {
            BallLandingIndicator.SetKickPosition(Position, GetNextBounce());
        }

        /// <summary>
        /// Freezes the ball 0.16 above the given spot with the default rotation. If a tee exists,
        /// it is shown, placed at the spot, parented to the ball so it follows placement moves, and
        /// nudged 0.01 down. DetachTee or HideTee unparent it again.
        /// </summary>
        public void SetupForConversion(Vector3 position)
        {
            Velocity = Vector3.zero;
            IsKinematic = true;
            Position = new Vector3(position.x, position.y + 0.16f, position.z);
            CachedTransform.rotation = Quaternion.identity;
            if (tee != null)
            {
                tee.renderer.enabled = true;
                tee.transform.position = position;
                tee.transform.parent = transform;
                tee.transform.Translate(0,-0.01f,0);
            }   
        }

        /// <summary>
        /// Moves the ball along world z by the tunable placement speed times the input and frame
        /// time. It then limits z, measured toward the target, to between -10 and 35. Example: with
        /// targetDirection -1, z = -40 gives 40, which is above 35, so z becomes -35.
        /// </summary>
        public void PositionForConversionKick(float direction, int targetDirection)
        {
            float forwardMovement = 0.0f;
            if (direction != 0)
            {
                forwardMovement = BallTunables.GetInstance().BallPlacementSpeed * direction * Time.deltaTime;
            }

            CachedTransform.Translate(0.0f, 0.0f, forwardMovement, Space.World);

            // restrict movement between 10yds in and 20yds out
            if (Position.z * targetDirection > 35.0f)
            {
                Position = new Vector3(Position.x, Position.y, 35.0f * targetDirection);
            }
            else if (Position.z * targetDirection < -10.0f)
            {
                Position = new Vector3(Position.x, Position.y, -10.0f * targetDirection);
            }
        }

        /// <summary>
        /// Works like PositionForConversionKick in two dimensions: the input is normalised first,
        /// its x is negated for world x, and x is also limited to ±31.82. A zero input normalises
        /// to zero and leaves the ball where it is.
        /// </summary>
        public void PositionForPlaceKickDrill(Vector2 direction, int targetDirection)
        {
            float rightMovement = 0.0f, forwardMovement = 0.0f;
            direction.Normalize();
            if (direction.x != 0)
            {
                rightMovement  = BallTunables.GetInstance().BallPlacementSpeed * Time.deltaTime * -direction.x;
            }
            if (direction.y != 0)
            {
                forwardMovement = BallTunables.GetInstance().BallPlacementSpeed * Time.deltaTime * direction.y;
            }
            

            CachedTransform.Translate(rightMovement, 0.0f, forwardMovement, Space.World);

            // restrict movement between 40yds wide and 20yds out
            if (Position.x > 31.82f)
            {
                Position = new Vector3(31.82f, Position.y, Position.z);
            }
            if (Position.x < -31.82f)
            {
                Position = new Vector3(-31.82f, Position.y, Position.z);
            }
            if (Position.z * targetDirection > 35.0f)
            {
                Position = new Vector3(Position.x, Position.y, 35.0f * targetDirection);
            }
            else if (Position.z * targetDirection < -10.0f)
            {
                Position = new Vector3(Position.x, Position.y, -10.0f * targetDirection);
            }
        }

        public void DetachTee()
        {
            // Leaves the tee standing where it is, still visible, while the ball moves away.
            if (tee != null)
            {
                tee.transform.parent = null;
            }
        }

        public void HideTee()
        {
            // Unparents the tee and hides it.
            if (tee != null)
            {
                tee.transform.parent = null;
                tee.renderer.enabled = false;
            }
        }

        /// <summary>
        /// The replay system's recording hooks do nothing for the ball; its frames come from
        /// GetFrameData.
        /// </summary>
        public void StartRecording(int maxNumFrames, bool clear)
        {
        }

        public void StopRecording()
        {
        }

        /// <summary>
        /// Freezes the ball, remembers its holder and hand, and unparents it so replay frames can
        /// place it in world space. Position and velocities are saved for StopPlayBack.
        /// </summary>
        public void StartPlayBack()
        {
            wasKinematic = IsKinematic;
            IsKinematic = true;
            if (IsHeld)
            {
                ReplayHoldingPlayer = HoldingPlayer;
                savedTransform = CachedTransform.parent;
            }
            else
            {
                ReplayHoldingPlayer = null;
                savedTransform = null;
            }
            CachedTransform.parent = null;
            savedPosition = Position;
            savedVelocity = Velocity;
            savedAngularVelocity = AngularVelocity;
        }

        /// <summary>
        /// Restores the kinematic flag. Position and velocities come back only if the ball was not
        /// kinematic before playback; a ball that was kinematic keeps the pose of the last replay
        /// frame unless it is reattached. The ball goes back into the saved hand only if the same
        /// player still holds it.
        /// </summary>
        public void StopPlayBack()
        {
            IsKinematic = wasKinematic;
            if (!wasKinematic)
            {
                Position = savedPosition;
                Velocity = savedVelocity;
                AngularVelocity = savedAngularVelocity;
            }
            if (IsHeld && Player.AreSame(HoldingPlayer, ReplayHoldingPlayer))
            {
				CachedTransform.parent = savedTransform;
            }
            ReplayHoldingPlayer = null;
            savedTransform = null;
        }

        /// <summary>
        /// Each frame stores only position, rotation and step time; velocities are not part of the
        /// replay.
        /// </summary>
        public RecordableFrame GetFrameData(float deltaTime)
        {
            return new RecordableFrame
            {
                Position = Position,
                Rotation = CachedTransform.rotation,
                DeltaTime = deltaTime
            };
        }

        public void ApplyReplayFrame(RecordableFrame replayFrame)
        {
            Position = replayFrame.Position;
            CachedTransform.rotation = replayFrame.Rotation;
        }

        /// <summary>
        /// Blends position linearly and rotation spherically: t = 0 gives frame1, t = 1 gives
        /// frame2, and t = 0.5 gives the halfway pose.
        /// </summary>
        public void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2)
        {
            Position = Vector3.Lerp(frame1.Position, frame2.Position, t);
            CachedTransform.rotation = Quaternion.Slerp(frame1.Rotation, frame2.Rotation, t);
        }

        /// <summary>
        /// Per-frame playback hook that does nothing for the ball.
        /// </summary>
        public void PlaybackUpdate(RecordableFrame replayFrame)
        {
        }
    }
}
