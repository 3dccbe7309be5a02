/*
 * Runs one team's half of a rugby lineout. It fills fixed formation slots with players by role,
 * moves the throw target between pods, and drives the cursor and button prompts for human teams.
 * LineoutUpdate is ticked every frame and advances the timers for cursor visibility, the AI throw,
 * the AI defensive jump and any delayed jump. UpdateLineoutPlayerIndicies, which
 * ResetLineoutOffense calls, must fill the slots first, because the target, jump and pod methods
 * read players at hard-coded slot indices. Each team reaches its opponent through
 * Team.OtherTeam.LineoutTeam: a jump by the team in possession arms the AI defender, and a
 * formation change is copied to both sides.
 */
using System;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay {
	/// <summary>
	/// Adds lineout state on top of FormationTeam's formationPlayers array; the constructor gives
	/// each team its own instance and its own indicator object.
	/// </summary>
	public class LineoutTeam : FormationTeam {
		/// <summary>
		/// Picks which pod jumps. The Target methods only allow Front in SevenMan, and TwoMan has
		/// only a back target.
		/// </summary>
		public enum LineoutThrowTarget {
			Front,
			Middle,
			Back
		}

		/// <summary>
		/// MAX is not a real formation; NextFormation and PreviousFormation use it only to wrap
		/// around.
		/// </summary>
		public enum LineoutFormation {
			SevenMan,
			FiveMan,
			TwoMan,
			MAX
		}

		/// <summary>
		/// Applied as the x and z local scale of the indicator model, with y kept at 1.
		/// </summary>
		private const float cursorScale = 0.2f;
		/// <summary>
		/// Seconds that switchPromptTimer must exceed before a human team's target prompt is
		/// hidden, once SwitchPrompt is set.
		/// </summary>
		private const float SwitchPromptTime = 1f;
		protected LineoutIndicator lineoutIndicator;
		/// <summary>
		/// Set by SetCursorStartPosition and decremented every LineoutUpdate, so it goes negative
		/// after expiry; the cursor hides once it is at or below zero.
		/// </summary>
		private float cursorVisibilityTimer;
		private bool showCursor;
		/// <summary>
		/// Grows only while this team is AI-controlled and in possession; ResetLineoutOffense sets
		/// it back to zero.
		/// </summary>
		private float allowAiThrowTimer;
		/// <summary>
		/// Random delay drawn per difficulty in ResetLineoutOffense; it only counts down after
		/// DefendLineout has been set.
		/// </summary>
		private float defendJumpAITimer;
		/// <summary>
		/// Makes sure the forced AI throw is issued at most once per lineout.
		/// </summary>
		private bool forcedThrow;
		private LineoutThrowTarget throwTarget;
		private float switchPromptTimer;
		private bool showTargetPrompt;
		/// <summary>
		/// Seconds left before a jump scheduled by PrepareForJump fires; only read while
		/// isJumpPending is true.
		/// </summary>
		private float timeUntilJump;
		private bool isJumpPending;

		/// <summary>
		/// Both indices are set in AssignControlIndexes; with a single user they hold the same
		/// controller id.
		/// </summary>
		public SystemControllerIndex ThrowerIndex { get; private set; }
		public SystemControllerIndex JumperControllerIdx { get; private set; }
		public LineoutThrowTarget ThrowTarget { get { return throwTarget; } private set{ throwTarget = value; } }
		public Vector3 ThrowTargetPosition { get; private set; }
		public bool AllowAIThrow { get; private set; }
		/// <summary>
		/// Set on an AI opponent by the possession team's LineoutJump, and cleared by LineoutUpdate
		/// just before the AI jumps, so the AI jumps once.
		/// </summary>
		public bool DefendLineout { get; private set; }
		public bool TappedBall { get; set; }
		public bool TargetChanged { get; set; }
		public bool LineoutSecured { get; set; }
		public bool SwitchPrompt { get; set; }
		public LineoutFormation Formation { get; private set; }
		public bool HasJumped { get; private set; }
		/// <summary>
		/// Stores only the first value written after ForceBackPodPosition becomes false; that write
		/// also turns forcing on, and later writes are ignored until ResetLineoutOffense or
		/// ChangeFormation clears the flag.
		/// </summary>
		private Vector3 backPodPosition = Vector3.zero;
		public Vector3 BackPodPosition {
			get { return backPodPosition; }
			set {
				if (this.ForceBackPodPosition == false)
				{
					this.ForceBackPodPosition = true;
					backPodPosition = value;
				}
			}
		}
		public bool ForceBackPodPosition { get; set; }

		// Constructor
		public LineoutTeam(Team team) {
			// Each team gets its own indicator instance, named Home or Away by the referee's
			// home-team check.
			showCursor = false;
			GameObject go = (GameObject)GameObject.Instantiate(team.Referee.LineoutIndicatorPrefab);
			if (team.Referee.IsHomeTeam(team))
			{
				go.name = "LineoutIndicator(Home)";
			}
			else
			{
				go.name = "LineoutIndicator(Away)";
			}
			lineoutIndicator = go.GetComponent<LineoutIndicator>();
			// One slot per role. Every slot gets a placeholder idle animation here;
			// UpdateLineoutPlayerIndicies assigns the real players.
			formationPlayers = new FormationPlayer[15];
			for (int i = 0; i < formationPlayers.Length; i++) {
				formationPlayers[i] = new FormationPlayer(i, PlayerAnimator.LineoutFrontPodFrontIdle, PlayerAnimator.LineoutFrontPodFrontIdle, 0.0f, 0.0f);

			}
			Formation = LineoutFormation.SevenMan;
		}

		/// <summary>
		/// Drops only the indicator reference before the base class releases its own resources.
		/// </summary>
		public override void ReleaseResources() {
			lineoutIndicator = null;
			base.ReleaseResources();
		}

		/// <summary>
		/// Per-frame tick, in this order: show or hide the cursor, pin the back-pod catcher, run
		/// the AI throw or defend timers (or the human prompt timer), turn the back pod toward a
		/// loose ball, then fire any pending jump.
		/// </summary>
		public void LineoutUpdate(float delta) {
			// Once the timer has run out while the cursor is visible, both home and away lineout
			// prompts are hidden, not only this team's.
			if (cursorVisibilityTimer <= 0.0f && showCursor) {
				showCursor = false;
				lineoutIndicator.SetEnabled(false);

				ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetEnabled(false);
				ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetEnabled(false);
			} else {
				// The cursor reappears only for a human team before the PlayerCatch state and
				// before the throw has started. A random valid controller supplies the user id for
				// the indicator.
				if (cursorVisibilityTimer > 0.0f && !showCursor) {
					if (Team.IsHumanControlled == true && Lineout.GetInstance().State < LineoutState.PlayerCatch && Lineout.GetInstance().HasStartedThrow == false) {
						showCursor = true;
						SetStartingTarget();
						lineoutIndicator.model.transform.localScale = new Vector3(cursorScale, 1f, cursorScale);
						PlayerIndicator.UserIdType user = PlayerIndicator.GetUserIDForSystemController(Team.TeamControllerManager.GetRandomValidControllerId());
						lineoutIndicator.SetupFormationIndicator(user);
						lineoutIndicator.SetEnabled(true);
					}
				}
			}

			cursorVisibilityTimer -= delta;
			// While forcing is on, the back-pod catcher is NumberEight in SevenMan and Number5Lock
			// in FiveMan or TwoMan. The catcher is snapped to backPodPosition whenever FlatEquals
			// with a 0.1 tolerance reports a mismatch.
			if (ForceBackPodPosition)
			{
				Player backPodCatcher = null;
				switch (Formation)
				{
					case LineoutFormation.SevenMan:
						backPodCatcher = Team.GetPlayerByCurrentRole(PlayerRole.NumberEight);
						break;
					case LineoutFormation.FiveMan:
					case LineoutFormation.TwoMan:
						backPodCatcher = Team.GetPlayerByCurrentRole(PlayerRole.Number5Lock);
						break;
				}

				if (Extensions.FlatEquals(backPodCatcher.Position, backPodPosition, 0.1f) == false)
				{
					backPodCatcher.Position = backPodPosition;
				}
			}

			// An AI team never shows the cursor, so it is turned off here if something enabled it.
			if (Team.IsHumanControlled == false) {
				if (showCursor) {
					showCursor = false;
					lineoutIndicator.SetEnabled(false);
				}

				// Possession AI: it may throw once the timer reaches LineoutAllowAIThrowTimer. At
				// LineoutForceThrowTimer, with the ball held and the state WaitingForThrow, the
				// holder is made to throw to the middle and wait for that action to finish.
				if (Team == Team.Referee.PossessionTeam) {
					allowAiThrowTimer += delta;
					if (allowAiThrowTimer >= LineoutTunables.GetInstance().LineoutAllowAIThrowTimer && AllowAIThrow == false) {
						AllowAIThrow = true;
					}

					if (allowAiThrowTimer >= LineoutTunables.GetInstance().LineoutForceThrowTimer && Referee.Ball.IsHeld && Lineout.GetInstance().State == LineoutState.WaitingForThrow && forcedThrow == false) {
						forcedThrow = true;
						Referee.Ball.HoldingPlayer.SetAction(Referee.Ball.HoldingPlayer.LineoutLogic.AILineOutThrow(LineoutThrowTarget.Middle));
						Referee.Ball.HoldingPlayer.BehaviourLogic.WaitForActionsToFinish = true;
					}

				} else if (DefendLineout) {
					if (!RugbyGame.IsPracticeMode() || !PracticeReferee.IsCurrentDrillOfType( PracticeReferee.DrillType.MAUL ) ) {
						if (defendJumpAITimer <= 0.0f) {
							DefendLineout = false;
							AIDetermineDefensiveJumpTarget();
							LineoutJump();
						}
						defendJumpAITimer -= delta;
					}
				}
			} else if (SwitchPrompt && showTargetPrompt) {
				switchPromptTimer += delta;
				if (switchPromptTimer > SwitchPromptTime) {
					showTargetPrompt = false;
				}
			}

			// While the ball is loose, the back-pod player turns toward where it will next bounce.
			if (!Referee.Ball.IsHeld) {
				SetBackPodFacingDirection(Referee.Ball.GetNextBounce());
			}

			// Counts down a jump scheduled by PrepareForJump and fires LineoutJump once, when it
			// reaches zero or less.
			if (isJumpPending)
			{
				timeUntilJump -= delta;
				if (timeUntilJump <= 0f)
				{
					isJumpPending = false;
					LineoutJump();
				}
			}
		}

		/// <summary>
		/// Returns null for any index at or beyond the slot count instead of throwing.
		/// </summary>
		public Player GetPlayerAtFormationIndex(int index) {
			if (index < formationPlayers.Length) {
				return formationPlayers[index].Player;
			}
			return null;
		}

		/// <summary>
		/// Prepares a new lineout. It clears the per-lineout flags and timers, returns to SevenMan,
		/// refills the slots, draws the AI defend-jump delay, binds controllers for human teams and
		/// plays the idle animations.
		/// </summary>
		public void ResetLineoutOffense() {
			AllowAIThrow = false;
			DefendLineout = false;
			TappedBall = false;
			LineoutSecured = false;

			LineoutTunables lineoutTunables = LineoutTunables.GetInstance();
			allowAiThrowTimer = 0.0f;
			forcedThrow = false;
			Formation = LineoutFormation.SevenMan;
			showTargetPrompt = true;
			switchPromptTimer = 0.0f;
			SwitchPrompt = false;
			HasJumped = false;
			ForceBackPodPosition = false;
			isJumpPending = false;

			UpdateLineoutPlayerIndicies();

			// If the difficulty matches none of the three cases, defendJumpAITimer keeps its
			// previous value. Random.Range with float bounds includes both ends.
			switch (GameManager.GetInstance().GetDifficulty())
			{
				case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
					defendJumpAITimer = UnityEngine.Random.Range(lineoutTunables.CPUDefendJumpMinTimeEasy, lineoutTunables.CPUDefendJumpMaxTimeEasy);
					break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
					defendJumpAITimer = UnityEngine.Random.Range(lineoutTunables.CPUDefendJumpMinTimeMedium, lineoutTunables.CPUDefendJumpMaxTimeMedium);
					break;
				case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
					defendJumpAITimer = UnityEngine.Random.Range(lineoutTunables.CPUDefendJumpMinTimeHard, lineoutTunables.CPUDefendJumpMaxTimeHard);
					break;
			}

			// Controllers are only assigned for human teams, after the slots are filled, because
			// the hooker and scrum-half are looked up by role.
			if (Team.IsHumanControlled == true) {
				AssignControlIndexes();
			}

			if (Formation == LineoutFormation.FiveMan)
			{
				SetIdlesFiveMan();
			}
			else
			{
				SetIdles();
			}
		}

		/// <summary>
		/// Plays idles for the front pod (slots 0, 3, 2) and the middle pod (5, 4, 6). The mirrored
		/// clips are used when TargetDirection equals the sign of the ball's x. Example:
		/// TargetDirection 1 and ball x −20 give a sign of −1, so the normal clips play.
		/// </summary>
		private void SetIdles() {
			if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
				formationPlayers[0].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdleMirror);
				formationPlayers[3].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdleMirror);
				formationPlayers[2].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdleMirror);
			} else {
				formationPlayers[0].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdle);
				formationPlayers[3].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdle);
				formationPlayers[2].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdle);
			}

			if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
				formationPlayers[5].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdleMirror);
				formationPlayers[4].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdleMirror);
				formationPlayers[6].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdleMirror);
			} else {
				formationPlayers[5].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdle);
				formationPlayers[4].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdle);
				formationPlayers[6].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdle);
			}

			// Slots 0 and 2 are marked as lineout players here, and ClearLineoutPlayerState sets
			// them back to Free.
			formationPlayers[0].Player.State = Player.PlayerState.LineoutPlayer;
			formationPlayers[2].Player.State = Player.PlayerState.LineoutPlayer;
		}

		/// <summary>
		/// FiveMan uses slots 2, 3 and 5 as its one jumping group, reusing the front-pod idle
		/// clips.
		/// </summary>
		private void SetIdlesFiveMan() {
			if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
				formationPlayers[2].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdleMirror);
				formationPlayers[3].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdleMirror);
				formationPlayers[5].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdleMirror);
			} else {
				formationPlayers[2].Player.Animator.Play(PlayerAnimator.LineoutFrontPodFrontIdle);
				formationPlayers[3].Player.Animator.Play(PlayerAnimator.LineoutFrontPodMiddleIdle);
				formationPlayers[5].Player.Animator.Play(PlayerAnimator.LineoutFrontPodBackIdle);
			}
		}

		public void ClearLineoutPlayerState() {
			formationPlayers[0].Player.State = Player.PlayerState.Free;
			formationPlayers[2].Player.State = Player.PlayerState.Free;
		}

		/// <summary>
		/// Fills slots in role order: LooseheadProp goes into slot 0, the next role into slot 1,
		/// and so on up to role value 15. A suspended hooker first swaps roles with a replacement,
		/// and any suspended role below 9 is swapped with a back, so those slots hold available
		/// players.
		/// </summary>
		public void UpdateLineoutPlayerIndicies() {
			Player hooker = Team.GetPlayerByCurrentRole(PlayerRole.Hooker);
			if (hooker.IsSuspended) {
				Player replacementHooker = FindReplacementHooker();
				Team.SwapRole(replacementHooker, hooker);
			}

			int i = 0;
			for (PlayerRole role = PlayerRole.LooseheadProp; (int)role <= 15; role++) {
				Player targetPlayer = Team.GetPlayerByCurrentRole(role);
				if ((int)role < 9 && targetPlayer.IsSuspended) {
					Player replacement = FindReplacementLineoutPlayer();
					Team.SwapRole(replacement, targetPlayer);
					targetPlayer = replacement;
				}

				formationPlayers[i].Player = targetPlayer;
				formationPlayers[i].Index = i;

				i++;
			}
		}

		/// <summary>
		/// Returns the first player who is not suspended, scanning roles from LooseheadProp up to
		/// role 8. Returns null if all of them are suspended.
		/// </summary>
		public Player FindReplacementHooker() {
			for (PlayerRole role = PlayerRole.LooseheadProp; (int)role < 9; role++) {
				Player p = Team.GetPlayerByCurrentRole(role);
				if (!p.IsSuspended) {
					return p;
				}
			}

			return null;
		}

		/// <summary>
		/// Scans backwards from FullBack while the role value is above 9, and returns the first
		/// player who is not suspended, or null if none is found.
		/// </summary>
		public Player FindReplacementLineoutPlayer() {
			for (PlayerRole role = PlayerRole.FullBack; (int)role > 9; role--) {
				Player p = Team.GetPlayerByCurrentRole(role);
				if (!p.IsSuspended) {
					return p;
				}
			}

			return null;
		}

		/// <summary>
		/// With two or more users, a coin flip decides which of the first two controllers throws
		/// and which jumps; i records the thrower's controller slot. A jumper controller with no
		/// bound player gets the scrum-half, and the hooker is given the ball on controller slot i.
		/// </summary>
		public void AssignControlIndexes() {
			if (Team.TeamControllerManager.UsersConnected > 1) {
				int i = 0;
				if (UnityEngine.Random.value < 0.5f) {
					ThrowerIndex = Team.TeamControllerManager.UserControllers[0].Id;
					JumperControllerIdx = Team.TeamControllerManager.UserControllers[1].Id;
				} else {
					ThrowerIndex = Team.TeamControllerManager.UserControllers[1].Id;
					JumperControllerIdx = Team.TeamControllerManager.UserControllers[0].Id;
					i = 1;
				}

				if (Team.TeamControllerManager.UserControllers[0].Player == null && i == 1) {
					Team.TeamControllerManager.BindPlayerToController(JumperControllerIdx, Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf), true);
				}

				if (Team.TeamControllerManager.UserControllers[1].Player == null && i == 0) {
					Team.TeamControllerManager.BindPlayerToController(JumperControllerIdx, Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf), true);
				}

				Team.TeamControllerManager.SetBallHeld(Team.GetPlayerByCurrentRole(PlayerRole.Hooker), i, true);
			} else {
				// With a single user, one controller does both jobs. If it has no bound player,
				// the possession team gives it the hooker with the ball and the defending team
				// gives it the scrum-half.
				ThrowerIndex = JumperControllerIdx = Team.TeamControllerManager.GetRandomValidControllerId();
				if (Team.TeamControllerManager.UserControllers [0].Player == null) {
					if (Team == Referee.PossessionTeam) {
						Team.TeamControllerManager.SetBallHeld(Team.GetPlayerByCurrentRole(PlayerRole.Hooker), 0, true);
					} else {
						Team.TeamControllerManager.BindPlayerToController(JumperControllerIdx, Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf), true);
					}
				}
			}

			Team.CpuIndicator.SetEnabled (false);
		}

		/// <summary>
		/// Arms the visibility timer for both teams, but only human teams go on to show the cursor.
		/// The possession team also gets an RT prompt 1.5 units up and 1 unit back along
		/// TargetDirection from the out-of-bounds point.
		/// </summary>
		public void SetCursorStartPosition() {
			cursorVisibilityTimer = LineoutTunables.GetInstance().LineoutCursorVisibilityTimer;

			if (Team.IsHumanControlled == false) {
				return;
			}

			showCursor = true;

			if (Team == Referee.PossessionTeam) {
				Vector3 v = Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition;
				v.y += 1.5f;
				v.z -= 1 * Team.TargetDirection;
				ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
				ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RT);
				ButtonPromptManager.GetInstance().GenericPrompt.SetPosition(v);
			}

			SetStartingTarget();
			lineoutIndicator.model.transform.localScale = new Vector3(cursorScale, 1f, cursorScale);

			PlayerIndicator.UserIdType user = PlayerIndicator.GetUserIDForSystemController(this.JumperControllerIdx);
			lineoutIndicator.SetupFormationIndicator(user);
			lineoutIndicator.SetEnabled(true);

			// The HUD side starts on the left unless the home GUI is on the right, and is flipped
			// for the away team. Example: home GUI on the right and this is the away team gives
			// false, then true.
			bool isLeftSide = true;
			if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT) {
				isLeftSide = false;
			}

			if (Team == Referee.AwayTeam) {
				isLeftSide = !isLeftSide;
			}

			if (Team == Referee.PossessionTeam) {
				if (Team.TeamControllerManager.UsersConnected < 2) {
					GameHudViewController.GetInstance().controlPromptManager.AddEasyLineoutOffenseControls(isLeftSide);
				} else {
					GameHudViewController.GetInstance().controlPromptManager.AddLineoutOffenseControls(isLeftSide);
				}
			} else {
				GameHudViewController.GetInstance().controlPromptManager.AddLineoutDefenseControls(isLeftSide);
			}
		}

		/// <summary>
		/// SevenMan and FiveMan start by aiming at the middle; TwoMan, which has no middle, aims at
		/// the back.
		/// </summary>
		private void SetStartingTarget() {
			switch(Formation) {
				case LineoutFormation.SevenMan:
				case LineoutFormation.FiveMan:
					TargetMiddleThrow();
					break;
				case LineoutFormation.TwoMan:
					TargetBackThrow();
					break;
			}
		}

		/// <summary>
		/// Does nothing outside SevenMan. The target is slot 3, and ThrowTargetPosition is a
		/// snapshot of that player's position at the time of the call.
		/// </summary>
		public void TargetFrontThrow() {
			if (Formation == LineoutFormation.FiveMan || Formation == LineoutFormation.TwoMan) {
				return;
			}
			ThrowTarget = LineoutThrowTarget.Front;
			ThrowTargetPosition = formationPlayers[3].Player.Position;
			if (showCursor) {
				lineoutIndicator.SetPosition(formationPlayers[3].Player.Position.x, formationPlayers[3].Player.Position.z);
				PositionPrompts(formationPlayers[3].Player.Position);
			}
		}

		/// <summary>
		/// Uses slot 4 in SevenMan and slot 3 in FiveMan. In TwoMan it returns early, so the
		/// previous target stays.
		/// </summary>
		public void TargetMiddleThrow() {
			if (Formation == LineoutFormation.TwoMan) {
				return;
			}
			int index = 4;
			if (Formation == LineoutFormation.FiveMan) {
				index = 3;
			}

			ThrowTarget = LineoutThrowTarget.Middle;
			ThrowTargetPosition = formationPlayers[index].Player.Position;
			if (showCursor) {
				lineoutIndicator.SetPosition(formationPlayers[index].Player.Position.x, formationPlayers[index].Player.Position.z);
				PositionPrompts(formationPlayers[index].Player.Position);
			}
		}

		public void TargetBackThrow() {
			int index = GetBackLineoutIndex();
			ThrowTarget = LineoutThrowTarget.Back;
			ThrowTargetPosition = formationPlayers[index].Player.Position;
			if (showCursor) {
				lineoutIndicator.SetPosition(formationPlayers[index].Player.Position.x, formationPlayers[index].Player.Position.z);
				PositionPrompts(formationPlayers[index].Player.Position);
			}
		}

		/// <summary>
		/// With the END_ON camera, the possession team's prompt goes 0.3 up and 1.75 back along
		/// TargetDirection, and the defence's goes 2.5 up with no shift. Other cameras use 1.5 up
		/// and 1 back. If GameManager or its options are null, the raw position is used.
		/// </summary>
		private void PositionPrompts(Vector3 position) {
			GameManager gameManager = GameManager.GetInstance();
			if (gameManager != null) {
				GameOptions gameOptions = gameManager.GetGameOptions();

				if (gameOptions != null) {
					if (gameOptions.CurrentCameraSettings == GameSettings.CameraSettings.END_ON) {
						float top = 0.0f;
						float underPlayer = 0.0f;
						if (Team == Referee.PossessionTeam) {
							top = 0.3f;
							underPlayer = 1.75f;
						} else {
							top = 2.5f;
						}

						position.y += top;
						position.z -= underPlayer * Team.TargetDirection;
					} else {
						position.y += 1.5f;
						position.z -= 1 * Team.TargetDirection;
					}
				}
			}

			// The RStick switch-target prompt shows while showTargetPrompt is true, or always for
			// a single-user possession team; otherwise LT is shown.
			if (showTargetPrompt || (Team.TeamControllerManager.UsersConnected < 2 && Team == Referee.PossessionTeam)) {
				if (Team == Referee.HomeTeam) {
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetEnabled(true);
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RStick);
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetPosition (position);
				} else {
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetEnabled(true);
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RStick);
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetPosition (position);
				}
			} else {
				if (Team == Referee.HomeTeam) {
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetEnabled(true);
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_LT);
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetPosition (position);
				} else {
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetEnabled(true);
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_LT);
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetPosition (position);
				}
			}
		}

		/// <summary>
		/// Hides the cursor once the ball leaves the thrower. On non-easy difficulties it hides the
		/// generic prompt, and on easy it hides this team's lineout prompt instead.
		/// </summary>
		public void BallThrownIn() {
			showCursor = false;
			cursorVisibilityTimer = 0.0f;
			lineoutIndicator.SetEnabled(false);

			if (GameManager.GetInstance().GetDifficulty() != GameSettings.AIDifficulty.AI_DIFFICULTY_EASY) {
				ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(false);
			} else {
				if (Team == Referee.HomeTeam) {
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetEnabled(false);
				} else {
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetEnabled(false);
				}
			}
		}

		/// <summary>
		/// Sets this team's guess of the opponent's target. TwoMan and Hard copy the real target.
		/// Easy and Medium copy it with their tunable chance; otherwise FiveMan picks Middle or
		/// Back 50/50 from a second random draw, and other formations pick 0, 1 or 2 uniformly,
		/// since the integer Random.Range excludes 3.
		/// </summary>
		private void AIDetermineDefensiveJumpTarget() {
			if (Formation == LineoutFormation.TwoMan) {
				ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
				return;
			}

			if (Formation == LineoutFormation.FiveMan) {
				switch (GameManager.GetInstance().GetDifficulty()) {
					case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
						if (UnityEngine.Random.value < LineoutTunables.GetInstance().CPUDefendCorrectJumpChanceEasy) {
							ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						} else if (UnityEngine.Random.value <= 0.5f) {
							ThrowTarget = LineoutThrowTarget.Middle;
						} else {
							ThrowTarget = LineoutThrowTarget.Back;
						}
						break;
					case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
						if (UnityEngine.Random.value < LineoutTunables.GetInstance().CPUDefendCorrectJumpChanceMedium) {
							ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						} else if (UnityEngine.Random.value <= 0.5f) {
							ThrowTarget = LineoutThrowTarget.Middle;
						} else {
							ThrowTarget = LineoutThrowTarget.Back;
						}
						break;
					case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
						ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						break;
				}
			} else {
				switch (GameManager.GetInstance().GetDifficulty()) {
					case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
						if (UnityEngine.Random.value < LineoutTunables.GetInstance().CPUDefendCorrectJumpChanceEasy) {
							ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						} else {
							int temp = UnityEngine.Random.Range(0, 3);
							if (temp == 0) {
								ThrowTarget = LineoutThrowTarget.Front;
							} else if (temp == 1) {
								ThrowTarget = LineoutThrowTarget.Middle;
							} else {
								ThrowTarget = LineoutThrowTarget.Back;
							}
						}
						break;
					case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
						if (UnityEngine.Random.value < LineoutTunables.GetInstance().CPUDefendCorrectJumpChanceMedium) {
							ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						} else {
							int temp = UnityEngine.Random.Range(0, 3);
							if (temp == 0) {
								ThrowTarget = LineoutThrowTarget.Front;
							} else if (temp == 1) {
								ThrowTarget = LineoutThrowTarget.Middle;
							} else {
								ThrowTarget = LineoutThrowTarget.Back;
							}
						}
						break;
					case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
						ThrowTarget = Team.OtherTeam.LineoutTeam.ThrowTarget;
						break;
				}
			}
		}

		/// <summary>
		/// Hides a human team's prompt and cursor, triggers the jump animations for the current
		/// formation and sets HasJumped.
		/// </summary>
		public void LineoutJump() {
			if (Team.IsHumanControlled) {
				if (Team == Referee.HomeTeam) {
					ButtonPromptManager.GetInstance().HomeLineoutPrompt.SetEnabled(false);
				} else {
					ButtonPromptManager.GetInstance().AwayLineoutPrompt.SetEnabled(false);
				}

				showCursor = false;
				cursorVisibilityTimer = 0.0f;
				lineoutIndicator.SetEnabled(false);
			}

			switch (Formation) {
				case LineoutFormation.SevenMan:
					LineoutJumpDefault();
					break;
				case LineoutFormation.FiveMan:
					LineoutJumpFiveMan();
					break;
				case LineoutFormation.TwoMan:
					LineoutJumpTwoMan();
					break;
				default:
					break;
			}

			HasJumped = true;
			// When the possession team is human, its RB prompt is removed from that team's HUD
			// side.
			if (Referee.PossessionTeam.IsHumanControlled) {
				bool PlayerIsOnLeft = true;

				if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT) {
					PlayerIsOnLeft = false;
				}
				if (Referee.PossessionTeam == Referee.HomeTeam) {
					GameHudViewController.GetInstance().controlPromptManager.RemoveControlPrompt(ControlPromptManager.ButtonsPrompt.Button_RB, PlayerIsOnLeft);
				} else {
					GameHudViewController.GetInstance().controlPromptManager.RemoveControlPrompt(ControlPromptManager.ButtonsPrompt.Button_RB, !PlayerIsOnLeft);
				}
			}

			// After the possession team jumps, an AI opponent's DefendLineout is set, which starts
			// its defend-jump countdown in LineoutUpdate.
			if (Team == Team.Referee.PossessionTeam) {
				if (Team.OtherTeam.IsHumanControlled == false) {
					Team.OtherTeam.LineoutTeam.DefendLineout = true;
				}
			}

		}
		
		/// <summary>
		/// Front: slots 0, 3 and 2 lose energy and jump, while the middle pod plays its no-jump
		/// clip. Middle: the reverse, using slots 5, 4 and 6.
		/// </summary>
		private void LineoutJumpDefault() {
			if (ThrowTarget == LineoutThrowTarget.Front) {
				formationPlayers[0].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[3].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[2].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[0].Player.Animator.SetTrigger(PlayerAnimator.LineoutFront);
				formationPlayers[3].Player.Animator.SetTrigger(PlayerAnimator.LineoutFront);
				formationPlayers[2].Player.Animator.SetTrigger(PlayerAnimator.LineoutFront);

				formationPlayers[5].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpMiddle);
				formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpMiddle);
				formationPlayers[6].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpMiddle);
			} else if (ThrowTarget == LineoutThrowTarget.Middle) {
				formationPlayers[5].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[4].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[6].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);

				if (UnityEngine.Random.value <= 1f) {
					formationPlayers[5].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
					formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
					formationPlayers[6].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
				} else {
					formationPlayers[5].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
					formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
					formationPlayers[6].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
				}

				formationPlayers[0].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpFront);
				formationPlayers[3].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpFront);
				formationPlayers[2].Player.Animator.SetTrigger(PlayerAnimator.LineoutNoJumpFront);
			} else {
				// Back: only slot 7 animates, and no energy update happens. LineoutDirection is −1
				// on the mirrored side and 1 otherwise, and the tunable chance chooses between the
				// LineoutJump and LineoutBack triggers.
				if (UnityEngine.Random.value < LineoutTunables.GetInstance().LineoutBackCatchAnimationChance) {
					if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
						formationPlayers[7].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
					} else {
						formationPlayers[7].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
					}
					formationPlayers[7].Player.Animator.SetTrigger(PlayerAnimator.LineoutJump);
				} else {
					if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
						formationPlayers[7].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
					} else {
						formationPlayers[7].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
					}
					formationPlayers[7].Player.Animator.SetTrigger(PlayerAnimator.LineoutBack);
				}
			}
		}

		/// <summary>
		/// Middle lifts slots 2, 3 and 5. Any other target is handled as a back catch by slot 4.
		/// </summary>
		private void LineoutJumpFiveMan() {
			if (ThrowTarget == LineoutThrowTarget.Middle) {
				formationPlayers[2].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[3].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				formationPlayers[5].Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.LineoutJump);
				if (UnityEngine.Random.value <= 1f) {
					formationPlayers[2].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
					formationPlayers[3].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
					formationPlayers[5].Player.Animator.SetTrigger(PlayerAnimator.LineoutMiddle);
				} else {
					formationPlayers[2].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
					formationPlayers[3].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
					formationPlayers[5].Player.Animator.SetTrigger(PlayerAnimator.LineoutTap);
				}
			} else {
				if (UnityEngine.Random.value < LineoutTunables.GetInstance().LineoutBackCatchAnimationChance) {
					if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
						formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
					} else {
						formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
					}
					formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutJump);
				} else {
					if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
						formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
					} else {
						formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
					}
					formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutBack);
				}
			}
		}

		/// <summary>
		/// Only slot 4 animates, whatever the ThrowTarget is.
		/// </summary>
		private void LineoutJumpTwoMan() {
			if (UnityEngine.Random.value < LineoutTunables.GetInstance().LineoutBackCatchAnimationChance) {
				if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
					formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
				} else {
					formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
				}
				formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutJump);
			} else {
				if (Team.TargetDirection == Mathf.Sign(Team.Referee.Ball.Position.x)) {
					formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, -1);
				} else {
					formationPlayers[4].Player.Animator.SetInteger(PlayerAnimator.LineoutDirection, 1);
				}
				formationPlayers[4].Player.Animator.SetTrigger(PlayerAnimator.LineoutBack);
			}
		}

		/// <summary>
		/// Turns the back-pod player only when their absolute x is greater than the ball's.
		/// </summary>
		public void SetBackPodFacingDirection(Vector3 target) {
			int index = GetBackLineoutIndex();
			if (Mathf.Abs(formationPlayers[index].Player.Position.x) > Mathf.Abs(Referee.Ball.Position.x)) {
				float angle = Util.GetAngleOfVector(target - formationPlayers[index].Player.Position);
				formationPlayers[index].Player.TargetFacingDirectionRadians = angle;
			}
		}

		/// <summary>
		/// The back catcher is slot 4 in FiveMan and TwoMan, and slot 7 otherwise.
		/// </summary>
		private int GetBackLineoutIndex() {
			switch(Formation) {
				case LineoutFormation.FiveMan:
					return 4;
				case LineoutFormation.TwoMan:
					return 4;
				default:
					return 7;
			}
		}

		/// <summary>
		/// Resets the first eight slots that are still in a lineout idle state. When a maul is
		/// triggered, front-pod slots are left alone so they can carry on into the maul.
		/// </summary>
		public void LineoutFinished() {
			showCursor = false;
			lineoutIndicator.SetEnabled(false);

			ButtonPromptManager.GetInstance().HideButtonPrompts();

			for (int i = 0; i < 8; i++) {
				if (formationPlayers[i].Player.Animator.IsInLineoutIdleState()) {
					if (Referee.TriggerMaul && IsInFrontPod(i) == true) {
						continue ;
					}

					formationPlayers[i].Player.ResetPlayer();
				}
			}
		}

		/// <summary>
		/// Only SevenMan has a front pod catcher (slot 3); every other formation returns false.
		/// </summary>
		public bool IsFrontPodCatcher(Player player) {
			if (Formation == LineoutFormation.SevenMan) {
				FormationPlayer fPlayer = formationPlayers[3];
				return fPlayer != null && fPlayer.Player == player;
			}

			return false;
		}

		public bool IsMidPodCatcher(Player player) {
			FormationPlayer fPlayer = null;
			if (Formation == LineoutFormation.SevenMan) {
				fPlayer = formationPlayers[4];
			} else if (Formation == LineoutFormation.FiveMan) {
				fPlayer = formationPlayers[3];
			}

			return fPlayer != null && fPlayer.Player == player;
		}

		public bool IsBackPodCatcher(Player player) {
			FormationPlayer fPlayer = null;
			if (Formation == LineoutFormation.SevenMan) {
				fPlayer = formationPlayers[7];
			} else if (Formation == LineoutFormation.FiveMan) {
				fPlayer = formationPlayers[4];
			} else if (Formation == LineoutFormation.TwoMan) {
				fPlayer = formationPlayers[4];
			}

			return fPlayer != null && fPlayer.Player == player;
		}

		/// <summary>
		/// Slots 0, 3 and 2 make up the SevenMan front pod, matching SetIdles.
		/// </summary>
		private bool IsInFrontPod(int index) {
			return index == 0 || index == 3 || index == 2;
		}

		/// <summary>
		/// True only when all three front-pod players are in the lineout idle state; the two
		/// methods below test the catch and to-maul states the same way.
		/// </summary>
		public bool FrontPodIdling() {
			return formationPlayers[0].Player.Animator.IsInLineoutIdleState() &&
				formationPlayers[3].Player.Animator.IsInLineoutIdleState() &&
				formationPlayers[2].Player.Animator.IsInLineoutIdleState();
		}

		public bool FrontPodCatching() {
			return formationPlayers[0].Player.Animator.IsInLineoutCatchState() &&
				formationPlayers[3].Player.Animator.IsInLineoutCatchState() &&
				formationPlayers[2].Player.Animator.IsInLineoutCatchState();
		}

		public bool FrontPodToMaul() {
			return formationPlayers[0].Player.Animator.IsInLineoutToMaulState() &&
				formationPlayers[3].Player.Animator.IsInLineoutToMaulState() &&
				formationPlayers[2].Player.Animator.IsInLineoutToMaulState();
		}

		/// <summary>
		/// The possession team may always catch. The defence may catch only if its chosen target
		/// equals the opponent's, for example Back against Back.
		/// </summary>
		public bool AllowCatch() {
			if (Team != Team.Referee.PossessionTeam
				&& ThrowTarget != Team.OtherTeam.LineoutTeam.ThrowTarget) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Wraps from TwoMan, through MAX, back to SevenMan.
		/// </summary>
		public void NextFormation() {
			Formation++;
			if (Formation == LineoutFormation.MAX) {
				Formation = LineoutFormation.SevenMan;
			}
			ChangeFormation();
		}

		/// <summary>
		/// Stepping back from SevenMan first jumps to MAX, so the decrement lands on TwoMan.
		/// </summary>
		public void PreviousFormation() {
			if (Formation == LineoutFormation.SevenMan) {
				Formation = LineoutFormation.MAX;
			}
			Formation--;
			ChangeFormation();
		}

		/// <summary>
		/// Clears back-pod forcing on both teams at once. The transition callback reads Formation
		/// when it runs, copies it to the opponent, resets the teams and replays the SevenMan or
		/// FiveMan idles (TwoMan plays none). It then resets the lineout delay and fires
		/// GameplayTransitionHiddenTaskDone.
		/// </summary>
		private void ChangeFormation() {
			ForceBackPodPosition = false;
			Team.OtherTeam.LineoutTeam.ForceBackPodPosition = false;

			GameplayTransitionManager.StartTransition<DiagonalBarTransition>(() => {
				Team.OtherTeam.LineoutTeam.Formation = Formation;
				Team.Referee.ResetTeams();
				switch(Formation) {
					case LineoutFormation.SevenMan:
						SetIdles();
						Team.OtherTeam.LineoutTeam.SetIdles();
						break;
					case LineoutFormation.FiveMan:
						SetIdlesFiveMan();
						Team.OtherTeam.LineoutTeam.SetIdlesFiveMan();
						break;
				}
				Team.Referee.ResetLineoutDelay();
				GameEventManager.Instance.FireEvent(new GameplayTransitionHiddenTaskDone());
			});
		}

		/// <summary>
		/// Starts the maul slide for the three SevenMan front-pod slots, all with the same
		/// duration.
		/// </summary>
		public void StartSlidingFrontPodForMaul(float slideDuration) {
			formationPlayers[0].Player.LineoutLogic.StartSlidingForMaul(slideDuration);
			formationPlayers[3].Player.LineoutLogic.StartSlidingForMaul(slideDuration);
			formationPlayers[2].Player.LineoutLogic.StartSlidingForMaul(slideDuration);
		}

		/// <summary>
		/// LineoutUpdate fires LineoutJump after the given number of seconds. Calling this again
		/// restarts the delay, and a zero or negative value jumps on the next tick.
		/// </summary>
		public void PrepareForJump(float timeUntilJump)
		{
			isJumpPending = true;
			this.timeUntilJump = timeUntilJump;
		}
	}
}
