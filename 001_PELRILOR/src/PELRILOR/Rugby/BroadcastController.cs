/*
 * Drives the match broadcast camera as a state machine. The State setter installs the matching
 * per-frame handler from updateHandler, and LateUpdate calls it while the camera is enabled and no
 * replay is showing. Game events for referee state changes, camera transitions, pauses, kicks,
 * bounces and settings set the state and call the Init methods that place the camera. Coroutines
 * run timed moves, such as easing into gameplay and the end-on 180-degree swap, during states that
 * have no handler. Gameplay views follow the ball side-on or end-on, presentation states play
 * scripted pans, and each view pushes its own depth-of-field setup to an EyeFocusController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.CameraParams;

namespace PELRILOR.Rugby
{
	public partial class BroadcastController : MonoBehaviour, IRecordable
	{
		/// <summary>
		/// Selects which placement the gameplay, stoppage and goal-kick handlers use; Start and
		/// OnSettingsChanged map the END_ON setting to EndOn and every other setting to Standard.
		/// </summary>
		public enum CameraMode
		{
			Standard,
			EndOn,
		}
		/// <summary>
		/// Each value indexes updateHandler, and NUM_STATES only sizes that array. Start gives no
		/// handler to Transition, SwapDirection, Paused or Frozen, so in those states LateUpdate
		/// does nothing and the camera moves only through coroutines or not at all.
		/// </summary>
		public enum CameraState
		{
			Gameplay,
			StoppageKick,
			Lineout,
			GoalKick,
			GoalKickFollowBall,
			Transition,
			SwapDirection,
			Paused,
			Frozen,
			Conversion,
			PreGame,
			EndOfHalf,
			GameOver,
			NUM_STATES
		}

		/// <summary>
		/// Tuning blocks, one per view. Awake creates defaults only for the first three when the
		/// scene leaves them null, so the others must be assigned for the states that read them.
		/// </summary>
		[UnityEngine.SerializeField] private GamePlay gamePlayParams;
		[UnityEngine.SerializeField] private GamePlayEndOn gamePlayEndOnParams;
		[UnityEngine.SerializeField] private StoppageKick kickoffParams;
		[UnityEngine.SerializeField] private StoppageKick dropOutParams;
		[UnityEngine.SerializeField] private StoppageKick penaltyPuntParams;
		[UnityEngine.SerializeField] private GoalKick goalKickParams;
		[UnityEngine.SerializeField] private ConversionSetup conversionSetupParams;
		[UnityEngine.SerializeField] private ConversionSetupSideOn conversionSetupSideOnParams;
		[UnityEngine.SerializeField] private PreGame preGameParams;
		[UnityEngine.SerializeField] private EndOfHalf endOfHalfParams;
		[UnityEngine.SerializeField] private GameOver gameOverParams;

		/// <summary>
		/// Setups chosen by ConfigureDepthOfField for each view; presentation states take theirs
		/// from the current pan instead.
		/// </summary>
		[UnityEngine.SerializeField] private DepthOfFieldSetup dofGamePlayParams;
		[UnityEngine.SerializeField] private DepthOfFieldSetup dofGamePlayEndOnParams;
		[UnityEngine.SerializeField] private DepthOfFieldSetup dofGoalKickParams;
		[UnityEngine.SerializeField] private DepthOfFieldSetup dofConversionSetupSideOnParams;

		/// <summary>
		/// When true, ConfigureDepthOfField pushes settings again even if the same setup is already
		/// active. Presentation transitions turn it on and stoppage-kick transitions turn it off.
		/// </summary>
		[UnityEngine.SerializeField] private bool updateDofContinuously;

		private enum DepthOfFieldActive
		{
			None,
			Gameplay,
			GameplayEndOn,
			GoalKick,
			ConversionSetup,
			Presentation,
			Other
		}
		
		/// <summary>
		/// Updated only after a setup is actually pushed, so a call that was rejected because of
		/// platform support, a missing game or an unready controller is tried again on the next
		/// call.
		/// </summary>
		private DepthOfFieldActive currentDofSetup;

		/// <summary>
		/// Sign applied to z coordinates for the attacking direction. It starts at 1 and is copied
		/// from a team's TargetDirection when a camera is set up or flipped. During the swap
		/// coroutine it keeps the old value until the arc has finished.
		/// </summary>
		private float targetDirection = 1;

		private Vector3 cameraPosition;
		private Vector3 lookAt;
		/// <summary>
		/// Endpoints for the low-detail goal-kick view: InitConversionSetupSideOnCamera computes
		/// them once, and OnUpdateGoalKickSideOn interpolates between them on every frame.
		/// </summary>
		private Vector3 minCameraPosition;
		private Vector3 maxCameraPosition;
		private Vector3 minTargetLookAt;
		private Vector3 maxTargetLookAt;

		private Ball ball;
		/// <summary>
		/// Set to the ball position by InitStoppageKickCamera and replaced by the event's ball
		/// target while kicking power is charged during a stoppage kick.
		/// </summary>
		private Vector3 kickingTargetPosition;
		/// <summary>
		/// Ball position captured at stoppage setup. It is passed by ref to
		/// CalculateLookAtTargetEndOn on every end-on kickoff frame, so any change made there
		/// persists in this field.
		/// </summary>
		private Vector3 kickOffLookAt;
		/// <summary>
		/// Cleared by InitStoppageKickCamera and set by OnBallKicked; TransitionFromStoppageKick
		/// waits on it before it starts easing into gameplay.
		/// </summary>
		private bool isBallBeingKicked;

		/// <summary>
		/// Distance from the ball to the goal aim point, measured only by InitGoalKickCamera. It
		/// scales the zoom field of view and is the denominator of the follow-ball easing.
		/// </summary>
		private float goalKickDistanceToGoal;
		private float goalKickTargetFieldOfView;
		/// <summary>
		/// Cleared when a goal kick is set up and set by any BallBounce event. It holds the follow
		/// camera's height and ends the penalty wait.
		/// </summary>
		private bool hasBallBounced;
		/// <summary>
		/// While false, the pre-game handler holds the first pan's start pose; only the
		/// TransitionToPreGame event sets it to true.
		/// </summary>
		private bool startPreGame;

		/// <summary>
		/// When false, the next gameplay update snaps straight to its target and then turns
		/// smoothing on. Mode changes, a disabled camera and several transitions clear it.
		/// </summary>
		private bool enableSmoothing;

		private Team team;

		[UnityEngine.HideInInspector]
		private enum LockType
		{
			Unlocked = 0,
			Left,
			Right,
			Both
		}

		private LockType lockType;

		/// <summary>
		/// Writes through to the transform. LookAt computes the rotation from this value, so
		/// position must be set before the look target, as Translate does, or the rotation is aimed
		/// from the old spot.
		/// </summary>
		private Vector3 CameraPosition
		{
			get
			{
				return cameraPosition;
			}
			set
			{
				Transform t = this.transform;
				t.position = cameraPosition = value;
			}
		}

		/// <summary>
		/// Setting it recomputes the rotation from the stored camera position with world up.
		/// TranslateWithRotation sets the rotation directly and leaves this value unchanged.
		/// </summary>
		private Vector3 LookAt
		{
			get
			{
				return lookAt;
			}
			set
			{
				lookAt = value;
				Vector3 look = lookAt - CameraPosition;
				this.transform.rotation = Quaternion.LookRotation(look, Vector3.up);
			}
		}

		/// <summary>
		/// One-shot request: the next OnUpdateGamePlay aims at the world origin and then clears the
		/// flag.
		/// </summary>
		public bool SetDefaultLookAt
		{
			get; set;
		}

		/// <summary>
		/// This can be set to pause some state updates
		/// </summary>
		private CameraState cameraState;
		/// <summary>
		/// State saved by OnPauseChange when a pause begins and restored when the pause ends.
		/// </summary>
		private CameraState resumeState;
		/// <summary>
		/// Assigning the current value does nothing: there is no handler swap and no
		/// CameraStateChange event. A new value installs that state's handler, which is null for
		/// handlerless states, before the event fires.
		/// </summary>
		public CameraState State
		{
			get
			{
				return cameraState;
			}
			private set
			{
				if (cameraState != value)
				{
					cameraState = value;
					onStateUpdate = updateHandler[(int)cameraState];
					GameEventManager.Instance.FireEvent(new CameraStateChange(cameraState));
				}
			}
		}

		/// <summary>
		/// Goal aim point read by the end-on goal-kick view; the presentation pans also store their
		/// current Euler rotation here.
		/// </summary>
		public Vector3 AimingTarget
		{
			get; set;
		}

		/// <summary>
		/// Only a real change clears enableSmoothing, so the first update in the new mode snaps
		/// instead of lerping across the field.
		/// </summary>
		public CameraMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				if (mode != value)
				{
					this.enableSmoothing = false;
					mode = value;
				}
			}
		}
		
		[UnityEngine.SerializeField]
		private CameraMode mode = CameraMode.Standard;
		

		private delegate void OnStateUpdate();
		/// <summary>
		/// Set by each presentation transition; the presentation handler that sees it starts at pan
		/// 0 and clears it.
		/// </summary>
		private bool firstPan = true;
		/// <summary>
		/// While true, pan overlays update and pre-game pan events fire. End-of-half and game-over
		/// clear it when they call PresentationFinished, and PresentationSkipped also clears it.
		/// </summary>
		private bool showMenu = true;

		/// <summary>
		/// Indexed by CameraState and filled in Start; entries that are not filled stay null.
		/// </summary>
		private OnStateUpdate[] updateHandler = new OnStateUpdate[(int)CameraState.NUM_STATES];
		private OnStateUpdate onStateUpdate;

		/// <summary>
		/// Position before the last Translate, TranslateWithRotation or SmoothTranslate; Start
		/// seeds only its z.
		/// </summary>
		private Vector3 oldCameraPosition;

		public bool IsSwitchingEnds
		{
			get { return State == CameraState.SwapDirection; }
		}

		private bool isInReplay = false;

		/// <summary>
		/// Fetched from the RugbyGame instance on each access rather than cached.
		/// </summary>
		private Referee referee
		{
			get { return RugbyGame.GetInstance().Referee; }
		}

		/// <summary>
		/// The Conditional attribute removes calls to this method at compile time unless DEBUGBUILD
		/// is defined; the body is empty either way.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void Log(string message)
		{

		}

		/// <summary>
		/// Runs before Start, so the parameter blocks that Start reads exist even when they were
		/// not serialized.
		/// </summary>
		private void Awake()
		{
			if (gamePlayParams == null) gamePlayParams = new GamePlay();
			if (gamePlayEndOnParams == null) gamePlayEndOnParams = new GamePlayEndOn();
			if (kickoffParams == null) kickoffParams = new StoppageKick();
		}

		/// <summary>
		/// Order matters here. Handlers are filled before onStateUpdate is read, then the mode is
		/// applied and one gameplay update places the camera, and only then is the state set.
		/// cameraState starts at Gameplay, so in practice mode the State assignment is no change
		/// and fires no event.
		/// </summary>
		private void Start()
		{
			if (referee != null)
			{
				ball = referee.Ball;
				team = referee.PossessionTeam;
			}
			// Make sure there's an elevation set, default takes current actual camera elevation
			if (Extensions.EqualsFloat(gamePlayParams.elevation, 0) == true)
			{
				gamePlayParams.elevation = base.camera.transform.position.y;
			}
			else
			{
				var position = base.camera.transform.position;
				position.y = gamePlayParams.elevation;
			}

			// A minimum elevation of zero or less falls back to the elevation settled above.
			if (gamePlayParams.minElevation <= 0) gamePlayParams.minElevation = gamePlayParams.elevation;

			oldCameraPosition.z = this.transform.position.z;
			// Seeds the cached position from the transform so that LookAt and the lerps start from
			// where the camera really is.
			this.cameraPosition = this.transform.position;

			updateHandler[(int)CameraState.Lineout] = OnUpdateGamePlay;
			updateHandler[(int)CameraState.Gameplay] = OnUpdateGamePlay;
			updateHandler[(int)CameraState.StoppageKick] = OnUpdateStoppageKick;
			updateHandler[(int)CameraState.GoalKick] = OnUpdateGoalKick;
			updateHandler[(int)CameraState.GoalKickFollowBall] = OnUpdateGoalKickFollowBall;
			updateHandler[(int)CameraState.Conversion] = OnUpdateConversionSetup;
			updateHandler[(int)CameraState.PreGame] = OnUpdatePreGame;
			updateHandler[(int)CameraState.EndOfHalf] = OnUpdateEndOfHalf;
			updateHandler[(int)CameraState.GameOver] = OnUpdateGameOver;

			onStateUpdate = updateHandler[(int)cameraState];

			// SIDE_ON is used when no GameManager exists.
			GameSettings.CameraSettings settings = GameSettings.CameraSettings.SIDE_ON;
			if(GameManager.GetInstance() != null)
			{
				settings = GameManager.GetInstance().GetGameOptions().CurrentCameraSettings;
            }

			switch(settings)
			{
				case GameSettings.CameraSettings.END_ON:
					this.Mode = CameraMode.EndOn;
					// Calls the gameplay handler directly so the camera is placed before the first
					// LateUpdate; the handler returns early if no ball was found.
					this.OnUpdateGameplayEndOn();
					break;
				default:
					this.Mode = CameraMode.Standard;
					this.OnUpdateGameplaySideOn();
					break;
			}

			SetDefaultLookAt = false;

			startPreGame = false;
			//In practice mode. Start without pregame. Switch into pregame once there is an actual button press
			if (RugbyGame.IsPracticeMode())
			{
				this.State = CameraState.Gameplay;
			}
			else
			{
				this.State = CameraState.PreGame;
			}

			if (ReplayManager.Exists())
			{
				ReplayManager.Instance.RegisterObjectForReplay(this);
			}

			// Every listener added here is removed in OnDestroy.
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.GameStateChange>(OnChangeState);
			GameEventManager.Instance.AddEventListener<ChargeKickingPower>(this.OnChargeKickingPower);
			GameEventManager.Instance.AddEventListener<GamePauseChange>(this.OnPauseChange);
			GameEventManager.Instance.AddEventListener<BallKicked>(this.OnBallKicked);
			GameEventManager.Instance.AddEventListener<SettingsChanged>(this.OnSettingsChanged);
			GameEventManager.Instance.AddEventListener<BallBounce>(this.OnBounceBall);
			GameEventManager.Instance.AddEventListener<CameraTransition>(this.OnCameraTransition);

		}

		private void OnDestroy()
		{
			// When the event manager no longer exists, the listeners are not removed here.
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<BallBounce>(this.OnBounceBall);
				GameEventManager.Instance.RemoveEventListener<SettingsChanged>(this.OnSettingsChanged);
				GameEventManager.Instance.RemoveEventListener<BallKicked>(this.OnBallKicked);
				GameEventManager.Instance.RemoveEventListener<GamePauseChange>(this.OnPauseChange);
				GameEventManager.Instance.RemoveEventListener<ChargeKickingPower>(this.OnChargeKickingPower);
				GameEventManager.Instance.RemoveEventListener<GameStateChange>(this.OnChangeState);
				GameEventManager.Instance.RemoveEventListener<CameraTransition>(this.OnCameraTransition);
			}

			gamePlayParams = null;
			gamePlayEndOnParams = null;
			kickoffParams = null;
			goalKickParams = null;
			conversionSetupSideOnParams = null;
			team = null;
			ball = null;
		}

		private void UpdateFieldOfView(float fov)
		{
			// Writes only when the value differs.
			if(base.camera.fieldOfView != fov) base.camera.fieldOfView = fov;
		}

		/// <summary>
		/// Maps the tag to a setup, copies its fields onto the EyeFocusController on this object
		/// and asks it to refresh. For Presentation, the setup comes from the current pan of the
		/// active presentation state, so currentPan must be updated before this call. It returns
		/// without effect when no setup is found or the controller is missing or not ready.
		/// </summary>
		private void ConfigureDepthOfField(DepthOfFieldActive newSetting)
		{
			// Don't push the same settings twice unless told to
			if(newSetting == currentDofSetup && !updateDofContinuously)
				return;
			
			// Early out if 
			// Depth of field isn't supported on this platform.
			// We can't see a rugbygame exist, the scene probably hasn't loaded yet
			if(!GraphicsSettings.IsUsingPostDof() || !RugbyGame.Exists())
				return;

			DepthOfFieldSetup dofSetup = null;
			switch(newSetting)
			{
				case DepthOfFieldActive.ConversionSetup:
					dofSetup = dofConversionSetupSideOnParams;
					break;
				case DepthOfFieldActive.Gameplay:
					dofSetup = dofGamePlayParams;
					break;
				case DepthOfFieldActive.GameplayEndOn:
					dofSetup = dofGamePlayEndOnParams;
					break;
				case DepthOfFieldActive.GoalKick:
					dofSetup = dofGoalKickParams;
					break;
				case DepthOfFieldActive.Presentation:
					switch(this.State)
					{
						case CameraState.PreGame:
							dofSetup = preGameParams.cameraPans[preGameParams.currentPan].depthOfField;
							break;
						case CameraState.EndOfHalf:
							dofSetup = endOfHalfParams.cameraPans[endOfHalfParams.currentPan].depthOfField;
							break;
						case CameraState.GameOver:
							dofSetup = gameOverParams.cameraPans[gameOverParams.currentPan].depthOfField;
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}

			// Null when Presentation is requested outside a presentation state or when the chosen
			// block has no setup.
			if(dofSetup == null)
				return;

			EyeFocusController eyeFocusController = gameObject.GetComponent< EyeFocusController >();
			if(eyeFocusController == null
			|| !eyeFocusController.IsGameReadyForDof())
				return;
			
			// Dirty this setup so it updates
			currentDofSetup = newSetting;

			eyeFocusController.BlurStrength = dofSetup.sampleStrength;
			eyeFocusController.BlurSampleDistance = dofSetup.sampleOffset;
			
			// Packed as near-full, near-end, far-start and far-full in x, y, z and w.
			eyeFocusController.FocusPercentages = new Vector4(dofSetup.focusNearFull, dofSetup.focusNearEnd, dofSetup.focusFarStart, dofSetup.focusFarFull);
			
			eyeFocusController.TrackBall = dofSetup.trackBall;
			eyeFocusController.TrackPlayers = dofSetup.trackPlayers;
			eyeFocusController.TrackGoalPost = dofSetup.trackGoalpost;
			eyeFocusController.ClampTracking = dofSetup.clampTracking;
			
			eyeFocusController.DefaultNearDistance = dofSetup.fixedNearDistance;
			eyeFocusController.DefaultFarDistance = dofSetup.fixedFarDistance;
			
			eyeFocusController.FocusRangeMax = dofSetup.variableMaxRange;
			eyeFocusController.FocusRangeMinNarrow = dofSetup.variableMinRange;
			// The narrow and wide minimum ranges both take the same value.
			eyeFocusController.FocusRangeMinWide = dofSetup.variableMinRange;

			// Called only after every property is set, so the refresh sees the complete setup.
			eyeFocusController.Unbork();
			eyeFocusController.SetupFocusTargets();
		}

		/// <summary>
		/// Handler for both Gameplay and Lineout; it dispatches by Mode.
		/// </summary>
		private void OnUpdateGamePlay()
		{
			if (this.SetDefaultLookAt == true)
			{
				LookAt = Vector3.zero;
				SetDefaultLookAt = false;
			}
			switch (this.Mode)
			{
				case CameraMode.EndOn:
					this.OnUpdateGameplayEndOn();
					break;
				case CameraMode.Standard:
				default:
					this.OnUpdateGameplaySideOn();
					break;
			}
		}

		/// <summary>
		/// Low-detail environments reuse the goal-kick view built by
		/// InitConversionSetupSideOnCamera; otherwise the camera follows the ball placement toward
		/// the goal.
		/// </summary>
		private void OnUpdateConversionSetup()
		{
			if(GraphicsSettings.UseLowDetailEnvironments())
			{
				this.OnUpdateGoalKickSideOn();
			}
			else
			{
				this.OnUpdateConversionPlaceBall();
			}
		}

		private void OnUpdateStoppageKick()
		{
			switch (this.Mode)
			{
				case CameraMode.EndOn:
					this.OnUpdateKickoffCameraEndOn();
					break;
				case CameraMode.Standard:
				default:
					switch (referee.State)
					{
						case Referee.GameState.Kickoff:
							this.OnUpdateStoppageKickCamera(kickoffParams, Vector3.zero);
							break;
						case Referee.GameState.DropOut:
							this.OnUpdateStoppageKickCamera(dropOutParams, Vector3.zero);
							break;
						case Referee.GameState.PenaltyPunt:
							// The ball's z, signed by direction, shifts both camera endpoints.
							// When ball x is zero or more (Mathf.Sign returns 1 for 0), a further
							// 15 is subtracted. Example: ball z 20, direction 1 and x 5 give an
							// offset z of 5.
							Vector3 offset = new Vector3(0, 0, ball.Position.z * this.targetDirection);
							if (Mathf.Sign(ball.Position.x) == 1)
							{
								float zAdjust = 15.0f;
								offset.z = offset.z - zAdjust;
							}
							this.OnUpdateStoppageKickCamera(penaltyPuntParams, offset);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Low-detail environments keep the side-on goal-kick view while the ball flies.
		/// </summary>
		private void OnUpdateGoalKickFollowBall()
		{
			if(GraphicsSettings.UseLowDetailEnvironments())
			{
				this.OnUpdateGoalKickSideOn();
			}
			else
			{
				this.OnUpdateGoalKickFollowBallEndOn();
			}
		}

		private void OnUpdateGoalKickFollowBallEndOn()
		{

			Vector3 kickingTargetPosition = ball.Position;
			Vector3 lookAtTargetPosition = new Vector3(0.0f, goalKickParams.targetElevation, FieldConstants.GoalLineZ * targetDirection);
			Vector3 lookAtTargetDistance = lookAtTargetPosition - kickingTargetPosition;
			// Applies only while the ball is still short of the aim point in the attack direction.
			// t rises from 0 at the kick spot to 1 at the aim point, and s is a cosine ease of t.
			// Example: halfway, t is 0.5 and s is 0.5, so the field of view lies midway between
			// the base value and the zoom target.
			if (lookAtTargetDistance.z * targetDirection > 0)
			{
				float t = 1.0f - (Vector3.Distance(lookAtTargetPosition, ball.Position) / goalKickDistanceToGoal);
				float s = (1.0f - Mathf.Cos(t * Mathf.PI)) / 2.0f;
				base.camera.fieldOfView = Mathf.Lerp(goalKickParams.fieldOfView, goalKickTargetFieldOfView, s);
				if (t < 0.5f)
				{
					// During the first half of the flight the look target doesn't drop below
					// targetElevation.
					kickingTargetPosition.y = Mathf.Max(goalKickParams.targetElevation, kickingTargetPosition.y);
				}
			}
			if (hasBallBounced)
			{
				// After a bounce, the height is held at the current look height so the camera pans
				// without dipping.
				kickingTargetPosition.y = LookAt.y;
			}
			// Closes a fraction of 5 × deltaTime of the remaining gap each frame, about 8 percent
			// at 60 fps.
			LookAt = Vector3.Lerp(LookAt, kickingTargetPosition, 5.0f * Time.deltaTime);
		}

		private void OnUpdateGoalKick()
		{
			if(GraphicsSettings.UseLowDetailEnvironments())
			{
				this.OnUpdateGoalKickSideOn();
			}
			else
			{
				this.OnUpdateGoalKickEndOn();
			}
		}


		/// <summary>
		/// Plays the pre-game pans in order. Before startPreGame is set, it holds the first pan's
		/// start pose. After the last pan it reports to the referee and freezes.
		/// </summary>
		private void OnUpdatePreGame()
		{
			this.UpdateFieldOfView(preGameParams.cameraPans[preGameParams.currentPan].fieldOfView);
			if (!startPreGame)
			{
				this.TranslateWithRotation(preGameParams.cameraPans[0].startPosition, preGameParams.cameraPans[0].startRotation);
				this.ConfigureDepthOfField(DepthOfFieldActive.Presentation);
				return;
			}

			// A new pan starts on the first frame or once panTime passes the current pan's
			// duration.
			if (preGameParams.panTime > preGameParams.cameraPans[preGameParams.currentPan].panDuration || firstPan)
			{
				// Reset the time;
				preGameParams.panTime = 0.0f;

				if (firstPan)
				{
					firstPan = false;
					preGameParams.currentPan = 0;
					preGameParams.cameraPans[preGameParams.currentPan].Reset();
				}
				else
				{
					// Are we out of camera pans?
					preGameParams.currentPan++;
					// Frozen has no handler, so nothing further runs after the referee is told the
					// presentation has finished.
					if (preGameParams.currentPan == preGameParams.cameraPans.Length)
					{
						referee.PresentationFinished();

						// This will stop all state updates on the camera
						this.State = CameraState.Frozen;
						return;
					}
					else
					{
						preGameParams.cameraPans[preGameParams.currentPan].Reset();
					}
				}
				//Reset the rotation and locations
				preGameParams.rotation = preGameParams.cameraPans[preGameParams.currentPan].startRotation;
				preGameParams.position = preGameParams.cameraPans[preGameParams.currentPan].startPosition;
				this.AimingTarget = preGameParams.rotation;
				this.TranslateWithRotation(preGameParams.position, preGameParams.rotation);

				// Called after currentPan changes, so the presentation depth-of-field lookup reads
				// the new pan.
				this.ConfigureDepthOfField(DepthOfFieldActive.Presentation);

				if(this.showMenu)
				{
					GameEventManager.Instance.FireEvent(new PregameCameraChange()
					{
						CurrentPan = preGameParams.currentPan,
						PanDuration = preGameParams.cameraPans[preGameParams.currentPan].panDuration
					});
				}
			}

			//lerp between the start and end rotation based on panTime
			preGameParams.position = Vector3.Lerp(preGameParams.cameraPans[preGameParams.currentPan].startPosition, preGameParams.cameraPans[preGameParams.currentPan].endPosition, preGameParams.panTime / preGameParams.cameraPans[preGameParams.currentPan].panDuration);
			preGameParams.rotation = Vector3.Lerp(preGameParams.cameraPans[preGameParams.currentPan].startRotation, preGameParams.cameraPans[preGameParams.currentPan].endRotation, preGameParams.panTime / preGameParams.cameraPans[preGameParams.currentPan].panDuration);
			preGameParams.panTime += Time.deltaTime;

			if (this.showMenu)
			{
				preGameParams.cameraPans[preGameParams.currentPan].UpdateOverlays();
			}

			this.AimingTarget = preGameParams.rotation;

			this.TranslateWithRotation(preGameParams.position, preGameParams.rotation);
		}
		
		/// <summary>
		/// Follows the same pan cycle as pre-game, but the pans loop back to the first instead of
		/// freezing. The referee is notified once, guarded by showMenu, either when panTime passes
		/// timeTillMenuSpawn or when the pans first wrap.
		/// </summary>
		private void OnUpdateEndOfHalf()
		{
			this.UpdateFieldOfView(endOfHalfParams.cameraPans[endOfHalfParams.currentPan].fieldOfView);
			// panTime resets with each pan, so this fires only when a single pan runs longer than
			// timeTillMenuSpawn.
			if (endOfHalfParams.panTime > endOfHalfParams.timeTillMenuSpawn && this.showMenu)
			{
				this.showMenu = false;
				referee.PresentationFinished();
			}

			if (endOfHalfParams.panTime > endOfHalfParams.cameraPans[endOfHalfParams.currentPan].panDuration || firstPan)
			{
				// Reset the time;
				endOfHalfParams.panTime = 0.0f;

				if (firstPan)
				{
					firstPan = false;
					endOfHalfParams.currentPan = 0;
					endOfHalfParams.cameraPans[endOfHalfParams.currentPan].Reset();
				}
				else
				{
					// Are we out of camera pans?
					endOfHalfParams.currentPan++;
					if (endOfHalfParams.currentPan == endOfHalfParams.cameraPans.Length)
					{
						endOfHalfParams.currentPan = 0;
						if (this.showMenu)
						{
							this.showMenu = false;
							referee.PresentationFinished();
						}
					}
					else
					{
						endOfHalfParams.cameraPans[endOfHalfParams.currentPan].Reset();
					}
				}
				//Reset the rotation and locations
				endOfHalfParams.rotation = endOfHalfParams.cameraPans[endOfHalfParams.currentPan].startRotation;
				endOfHalfParams.position = endOfHalfParams.cameraPans[endOfHalfParams.currentPan].startPosition;
				this.AimingTarget = endOfHalfParams.rotation;
				this.TranslateWithRotation(endOfHalfParams.position, endOfHalfParams.rotation);

				this.ConfigureDepthOfField(DepthOfFieldActive.Presentation);

			}

			//lerp between the start and end rotation based on panTime
			endOfHalfParams.position = Vector3.Lerp(endOfHalfParams.cameraPans[endOfHalfParams.currentPan].startPosition, endOfHalfParams.cameraPans[endOfHalfParams.currentPan].endPosition, endOfHalfParams.panTime / endOfHalfParams.cameraPans[endOfHalfParams.currentPan].panDuration);
			endOfHalfParams.rotation = Vector3.Lerp(endOfHalfParams.cameraPans[endOfHalfParams.currentPan].startRotation, endOfHalfParams.cameraPans[endOfHalfParams.currentPan].endRotation, endOfHalfParams.panTime / endOfHalfParams.cameraPans[endOfHalfParams.currentPan].panDuration);
			endOfHalfParams.panTime += Time.deltaTime;

			if (this.showMenu)
			{
				endOfHalfParams.cameraPans[endOfHalfParams.currentPan].UpdateOverlays();
			}

			this.AimingTarget = endOfHalfParams.rotation;

			this.TranslateWithRotation(endOfHalfParams.position, endOfHalfParams.rotation);
		}

		/// <summary>
		/// Same flow as OnUpdateEndOfHalf, using the game-over parameters.
		/// </summary>
		private void OnUpdateGameOver()
		{
			this.UpdateFieldOfView(gameOverParams.cameraPans[gameOverParams.currentPan].fieldOfView);

			if (gameOverParams.panTime > gameOverParams.timeTillMenuSpawn && this.showMenu)
			{
				this.showMenu = false;
				referee.PresentationFinished();
			}

			if (gameOverParams.panTime > gameOverParams.cameraPans[gameOverParams.currentPan].panDuration || firstPan)
			{
				// Reset the time;
				gameOverParams.panTime = 0.0f;

				if (firstPan)
				{
					firstPan = false;
					gameOverParams.currentPan = 0;
					gameOverParams.cameraPans[gameOverParams.currentPan].Reset();
				}
				else
				{
					// Are we out of camera pans?
					gameOverParams.currentPan++;
					if (gameOverParams.currentPan == gameOverParams.cameraPans.Length)
					{
						gameOverParams.currentPan = 0;
						if (this.showMenu)
						{
							this.showMenu = false;
							referee.PresentationFinished();
						}
					}
					else
					{
						gameOverParams.cameraPans[gameOverParams.currentPan].Reset();
					}
				}
				//Reset the rotation and locations
				gameOverParams.rotation = gameOverParams.cameraPans[gameOverParams.currentPan].startRotation;
				gameOverParams.position = gameOverParams.cameraPans[gameOverParams.currentPan].startPosition;
				this.AimingTarget = gameOverParams.rotation;
				this.TranslateWithRotation(gameOverParams.position, gameOverParams.rotation);

				this.ConfigureDepthOfField(DepthOfFieldActive.Presentation);

			}

			//lerp between the start and end rotation based on panTime
			gameOverParams.position = Vector3.Lerp(gameOverParams.cameraPans[gameOverParams.currentPan].startPosition, gameOverParams.cameraPans[gameOverParams.currentPan].endPosition, gameOverParams.panTime / gameOverParams.cameraPans[gameOverParams.currentPan].panDuration);
			gameOverParams.rotation = Vector3.Lerp(gameOverParams.cameraPans[gameOverParams.currentPan].startRotation, gameOverParams.cameraPans[gameOverParams.currentPan].endRotation, gameOverParams.panTime / gameOverParams.cameraPans[gameOverParams.currentPan].panDuration);
			gameOverParams.panTime += Time.deltaTime;

			if (this.showMenu)
			{
				gameOverParams.cameraPans[gameOverParams.currentPan].UpdateOverlays();
			}

			this.AimingTarget = gameOverParams.rotation;

			this.TranslateWithRotation(gameOverParams.position, gameOverParams.rotation);
		}
		
		/// <summary>
		/// Picks the presentation from the referee's state: PreGame first, then end of half when
		/// the game isn't over, and game over otherwise. Clearing showMenu stops overlay updates
		/// and pre-game pan events, and the end-of-half and game-over loops then no longer call
		/// PresentationFinished.
		/// </summary>
		public void PresentationSkipped()
		{
			this.showMenu = false;
			if (referee.State == Referee.GameState.PreGame)
			{
				preGameParams.cameraPans[preGameParams.currentPan].HideOverlay();
			}
			else if (!referee.IsGameOver() && referee.IsEndOfHalf)
			{
				endOfHalfParams.cameraPans[endOfHalfParams.currentPan].HideOverlay();
			}
			else
			{
				gameOverParams.cameraPans[gameOverParams.currentPan].HideOverlay();
			}
		}

		private void OnUpdateConversionPlaceBall()
		{
			UpdateFieldOfView(conversionSetupParams.fieldOfView);

			Vector3 kickingTargetPosition = new Vector3(0.0f, conversionSetupParams.targetElevation, FieldConstants.GoalLineZ * targetDirection);
			Vector3 lookAtTargetPosition = CameraPosition;
			float cameraDistance = conversionSetupParams.cameraDistance;
			// The camera sits cameraDistance from the ball along the normalized, flattened
			// ball-to-goal direction, then takes the fixed camera elevation; a negative distance
			// would put it on the far side of the ball.
			lookAtTargetPosition = ball.Position + (kickingTargetPosition - ball.Position).Flattened().normalized * cameraDistance;
			lookAtTargetPosition.y = conversionSetupParams.cameraElevation;

			this.Translate(lookAtTargetPosition, kickingTargetPosition);

			// goalKickDistanceToGoal is only measured in InitGoalKickCamera, so this uses the last
			// goal kick's value, or zero before any kick, which gives zoomCloseFov. Example: 24.91
			// gives t 0.5, the midpoint of the two zoom values; Mathf.Lerp clamps t above 1.
			float t = goalKickDistanceToGoal / 49.82f;
			goalKickTargetFieldOfView = Mathf.Lerp(goalKickParams.zoomCloseFov, goalKickParams.zoomFarFov, t);

			this.ConfigureDepthOfField(DepthOfFieldActive.GoalKick);
		}

		/// <summary>
		/// Rebuilt every frame from AimingTarget's x and z at targetElevation, so a change to the
		/// public AimingTarget turns the camera. The camera stays cameraDistance from the ball
		/// along the flattened direction to the aim.
		/// </summary>
		private void OnUpdateGoalKickEndOn()
		{
			UpdateFieldOfView(goalKickParams.fieldOfView);

			Vector3 kickingTargetPosition = new Vector3(AimingTarget.x, goalKickParams.targetElevation, AimingTarget.z);
			Vector3 lookAtTargetPosition = CameraPosition;
			float cameraDistance = goalKickParams.cameraDistance;
			lookAtTargetPosition = ball.Position + (kickingTargetPosition - ball.Position).Flattened().normalized * cameraDistance;
			lookAtTargetPosition.y = goalKickParams.cameraElevation;

			this.Translate(lookAtTargetPosition, kickingTargetPosition);

			float t = goalKickDistanceToGoal / 49.82f;
			goalKickTargetFieldOfView = Mathf.Lerp(goalKickParams.zoomCloseFov, goalKickParams.zoomFarFov, t);

			this.ConfigureDepthOfField(DepthOfFieldActive.GoalKick);
		}

		private void OnUpdateGameplayEndOn()
		{
			if (ball == null) return;	// nothing to do without a ball

			UpdateFieldOfView(gamePlayEndOnParams.fieldOfView);

			// False means FlipDirection already snapped the camera to the new end this frame, so
			// this placement is skipped.
			if (RedrawOnDirectionChange())
			{
                Vector3 ballPosition = ball.IsHeld ? ball.HoldingPlayer.transform.position : ball.Position;
				// Without braces, the inner test runs only when a team has possession. In a ruck,
				// scrum or maul, the target shifts along that team's direction by the tactic's
				// end-on offset; for example, direction -1 and offset 5 move z by -5.
				if(referee.PossessionTeam != null)
                if (referee.State == Referee.GameState.Ruck || referee.State == Referee.GameState.Scrum || referee.State == Referee.GameState.Maul)
                {
                    ballPosition.z += referee.PossessionTeam.TargetDirection * PasslineTunables.GetInstance().GetTacticTunables(referee.PossessionTeam.OffenseTactic).EndOnCameraOffset;

                }
				Vector3 cameraPosition;
				CalculateLookAtTargetEndOn(ref ballPosition, out cameraPosition);
				// The first update after smoothing is cleared jumps straight to the target, and
				// later updates lerp.
				if (enableSmoothing == false)
				{
					Translate(cameraPosition, ballPosition);
					this.enableSmoothing = true;
				}
				else
				{
					SmoothTranslate(cameraPosition, ballPosition);
				}
			}

			this.ConfigureDepthOfField(DepthOfFieldActive.GameplayEndOn);
		}

		private void OnUpdateGameplaySideOn()
		{
			if (ball == null) return;	// nothing to do without a ball

			UpdateFieldOfView(gamePlayParams.fieldOfView);
			
			Vector3 lookAtPlacement = ball.IsHeld ? ball.HoldingPlayer.transform.position : ball.Position;

			// Follows the holder when the ball is held, with the height capped at ballTopLimit so
			// high kicks don't tilt the view up.
			Vector3 lookAtTargetPosition = new Vector3(lookAtPlacement.x, Mathf.Min(lookAtPlacement.y, gamePlayParams.ballTopLimit), lookAtPlacement.z);
			if(referee.PossessionTeam != null)
			if (referee.State == Referee.GameState.Ruck || referee.State == Referee.GameState.Scrum || referee.State == Referee.GameState.Maul)
			{
				lookAtTargetPosition.z += (referee.PossessionTeam.TargetDirection) * PasslineTunables.GetInstance().GetTacticTunables(referee.PossessionTeam.OffenseTactic).SideOnCameraOffset;
			}

			// When snapping, the camera is first placed at the unbounded solution and then at the
			// bounded one in the same frame. Only the second placement is seen, but
			// CalculateLookAtTarget runs after the first move.
			if (this.enableSmoothing == false)
			{
				Vector3 smoothedCameraPosition;
				CalculateLookAtTargetNoBoundsChecks(ref lookAtTargetPosition, out smoothedCameraPosition);
				Translate(smoothedCameraPosition, lookAtTargetPosition);
			}
			Vector3 cameraPosition;
			CalculateLookAtTarget(ref lookAtTargetPosition, out cameraPosition);
			if (this.enableSmoothing == false)
			{
				Translate(cameraPosition, lookAtTargetPosition);
				this.enableSmoothing = true;
			}
			else
			{
				SmoothTranslate(cameraPosition, lookAtTargetPosition);
			}


			this.ConfigureDepthOfField(DepthOfFieldActive.Gameplay);
		}

		private void OnUpdateGoalKickSideOn()
		{
			// In end-on mode, the low-detail field of view is forced; in standard mode, the field
			// of view is left as it was.
			if(Mode == CameraMode.EndOn 
				&& base.camera.fieldOfView != goalKickParams.conversionFovLowGraphicsEndOn)
			{
				base.camera.fieldOfView = goalKickParams.conversionFovLowGraphicsEndOn;
			}

			if (ball == null) return;	// nothing to do without a ball

			Vector3 kickingTargetPosition = new Vector3(ball.Position.x, ball.Position.y, ball.Position.z);

			// pct grows as the ball moves toward the attacked end. Ball z 0 gives pct 10,
			// totalDistance 49.82 and t about 0.66. Vector3.Lerp clamps t, so with direction 1,
			// ball z 20 gives t just below 0 and the min endpoints, while z -20 gives t 1.33 and
			// the max ones.
			float pct = 0.0f;
			if(kickingTargetPosition.z * targetDirection > 0)
			{
				pct = Mathf.Abs(kickingTargetPosition.z) + 10;
			}
			else
			{
				pct = 10 - Mathf.Abs(kickingTargetPosition.z);
			}
			float totalDistance = 59.82f - pct;

			float t = (totalDistance - 30) / 30;
	
			CameraPosition = Vector3.Lerp(minCameraPosition, maxCameraPosition, t);
			kickingTargetPosition = Vector3.Lerp(minTargetLookAt, maxTargetLookAt, t);
			// The look target takes the camera's z, so the look direction has no z component.
			kickingTargetPosition.z = CameraPosition.z;
			LookAt = kickingTargetPosition;
			
			this.ConfigureDepthOfField(DepthOfFieldActive.ConversionSetup);
		}

		/// <summary>
		/// Builds the endpoints that OnUpdateGoalKickSideOn interpolates, and places the camera at
		/// the near end. It needs a team in possession and a ball.
		/// </summary>
		private void InitConversionSetupSideOnCamera()
		{
			this.targetDirection = referee.PossessionTeam.TargetDirection;

			minTargetLookAt = ball.Position;
            minTargetLookAt.y = Mathf.Min(minTargetLookAt.y, conversionSetupSideOnParams.ballTopLimit);
            maxTargetLookAt.y = minTargetLookAt.y;
			// Camera x starts cameraDistance below the ball's x and is clamped between topNear.x
			// and bottomNear.x.
			float MIN_x_BALL = minTargetLookAt.x - conversionSetupSideOnParams.cameraDistance;
			minCameraPosition = new Vector3(MIN_x_BALL, conversionSetupSideOnParams.bottomNear.y, conversionSetupSideOnParams.bottomNear.z * targetDirection);
			if(minCameraPosition.x > conversionSetupSideOnParams.bottomNear.x)
			{
				minCameraPosition.x = conversionSetupSideOnParams.bottomNear.x;
			}
			else if(minCameraPosition.x < conversionSetupSideOnParams.topNear.x)
			{
				minCameraPosition.x = conversionSetupSideOnParams.topNear.x;
			}

			// minT is where the clamped x sits between topNear.x (0) and bottomNear.x (1); for
			// example, -20 and 20 with x 0 give 0.5. The same fraction places both look-at x
			// limits and the far camera's x and z.
			float minT = (minCameraPosition.x - conversionSetupSideOnParams.topNear.x) / (conversionSetupSideOnParams.bottomNear.x - conversionSetupSideOnParams.topNear.x);
			minTargetLookAt.x = (conversionSetupSideOnParams.lookAtBottomNearLimit - conversionSetupSideOnParams.lookAtTopNearLimit) * minT + conversionSetupSideOnParams.lookAtTopNearLimit;

			maxTargetLookAt.x = (conversionSetupSideOnParams.lookAtBottomFarLimit - conversionSetupSideOnParams.lookAtTopFarLimit) * minT + conversionSetupSideOnParams.lookAtTopFarLimit;

			maxCameraPosition.x = (conversionSetupSideOnParams.bottomFar.x - conversionSetupSideOnParams.topFar.x) * minT + conversionSetupSideOnParams.topFar.x;
			maxCameraPosition.z = (conversionSetupSideOnParams.bottomFar.z * targetDirection - conversionSetupSideOnParams.topFar.z * targetDirection) * minT + conversionSetupSideOnParams.topFar.z * targetDirection;
			maxCameraPosition.y = conversionSetupSideOnParams.bottomFar.y;

			// Both look targets share the near camera's z, so the view faces straight across at
			// either end of the interpolation.
			minTargetLookAt.z = minCameraPosition.z;
			maxTargetLookAt.z = minCameraPosition.z;
			CameraPosition = minCameraPosition;
			LookAt = minTargetLookAt;
			
			this.ConfigureDepthOfField(DepthOfFieldActive.ConversionSetup);
		}

		/// <summary>
		/// Runs after Update, so the ball and players have already moved this frame. Nothing runs
		/// while a replay is shown. A disabled camera clears smoothing, so it snaps when enabled
		/// again.
		/// </summary>
		private void LateUpdate()
		{
			if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
			{
				return;
			}

			if (base.camera.enabled)
			{
				if (onStateUpdate != null) onStateUpdate();
			}
			else
			{
				enableSmoothing = false;
			}


			
		}

		/// <returns> True if camera's mirror is same as team's target direction</returns>
		private bool RedrawOnDirectionChange()
		{
			// Stays true unless an immediate flip happens; the branches below also refresh the
			// team field with the possession team.
			bool posNotSwapping = true;
			Team possession = referee.PossessionTeam;
			if (possession != null)
			{
				team = possession;
				if (this.targetDirection != team.TargetDirection)
				{
					// A mismatch between the camera's and the possession team's direction is acted
					// on in three ways. It animates when in open play, scrum or ruck with the ball
					// in bounds and gameplay neither paused nor in a transition. It snaps in a
					// lineout or while paused. Otherwise nothing happens, and the mismatch is
					// checked again next frame.
					bool allowCameraSwap = (referee.State == Referee.GameState.OpenPlay ||
											referee.State == Referee.GameState.Scrum ||
											referee.State == Referee.GameState.Ruck);


					if (RugbyGame.IsPracticeMode() && allowCameraSwap)
					{
						// In practice mode the swap is allowed only outside free play and drill
						// value 0; when refused, the camera flips at once instead of animating.
						allowCameraSwap = ((referee as PracticeReferee).CurrentDrillType != PracticeReferee.DrillType.FREEPLAY 
							&& (referee as PracticeReferee).CurrentDrillType != 0);

						if (!allowCameraSwap)
						{
							FlipDirection(team.TargetDirection);
							posNotSwapping = false;
						}
					}

					if (ball.IsInBounds() && allowCameraSwap && !FrameUpdateManager.IsGameplayPaused && !GameplayTransitionManager.IsPlayingTransition)
					{
						// StartCoroutine runs the coroutine up to its first yield right away, so
						// State is already SwapDirection on return and the per-frame handler is
						// cleared.
						this.StartCoroutine(FlipDirectionAndRotate(team.TargetDirection));
					}
					else if (this.State == CameraState.Lineout || FrameUpdateManager.IsGameplayPaused)
					{
						FlipDirection(team.TargetDirection);
						posNotSwapping = false;
					}
					else
					{
						// not supporting full on TVAI mirror when any doll plays are happening.
						// instead, do nothing and stop next system from trying to update camera flip until next play
					}
				}
			}
			return posNotSwapping;
		}

		/// <summary>
		/// Records the old position, then sets position before look-at, because the LookAt setter
		/// aims from the stored position.
		/// </summary>
		private void Translate(Vector3 pos, Vector3 target)
		{
			oldCameraPosition = CameraPosition;
			CameraPosition = pos;
			LookAt = target;
		}

		/// <summary>
		/// Sets the rotation directly from Euler angles without updating the stored look target.
		/// </summary>
		private void TranslateWithRotation(Vector3 position, Vector3 rotation)
		{
			oldCameraPosition = CameraPosition;
			CameraPosition = position;
			this.transform.rotation = Quaternion.Euler(rotation);
		}

		private void SmoothTranslate(Vector3 pos, Vector3 target)
		{
			oldCameraPosition = CameraPosition;
			SmoothTransform(pos);
			SmoothLookAt(target);
		}

		/// <summary>
		/// Closes smoothMovement × deltaTime of the gap each frame; for example, 5 at 60 fps moves
		/// about 8 percent closer.
		/// </summary>
		private void SmoothTransform(Vector3 position)
		{
			CameraPosition = Vector3.Lerp(CameraPosition, position, gamePlayParams.smoothMovement * Time.deltaTime);
		}

		private void SmoothLookAt(Vector3 target)
		{
			// When smoothRotation is zero or less, the look target isn't touched, so the rotation
			// stays as last set even though the position moved. Otherwise the target's z is pinned
			// to the camera's z.
			if (gamePlayParams.smoothRotation > Mathf.Epsilon)
			{
				target = Vector3.Lerp(LookAt, target, gamePlayParams.smoothRotation * Time.deltaTime);
				target.z = CameraPosition.z;
				LookAt = target;
			}
		}

		/// <summary>
		/// These recording hooks do nothing; frames are produced by GetFrameData.
		/// </summary>
		public void StartRecording(int maxNumFrames, bool clear)
		{
		}

		public void StopRecording()
		{
		}

		public void StartPlayBack()
		{
		}

		public void StopPlayBack()
		{
		}

		/// <summary>
		/// Snapshots the transform as it stands, with the caller's delta time.
		/// </summary>
		public RecordableFrame GetFrameData(float deltaTime)
		{
			RecordableFrame frameData = new RecordableFrame();
			frameData.Position = this.transform.position;
			frameData.Rotation = this.transform.rotation;
			frameData.DeltaTime = deltaTime;
			return frameData;
		}

		public void ApplyReplayFrame(RecordableFrame replayFrame)
		{
			this.transform.position = replayFrame.Position;
			this.transform.rotation = replayFrame.Rotation;
		}

		/// <summary>
		/// t of 0 gives frame1 and t of 1 gives frame2; rotation is interpolated spherically.
		/// </summary>
		public void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2)
		{
			this.transform.position = Vector3.Lerp(frame1.Position, frame2.Position, t);
			this.transform.rotation = Quaternion.Slerp(frame1.Rotation, frame2.Rotation, t);
		}

		public void PlaybackUpdate(RecordableFrame replayFrame)
		{
			// Don't smooth ourselves in the replay
		}

		/// <summary>
		/// weight is x / 31.82 only when ball x is zero or more; for example, x 15.91 gives 0.5,
		/// and any negative x gives 0. Position and look target are interpolated by that weight.
		/// </summary>
		private void OnUpdateStoppageKickCamera(StoppageKick kickParams, Vector3 offset)
		{
			this.UpdateFieldOfView(kickParams.fieldOfView);
			float weight = 0.0f;
			if(Mathf.Sign(ball.Position.x) == 1)
			{
				weight = Mathf.Abs(ball.Position.x) / 31.82f;
			}
			Vector3 position = Vector3.Lerp(kickParams.minCameraPosition + offset, kickParams.maxCameraPosition + offset, weight);
			Vector3 lookAt = Vector3.Lerp(kickParams.minLookAt, kickParams.maxLookAt, weight);
			// Only the camera's z is mirrored. The look target then takes that z, so the z values
			// of minLookAt and maxLookAt have no effect.
			position.z *= targetDirection;
			lookAt.z = position.z;
			Translate(position, lookAt);
			this.ConfigureDepthOfField(DepthOfFieldActive.Gameplay);
		}

		/// <summary>
		/// Aims at the stored kickOffLookAt rather than the live ball, so the view stays fixed
		/// until the kick.
		/// </summary>
		private void OnUpdateKickoffCameraEndOn()
		{
			UpdateFieldOfView(gamePlayEndOnParams.fieldOfView);

			Vector3 cameraPosition;
			CalculateLookAtTargetEndOn(ref kickOffLookAt, out cameraPosition);
			Translate(cameraPosition, kickOffLookAt);

			this.ConfigureDepthOfField(DepthOfFieldActive.GameplayEndOn);
		}
	
		/// <summary>
		/// Snaps to the end-on placement for the new direction whatever the mode; it does nothing
		/// if the direction is unchanged.
		/// </summary>
		private void FlipDirection(float direction)
		{
			if (this.targetDirection != direction)
			{
				this.targetDirection = direction;
				Vector3 cameraPosition = this.CameraPosition;
                Vector3 ballPosition = ball.IsHeld ? ball.HoldingPlayer.transform.position : ball.Position;
                CalculateLookAtTargetEndOn(ref ballPosition, out cameraPosition);
				Translate(cameraPosition, ballPosition);
			}
		}

		/// <summary>
		/// Swings the camera round the ball on a half circle over rotationDuration, pausing
		/// gameplay in the middle. It then settles on the end-on placement for the new direction
		/// and restores the previous state. It stops early if another state takes over.
		/// </summary>
		private IEnumerator FlipDirectionAndRotate(float direction)
		{
			CameraState oldState = this.State;

			this.State = CameraState.SwapDirection;

			// The radius is the camera's horizontal distance from the ball at the start; the arc
			// keeps the camera at that distance.
			float radius = Vector2.Distance(CameraPosition.xz(), ball.Position.xz());
			float r2 = 2.0f * radius;
			float rSqr = radius * radius;
			Vector3 position = Vector3.zero;
			position.y = CameraPosition.y;

			// LookAt shouldn't change in End On camera
			Vector3 dummyCameraPos = Vector3.zero;

			// This value plus the deltaTime has to be greater than 1
			float smoothingMultiplier = 25.0f;

			float rotationDuration = gamePlayEndOnParams.rotationDuration;
			float roationTime = 0.0f;

			int paused = 0;
			// Update CameraPosition and LookAt using trigonometry until it is rotated 180 degrees
			for (float z = -radius; z <= radius && roationTime < rotationDuration; roationTime += Time.deltaTime)
			{
				// Waiting for a replay or other cidiotness
				while (this.State == CameraState.Paused)
				{
					yield return null;
				}

				// z runs linearly from -radius to +radius over rotationDuration; for example, with
				// a radius of 10 and 2 s, it is -10 at 0 s, 0 at 1 s and 10 at 2 s.
				z = (roationTime / gamePlayEndOnParams.rotationDuration) * r2 - radius;

				// Another camera transition took over, exit out
				if (this.State != CameraState.SwapDirection)
				{
					if (this.State != CameraState.Paused)
					{
						break;
					}
				}
				else
				{
					// Only pause gameplay once per rotation
					if (paused == 0 && roationTime > gamePlayEndOnParams.pauseDelay)
					{
						GameEventManager.Instance.FireEvent(new PauseGameplay());
						paused = 1;
					}
					else if (paused == 1 && (rotationDuration - roationTime) < gamePlayEndOnParams.pauseDelay)
					{
						GameEventManager.Instance.FireEvent(new ResumeGameplay());
						paused = 2;
					}

					//Pythagorean theorem
					float x2 = Mathf.Max(0.0f, rSqr - (z * z));
					float x = Mathf.Sqrt(x2);

					Vector3 center = ball.Position;
					// center is passed by ref, so whatever adjustment CalculateLookAtTargetEndOn
					// makes to the look target is kept; its camera output is ignored.
					CalculateLookAtTargetEndOn(ref center, out dummyCameraPos);

					// The sideways swing goes to the side of the ball away from x 0. z is measured
					// with the old direction, which is still in place during the arc.
					position.x	= center.x >= 0.0f ? center.x + x : center.x - x;
					position.z	= center.z + (z * this.targetDirection);
						
					// Lerp clamps, so when 25 × deltaTime reaches 1 (deltaTime 0.04 s or more) the
					// camera lands exactly on the arc point; at 60 fps it closes about 42 percent
					// of the gap.
					CameraPosition = Vector3.Lerp(CameraPosition, position, smoothingMultiplier * Time.deltaTime);
					LookAt = center;
					FormationMeterManager.GetInstance().ForceTransformUpdate();
					ButtonPromptManager.GetInstance().ForceTransformUpdate();
					yield return null;
				}

				
			}
			// Resume gameplay if the rotation time was too short
			if (paused == 1 && this.State != CameraState.Paused)
			{
				GameEventManager.Instance.FireEvent(new ResumeGameplay());
				paused = 2;
			}

			// The new direction applies only after the arc, so the settle target below is computed
			// for the new end.
			this.targetDirection = direction;
			// Due to rounding errors we need to do a final adjustment to make sure that CameraPosition
			// equals the result of calculating with the arcane magicks of calculus
			// the loop should conclude once the camera position difference on Z is
			// less than a one. No precion needed after that
			while (this.State == CameraState.SwapDirection && Vector3.SqrMagnitude(CameraPosition - position) > 1)
			{
				Vector3 center = ball.Position;
				CalculateLookAtTargetEndOn(ref center, out position);

				// Rotation is done, set the CameraPosition
				CameraPosition = Vector3.Lerp(CameraPosition, position, smoothingMultiplier * Time.deltaTime);
				LookAt = center;
				FormationMeterManager.GetInstance().ForceTransformUpdate();
				ButtonPromptManager.GetInstance().ForceTransformUpdate();
				yield return null;
			}

			// The final snap removes the remaining distance of up to 1 unit.
			Vector3 t = ball.Position;
			CalculateLookAtTargetEndOn(ref t, out position);
			this.Translate(position, t);
			FormationMeterManager.GetInstance().ForceTransformUpdate();
			ButtonPromptManager.GetInstance().ForceTransformUpdate();
			// The old state and the completion event are restored only if nothing else changed the
			// state during the swap.
			if (this.State == CameraState.SwapDirection)
			{
				this.State = oldState;
				GameEventManager.Instance.FireEvent(new CameraSwapDirectionComplete());
			}

			yield break;
		}
		
		/// <summary>
		/// Ignored outside StoppageKick.
		/// </summary>
		private void OnChargeKickingPower(ChargeKickingPower evt)
		{
			if (this.State == CameraState.StoppageKick)
			{
				kickingTargetPosition = evt.BallTarget;
			}
		}

		private void OnBallKicked(BallKicked evt)
		{
			// The flag is set for kickoff and drop-out kicks, or for any kick while the referee is
			// in PenaltyPunt.
			if (evt.KickType == Kicking.KickType.Kickoff || evt.KickType == Kicking.KickType.DropOut || referee.State == Referee.GameState.PenaltyPunt)
			{
				this.isBallBeingKicked = true;
			}
		}
		
		/// <summary>
		/// Only the mode changes here; the Mode setter clears smoothing when the mode differs, so
		/// the next gameplay update snaps.
		/// </summary>
		public void OnSettingsChanged(SettingsChanged eventData)
		{
			GameManager gameManager = GameManager.GetInstance();
			if( gameManager != null )
			{
				GameOptions gameOptions = gameManager.GetGameOptions();
				if(gameOptions != null)
				{
					switch(gameOptions.CurrentCameraSettings)
					{
						case GameSettings.CameraSettings.END_ON:
							this.Mode = CameraMode.EndOn;
							break;
						default:
							this.Mode = CameraMode.Standard;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Waits until OnBallKicked sets the flag, then eases into gameplay toward the ball's next
		/// bounce point over the time until that bounce.
		/// </summary>
		private IEnumerator TransitionFromStoppageKick()
		{
			while (!isBallBeingKicked)
			{
				yield return null;
			}

			Vector3 landingPosition = ball.GetNextBounce().Flattened();
			
			float kickingTime = ball.GetTimeToBounce();
			StartCoroutine(TransitionToGamePlay(landingPosition, kickingTime));

			yield break;
		}

		/// <summary>
		/// Outside low detail and practice games, waits while the ball is loose, unbounced and the
		/// state is still Transition. It then snaps into gameplay, but only if no other state took
		/// over.
		/// </summary>
		private IEnumerator TransitionFromPenalty()
		{
			bool lowStadiums = GraphicsSettings.UseLowDetailEnvironments();
			//Low Quality settings have no need for the "pause" during a penalty kick
			if(!lowStadiums)
			{
				if (GameManager.GetInstance().GetGameData().GameCondition != GameData.GameType.PRACTICE)
				{
					while (!hasBallBounced)
					{
						if (!referee.Ball.IsHeld && this.State == CameraState.Transition)
						{
							yield return null;
						}
						else
						{
							break;
						}
					}
				}
			}
			if (this.State == CameraState.Transition)
			{
				this.State = CameraState.Gameplay;
				this.enableSmoothing = false;
				this.OnUpdateGamePlay();
			}

			yield break;
		}

		/// <summary>
		/// Eases position and look target from their current values to the gameplay placement for
		/// the given point over transitionTime. Time left is counted down only in Transition, so a
		/// Paused state holds the ease. Example: 2 s total with 1.5 s left gives t 0.25.
		/// </summary>
		private IEnumerator TransitionToGamePlay(Vector3 lookAtTargetPosition, float transitionTime)
		{
			Vector3 currentCameraPosition = CameraPosition;
			Vector3 currentLookAt = LookAt;
			Vector3 newCameraPosition;


			if (Mode == CameraMode.EndOn)
			{
				CalculateLookAtTargetEndOn(ref lookAtTargetPosition, out newCameraPosition);
			}
			else
			{
				CalculateLookAtTarget(ref lookAtTargetPosition, out newCameraPosition);
			}

			float transitionDuration = transitionTime;

			do
			{
				switch (this.State)
				{
					case CameraState.Transition:
						float t = 1.0f - (transitionTime / transitionDuration);
						Vector3 cp = Vector3.Lerp(currentCameraPosition, newCameraPosition, t);
						Vector3 la = Vector3.Lerp(currentLookAt, lookAtTargetPosition, t);
						Translate(cp, la);
						transitionTime -= Time.deltaTime;
						yield return null;
						break;
					case CameraState.Paused:
						yield return null;
						break;
					// If the state is already Gameplay, the camera snaps to the destination and
					// the loop ends.
					case CameraState.Gameplay:
						// Another transition must've kicked in and took over, bork out
						transitionTime = -1.0f;
						Translate(newCameraPosition, lookAtTargetPosition);
						break;
					default:
						// Some other transition is taking over, bork out, bork out
						yield break;
				}
			} while (transitionTime >= 0.0f);

			// Smoothing is left on, so gameplay continues with lerping from where the ease ended.
			this.State = CameraState.Gameplay;
			this.enableSmoothing = true;

			yield break;
		}

		/// <summary>
		/// Resets the kick flag and places the camera for the stoppage. Standard mode uses the min
		/// endpoints of the matching parameters, with z signed by the holder's or possession team's
		/// direction; end-on mode aims at the ball.
		/// </summary>
		private void InitStoppageKickCamera()
		{
			kickingTargetPosition = ball.Position;
			kickOffLookAt = ball.Position;
			isBallBeingKicked = false;
			this.lockType = LockType.Unlocked;
			switch (this.Mode)
			{
				case CameraMode.Standard:
					if(!ReferenceEquals(ball.HoldingPlayer, null))
					{
						this.targetDirection = ball.HoldingPlayer.Team.TargetDirection;
					}
					else
					{
						this.targetDirection = referee.PossessionTeam.TargetDirection;
					}
					
					Vector3 cameraPosition = new Vector3();
					Vector3 lookAt = new Vector3();

					switch (referee.State)
					{
						case Referee.GameState.Kickoff:
							cameraPosition = kickoffParams.minCameraPosition;
							lookAt = kickoffParams.minLookAt;
							// The camera and look target share the signed z.
							lookAt.z = cameraPosition.z = kickoffParams.minCameraPosition.z * targetDirection;
							break;
						case Referee.GameState.DropOut:
							cameraPosition = dropOutParams.minCameraPosition;
							lookAt = dropOutParams.minLookAt;
							lookAt.z = cameraPosition.z = dropOutParams.minCameraPosition.z * targetDirection;
							break;
						case Referee.GameState.PenaltyPunt:
							cameraPosition = penaltyPuntParams.minCameraPosition + new Vector3(0, 0, ball.Position.z * targetDirection);
							lookAt = penaltyPuntParams.minLookAt;
							lookAt.z = cameraPosition.z = penaltyPuntParams.minCameraPosition.z * targetDirection;
							break;
					}
					Translate(cameraPosition, lookAt);
					break;
				case CameraMode.EndOn:
					this.team = referee.PossessionTeam;
					if (team != null)
					{
						this.targetDirection = team.TargetDirection;
					}
					Vector3 cameraPos;
					CalculateLookAtTargetEndOn(ref kickOffLookAt, out cameraPos);
					Translate(cameraPos, kickOffLookAt);
					break;
			}
		}

		/// <summary>
		/// Aims at the middle of the goal line at targetElevation for the possession team's
		/// direction and sets the zoom target from the kick distance; a distance of 24.91 gives t
		/// 0.5.
		/// </summary>
		private void InitGoalKickCamera()
		{
			UpdateFieldOfView(goalKickParams.fieldOfView);

			hasBallBounced = false;

			this.team = referee.PossessionTeam;
			this.targetDirection = team.TargetDirection;

			Vector3 kickingTargetPosition = new Vector3(0.0f, goalKickParams.targetElevation, FieldConstants.GoalLineZ * targetDirection);
			this.AimingTarget = kickingTargetPosition;

			Vector3 cameraPosition = ball.Position + (kickingTargetPosition - ball.Position).Flattened().normalized * goalKickParams.cameraDistance;
			cameraPosition.y = goalKickParams.cameraElevation;
			Translate(cameraPosition, kickingTargetPosition);

			goalKickDistanceToGoal = Vector3.Distance(kickingTargetPosition, ball.Position);
			float t = goalKickDistanceToGoal / 49.82f;
			goalKickTargetFieldOfView = Mathf.Lerp(goalKickParams.zoomCloseFov, goalKickParams.zoomFarFov, t);
		}

		/// <summary>
		/// The state is set before the coroutine starts, because StartCoroutine runs it up to its
		/// first yield at once and that step checks for Transition.
		/// </summary>
		private void StartTransition(IEnumerator transition)
		{
			this.State = CameraState.Transition;
			StartCoroutine(transition);
		}

		/// <summary>
		/// Two switches run in order: the first on NewState, then the second on CurrentState, so a
		/// state assigned in the second overrides the first.
		/// </summary>
		private void OnChangeState(GameStateChange eventData)
		{
			// Early out, we're going to a new state where the gamplay camera isn't active
			switch(eventData.NewState)
			{
				case PELRILOR.Rugby.Gameplay.Referee.GameState.PendingLineout:
				case PELRILOR.Rugby.Gameplay.Referee.GameState.Lineout:
					this.State = CameraState.Frozen;
					break;
				case PELRILOR.Rugby.Gameplay.Referee.GameState.QuickLineout:
					this.State = CameraState.Gameplay;
					break;
				default:
					break;
			}

			switch (eventData.CurrentState)
			{
				case Referee.GameState.Kickoff:
				case Referee.GameState.DropOut:
				case Referee.GameState.PenaltyPunt:
					// Both modes start the same stoppage-kick transition.
					switch (this.Mode)
					{
						case CameraMode.Standard:
							StartTransition(TransitionFromStoppageKick());
							break;
						case CameraMode.EndOn:
							StartTransition(TransitionFromStoppageKick());
							break;
						default:
							this.State = CameraState.Gameplay;
							break;
					}
					break;
				case Referee.GameState.Lineout:
					this.State = CameraState.Gameplay;
					this.enableSmoothing = true;
					break;
				case Referee.GameState.Conversion:
				case Referee.GameState.PenaltyKickForGoal:
					// From going into OpenPlay is the Kicking gamestate.
					// We don't want to hit transitionFromPenalty as it was causing sideon camera to not work right.
					if (eventData.NewState != Referee.GameState.Kickoff)
					{
						// Skipped when NewState is Kickoff.
						StartTransition(TransitionFromPenalty());
					}
					break;
				default:
                    break;
			}

		}

		private void OnBounceBall(BallBounce eventData)
		{
			this.hasBallBounced = true;
		}

		/// <summary>
		/// Ignored during a direction swap, because the swap coroutine waits on Paused itself.
		/// </summary>
		private void OnPauseChange(GamePauseChange eventData)
		{	//Ignore the pause change if it's involved with a mirror/flip
			if (this.State != CameraState.SwapDirection)
			{
				// We only care about temporary pauses (replay, tutorial) and the dialog boxes of the kickoff
				if (eventData.TemporaryPause || (resumeState == CameraState.PreGame && referee.State == Referee.GameState.PreGame))
				{
					if (eventData.Paused)
					{
						// Record the state to come back to, pause the camera
						resumeState = this.State;
						this.State = CameraState.Paused;
					}
					else
					{
						// Done pausing, resume the state
						this.State = resumeState;
					}
				}
			}
		}

		/// <summary>
		/// Sets the camera state for each transition and runs the matching setup; states that need
		/// an immediate placement call their handler once with smoothing cleared.
		/// </summary>
		private void OnCameraTransition(CameraTransition eventData)
		{
			switch (eventData.Type)
			{
				case CameraTransition.TransitionType.TransitionToDropout:
				case CameraTransition.TransitionType.TransitionToKickoff:
				case CameraTransition.TransitionType.TransitionToPenaltyPunt:
					State = CameraState.StoppageKick;
					updateDofContinuously = false;
					InitStoppageKickCamera();
					break;
				case CameraTransition.TransitionType.TransitionToLineout:
					State = CameraState.Lineout;
					enableSmoothing = false;
					OnUpdateGamePlay();
					break;
				case CameraTransition.TransitionType.TransitionToScrum:
					State = CameraState.Gameplay;
					enableSmoothing = false;
					OnUpdateGamePlay();
					break;
				case CameraTransition.TransitionType.FreezeCamera:
					this.State = CameraState.Frozen;
					break;
				case CameraTransition.TransitionType.TransitionToConversionSetup:
					this.State = CameraState.Conversion;
					// Standard mode or low detail builds the side-on endpoints; end-on mode snaps
					// to the possession team's direction. Both can run when end-on is used in low
					// detail.
					if (this.Mode == CameraMode.Standard || GraphicsSettings.UseLowDetailEnvironments())
					{
						InitConversionSetupSideOnCamera();
					}
					if (this.Mode == CameraMode.EndOn)
					{
						FlipDirection(referee.PossessionTeam.TargetDirection);
					}
					this.enableSmoothing = false;
					OnUpdateConversionSetup();
					break;
				case CameraTransition.TransitionType.TransitionToGoalKick:
					this.State = CameraState.GoalKick;
					hasBallBounced = false;
					// The setup chosen here matches the dispatch in OnUpdateGoalKick, so low
					// detail uses the side-on endpoints.
					if (GraphicsSettings.UseLowDetailEnvironments())
					{
						InitConversionSetupSideOnCamera();
					}
					else
					{
						InitGoalKickCamera();
					}
					break;
				case CameraTransition.TransitionType.TransitionToBallKickedAtGoal:
					this.State = CameraState.GoalKickFollowBall;
					break;
				case CameraTransition.TransitionType.TransitionToPreGame:
					// This ends the pre-game hold; firstPan restarts the pan cycle, and continuous
					// depth-of-field updates let each pan push its own setup.
					startPreGame = true;
					this.State = CameraState.PreGame;
					preGameParams.currentPan = 0;
					firstPan = true;
					updateDofContinuously = true;
					break;
				case CameraTransition.TransitionType.TransitionToEndOfHalf:
					this.State = CameraState.EndOfHalf;
					endOfHalfParams.currentPan = 0;
					firstPan = true;
					showMenu = true;
					updateDofContinuously = true;
					break;
				case CameraTransition.TransitionType.TransitionToGameOver:
					this.State = CameraState.GameOver;
					gameOverParams.currentPan = 0;
					firstPan = true;
					showMenu = true;
					updateDofContinuously = true;
					break;
				default:
					break;
			}
		}
	}
}
