/*
 * Tracks controller connects and disconnects, caches per-slot controller settings, registers named
 * input bindings and shows or hides a localized disconnect popup, all through one shared instance.
 * Create builds the instance and Init must follow: it subscribes to GameEventManager events,
 * allocates the cache of MaxiumPlayers entries and registers bindings, and Destroy unsubscribes
 * again. A disconnect of the primary user's controller while the loading screen is up, before the
 * game is loaded or loading gameplay, is deferred: a one-shot listener waits for the loading
 * screen to hide, then checks the pad before showing the popup. During or after game loading a
 * disconnect only raises InControllerDisconnectFlow, which an assignment change clears once the
 * game is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InputLib;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Singleton that manages player controllers.
	/// </summary>
	public class GlobalControllerManager
	{
		public class ControllerInfo
		{
			private ControllerInfo(int index, bool isConnected)
			{
				Index = index;
				IsConnected = isConnected;
			}

			public int Index { get; set; }
			public bool IsConnected { get; set; }
		}

		#region Private Members
		/// <summary>
		/// Axis dead zone applied by SetUpFrontEndControllerSettings with independent axes;
		/// BackEndDeadZone is applied by SetUpBackEndControllerSettings with dead zone handling
		/// turned off.
		/// </summary>
		private const float FrontEndDeadZone = 0.15f;
		private const float BackEndDeadZone = 0.0f;
		/// <summary>
		/// Sizes the settings cache that Init allocates.
		/// </summary>
		public const int	MaxiumPlayers = 4;
		private static GlobalControllerManager instance = null;

		List<ControllerInfo> controllerStatuses = null;
		/// <summary>
		/// Indexed by game controller index; null until Init or SetControllerSettings runs and set
		/// back to null by OnDestroy.
		/// </summary>
		GameSettings.ControllerSettings[] cachedControllerStatuses = null;
		#endregion

		#region Public Properties
		/// <summary>
		/// Raised only by the deferred loading-screen path in OnPeripheralStatusChanged and cleared
		/// by OnLoadingScreenHidden once the loading screen hides.
		/// </summary>
		public bool HaveControllerStatusChangedWhileLoading { get; private set; }
		public bool InControllerDisconnectFlow { get; private set; }
		public bool CanShowControllerDisconnectMessage { get; set; }
		#endregion

		#region Public Methods

		/// <summary>
		/// Calling again while an instance exists does nothing; Init is not called here.
		/// </summary>
		public static void Create()
		{
			if (instance == null)
			{
				instance = new GlobalControllerManager();
			}
		}

		/// <summary>
		/// OnDestroy runs before the reference is cleared so the event listeners are removed; with
		/// no instance this just leaves it null.
		/// </summary>
		public static void Destroy()
		{
			if (instance != null)
			{
				instance.OnDestroy();
			}
			instance = null;
		}

		public static GlobalControllerManager GetInstance()
		{
			return instance;
		}

		public void Init()
		{

			GameEventManager.Instance.AddEventListener<GameEvents.PeripheralStatusChanged>(OnPeripheralStatusChanged);
			GameEventManager.Instance.AddEventListener<GameEvents.ControllerAssignmentChanged>(OnControllerSettingsChanged);

			cachedControllerStatuses = new GameSettings.ControllerSettings[MaxiumPlayers];
			AddDefaultInputMapping();
		}

		public void OnDestroy()
		{
			cachedControllerStatuses = null;

			// The event manager may already be gone during shutdown, so listeners are removed only
			// while it exists.
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<GameEvents.PeripheralStatusChanged>(OnPeripheralStatusChanged);
				GameEventManager.Instance.RemoveEventListener<GameEvents.ControllerAssignmentChanged>(OnControllerSettingsChanged);
			}
		}

		public void SetControllerSettings(GameSettings.ControllerSettings[] controllerStatuses)
		{
			// Clone gives a separate array, so later writes to the caller's array, or to one
			// returned by GetControllerSettings, do not reach the cache.
			cachedControllerStatuses = (GameSettings.ControllerSettings[])controllerStatuses.Clone();
		}

		public GameSettings.ControllerSettings[] GetControllerSettings()
		{
			return (GameSettings.ControllerSettings[])cachedControllerStatuses.Clone();
		}

		public bool IsControllerAssigned(SystemControllerIndex sysControllerIdx)
		{
			// The system index is mapped to a game slot first; an unmapped controller gives an
			// index outside the cache and falls through to false.
			GameControllerIndex gameControllerIdx = GameManager.GetInstance().GetGameSettings().GetGameIndexForSystemIndex(sysControllerIdx);


			// The primary user's controller counts as assigned whatever the cache says.
			if(UserManager.GetInstance().GetPrimaryUser().controllerIndex == sysControllerIdx)
			{
				return true;
			}

			// Only HOME and AWAY count as assigned; for example slot 2 holding HOME returns true,
			// while any other value in that slot returns false.
			if (gameControllerIdx.GameIndex > -1 && gameControllerIdx.GameIndex < cachedControllerStatuses.Length)
			{
				if (cachedControllerStatuses[gameControllerIdx.GameIndex] == GameSettings.ControllerSettings.AWAY ||
					cachedControllerStatuses[gameControllerIdx.GameIndex] == GameSettings.ControllerSettings.HOME)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Writes into the game settings' own array and pushes it back, not into the local cache;
		/// an unmapped controller changes nothing.
		/// </summary>
		public void SetUserControllerStatus(SystemControllerIndex sysControllerIndex, GameSettings.ControllerSettings status)
		{
			GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
			GameSettings.ControllerSettings[] ArrayControllerSettings = gameSettings.GetControllerStatus();
			GameControllerIndex gameIndex = gameSettings.GetGameIndexForSystemIndex(sysControllerIndex);

			if (gameIndex.GameIndex > -1 && gameIndex.GameIndex < ArrayControllerSettings.Length)
			{
				ArrayControllerSettings[gameIndex.GameIndex] = status;
				gameSettings.SetControllerStatus(ArrayControllerSettings);
			}
		}

		public void AddDefaultInputMapping()
		{
			// Keyboard bindings are registered only on Windows platforms; several of these names
			// are registered again below with logical gamepad inputs.
			if (Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				GameInput.AddNamedAxis("LeftRight", KeyCode.LeftArrow, KeyCode.RightArrow);
				GameInput.AddNamedAxis("UpDown", KeyCode.DownArrow, KeyCode.UpArrow);

				GameInput.AddNamedButton("aButton", KeyCode.Return);
				GameInput.AddNamedButton("xButton", KeyCode.X);
				GameInput.AddNamedButton("yButton", KeyCode.C);
				GameInput.AddNamedButton("bButton", KeyCode.Escape);
				GameInput.AddNamedButton("r1Button", KeyCode.N);
				GameInput.AddNamedButton("l1Button", KeyCode.B);
				GameInput.AddNamedButton("Back", KeyCode.Backspace);
				GameInput.AddNamedButton("Start", KeyCode.Space);
			}

			// Each D-pad axis takes its negative-direction button first, matching the arrow-key
			// order above.
			GameInput.AddNamedAxis("DPadLeftRight", LogicalInputs.Button.BUTTON8, LogicalInputs.Button.BUTTON10);
			GameInput.AddNamedAxis("DPadUpDown", LogicalInputs.Button.BUTTON11, LogicalInputs.Button.BUTTON9);

			GameInput.AddNamedAxis("LeftRight", LogicalInputs.Axes.AXIS0, 0.2f, 1.0f, false);
			GameInput.AddNamedAxis("UpDown", LogicalInputs.Axes.AXIS1, 0.2f, 1.0f, false);


			GameInput.AddNamedButton("aButton", LogicalInputs.Button.BUTTON0);
			GameInput.AddNamedButton("xButton", LogicalInputs.Button.BUTTON2);
			GameInput.AddNamedButton("yButton", LogicalInputs.Button.BUTTON3);
			GameInput.AddNamedButton("bButton", LogicalInputs.Button.BUTTON1);
			GameInput.AddNamedButton("l1Button", LogicalInputs.Button.BUTTON4);
			GameInput.AddNamedButton("r1Button", LogicalInputs.Button.BUTTON5);
			GameInput.AddNamedButton("l2Button", LogicalInputs.Button.BUTTON14);
			GameInput.AddNamedButton("r2Button", LogicalInputs.Button.BUTTON15);
			GameInput.AddNamedButton("l3Button", LogicalInputs.Button.BUTTON12);
			GameInput.AddNamedButton("r3Button", LogicalInputs.Button.BUTTON13);
			GameInput.AddNamedButton("startButton", LogicalInputs.Button.BUTTON7);
			GameInput.AddNamedButton("Back", LogicalInputs.Button.BUTTON6);
			// Start and startButton are both bound to BUTTON7.
			GameInput.AddNamedButton("Start", LogicalInputs.Button.BUTTON7);

			GameInput.AddNamedButton("PreviousFrame", KeyCode.LeftArrow);
			GameInput.AddNamedButton("PreviousFrame", LogicalInputs.Button.BUTTON4);

			GameInput.AddNamedButton("NextFrame", KeyCode.RightArrow);
			GameInput.AddNamedButton("NextFrame", LogicalInputs.Button.BUTTON5);

			GameInput.AddNamedButton("StepPreviousFrame", KeyCode.Keypad1);
			GameInput.AddNamedButton("StepNextFrame", KeyCode.Keypad3);
		}

		public void    SetUpFrontEndControllerSettings()
		{
			InputLib.GameInput.DeadZone = InputLib.DeadZone.IndependentAxes;
			InputLib.GameInput.SetAxisDeadZone( FrontEndDeadZone );
		}

		public void    SetUpBackEndControllerSettings()
		{
			InputLib.GameInput.DeadZone = InputLib.DeadZone.None;
			InputLib.GameInput.SetAxisDeadZone( BackEndDeadZone );
		}

		#endregion

		#region Private Methods

		public void HideControllerDisconnectMessage(SystemControllerIndex sysControllerIndex)
		{
			// With no generic popup in the overlay stack there is nothing to hide.
			Menu.Widget widget = Menu.WidgetOverlayStack.GetInstance().GetPanelInStack(Menu.RUGBY_SCREENS.GenericPopUp);

			if(widget != null)
			{
				Menu.GenericPopUpViewController popUpController = widget.GetComponent<Menu.GenericPopUpViewController>();
				// Built from the same key and controller number (SysIndex + 1, so index 0 shows 1)
				// as ShowControllerDisconnectMessage, so the titles compare equal.
				string csForPlayerX = LocalizedTextObject.GetLocalizedText("STR_POPUP_CONTROLLERDISCONNECT", (sysControllerIndex.SysIndex+1).ToString());

				// A visible matching popup is closed; otherwise a queued copy of the message is
				// removed instead.
				if (popUpController.TitleLabel.text == csForPlayerX)
				{
					Menu.GenericPopUpViewController.CloseWindow();
				}
				else
				{
					int indexToRemove = -1;
					// The loop keeps the last match, so if queued messages 1 and 3 both match,
					// only message 3 is removed.
					for(int i=0;i<Menu.GenericPopUpViewController.Messages.Count;++i)
					{
						if(Menu.GenericPopUpViewController.Messages[i].title == csForPlayerX)
						{
							indexToRemove = i;
						}
					}

					if (indexToRemove >= 0)
					{
						Menu.GenericPopUpViewController.Messages.RemoveAt(indexToRemove);
					}
				}
			}
		}

		public void ShowControllerDisconnectMessage(SystemControllerIndex sysControllerIndex)
		{
			// A negative index means no controller is assigned.
			if(sysControllerIndex.SysIndex < 0)
			{
				//no controller assigned so we can't show the message.
				return;
			}

			// Callers outside this class turn the popup on and off through this flag.
			if (!CanShowControllerDisconnectMessage)
			{
				return;
			}

			List<Menu.CallOutButtonData> confirmButtons = new List<Menu.CallOutButtonData>();

			confirmButtons.Add(new Menu.CallOutButtonData()
			{
				ButtonText = "STR_OK",
				InputButton = Menu.InputType.aButton,
				ButtonCallback = Menu.GenericPopUpViewController.CloseWindow
			});


			List<string> replacementStrings = new List<string>();
			replacementStrings.Add((sysControllerIndex.SysIndex+1).ToString());

			PELRILOR.Rugby.Menu.GenericPopUpViewController.ShowNewPopUp
				(confirmButtons, Menu.GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_CONTROLLERDISCONNECT", replacementStrings, null, true);

		}

		private void OnPeripheralStatusChanged(GameEvents.PeripheralStatusChanged eventData)
		{
			// A disconnect seen while the loading screen is visible enters the disconnect flow
			// even when it then falls through to the checks below.
			if (!eventData.IsConnected && StaticLoadingScreen.GetInstance() != null && StaticLoadingScreen.GetInstance().IsVisible())
			{
				InControllerDisconnectFlow = true;
				bool isGameLoading  = GameManager.GetInstance().IsGameLoading && Static.ApplicationFlow.IsStateLoadingGameplay;

				// Deferral applies only to the primary user's controller, and only before the game
				// is loaded or loading gameplay.
				if (GameManager.GetInstance() != null && 
					!GameManager.GetInstance().IsGameLoaded &&
					!isGameLoading &&
					UserManager.GetInstance() != null &&
					UserManager.GetInstance().GetPrimaryUser().controllerIndex == eventData.PeripheralIndex)
				{
					// Removed again by OnLoadingScreenHidden on the first hide event.
					GameEventManager.Instance.AddEventListener<GameEvents.LoadingScreenVisibilityChange>(OnLoadingScreenHidden);
					HaveControllerStatusChangedWhileLoading = true;
					return;
				}
			}

			// Once the game is loaded or loading, no popup is shown here; practice mode returns
			// without entering the disconnect flow.
			if ((GameManager.GetInstance() != null && GameManager.GetInstance().IsGameLoaded) || GameManager.GetInstance().IsGameLoading)
			{
				if (Gameplay.RugbyGame.Exists() && Gameplay.RugbyGame.IsPracticeMode())
					return;

				InControllerDisconnectFlow = true;
			}
			else if (IsControllerAssigned(eventData.PeripheralIndex))
			{
				if (!eventData.IsConnected)
				{
					ShowControllerDisconnectMessage(eventData.PeripheralIndex);
				}
				else
				{
					HideControllerDisconnectMessage(eventData.PeripheralIndex);
				}
			}
		}

		private void OnControllerSettingsChanged(GameEvents.ControllerAssignmentChanged data)
		{
			// Assignment changes before the game is loaded leave the flow flag as it is.
			if (GameManager.GetInstance() != null && GameManager.GetInstance().IsGameLoaded)
			{
				InControllerDisconnectFlow = false;
			}
		}

		private void OnLoadingScreenHidden(GameEvents.LoadingScreenVisibilityChange eventInfo)
		{
			// Events for the loading screen becoming visible are ignored; the listener stays
			// registered until it hides.
			if (!eventInfo.IsVisible)
			{
				GameEventManager.Instance.RemoveEventListener<GameEvents.LoadingScreenVisibilityChange>(OnLoadingScreenHidden);

				SystemControllerIndex SysIndex = UserManager.GetInstance().GetPrimaryUser().controllerIndex;
				// The pad state is read when the screen hides, so a controller reconnected during
				// loading shows no popup; the flag is cleared in both cases.
				if (HaveControllerStatusChangedWhileLoading && !PELRILOR.Rugby.GamePad.GetState(SysIndex).IsConnected)
				{
					ShowControllerDisconnectMessage(SysIndex);
				}
				HaveControllerStatusChangedWhileLoading = false;
			}
		}
		#endregion
	}
}
