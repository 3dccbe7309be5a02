/*
 * Runs one team's side of a scrum. FormScrum resets the per-scrum state, fills gaps left by
 * suspended forwards, and places every active player: forwards go into scrum slots, attacking
 * backs go onto the passline, and defending backs are set up through PositionDefenders. It also
 * picks hook timings from the difficulty setting. Each frame, ScrumUpdate counts down the timers,
 * lets a CPU team push through PushScrum, eases PushPower toward PushPowerTarget and draws the HUD
 * meter. ScrumFeedBall starts the hook timers for both teams, HookBall arms the hook impulse, and
 * EndScrum clears the shared Scrum and HUD state before the formation is left.
 */
namespace PELRILOR.Rugby.Gameplay
{
	using UnityEngine;

	public class ScrumTeam : FormationTeam
	{
		/// <summary>
		/// Cap used for stamina, push power and the meter, and the divisor that turns scrum and
		/// hooking stats into 0-1 fractions.
		/// </summary>
		private const float MaxScrumPowerStat				= 100.0f;
		/// <summary>
		/// Used only by GetScrumHalfPosition: extra push past a goal post, as a fraction of the
		/// player collider radius.
		/// </summary>
		private const float PostClearanceMultiplier			= 0.7f;
		private const float PostClearanceExtraDistance		= 0.5f;
		/// <summary>
		/// Time after the first hook attempt before SwitchPrompt turns on, counted in
		/// Team.deltaTime. This applies to human teams only.
		/// </summary>
		private const float SwitchPromptTime				= 1.0f;

		public Team.ScrumHalfAction ScrumHalfAction			{ get; set; }

		/// <summary>
		/// Written by SetNewHookTimer: a random time in the difficulty range, scaled by the
		/// hooker's stat and floored at minHookTime.
		/// </summary>
		public float TimeTillNextHook						{ get; set; }
		/// <summary>
		/// Counts down in ScrumUpdate. HookBall restarts it from hookTimer.
		/// </summary>
		public float HookTimer								{ get; private set; }
		/// <summary>
		/// Half of the hook duration. When HookTimer drops below it while IsHooking is set,
		/// ScrumUpdate kicks the ball back.
		/// </summary>
		public float HookContactTime						{ get; private set; }

		public bool IsHooking								{ get; private set; }
		public bool HasFinishedSettingUpForScrum			{ get; set; }
		public bool AutoFillScrumMeter						{ get; set; }

		public bool AttemptedFirstHook						{ get; set; }
		public bool SwitchPrompt							{ get; private set; }

		/// <summary>
		/// Floor for TimeTillNextHook, chosen in FormScrum by difficulty and by which team has
		/// possession.
		/// </summary>
		private float minHookTime							= 0.0f;

		/// <summary>
		/// Meter value used while AutoFillScrumMeter is on. It is seeded from TotalPower and grows
		/// by AutoFillRate on each ScrumUpdate call.
		/// </summary>
		private float autoFillMeterValue					= 0.0f;

		/// <summary>
		/// Full hook duration chosen in FormScrum. HookTimer is reloaded from it on every hook.
		/// </summary>
		private float hookTimer								= 0.0f;

		private float switchPromptTimer						= 0.0f;

		/// <summary>
		/// Fade levels for the end-of-scrum meter and sweet spot. Both start at 1 and drop toward 0
		/// in ScrumUpdate.
		/// </summary>
		private float scrumEndMeterOpacity					= 1.0f;
		private float scrumEndSweetSpotOpacity				= 1.0f;

		/// <summary>
		/// Maps a role index (role value minus 1) to a scrum slot in formationPlayers. The two
		/// tables differ only at indices 5 and 6, which swap slots 3 and 4, depending on which side
		/// is blind. For example, index 0 goes to slot 2 in both tables.
		/// </summary>
		private int[] scrumPlayerMappingBlindSideLeft		= new int[] { 2, 0, 1, 6, 5, 4, 3, 7 };
		private int[] scrumPlayerMappingBlindSideRight		= new int[] { 2, 0, 1, 6, 5, 3, 4, 7 };

		public ScrumTeam() : base ()
		{
			// Eight scrum slots, 0 to 7, each with its own enter and idle animation.
			// AddPlayerToScrum assigns players to them through the mapping tables.
			formationPlayers						= new ScrumPlayer[] {
														new ScrumPlayer(0, PlayerAnimator.Scrum01Enter, PlayerAnimator.Scrum01Idle, 0.92f),
														new ScrumPlayer(1, PlayerAnimator.Scrum02Enter, PlayerAnimator.Scrum02Idle, 0.92f),
														new ScrumPlayer(2, PlayerAnimator.Scrum03Enter, PlayerAnimator.Scrum03Idle, 0.92f),
														new ScrumPlayer(3, PlayerAnimator.Scrum04Enter, PlayerAnimator.Scrum04Idle, 0.92f),
														new ScrumPlayer(4, PlayerAnimator.Scrum05Enter, PlayerAnimator.Scrum05Idle, 0.92f),
														new ScrumPlayer(5, PlayerAnimator.Scrum06Enter, PlayerAnimator.Scrum06Idle, 0.92f),
														new ScrumPlayer(6, PlayerAnimator.Scrum07Enter, PlayerAnimator.Scrum07Idle, 0.92f),
														new ScrumPlayer(7, PlayerAnimator.Scrum08Enter, PlayerAnimator.Scrum08Idle, 0.92f) };
		}

		/// <summary>
		/// Sets up a new scrum for this team. It must run for both teams; the defending team
		/// finishes its setup only once the attacking team has set HasFinishedSettingUpForScrum.
		/// </summary>
		public void FormScrum()
		{
			// Clear everything left from the previous scrum. PushPowerStat must start at 0 because
			// AddPlayerToScrum adds to it.
			HasFinishedSettingUpForScrum			= false;
			this.ScrumHalfAction					= Team.ScrumHalfAction.None;
			PushAngle								= -1.0f;
			TeamMomentum							= 1.0f;
			this.aiTimer							= 0.0f;
			this.currentPush						= Vector3.zero;
			this.PushPowerStat						= 0.0f;
			this.PushPowerStatCapped				= 0.0f;
			this.PushPower							= 0.0f;
			this.PushPowerTarget					= 0.0f;
			this.NormalizedPushPowerTarget			= 0.0f;

			this.AutoFillScrumMeter					= false;
			this.autoFillMeterValue					= 0.0f;
			this.scrumEndMeterOpacity				= 1.0f;
			this.scrumEndSweetSpotOpacity			= 1.0f;
			this.AttemptedFirstHook					= false;

			this.SwitchPrompt						= false;
			this.switchPromptTimer					= 0.0f;

			ScrumTunables scrumTunables				= ScrumTunables.GetInstance();

			// If a scrum is already formed, end it first so its HUD and formation state are torn
			// down before EnterFormation runs again.
			if (this.formationType == FormationType.Scrum)
				EndScrum();

			EnterFormation(PELRILOR.Rugby.Gameplay.FormationType.Scrum);

			// Clear the scrum-half options stored on Team from earlier formations.
			Team.FormationScrumHalfPassType			= PassCatchLogic.PassType.Dummy;
			Team.FormationScrumHalfDropGoal			= false;
			Team.FormationScrumHalfOffTheBallInfo	= null;

			if (this.Team.IsHumanControlled)
				this.formationIndicator.SetFormationPosition(Scrum.GetInstance().ScrumPosition.x, Scrum.GetInstance().ScrumPosition.z);

			// Swap backs in for suspended forwards before positioning, so every scrum role lookup
			// below finds an available player.
			UpdateScrumPlayerRoles();

			this.Team.Passline.ResetAll();
			this.Team.Passline.SetHeadPlayer(this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf));

			// forwardXScrumSign mirrors the x offsets of the roles after ScrumHalf when the ball
			// is on the +x side. forwardZScrumSign, combined with TargetDirection, chooses the
			// mapping table.
			int forwardXScrumSign		= 1;

			int forwardZScrumSign		= -1;

			if (Referee.Ball.Position.x > 0.0f)
				forwardZScrumSign = 1;

			// Walks roles in ascending order. Suspended and sidelined players are skipped and keep
			// their current positions.
			for (PlayerRole role = PlayerRole.LooseheadProp; role <= PlayerRole.FullBack; ++role)
			{
				Player player			= this.Team.GetPlayerByCurrentRole(role);

				int roleArrayIndex		= (int)(role) - 1;

				if (player.IsSuspended)
					continue;

				else if (player.IsSidelined)
					continue;

				player.MovementLogic.LevelOfPathfinding				= MovementLogic.PathfindingLevel.AvoidProps;

				player.MovementLogic.ForwardSpeed					= 0.0f;

				if (player.IsLyingDown)
					player.InstantStandUp();

				// The possession scrum half holds the ball and faces -x at a tunable offset. The
				// opposing scrum half takes the fixed scrum-half spot, mirrored by attack
				// direction, and faces upfield.
				if (role == PlayerRole.ScrumHalf)
				{
					if (this.Team == Referee.PossessionTeam)
					{
						Referee.Ball.SetHeldOverride(player);

						Team.Passline.Head.Position		= player.Position;

						Vector3 position				= new Vector3(Scrum.GetInstance().ScrumPosition.x + scrumTunables.ScrumHalfPositionOffset, 0.0f, Scrum.GetInstance().ScrumPosition.z + FieldConstants.Structures.ScrumPositions[roleArrayIndex].z);

						float rotation					= Util.GetAngleOfVector(new Vector3(-1.0f, 0.0f, 0.0f));

						player.SetPositionFacingImmediate(position, rotation);
					}
					else
					{
						Vector3 position				= new Vector3(Scrum.GetInstance().ScrumPosition.x + FieldConstants.Structures.ScrumHalfScrumPosition.x, 0.0f, Scrum.GetInstance().ScrumPosition.z + FieldConstants.Structures.ScrumHalfScrumPosition.z * -(float)this.Team.TargetDirection);

						float rotation					= Util.GetAngleOfVector(new Vector3(0.0f, 0.0f, (float)this.Team.TargetDirection));

						player.SetPositionFacingImmediate(position, rotation);
					}

					player.MovementLogic.MoveVector		= player.Forward;
				}
				else
				{
					// Once set to -1, the sign is never reset, so every later role in this loop is
					// also mirrored.
					if ((int)role >= (int)(PlayerRole.ScrumHalf))
					{
						if (Referee.Ball.Position.x > 0.0f)
							forwardXScrumSign = -1;
					}

					// Table offsets are placed behind the scrum relative to the attack direction.
					// For example, with TargetDirection 1 and a table z of 2, the player stands at
					// ScrumPosition.z - 2.
					Vector3 position					= new Vector3(Scrum.GetInstance().ScrumPosition.x + FieldConstants.Structures.ScrumPositions[roleArrayIndex].x * forwardXScrumSign, 0.0f, Scrum.GetInstance().ScrumPosition.z + FieldConstants.Structures.ScrumPositions[roleArrayIndex].z * -(float)this.Team.TargetDirection);

					float rotation						= Util.GetAngleOfVector(new Vector3(0.0f, 0.0f, (float)this.Team.TargetDirection));

					player.SetPositionFacingImmediate(position, rotation);

					player.MovementLogic.MoveVector		= player.Forward;

					// Roles with a value up to 8 join the scrum. For example, with the ball at x =
					// -5, forwardZScrumSign is -1; with TargetDirection 1 the product is negative,
					// so the BlindSideLeft table is used.
					if ((int)role <= 8)
					{
						if (forwardZScrumSign * this.Team.TargetDirection < 0)
							AddPlayerToScrum(player, scrumPlayerMappingBlindSideLeft[roleArrayIndex]);
						else
							AddPlayerToScrum(player, scrumPlayerMappingBlindSideRight[roleArrayIndex]);
					}
					else
					{
						// Players not in the scrum are freed. Attacking backs other than the full
						// back take their ideal passline slot; the x-slot output is not used.
						player.State = PELRILOR.Rugby.Gameplay.Player.PlayerState.Free;

						if (player.PlayerParticles[0] != null)
							player.PlayerParticles[0].EnableParticles();

						if (this.Team == Referee.PossessionTeam && role != PlayerRole.FullBack)
						{
							float xSlot						= 0.0f;
							int idealXSlot					= this.Team.Passline.GetIdealPasslineSlot(player, out xSlot);

							player.PasslineLogic.JoinPasslineIndex(idealXSlot);
						}
					}
				}
			}

			this.Team.Defense.ResetDefense();

			// Attacking backs are snapped straight to their passline targets, clamped to the
			// field, by setting both Target and Position so they start there without walking.
			if (this.Team == Referee.PossessionTeam)
			{
				this.Team.Passline.UpdatePassline(PELRILOR.Rugby.Gameplay.Referee.GameState.Scrum);

				for (PlayerRole role = PlayerRole.FlyHalf; role < PlayerRole.FullBack; ++role)
				{
					Player player = this.Team.GetPlayerByCurrentRole(role);

					if (player.IsSuspended)
						continue;

					Vector3 passlinePosition				= player.PasslineLogic.GetPasslineTarget();
					passlinePosition.x						= Mathf.Clamp(passlinePosition.x, -31.82f, 31.82f);
					passlinePosition.z						= Mathf.Clamp(passlinePosition.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);

					player.MovementLogic.Target				= passlinePosition;
					player.Position							= passlinePosition;
				}

				HasFinishedSettingUpForScrum				= true;
			}
			else if (Team.OtherTeam.ScrumTeam.HasFinishedSettingUpForScrum)
			{
				PositionDefenders();
			}

			// Only the left wing is checked: if it is at or past the x = ±31.82 edge, it is pulled
			// back to ±30.82.
			Player leftWing		= this.Team.GetPlayerByCurrentRole(PlayerRole.LeftWing);

			if (leftWing.Position.x <= -31.82f)
			{
				leftWing.Position	= new Vector3(-30.82f, leftWing.Position.y, leftWing.Position.z);
			}
			else if (leftWing.Position.x >= 31.82f)
			{
				leftWing.Position	= new Vector3(30.82f, leftWing.Position.y, leftWing.Position.z);
			}

			this.stamina							= MaxScrumPowerStat;
			this.DrivePower							= Tunables.GetInstance().MaxDrivePower;
			this.totalRotation						= 0.0f;

			// Difficulty sets the hook floor, the hook duration (ScrumHookTime times a
			// side-specific speed factor) and the CPU sweet-spot rate. Any other difficulty value
			// leaves the previous values in place.
			switch (GameManager.GetInstance().GetDifficulty())
			{
				case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
				{
					if (this.Team == Referee.PossessionTeam)
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingAttackMinTimeEasy;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.AttackHookSpeedEasy;
					}
					else
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingDefenseMinTimeEasy;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.DefenseHookSpeedEasy;
					}

					this.moveToSweetSpotRate			= scrumTunables.ScrumMoveToSweetSpotRateEasy;
				}
				break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
				{
					if (this.Team == Referee.PossessionTeam)
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingAttackMinTimeMedium;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.AttackHookSpeedMedium;
					}
					else
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingDefenseMinTimeMedium;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.DefenseHookSpeedMedium;
					}

					this.moveToSweetSpotRate			= scrumTunables.ScrumMoveToSweetSpotRateMedium;
				}
				break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
				{
					if (this.Team == Referee.PossessionTeam)
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingAttackMinTimeHard;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.AttackHookSpeedHard;
					}
					else
					{
						this.minHookTime				= scrumTunables.CPUScrumHookingDefenseMinTimeHard;
						this.hookTimer					= scrumTunables.ScrumHookTime * scrumTunables.DefenseHookSpeedHard;
					}

					this.moveToSweetSpotRate			= scrumTunables.ScrumMoveToSweetSpotRateHard;
				}
				break;
			}

			// CPU teams use the plain ScrumHookTime, so the speed factors affect human teams only.
			// minHookTime and moveToSweetSpotRate still come from the difficulty switch.
			if (!this.Team.IsHumanControlled)
				this.hookTimer						= scrumTunables.ScrumHookTime;

			this.HookTimer								= this.hookTimer;
			// For example, a hook duration of 1.0 puts the contact point at 0.5, half way through
			// the countdown.
			this.HookContactTime						= this.HookTimer / 2.0f;

			this.IsHooking								= false;
		}

		/// <summary>
		/// Places the non-possession team's backs by marking opposing passline players or filling
		/// wall slots. Each player is moved instantly, then HasFinishedSettingUpForScrum is set.
		/// </summary>
		public void PositionDefenders()
		{
			// True when the ball is more than 39.82 behind this team relative to its attack
			// direction. In that case the full back also drops into the defensive wall.
			bool backFieldKick						= this.Referee.Ball.Position.z * this.Team.TargetDirection < -39.82f;

			Player fullBack							= this.Team.GetPlayerByCurrentRole(PlayerRole.FullBack);

			if (backFieldKick && fullBack != null && !fullBack.IsSuspended)
			{
				int slot							= 0;

				int type							= this.Team.Defense.GetNearestWallSlot(fullBack, ref slot);

				this.Team.Defense.AddWallPlayer(fullBack, slot, type);
			}

			// First pass assigns roles: a back with no markee marks the nearest unmarked opposing
			// passline player, or takes the nearest wall slot if none is left.
			for (PlayerRole role = PlayerRole.FlyHalf; role < PlayerRole.FullBack; ++role)
			{
				Player player						= this.Team.GetPlayerByCurrentRole(role);

				if (player.IsSuspended)
					continue;

				Player markee						= this.Team.Defense.GetMarkee(player);

				if (markee == null)
				{
					float passlineAdvantage			= 0.0f;
					markee							= this.Team.Defense.GetClosestXUnmarkedOpposingPasslinePlayer(player.Position.x, null, false, ref passlineAdvantage);

					if (markee != null)
					{
						this.Team.Defense.AddMark(player, markee);
					}
					else
					{
						int slot						= 0;
						int type						= this.Team.Defense.GetNearestWallSlot(player, ref slot);

						this.Team.Defense.AddWallPlayer(player, slot, type);
					}
				}
			}

			// Update runs before the second pass so the guard and wall targets reflect the marks
			// just assigned.
			this.Team.Defense.Update();

			for (PlayerRole role = PlayerRole.FlyHalf; role < PlayerRole.FullBack; ++role)
			{
				Player player						= this.Team.GetPlayerByCurrentRole(role);

				if (player.IsSuspended)
					continue;

				Player markee						= this.Team.Defense.GetMarkee(player);

				if (markee != null)
				{
					Vector3 target					= this.Team.Defense.GetGuardTarget(player);

					Vector3 facingTarget			= markee != null ? markee.Position : Referee.Ball.Position;

					// If the ball is not in the attack direction from this player, the player
					// faces the ball instead of the markee.
					if (Mathf.Sign(Referee.Ball.Position.z - player.Position.z) != Mathf.Sign((float)this.Team.TargetDirection))
						facingTarget				= Referee.Ball.Position;

					// HACK - clamping to the edge of the playing field from odd scrum positions
					target							= new Vector3(Mathf.Clamp(target.x, -31.82f, 31.82f),
																	target.y,
																	Mathf.Clamp(target.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ));

					player.MovementLogic.Target		= target;
					player.Position					= target;

					player.MovementLogic.SetFaceTarget(facingTarget);
				}
				else
				{
					Vector3 target = this.Team.Defense.GetWallPosition(player);
					// HACK - clamping to the edge of the playing field from odd scrum positions
					target							= new Vector3(Mathf.Clamp(target.x, -31.82f, 31.82f),
																	target.y,
																	Mathf.Clamp(target.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ));
					player.MovementLogic.Target		= target;
					player.Position					= target;
				}
			}

			if (backFieldKick && fullBack != null && !fullBack.IsSuspended)
			{
				// HACK - clamping to the edge of the playing field from odd scrum positions
				Vector3 target						= this.Team.Defense.GetWallPosition(fullBack);
				target								= new Vector3(Mathf.Clamp(target.x, -31.82f, 31.82f),
																	target.y,
																	Mathf.Clamp(target.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ));
				fullBack.MovementLogic.Target		= target;
				fullBack.Position					= target;
			}

			HasFinishedSettingUpForScrum			= true;
		}

		/// <summary>
		/// Puts player into scrum slot index, starts its enter animation and makes the behaviour
		/// wait for it to finish. It also adds the player's scrum power to the team total.
		/// </summary>
		private void AddPlayerToScrum(Player player, int index)
		{
			this.formationPlayers[index].Player = player;
			// Slot indices are zero-based, and the stored Index matches the slot.
			this.formationPlayers[index].Index	= index;

			player.SetAction(this.formationPlayers[index].Enter(Player.PlayerState.ScrumPlayer));
			player.BehaviourLogic.WaitForActionsToFinish	= true;

			player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Scrummaging);

			if (player.PlayerParticles[0] != null)
				player.PlayerParticles[0].DisableParticles();

			PushPowerStat				+= player.Attributes.GetScrumPower();
			// The total is floored at TeamScrumStatMin and divided by 100. For example, a total of
			// 350 with a minimum of 400 gives 4.0.
			PushPowerStatCapped			 = Mathf.Max(ScrumTunables.GetInstance().TeamScrumStatMin, PushPowerStat) / MaxScrumPowerStat;
		}

		/// <summary>
		/// Takes this team out of the scrum. It clears the shared Scrum state, makes scrum players
		/// search for new behaviour, blanks both HUD meters and then leaves the formation.
		/// </summary>
		public void EndScrum()
		{
			if (Scrum.Exists())
				Scrum.GetInstance().State				= Scrum.ScrumState.NotInScrum;

			for (int i = 0; i < Team.NumPlayers; ++i)
				if (this.Team.Players[i].State == PELRILOR.Rugby.Gameplay.Player.PlayerState.ScrumPlayer)
					this.Team.Players[i].BehaviourLogic.ForceBehaviourSearch = true;

			this.ScrumHalfAction			= Team.ScrumHalfAction.None;

			this.formationIndicator.SetEnabled(false);
			FormationMeterManager.GetInstance().SetFormationTeamEnabled(FormationMeterManager.FormationMeterStatus.None);
			// Inner bars are reset on both sides with 0 power and a sweet-spot value of 1,
			// matching what ScrumUpdate shows when the scrum end is not allowed.
			FormationMeterManager.GetInstance().SetInnerBarPercentage(PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), (float)0.0f, (float)1.0f);
			FormationMeterManager.GetInstance().SetInnerBarPercentage(PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), (float)0.0f, (float)1.0f);

			// hide the UI
			InGameHUDManager.GetInstance().HideAllControlUI();

			ExitFormation();
		}

		/// <summary>
		/// Picks the wait before the next hook: a random time in the difficulty and possession
		/// range, scaled by the hooker's stat divided by 100.
		/// </summary>
		public void SetNewHookTimer()
		{
			float hookingStat							= this.Team.GetPlayerByCurrentRole(PlayerRole.Hooker).Attributes.GetHooking();
			float newHookTime							= 0.0f;

			switch (GameManager.GetInstance().GetDifficulty())
			{
				case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
				{
					if (this.Team == Referee.PossessionTeam)
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingAttackMinTimeEasy, ScrumTunables.GetInstance().CPUScrumHookingAttackMaxTimeEasy);
					else
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingDefenseMinTimeEasy, ScrumTunables.GetInstance().CPUScrumHookingDefenseMaxTimeEasy);
				}
				break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
				{
					if (this.Team == Referee.PossessionTeam)
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingAttackMinTimeMedium, ScrumTunables.GetInstance().CPUScrumHookingAttackMaxTimeMedium);
					else
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingDefenseMinTimeMedium, ScrumTunables.GetInstance().CPUScrumHookingDefenseMaxTimeMedium);
				}
				break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
				{
					if (this.Team == Referee.PossessionTeam)
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingAttackMinTimeHard, ScrumTunables.GetInstance().CPUScrumHookingAttackMaxTimeHard);
					else
						newHookTime						= UnityEngine.Random.Range(ScrumTunables.GetInstance().CPUScrumHookingDefenseMinTimeHard, ScrumTunables.GetInstance().CPUScrumHookingDefenseMaxTimeHard);
				}
				break;
			}

			// A higher hooking stat gives a longer time. For example, 2.0 with a stat of 80 gives
			// 1.6, and a minHookTime of 1.8 raises it to 1.8. An unknown difficulty leaves
			// newHookTime at 0, so the result is minHookTime.
			this.TimeTillNextHook						= Mathf.Max(this.minHookTime, newHookTime * (hookingStat / MaxScrumPowerStat));
		}

		/// <summary>
		/// Returns a point 2 units behind the number eight, pushed sideways along x out of any of
		/// the first four goal-post obstructions it overlaps.
		/// </summary>
		public Vector3 GetScrumHalfPosition()
		{
			float offsetBehindPlayer	= 2.0f;
			Player numberEight			= this.Team.GetPlayerByCurrentRole(PlayerRole.NumberEight);
			Player scrumHalf			= this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);

			Vector3 scrumHalfPosition	= numberEight.Position - offsetBehindPlayer * numberEight.Forward;

			for (int i = 0; i < 4; ++i)
			{
				float clearanceDistance			= PathfindingTunables.GetInstance().PlayerColliderRadius + FieldConstants.Structures.GoalPostObstructions[i].Radius + PostClearanceExtraDistance; 
				float distToPost				= scrumHalfPosition.DistXZ(FieldConstants.Structures.GoalPostObstructions[i].Position);
			
				if (distToPost < clearanceDistance)
				{
					// The push direction comes from the scrum half's current x relative to the
					// post, not from the computed point. Mathf.Sign(0) gives +1.
					float awayFromPostDir		= Mathf.Sign(scrumHalf.Position.x - FieldConstants.Structures.GoalPostObstructions[i].Position.x);
				
					// The push covers the overlap plus 0.7 collider radii. For example, with a
					// collider of 0.4, a post of 0.1 and a clearance of 1.0, a distance of 0.6
					// moves x by 0.4 + 0.28 = 0.68.
					scrumHalfPosition.x			+= awayFromPostDir * (clearanceDistance - distToPost + PathfindingTunables.GetInstance().PlayerColliderRadius * PostClearanceMultiplier);
				}
			}

			return scrumHalfPosition;
		}

		/// <summary>
		/// Per-frame scrum tick: runs timers, applies the hook impulse, pushes for a CPU team,
		/// eases the power meter and feeds the HUD.
		/// </summary>
		public void ScrumUpdate()
		{
			this.aiTimer -= this.Team.deltaTime;

			if (this.HookTimer > 0.0f)
				this.HookTimer -= this.Team.deltaTime;

			// Clearing IsHooking makes the backward impulse along the hooker's facing fire only
			// once per HookBall.
			if (this.HookTimer < this.HookContactTime && this.IsHooking)
			{
				this.IsHooking = false;
				Referee.Ball.rigidbody.AddForce(ScrumTunables.GetInstance().ScrumHookForce * -Team.GetPlayerByCurrentRole(PlayerRole.Hooker).Forward, ForceMode.Impulse);
			}

			if (this.Team.IsHumanControlled)
			{
				this.formationIndicator.SetFormationPosition(Scrum.GetInstance().ScrumPosition.x, Scrum.GetInstance().ScrumPosition.z);

				if (this.AttemptedFirstHook && !this.SwitchPrompt)
				{
					this.switchPromptTimer			+= this.Team.deltaTime;

					if (this.switchPromptTimer > SwitchPromptTime)
						this.SwitchPrompt			= true;
				}
			}

			// A CPU team pushes here with no input. This method does not push for a human team.
			if (!Team.IsHumanControlled)
				PushScrum(Vector3.zero);

			if (this.PushPowerTarget == 0.0f)
				this.NormalizedPushPower	= ScrumTunables.GetInstance().ScrumOpacityMin;

			// PushPower moves toward PushPowerTarget by at most deltaTime × ScrumMeterSpeed. For
			// example, with a target of 80, power 50, speed 60 and delta 0.1, power becomes 56.
			float  changeToMeter			= this.Team.deltaTime * ScrumTunables.GetInstance().ScrumMeterSpeed;

			if (UnityEngine.Mathf.Abs(this.PushPowerTarget - this.PushPower) > changeToMeter)
				this.PushPower				+= changeToMeter * UnityEngine.Mathf.Sign(this.PushPowerTarget - this.PushPower);
			else
				this.PushPower				= this.PushPowerTarget;

			this.PushPower				= UnityEngine.Mathf.Clamp(this.PushPower, 0.0f, MaxScrumPowerStat);

			// The target is cleared every frame, so unless PushScrum sets it again before the next
			// tick, the meter drains toward 0.
			this.PushPowerTarget		= 0.0f;

			float totalScrumPower		= 0.0f;

			if (this.AutoFillScrumMeter)
			{
				// The auto-fill value is seeded from TotalPower the first time, then grows by a
				// fixed AutoFillRate per call that is not scaled by deltaTime.
				if (this.autoFillMeterValue.EqualsFloat(0.0f))
					this.autoFillMeterValue = this.TotalPower;

				this.autoFillMeterValue	+= ScrumTunables.GetInstance().AutoFillRate;

				// Once the auto-filled meter reaches 100, both meter sides fade using
				// Time.deltaTime, and the normalized target follows that opacity.
				if (this.autoFillMeterValue >= MaxScrumPowerStat)
				{
					this.scrumEndMeterOpacity -= Time.deltaTime * ScrumTunables.GetInstance().FadeMeterRate;
					FormationMeterManager.GetInstance().SetMeterSideOpacity(Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), this.scrumEndMeterOpacity);
					FormationMeterManager.GetInstance().SetMeterSideOpacity(Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), this.scrumEndMeterOpacity);
				}

				this.NormalizedPushPowerTarget = UnityEngine.Mathf.Max(this.scrumEndMeterOpacity, 0.0f);

				totalScrumPower			= this.autoFillMeterValue;
			}
			else
				totalScrumPower			= this.TotalPower;

			// The sweet spot and prompts fade once either scrum half has chosen an action or this
			// team's stamina is exhausted.
			if (this.Team.FormationScrumHalfAction != Team.ScrumHalfAction.None || this.Team.OtherTeam.FormationScrumHalfAction != Team.ScrumHalfAction.None || this.Team.ScrumTeam.Stamina <= 0.0f)
			{
				this.scrumEndSweetSpotOpacity -= Time.deltaTime * ScrumTunables.GetInstance().FadeSweetSpotRate;

				if (this.Team.IsHumanControlled)
				{
					Scrum.GetInstance().ShowPrompts = false;

					if (this.Team == Referee.HomeTeam)
					{
						FormationMeterManager.GetInstance().HomeSweetSpot.SetOpacity(this.scrumEndSweetSpotOpacity);
						FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity(this.scrumEndSweetSpotOpacity);
					}
					else
					{
						FormationMeterManager.GetInstance().AwaySweetSpot.SetOpacity(this.scrumEndSweetSpotOpacity);
						FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity(this.scrumEndSweetSpotOpacity);
					}
				}
			}

			// A sweet-spot value of 1 is shown until the scrum is allowed to end.
			float sweetSpotValue		= Scrum.GetInstance().AllowScrumEnd ? this.NormalizedPushPowerTarget : 1.0f;

			if (this.Team == Referee.HomeTeam)
			{
				FormationMeterManager.GetInstance().SetInnerBarPercentage(Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), UnityEngine.Mathf.Min(totalScrumPower, MaxScrumPowerStat), sweetSpotValue);
				FormationMeterManager.GetInstance().HomeSweetSpot.SetColour(UnityEngine.Mathf.Min(totalScrumPower, MaxScrumPowerStat));
			}
			else
			{
				FormationMeterManager.GetInstance().SetInnerBarPercentage(Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), UnityEngine.Mathf.Min(totalScrumPower, MaxScrumPowerStat), sweetSpotValue);
				FormationMeterManager.GetInstance().AwaySweetSpot.SetColour(UnityEngine.Mathf.Min(totalScrumPower, MaxScrumPowerStat));
			}

			FormationMeterManager.GetInstance().SetFormationMeterPosition(Scrum.GetInstance().ScrumPosition);
		}

		/// <summary>
		/// Marks the ball as fed, announces ball in play and switches the meter to scrum mode. It
		/// sets new hook timers for both teams, so one call covers the whole scrum.
		/// </summary>
		public void ScrumFeedBall()
		{
			Scrum.GetInstance().ScrumBallFed		= true;

			GameEventManager.Instance.FireEvent<PELRILOR.Rugby.GameEvents.BallInPlay>(new PELRILOR.Rugby.GameEvents.BallInPlay());
			FormationMeterManager.GetInstance().SetFormationTeamEnabled(FormationMeterManager.FormationMeterStatus.Scrum);
			Menu.GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();

			// Starts the window in which a first hook earns momentum (see HookBall).
			Scrum.GetInstance().MomentumTimer		= ScrumTunables.GetInstance().TeamMomentumTimeBeforeTimerExpire;
			Referee.HomeTeam.ScrumTeam.SetNewHookTimer();
			Referee.AwayTeam.ScrumTeam.SetNewHookTimer();
		}

		/// <summary>
		/// Opens a momentum period: the timer is set to the duration and TeamMomentum to the bonus.
		/// </summary>
		private void GiveTeamMomentum()
		{
			Scrum.GetInstance().MomentumTimer		= ScrumTunables.GetInstance().TeamMomentumDuration;
			this.TeamMomentum						= ScrumTunables.GetInstance().TeamMomentumBonus;
		}

		/// <summary>
		/// Puts momentum back to neutral: timer 0 and a multiplier of 1.
		/// </summary>
		private void RemoveTeamMomentum()
		{
			Scrum.GetInstance().MomentumTimer		= 0.0f;
			this.TeamMomentum						= 1.0f;
		}

		/// <summary>
		/// Has an effect only while hooking is allowed. The first team to hook is recorded as the
		/// winner and gains momentum if the feed window is still open. Each call while the ball is
		/// loose restarts the hook countdown.
		/// </summary>
		public void HookBall()
		{
			if (Scrum.GetInstance().AllowScrumHook)
			{
				if (!Scrum.GetInstance().ScrumBallHooked)
				{
					Scrum.GetInstance().ScrumWinningHookTeam	= this.Team;

					Scrum.GetInstance().ScrumBallHooked			= true;

					if (Scrum.GetInstance().MomentumTimer > 0.0f)
						GiveTeamMomentum();
				}

				if (!Referee.Ball.IsHeld)
				{
					this.HookTimer				= this.hookTimer;
					this.IsHooking				= true;
				}
			}
		}

		/// <summary>
		/// Acts only while the ball is loose, not taken and not being kicked or passed. It aims the
		/// ball at a point 0.5 behind the number eight.
		/// </summary>
		public void GetTheBallOutOfTheScrum()
		{
			if (!Referee.Ball.IsHeld && (!Scrum.GetInstance().ScrumBallTaken && (!Referee.Ball.IsBeingKicked && !Referee.Ball.IsBeingPassed)))
			{
				Player numberEight			= this.Team.GetPlayerByCurrentRole(PlayerRole.NumberEight);
				Vector3 position			= numberEight.Position + numberEight.Forward * -0.5f;
				Vector3 hookForce			= position - Referee.Ball.Position;
			
				// Speed scales with distance. For example, a gap of 1.5 with ScrumHookForce 4
				// gives a velocity of magnitude 6.
				Referee.Ball.Velocity		= hookForce * ScrumTunables.GetInstance().ScrumHookForce;
			}
		}

		/// <summary>
		/// Sets this frame's push target from CPU tactics or from human stick input, and returns a
		/// controller vibration (y component only). It returns zero whenever pushing is not
		/// allowed.
		/// </summary>
		public Vector2 PushScrum(Vector3 direction)
		{
			Vector2 scrumVibration		= Vector2.zero;

			if (Scrum.GetInstance().AllowScrumPush)
			{
				ScrumTunables scrumTunables				= ScrumTunables.GetInstance();

				if (!this.Team.IsHumanControlled)
				{
					// FormScrum sets PushAngle to -1, so the first CPU call picks a random push.
					if (this.PushAngle < 0.0f)
						SetRandomPush();

					CalculateTacticChances(Scrum.GetInstance().WinningTeam == this.Team, this.Team.OtherTeam.ScrumTeam.TeamMomentum);
					FormationTactic tactic					= GetFormationTactic();

					switch (tactic)
					{
						case FormationTactic.Push:
						{
							// The CPU steers its push toward the sweet spot over time. An angle of
							// 45° gives temp 0.75, so the target is 75.
							this.currentPush				= Vector3.Lerp(this.currentPush, Scrum.GetInstance().GetScrumSweetSpot(this.Team), this.Team.deltaTime * this.moveToSweetSpotRate);
							PushAngle						= Vector3.Angle(this.currentPush, Scrum.GetInstance().GetScrumSweetSpot(this.Team));

							float temp						= 1.0f - PushAngle / 180.0f;

							this.PushPowerTarget			= temp * MaxScrumPowerStat;
							this.NormalizedPushPowerTarget	= Mathf.Clamp(temp, scrumTunables.ScrumOpacityMin, scrumTunables.ScrumOpacityMax);

							switch (GameManager.GetInstance().GetDifficulty())
							{
								case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
								{
									PushPowerTarget += this.NormalizedPushPower / scrumTunables.CPUScrumPowerModifierEasy;
								}
								break;

								case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
								{
									PushPowerTarget += this.NormalizedPushPower / scrumTunables.CPUScrumPowerModifierMedium;
								}
								break;

								case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
								{
									PushPowerTarget += this.NormalizedPushPower / scrumTunables.CPUScrumPowerModifierHard;
								}
								break;
							}
						}
						break;

						// Leaves the targets alone. ScrumUpdate cleared PushPowerTarget on the
						// previous frame, so holding back means a target of 0.
						default:
						{
							// hold back and do nothing
						}
						break;
					}
				}
				else if (direction != Vector3.zero)
				{
					// Input away from the push direction for the active camera counts as no push.
					// Side-on compares x with the attack direction; end-on compares z with
					// possession.
					if ((((this.Team.TargetDirection == -1 && direction.x > 0.0f) || (this.Team.TargetDirection == 1 && direction.x < 0.0f)) && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.SIDE_ON) ||
						(((this.Team != Referee.PossessionTeam && direction.z > 0.0f) || (this.Team == Referee.PossessionTeam && direction.z < 0.0f)) && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON))
					{
						PushAngle							= -90.0f;
						PushPowerTarget						= 0.0f;
						NormalizedPushPowerTarget			= 0.0f;
					}
					else
					{
						PushAngle							= Vector3.Angle(direction, Scrum.GetInstance().GetScrumSweetSpot(this.Team));

						float temp							= 1.0f - PushAngle / 180.0f;
						PushPowerTarget						= temp * MaxScrumPowerStat;
						NormalizedPushPowerTarget			= Mathf.Clamp(temp, scrumTunables.ScrumOpacityMin, scrumTunables.ScrumOpacityMax);

						switch (GameManager.GetInstance().GetDifficulty())
						{
							case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
							{
								PushPowerTarget += this.NormalizedPushPower / scrumTunables.ScrumPowerModifierEasy;
							}
							break;

							case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
							{
								PushPowerTarget += this.NormalizedPushPower / scrumTunables.ScrumPowerModifierMedium;
							}
							break;

							case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
							{
								PushPowerTarget += this.NormalizedPushPower / scrumTunables.ScrumPowerModifierHard;
							}
							break;
						}
					}
				}
				else
				{
					// No input is handled like pulling back: angle -90 and no power.
					PushAngle								= -90.0f;
					PushPowerTarget							= 0.0f;
					NormalizedPushPowerTarget				= 0.0f;
				}
			
				// Vibration applies only when both teams' angles are close. For example, 85 and 85
				// with a threshold of 30 give |170 - 180| / 30 ≈ 0.33. It is zero when this team
				// is not pushing and halved when the push types differ.
				if (Mathf.Abs(PushAngle - this.Team.OtherTeam.ScrumTeam.PushAngle) < scrumTunables.ScrumPushAngleVibrationThreshold)
				{
					float vibe								= Mathf.Abs(PushAngle + this.Team.OtherTeam.ScrumTeam.PushAngle -180.0f) / scrumTunables.ScrumPushAngleVibrationThreshold;
								
					if (PushAngle < 0.0f)
						vibe								= 0.0f;

					scrumVibration							= new Vector2(0.0f, vibe);

					if (PushType != this.Team.OtherTeam.ScrumTeam.PushType)
						scrumVibration						*= 0.5f;
				}

				if (ScrumTunables.GetInstance().ScrumDisableVibration)
					scrumVibration							*= 0.0f;

				if (scrumTunables.ScrumAlwaysFullStamina)
					stamina									= MaxScrumPowerStat;

				// An exhausted team is clamped to 0 stamina and loses all push power and
				// vibration.
				if (stamina <= 0.0f)
				{
					stamina									= 0.0f;
					PushPowerTarget							= 0.0f;
					NormalizedPushPowerTarget				= 0.0f;
					scrumVibration							*= 0.0f;
				}
			}

			return scrumVibration;
		}

		/// <summary>
		/// Drains stamina at the base rate. It adds curve-scaled extra loss only when this team's
		/// PushAngle is larger than the opponent's, and more again when its summed scrum stat is
		/// lower.
		/// </summary>
		public void UpdateStamina()
		{
			float normalStaminaLossRate		= ScrumTunables.GetInstance().StaminaLossBaseRate;
			float staminaLossRate			= normalStaminaLossRate;

			if (this.PushAngle > this.Team.OtherTeam.ScrumTeam.PushAngle)
			{
				// The difference is in half-turns. For example, 90° against 45° gives 0.25, which
				// is fed to the angle curve.
				float difference			= PushAngle / 180.0f - this.Team.OtherTeam.ScrumTeam.PushAngle / 180.0f;
				staminaLossRate				+= ScrumTunables.GetInstance().PushAngleStaminaLossRate.Evaluate(difference) * normalStaminaLossRate;

				if (PushPowerStat < this.Team.OtherTeam.ScrumTeam.PushPowerStat)
				{
					difference		= this.Team.OtherTeam.ScrumTeam.PushPowerStat / MaxScrumPowerStat - PushPowerStat / MaxScrumPowerStat;
					staminaLossRate	+= ScrumTunables.GetInstance().StatStaminaLossRate.Evaluate(difference) * normalStaminaLossRate;
				}
			}

			// No floor here; PushScrum clamps stamina at 0.
			this.stamina					-= this.Team.deltaTime * staminaLossRate;
		}

		/// <summary>
		/// For each role before ScrumHalf whose player is suspended, swaps in a back so the scrum
		/// roles can be filled.
		/// </summary>
		private void UpdateScrumPlayerRoles()
		{
			for (PlayerRole role = PlayerRole.LooseheadProp; role < PlayerRole.ScrumHalf; ++role)
			{
				Player player	= this.Team.GetPlayerByCurrentRole(role);

				if (player.IsSuspended)
				{
					Player replacement	= FindReplacementScrumlayer();

					this.Team.SwapRole(replacement, player);

					player				= replacement;
				}
			}
		}

		/// <summary>
		/// Searches from FullBack down to just after ScrumHalf and returns the first back not
		/// suspended, so the full back is tried first. Returns null if all are suspended.
		/// </summary>
		private Player FindReplacementScrumlayer()
		{
			for (PlayerRole role = PlayerRole.FullBack; role > PlayerRole.ScrumHalf; --role)
			{
				Player player = this.Team.GetPlayerByCurrentRole(role);

				if (!player.IsSuspended)
					return player;
			}

			return null;
		}
	}
}
