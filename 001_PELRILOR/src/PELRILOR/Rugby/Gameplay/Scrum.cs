using UnityEngine;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Scrum - the contest between the two packs. The referee awards it at a spot, both packs form
	/// and bind, the scrum half feeds, the hookers strike, and the packs push by power and
	/// stamina. The ball comes out at the back of the winning pack, which may be the side that
	/// did not put it in.
	/// </summary>
	public class Scrum
	{
		#region Instance

		private static Scrum instance = null;

		public static bool Exists()
		{
			return instance != null;
		}

		public static Scrum GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// A repeat call keeps the existing instance and its state.
		/// </summary>
		public static void CreateInstance()
		{
			if (instance == null)
			{
				instance = new Scrum();
			}
		}

		public static void DestroyInstance()
		{
			if (instance != null)
			{
				instance.ReleaseReferences();
			}

			instance = null;
		}

		#endregion
		#region Types

		/// <summary>
		/// NotInScrum until the ball is fed, Pushing from the feed, ScrumCollapsed once a pack goes
		/// down.
		/// </summary>
		public enum ScrumState
		{
			NotInScrum,
			Pushing,
			ScrumCollapsed
		}

		#endregion
		#region Properties

		public ScrumState State { get; set; }
		public Vector3 ScrumPosition { get; private set; }

		/// <summary>
		/// The pack on top: the one driving forward, or the side that hooked while the packs are
		/// level.
		/// </summary>
		public Team WinningTeam { get; private set; }

		/// <summary>
		/// The winner once the ball is out at the back of its pack, null until then.
		/// </summary>
		public Team ClearWinningTeam
		{
			get { return AllowScrumEnd ? WinningTeam : null; }
		}

		public Team ScrumWinningHookTeam { get; set; }

		/// <summary>
		/// The side that has the ball: the side putting in, then the winner.
		/// </summary>
		public Team LastScrumTeamPossession { get; private set; }

		public bool ReadyToFeedBall { get; set; }
		public bool ForceFeedBall { get; private set; }
		public bool ScrumBallFed { get; set; }
		public bool ScrumBallHooked { get; set; }
		public bool ScrumBallTaken { get; set; }
		public bool ShowPrompts { get; set; }

		/// <summary>
		/// Time left in which a first hook earns its side momentum.
		/// </summary>
		public float MomentumTimer { get; set; }
		public float ScrumCanPlayBallDelay { get; set; }

		public bool AllowScrumFeeding
		{
			get { return ReadyToFeedBall && !ScrumBallFed; }
		}

		public bool AllowScrumPush
		{
			get { return State == ScrumState.Pushing; }
		}

		/// <summary>
		/// The ball lies loose between the front rows.
		/// </summary>
		public bool AllowScrumHook { get; private set; }

		/// <summary>
		/// The ball is out at the back of the winning pack and may be played.
		/// </summary>
		public bool AllowScrumEnd { get; private set; }

		public bool AllowScrumHalfPickUp
		{
			get { return AllowScrumEnd; }
		}

		/// <summary>
		/// The ball is at the winning number eight's feet.
		/// </summary>
		public bool AllowScrumNumber8PickUp { get; private set; }

		public Referee Referee
		{
			get { return RugbyGame.GetInstance().Referee; }
		}

		#endregion
		#region Private Fields

		private Team putInTeam;
		private bool startPending;
		private float feedTimer;
		private bool canCollapseIncidentally;
		private float incidentalCollapseTimer;
		private float scrumSpeed;

		private Vector3 scrumSweetSpot = Vector3.zero;
		private Vector3 newScrumSweetSpot = Vector3.zero;
		private float sweetSpotChangeTimer;
		private float sweetSpotChangeRate = 1.0f;

		#endregion
		#region Public Methods

		/// <summary>
		/// Awards a scrum at the spot to the side putting in. A scrum awarded for an infringement
		/// waits in ScrumInfringement until the referee starts it; any other forms at once.
		/// </summary>
		public void SetupScrum(Vector3 position, Team teamWithPossession)
		{
			ScrumPosition = new Vector3(position.x, 0.0f, position.z);
			putInTeam = teamWithPossession;

			if (Referee.State != Referee.GameState.ScrumInfringement)
			{
				StartScrum();
			}
		}

		/// <summary>
		/// Forms the scrum behind a transition, once however often it is asked for: the referee
		/// enters the Scrum state and both packs form, the side putting in first.
		/// </summary>
		public void StartScrum()
		{
			if (startPending)
			{
				return;
			}
			startPending = true;

			GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() =>
			{
				startPending = false;
				ResetScrum();

				Referee.SetupScrum(putInTeam);
				putInTeam.ScrumTeam.FormScrum();
				putInTeam.OtherTeam.ScrumTeam.FormScrum();

				GameEventManager.Instance.FireEvent<GameplayTransitionHiddenTaskDone>(new GameplayTransitionHiddenTaskDone());
			});
		}

		/// <summary>
		/// Gets the team's scrum sweet spot, flipped to suit the camera and the team's direction.
		/// </summary>
		public Vector3 GetScrumSweetSpot(Team team)
		{
			Vector3 result = scrumSweetSpot;
			if (GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
			{
				if (team != Referee.PossessionTeam)
				{
					result.z *= -1;
				}
			}
			else if (team.TargetDirection == -1)
			{
				result.x *= -1;
			}
			return result;
		}

		/// <summary>
		/// A pack goes down. A named side is penalised by chance, otherwise the scrum is set again
		/// with the same put-in.
		/// </summary>
		public void CollapseScrum(Team teamWhoCollapsedTheScrum)
		{
			State = ScrumState.ScrumCollapsed;
			InGameHUDManager.GetInstance().HideAllControlUI();

			if (teamWhoCollapsedTheScrum != null && Random.value < ScrumTunables.GetInstance().ChanceOfPenaltyForCollapsingScrum)
			{
				Referee.RulesManager.SetInfringement(RulesManager.InfringementState.ScrumCollapsePenalty, teamWhoCollapsedTheScrum, true, false);
			}
			else
			{
				Referee.RulesManager.SetInfringement(RulesManager.InfringementState.ScrumCollapseIncidental, putInTeam.OtherTeam, true, false);
			}
		}

		public void ReleaseReferences()
		{
			State = ScrumState.NotInScrum;
			WinningTeam = null;
			ScrumWinningHookTeam = null;
			LastScrumTeamPossession = null;
			putInTeam = null;
			startPending = false;
		}

		/// <summary>
		/// Progresses the scrum: the feed, the hooks of computer sides, the push and the ball.
		/// </summary>
		public void ScrumUpdate(float deltaTime)
		{
			if (State == ScrumState.ScrumCollapsed)
			{
				return;
			}

			ScrumTunables tunables = ScrumTunables.GetInstance();

			if (!ScrumBallFed)
			{
				// A scrum half that is ready but does not feed is made to.
				if (ReadyToFeedBall)
				{
					feedTimer += deltaTime;
					if (!ForceFeedBall && feedTimer >= tunables.ScrumForceFeedBallTimer)
					{
						ForceFeedBall = true;
						Player scrumHalf = putInTeam.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
						scrumHalf.SetAction(scrumHalf.ScrumLogic.ScrumFeedBallAction());
					}
				}
				return;
			}

			// The feed engages the packs.
			if (State == ScrumState.NotInScrum)
			{
				State = ScrumState.Pushing;
			}

			// The incidental collapse is rolled once per scrum, never in practice mode.
			if (canCollapseIncidentally && !RugbyGame.IsPracticeMode())
			{
				incidentalCollapseTimer -= deltaTime;
				if (incidentalCollapseTimer <= 0.0f)
				{
					canCollapseIncidentally = false;
					if (Random.value < tunables.ChanceForIncidentalCollapse)
					{
						CollapseScrum(null);
						return;
					}
				}
			}

			if (MomentumTimer > 0.0f)
			{
				MomentumTimer -= deltaTime;
			}

			sweetSpotChangeTimer -= deltaTime;
			if (sweetSpotChangeTimer <= 0.0f)
			{
				CalculateNewSweetSpot();
			}
			scrumSweetSpot = Vector3.Lerp(scrumSweetSpot, newScrumSweetSpot, deltaTime * sweetSpotChangeRate);

			UpdateComputerHook(Referee.HomeTeam, deltaTime);
			UpdateComputerHook(Referee.AwayTeam, deltaTime);

			if (!tunables.ScrumDisablePush)
			{
				MoveScrum(deltaTime);
			}

			Referee.HomeTeam.ScrumTeam.UpdateStamina();
			Referee.AwayTeam.ScrumTeam.UpdateStamina();

			UpdateBall();

			if (ShowPrompts)
			{
				ShowSweetSpot(Referee.HomeTeam, FormationMeterManager.GetInstance().HomeSweetSpot, FormationMeterManager.GetInstance().HomeFormationPrompt);
				ShowSweetSpot(Referee.AwayTeam, FormationMeterManager.GetInstance().AwaySweetSpot, FormationMeterManager.GetInstance().AwayFormationPrompt);
			}
		}

		#endregion
		#region Private Methods

		private void ResetScrum()
		{
			ScrumTunables tunables = ScrumTunables.GetInstance();

			State = ScrumState.NotInScrum;
			WinningTeam = null;
			ScrumWinningHookTeam = null;
			LastScrumTeamPossession = putInTeam;
			ReadyToFeedBall = false;
			ForceFeedBall = false;
			ScrumBallFed = false;
			ScrumBallHooked = false;
			ScrumBallTaken = false;
			ShowPrompts = true;
			MomentumTimer = 0.0f;
			ScrumCanPlayBallDelay = 0.0f;
			AllowScrumHook = false;
			AllowScrumEnd = false;
			AllowScrumNumber8PickUp = false;
			feedTimer = 0.0f;
			scrumSpeed = 0.0f;
			canCollapseIncidentally = true;
			incidentalCollapseTimer = tunables.IncidentalCollapseTimer;
			CalculateNewSweetSpot();
		}

		/// <summary>
		/// Rerolls both the current and the target spot, as the maul does. End-on gives x in -1..1
		/// and z in 0..1; otherwise x is in 0..1 and z in -1..1. How long the spot holds and how
		/// fast it drifts go with the difficulty.
		/// </summary>
		private void CalculateNewSweetSpot()
		{
			if (GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
			{
				scrumSweetSpot = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(0.0f, 1.0f));
				newScrumSweetSpot = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(0.0f, 1.0f));
			}
			else
			{
				scrumSweetSpot = new Vector3(Random.Range(0.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
				newScrumSweetSpot = new Vector3(Random.Range(0.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
			}

			ScrumTunables tunables = ScrumTunables.GetInstance();
			switch (GameManager.GetInstance().GetDifficulty())
			{
				case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
					sweetSpotChangeTimer = tunables.ScrumSweetSpotChangeTimerEasy;
					sweetSpotChangeRate = tunables.ScrumSweetSpotChangeRateEasy;
					break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
					sweetSpotChangeTimer = tunables.ScrumSweetSpotChangeTimerMedium;
					sweetSpotChangeRate = tunables.ScrumSweetSpotChangeRateMedium;
					break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
					sweetSpotChangeTimer = tunables.ScrumSweetSpotChangeTimerHard;
					sweetSpotChangeRate = tunables.ScrumSweetSpotChangeRateHard;
					break;
			}
		}

		/// <summary>
		/// A computer hooker strikes whenever its hook timer runs out while the ball is in reach.
		/// </summary>
		private void UpdateComputerHook(Team team, float deltaTime)
		{
			if (team.IsHumanControlled)
			{
				return;
			}

			ScrumTeam scrumTeam = team.ScrumTeam;
			scrumTeam.TimeTillNextHook -= deltaTime;
			if (scrumTeam.TimeTillNextHook <= 0.0f && AllowScrumHook && !scrumTeam.IsHooking)
			{
				scrumTeam.HookBall();
				scrumTeam.SetNewHookTimer();
			}
		}

		/// <summary>
		/// Each pack's push is its total power times its capped power stat times the human or CPU
		/// modifier, signed by its direction; the sum drives the scrum, up to the maximum speed.
		/// Packs pushing at nearly the same angle hold each other and the scrum eases to a stop.
		/// Bound players move with the scrum.
		/// </summary>
		private void MoveScrum(float deltaTime)
		{
			ScrumTunables tunables = ScrumTunables.GetInstance();
			ScrumTunables.DifficultyScrumTunables difficultyTunables = tunables.GetDifficultyTunables();
			Team attackingTeam = putInTeam;
			Team defendingTeam = putInTeam.OtherTeam;

			float attackingPushPower = attackingTeam.ScrumTeam.PushPowerStatCapped * (attackingTeam.IsHumanControlled ? difficultyTunables.ScrumPushModifierHuman : difficultyTunables.ScrumPushModifierCPU);
			float defendingPushPower = defendingTeam.ScrumTeam.PushPowerStatCapped * (defendingTeam.IsHumanControlled ? difficultyTunables.ScrumPushModifierHuman : difficultyTunables.ScrumPushModifierCPU);

			float newScrumSpeed = attackingTeam.ScrumTeam.TotalPower * attackingPushPower * deltaTime * attackingTeam.TargetDirection
				+ defendingTeam.ScrumTeam.TotalPower * defendingPushPower * deltaTime * defendingTeam.TargetDirection;

			if (attackingTeam.ScrumTeam.Stamina > 0.0f && defendingTeam.ScrumTeam.Stamina > 0.0f &&
				Mathf.Abs(attackingTeam.ScrumTeam.PushAngle - defendingTeam.ScrumTeam.PushAngle) < tunables.ScrumPushAngleThreshold)
			{
				newScrumSpeed = -Mathf.Sign(scrumSpeed) * Mathf.Min(Mathf.Abs(scrumSpeed), tunables.ScrumPushSameAngleModifier);
			}

			scrumSpeed = Mathf.Clamp(scrumSpeed + newScrumSpeed, -tunables.ScrumPushMaxSpeed, tunables.ScrumPushMaxSpeed);

			// Once the ball is out the winner is settled; until then it follows the drive.
			if (!AllowScrumEnd)
			{
				if (scrumSpeed * attackingTeam.TargetDirection > 0.0f)
				{
					WinningTeam = attackingTeam;
				}
				else if (scrumSpeed * attackingTeam.TargetDirection < 0.0f)
				{
					WinningTeam = defendingTeam;
				}
			}

			Vector3 movement = new Vector3(0.0f, 0.0f, scrumSpeed * deltaTime);
			ScrumPosition += movement;
			for (int i = 0; i < Team.NumPlayers; ++i)
			{
				if (attackingTeam.Players[i].State == Player.PlayerState.ScrumPlayer)
				{
					attackingTeam.Players[i].Position += movement;
				}
				if (defendingTeam.Players[i].State == Player.PlayerState.ScrumPlayer)
				{
					defendingTeam.Players[i].Position += movement;
				}
			}
		}

		/// <summary>
		/// The fed ball can be hooked while it lies between the front rows. Once hooked it is drawn
		/// to the back of the winning pack, and the scrum is decided when it gets there.
		/// </summary>
		private void UpdateBall()
		{
			ScrumTunables tunables = ScrumTunables.GetInstance();
			Ball ball = Referee.Ball;

			AllowScrumHook = !AllowScrumEnd && !ball.IsHeld && ball.Position.DistXZ(ScrumPosition) < tunables.ScrumBallInRangeHooking;

			if (!ScrumBallHooked || ScrumBallTaken)
			{
				return;
			}

			if (WinningTeam == null)
			{
				WinningTeam = ScrumWinningHookTeam;
			}

			WinningTeam.ScrumTeam.GetTheBallOutOfTheScrum();

			// The spot GetTheBallOutOfTheScrum draws the ball to.
			Player numberEight = WinningTeam.GetPlayerByCurrentRole(PlayerRole.NumberEight);
			float distanceToBallSpot = ball.Position.DistXZ(numberEight.Position - numberEight.Forward * 0.5f);

			if (!AllowScrumEnd && distanceToBallSpot < tunables.ScrumBallInRange)
			{
				DecideScrum();
			}

			AllowScrumNumber8PickUp = AllowScrumEnd && distanceToBallSpot < tunables.ScrumBallInRangeNumber8;
		}

		/// <summary>
		/// The ball is out: a pack that won against the head turns the ball over, and a computer
		/// winner chooses its play.
		/// </summary>
		private void DecideScrum()
		{
			AllowScrumEnd = true;

			if (WinningTeam != Referee.PossessionTeam)
			{
				Referee.PossessionTeam = WinningTeam;
				WinningTeam.Passline.ResetAll();
				WinningTeam.Passline.SetHeadPlayer(WinningTeam.GetPlayerByCurrentRole(PlayerRole.ScrumHalf));
			}
			LastScrumTeamPossession = WinningTeam;

			if (!WinningTeam.IsHumanControlled)
			{
				WinningTeam.TacticLogic.ChooseTacticPlay();
			}

			if (Referee.HomeTeam == WinningTeam)
			{
				FormationMeterManager.GetInstance().SetWinner(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME));
				FormationMeterManager.GetInstance().HomeSweetSpot.IsWinning = true;
			}
			else
			{
				FormationMeterManager.GetInstance().SetWinner(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY));
				FormationMeterManager.GetInstance().AwaySweetSpot.IsWinning = true;
			}
		}

		private void ShowSweetSpot(Team team, FormationSweetSpotHUD sweetSpot, ButtonPrompt formationPrompt)
		{
			if (!team.IsHumanControlled)
			{
				return;
			}

			sweetSpot.SetRotation(scrumSweetSpot, team.TargetDirection);
			sweetSpot.SetPosition(ScrumPosition, team.TargetDirection);

			// Only shown while the pack still has stamina.
			if (team.ScrumTeam.Stamina > 0.0f)
			{
				sweetSpot.SetEnabled(true);
				formationPrompt.SetEnabled(true);
				formationPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RStick);
				formationPrompt.SetOpacity(1.0f);
			}
		}

		#endregion
	}
}
