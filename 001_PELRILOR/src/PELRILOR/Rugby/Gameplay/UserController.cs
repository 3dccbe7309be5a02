using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One human user of a team: the pad (Id), the player it controls, that player's indicator and
	/// the pad's rumble. ControlState picks the InputController that reads the pad; all of them are
	/// made at the first state change (when a pad is bound), so each hears the game-state changes
	/// that set it up, and kept until OnDestroy. A disabled slot reads no input.
	/// </summary>
	public class UserController
	{
		public enum ControlState
		{
			None,
			Waiting,
			Presentation,
			OpenPlay,
			OffTheBall,
			SwitchOnly,
			Kickoff,
			Conversion,
			PenaltyKickForGoal,
			Infringement,
			QuickPenalty,
			Lineout,
			Ruck,
			Maul,
			Scrum,
		}

		/// <summary>
		/// A special move asked for while it cannot start yet; OpenPlayController plays it when it
		/// can.
		/// </summary>
		public enum SpecialMove
		{
			None,
			JukeLeft,
			JukeRight,
			SpinLeft,
			SpinRight,
			ArmBar,
			ShoulderCharge,
		}

		private readonly Dictionary<ControlState, InputController> inputControllers = new Dictionary<ControlState, InputController>();

		/// <summary>
		/// The InputController of the current state; null until the first ChangeState.
		/// </summary>
		public InputController activeController;

		public SystemControllerIndex Id { get; set; }
		public bool Enabled { get; set; }
		public Team Team { get; private set; }
		public Player Player { get; private set; }
		public ControlState State { get; private set; }
		public SpecialMove QueuedSpecialMove { get; set; }
		public PlayerIndicator PlayerIndicator { get; private set; }
		public VibrationManager VibrationManager { get; private set; }

		public void Init(Team team)
		{
			Team = team;
			State = ControlState.None;
			GameObject indicator = (GameObject)Object.Instantiate(team.Referee.PlayerIndicatorPrefab);
			indicator.name = "PlayerIndicator(User)";
			PlayerIndicator = indicator.GetComponent<PlayerIndicator>();
			VibrationManager = new VibrationManager(this);
		}

		public void OnDestroy()
		{
			foreach (InputController controller in inputControllers.Values)
			{
				controller.Enabled = false;
				controller.OnDestroy();
			}
			inputControllers.Clear();
			activeController = null;
			if (PlayerIndicator != null)
			{
				Object.Destroy(PlayerIndicator.gameObject);
			}
			PlayerIndicator = null;
			VibrationManager = null;
			Player = null;
			Team = null;
		}

		/// <summary>
		/// The indicator goes with the player (off the pitch for null); whether it shows is left as it is.
		/// </summary>
		public void SetPlayer(Player player)
		{
			Player = player;
			PlayerIndicator.SetParentTransform(player == null ? null : player.transform);
		}

		public void ClearQueuedSpecialMove()
		{
			QueuedSpecialMove = SpecialMove.None;
		}

		/// <summary>
		/// The old state's InputController is disabled and the new one enabled, even when the state
		/// stays the same.
		/// </summary>
		public void ChangeState(ControlState newState)
		{
			if (activeController != null)
			{
				activeController.Enabled = false;
			}
			State = newState;
			if (inputControllers.Count == 0)
			{
				foreach (ControlState state in System.Enum.GetValues(typeof(ControlState)))
				{
					inputControllers.Add(state, CreateInputController(state));
				}
			}
			activeController = inputControllers[newState];
			activeController.Enabled = true;
		}

		/// <summary>
		/// The pad's input for this frame goes to the current state's InputController.
		/// </summary>
		public void OnProcessControllerInput()
		{
			if (Enabled && activeController != null)
			{
				activeController.OnHandleInput(this);
			}
		}

		public void UpdateController()
		{
			if (Enabled && activeController != null)
			{
				activeController.ControllerUpdate(this);
			}
		}

		private static InputController CreateInputController(ControlState state)
		{
			switch (state)
			{
				case ControlState.OpenPlay:
				case ControlState.QuickPenalty:
					return new OpenPlayController();
				case ControlState.OffTheBall:
					return new OffTheBallController();
				case ControlState.SwitchOnly:
					return new SwitchOnlyController();
				case ControlState.Kickoff:
					return new KickOffController();
				case ControlState.Conversion:
				case ControlState.PenaltyKickForGoal:
					return new ConversionKickController();
				case ControlState.Infringement:
					return new InfringementController();
				case ControlState.Lineout:
					return new LineOutOffenseController();
				case ControlState.Ruck:
					return new RuckController();
				case ControlState.Maul:
					return new MaulController();
				case ControlState.Scrum:
					return new ScrumController();
				default:
					return new DefaultController();
			}
		}
	}
}
