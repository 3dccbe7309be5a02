/*
 * Base class for one user's in-match input handler: subclasses implement ControllerUpdate and
 * OnHandleInput, and shared helpers read the current game's referee and map a team to its HUD
 * side. OnHandleDPadInput is meant to be called once per input tick, since its countdown subtracts
 * Time.deltaTime. It drives a small tactics menu in the player info bar, with up and down for
 * defence and left and right for offence. Its open state and countdown live in three private
 * fields on each instance. SimplifiedController is a plain snapshot of one gamepad state, copied
 * field by field from InputLib's pad state.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
	public abstract class InputController {
		/// <summary>
		/// Fetched from the game singleton on every access rather than cached, so it follows
		/// whichever referee the current RugbyGame holds.
		/// </summary>
		protected Referee refPointer{
			get{
				return RugbyGame.GetInstance().Referee;
			}
		}
		protected const float ANALOG_THRESHOLD = 0.5f;

		/// <summary>
		/// Returns NONE when the HUD does not exist or the team is neither the referee's home nor
		/// away team; otherwise the HUD decides which side the HOME or AWAY setting is drawn on.
		/// </summary>
		protected Menu.GameHudViewController.Side GetTeamGUISide(Team team) {
			Menu.GameHudViewController.Side side = Menu.GameHudViewController.Side.NONE;

			if(Menu.GameHudViewController.Exists()) {
				if(refPointer.HomeTeam == team) {
					side = Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
				}else if(refPointer.AwayTeam == team) {
					side = Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
				}
			}
			return side;
		}

		protected void OnHandleDebugDrillControls(UserController userController) {

			if(GameManager.GetInstance().GetGameData().GameCondition == GameData.GameType.PRACTICE) {
				if(RugbyGame.IsPracticeMode()) {
				}
			}
		}
		
		/// <summary>
		/// Virtual auto-property; KickOffController checks it before vibrating the pad on a kick.
		/// </summary>
		public virtual bool Enabled {
			get; 
			set;
		}

		public abstract void ControllerUpdate(UserController userController);

		public abstract void OnHandleInput(UserController userController);

		/// <summary>
		/// Empty hook; overrides such as KickOffController's unregister their event listeners and
		/// then call this base.
		/// </summary>
		public virtual void OnDestroy() {
		}
		
		/// <summary>
		/// Called when the controller has been removed. This controller will no longer be used.
		/// </summary>
		/// <remarks>
		/// This is where you would destroy any objects made for this input controller.
		/// </remarks>
		public virtual void OnControllerRemoved() {
		}

		/// <summary>
		/// Each D-pad direction is tested on its own in the same call, so directions pressed
		/// together are all applied in the order up, down, left, right. For example, up and down
		/// together first open the defence menu and then at once decrement the defence tactic.
		/// </summary>
		public void OnHandleDPadInput(UserController userController) {
			Team team = userController.Team;
			Menu.GameHudViewController.Side side = GetTeamGUISide(team);

			SystemControllerIndex controllerIndex = userController.Id;

			InputLib.IPadState leftState = GamePad.GetState(controllerIndex);

			// Returns before the countdown at the end runs, so an open menu neither ticks down nor
			// closes during a gameplay transition.
			if(GameplayTransitionManager.IsPlayingTransition) {
				return;
			}

			// The first press of up or down only opens the defence menu, closing the offence one
			// if it is open, and shows the current tactic; only presses made while it is already
			// open change the tactic.
			if(leftState.DPad.Up == InputLib.ButtonState.Down) {

				if(showTacticsMenuDefense) {
					team.IncrementTacticDefense();
					if(side ==  Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetDefenceTactic(team.DefenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetDefenceTactic(team.DefenseTactic);
					}
				}else {
					if(showTacticsMenuOffense) {
						showTacticsMenuOffense = false;
						Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.DISABLED);
					}
					showTacticsMenuDefense = true;
					
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetDefenceTactic(team.DefenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetDefenceTactic(team.DefenseTactic);
					}

					Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE);
				}
				// Every handled press restarts the countdown from the tunable, so the menu stays
				// up while the player keeps pressing.
				showTacticsMenuTimer = Tunables.GetInstance().TacticsMenuTimer;
			}
			if(leftState.DPad.Down == InputLib.ButtonState.Down) {

				if(showTacticsMenuDefense) {
					team.DecrementTacticDefense();
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetDefenceTactic(team.DefenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetDefenceTactic(team.DefenseTactic);
					}
				}else {
					if(showTacticsMenuOffense) {
						showTacticsMenuOffense = false;
						Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.DISABLED);
					}
					showTacticsMenuDefense = true;
					
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetDefenceTactic(team.DefenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetDefenceTactic(team.DefenseTactic);
					}

					Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE);
				}
				showTacticsMenuTimer = Tunables.GetInstance().TacticsMenuTimer;
			}

			// Left and right mirror up and down for offence: left decrements, right increments,
			// and opening offence closes defence first.
			if(leftState.DPad.Left == InputLib.ButtonState.Down) {

				if(showTacticsMenuOffense) {
					team.DecrementTacticOffense();
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetOffenceTactic(team.OffenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetOffenceTactic(team.OffenseTactic);
					}
				}else {
					if(showTacticsMenuDefense) {
						showTacticsMenuDefense = false;
						Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.DISABLED);
					}
					showTacticsMenuOffense = true;
					
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetOffenceTactic(team.OffenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetOffenceTactic(team.OffenseTactic);
					}

					Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE);
				}
				showTacticsMenuTimer = Tunables.GetInstance().TacticsMenuTimer;
			}
			if(leftState.DPad.Right == InputLib.ButtonState.Down) {

				if(showTacticsMenuOffense) {
					team.IncrementTacticOffense();
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetOffenceTactic(team.OffenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetOffenceTactic(team.OffenseTactic);
					}
				}else {
					if(showTacticsMenuDefense) {
						showTacticsMenuDefense = false;
						Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.DISABLED);
					}
					showTacticsMenuOffense = true;
					
					if(side == Menu.GameHudViewController.Side.LEFT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDLeft.SetOffenceTactic(team.OffenseTactic);
					}else if(side == Menu.GameHudViewController.Side.RIGHT) {
						Menu.GameHudViewController.GetInstance().PlayerInfoBarHUDRight.SetOffenceTactic(team.OffenseTactic);
					}

					Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE);
				}
				showTacticsMenuTimer = Tunables.GetInstance().TacticsMenuTimer;
			}

			// While a menu is open the timer counts down and clears both flags once it reaches
			// zero or below. On the next call with both flags clear, any value above -1 is
			// replaced by the sentinel -2 and the info bar is disabled once. Example: a timer of
			// 0.01 with deltaTime 0.02 becomes -0.01 and clears the flags; the next call sees
			// -0.01 > -1, disables the bar and stores -2, so later calls do nothing.
			if(showTacticsMenuOffense || showTacticsMenuDefense) {
				showTacticsMenuTimer -= Time.deltaTime;
				if(showTacticsMenuTimer<= 0.0f) {
					showTacticsMenuOffense = false;
					showTacticsMenuDefense = false;
				}
			}else if(showTacticsMenuTimer > -1.0f) {
				showTacticsMenuTimer = -2f;
				if(Menu.GameHudViewController.Exists()) {
					Menu.GameHudViewController.GetInstance().SetPlayerInfoBarState(side,PlayerInfoBarHUD.INFOBAR_STATE.DISABLED);
				}
			}
		}

		private bool showTacticsMenuOffense = false;
		private bool showTacticsMenuDefense = false;
		/// <summary>
		/// Starts at the sentinel -2 so a call with no menu ever opened sends no DISABLED state to
		/// the HUD.
		/// </summary>
		private float showTacticsMenuTimer = -2f;



		/// <summary>
		/// Plain mutable holder; UpdateForInput overwrites every field, so it reflects only the
		/// latest pad state passed in.
		/// </summary>
		public class SimplifiedController {
			

			public SimplifiedTrigger Triggers = new SimplifiedTrigger();
			public SimplifiedButton Buttons = new SimplifiedButton();
			
			public Vector2 LeftAnalogV2 = Vector2.zero;
			public Vector2 RightAnalogV2 = Vector2.zero;

			public class SimplifiedTrigger {
				public float Right;
				public float Left;
			}
				
			public class SimplifiedButton {

				public InputLib.ButtonState Start;
				public InputLib.ButtonState Back;
				
				public InputLib.ButtonState LeftStick;
				public InputLib.ButtonState RightStick;
				
				public InputLib.ButtonState LeftShoulder;
				public InputLib.ButtonState L1;
				public InputLib.ButtonState L2;

				public InputLib.ButtonState RightShoulder;
				public InputLib.ButtonState R1;
				public InputLib.ButtonState R2;
				
				public InputLib.ButtonState Cross;
				public InputLib.ButtonState Circle;
				public InputLib.ButtonState Square;
				public InputLib.ButtonState Triangle;
				
				public InputLib.ButtonState A;
				public InputLib.ButtonState B;
				public InputLib.ButtonState X;
				public InputLib.ButtonState Y;
				
			}
			
			/// <summary>
			/// Both button naming schemes are copied as the pad state gives them; the analog
			/// vectors come from the Extensions helpers rather than raw axes.
			/// </summary>
			public void UpdateForInput(InputLib.IPadState state) {
				
				Triggers.Right = state.Triggers.Right;
				Triggers.Left = state.Triggers.Left;
				
				Buttons.Start = state.Buttons.Start;
				Buttons.Back = state.Buttons.Back;
				
				Buttons.LeftStick = state.Buttons.LeftStick;
				Buttons.RightStick = state.Buttons.RightStick;
				
				Buttons.LeftShoulder = state.Buttons.LeftShoulder;
				Buttons.L1 = state.Buttons.L1;
				Buttons.L2 = state.Buttons.L2;
				
				Buttons.RightShoulder = state.Buttons.RightShoulder;
				Buttons.R1 = state.Buttons.R1;
				Buttons.R2 = state.Buttons.R2;
				
				Buttons.Cross = state.Buttons.Cross;
				Buttons.Circle = state.Buttons.Circle;
				Buttons.Square = state.Buttons.Square;
				Buttons.Triangle = state.Buttons.Triangle;
				
				Buttons.A = state.Buttons.A;
				Buttons.B = state.Buttons.B;
				Buttons.X = state.Buttons.X;
				Buttons.Y = state.Buttons.Y;

				LeftAnalogV2 = Extensions.GetLeftAnalogV2(state);
				RightAnalogV2 = Extensions.GetRightAnalogV2(state);
			}
		}
	}
}
