/*
 * Runs the local input controllers for one team, at most two, and ties each one to a player on
 * that team. Init creates disabled slots. AddController claims a slot for a system ID, and the
 * Switch and Bind methods then move the slot between players. Referee state changes arrive through
 * OnChangeState and go to AssignUserControllerState, which gives enabled controllers a control
 * state and often a player; BallHeld events drive the off-the-ball pass handoff.
 * validControllerIds backs UsersConnected, and controllersToBeRemoved holds IDs whose removal
 * waits for the next state change. Init must run before any other member, and OnDestroy releases
 * everything.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay {

    public class TeamControllerManager {

        /************************************/
        /*********** Class Constants ********/
        /************************************/
        public const int InvalidControllerId = -1;
        /// <summary>
        /// Sets the number of controller slots per team. Every per-slot loop in the class runs this
        /// many times, and SetBallHeld uses the slot index, modulo this count, as its round-robin
        /// position.
        /// </summary>
        private const int MAXTEAMCONTROLLERS = 2;

        /************************************/
        /****** static data definitions *****/
        /************************************/
        public static bool disableControls = false;
        
		/************************************/
		/****** Instantiated data ***********/
		/************************************/
		public int UsersConnected {
            // Counts validControllerIds. AddController grows the list and only ClearUserController
            // shrinks it, so an ID queued for deferred removal still counts until the next
            // game-state change clears it.
            get { return validControllerIds.Count; }
        }

        /// <summary>
        /// Init fills these slots. Whether a device is attached depends on a slot's Enabled flag,
        /// not on whether the slot exists. After OnDestroy the entries are null, and the per-slot
        /// loops elsewhere need Init to run again.
        /// </summary>
        public UserController[] UserControllers = new UserController[MAXTEAMCONTROLLERS];
        /// <summary>
        /// Holds the connected IDs in the order AddController received them.
        /// GetRandomValidControllerId draws from this list, so it must hold at least one ID when
        /// that method is called.
        /// </summary>
        private List<SystemControllerIndex> validControllerIds;

        // this list is to hold the controller ids that we have waited for 
        // their state change during a transition state (hence during RemoveController)
        // before removing the controller.
        private List<SystemControllerIndex> controllersToBeRemoved;

        /// <summary>
        /// Holds the slot that last received a ball carrier in SetBallHeld. It starts at 0, so in
        /// co-op the first alternation tries slot 1.
        /// </summary>
        private int heldControllerIndex;

        public Team Team { get; set; }

        /// <summary>
        /// The static disableControls flag is shared by every manager. When it is set, this
        /// property reports false even with devices connected, and AssignUserControllerState then
        /// returns early without touching controller states. Otherwise this is true whenever at
        /// least one ID is connected.
        /// </summary>
        public bool IsHumanControlled {
            get { return !disableControls && UsersConnected > 0 ? true : false; }
        }

        /// <summary>
        /// Only the Ruck branch of AssignUserControllerState sets this, to the controller given the
        /// ruck runner. Nothing here clears it, so it keeps the last ruck's controller after play
        /// moves on.
        /// </summary>
        public UserController ActiveRuckController { get; private set; }

		/// <summary>
		/// The null checks let this run from OnDestroy even for slots that were never initialised
		/// or were already released.
		/// </summary>
		public void StopAllPadVibration () {
			for (int i=0; i<UserControllers.Length; ++i) {
				// is it possible that one of the controllers wasn't initialized?
				if (UserControllers [i] != null && UserControllers[i].VibrationManager != null) {
					UserControllers[i].VibrationManager.StopVibration();
				}
			}
		}

		/// <summary>
		/// Must be called once before any other member, because every lookup walks UserControllers
		/// and the two lists created below.
		/// </summary>
		public void Init (Team team) {
			//listen to events
			GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
			GameEventManager.Instance.AddEventListener<BallHeld>(OnBallHeld);

			Team = team;

			//create controls
			for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
				// Each slot is built, initialised with the team, disabled and given the invalid
				// ID, which is the same condition ClearUserController restores. AddController can
				// then claim it by finding Enabled false.
				UserControllers [i] = new UserController ();
				UserControllers [i].Init(team);
				UserControllers [i].Enabled = false;
				UserControllers [i].Id = new SystemControllerIndex(TeamControllerManager.InvalidControllerId);
			}

			validControllerIds = new List<SystemControllerIndex>(MAXTEAMCONTROLLERS);
			controllersToBeRemoved = new List<SystemControllerIndex>(MAXTEAMCONTROLLERS);
		}

		public void OnDestroy () {
			StopAllPadVibration();

			//stop listening to events
			if (GameEventManager.Exists()) {
				// Unsubscribing is skipped when the event manager no longer exists, so teardown
				// order against that manager does not matter here.
				GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
				GameEventManager.Instance.RemoveEventListener<BallHeld>(OnBallHeld);
			}

			//destroy controls
			for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
				// Each slot is destroyed, disabled and set to null, so the manager cannot be used
				// again without a new Init.
				if (UserControllers[i] != null) {
					UserControllers[i].OnDestroy ();
					UserControllers[i].Enabled = false;
					UserControllers[i] = null;
				}
			}

			Team = null;

			if (validControllerIds != null) {
				validControllerIds.Clear();
			}

			if (controllersToBeRemoved != null) {
				controllersToBeRemoved.Clear();
			}

			// Both lists end null. Later calls that touch them, such as AddController or
			// AssignUserControllerState, therefore require a fresh Init.
			validControllerIds = null;
			controllersToBeRemoved = null;
		}

		/// <summary>
		/// Claims the first disabled slot for the ID, shows its indicator and records the ID, then
		/// sets the controller up for the referee's current state. Returns false when both slots
		/// are taken. It does not look for the ID among existing slots, so the same ID given twice
		/// fills two slots.
		/// </summary>
		public bool AddController (SystemControllerIndex id) {
			for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
				if (UserControllers [i].Enabled == false) {
					UserControllers [i].Enabled = true;
					UserControllers [i].Id = id;

                    UserControllers[i].PlayerIndicator.SetEnabled(true);
                    // The ID is recorded before AdjustForControllerAddition because that method
                    // branches on UsersConnected. When one slot is already in use the count
                    // reaches 2 and the co-op rules apply to the newcomer.
                    validControllerIds.Add (id);

                    AdjustForControllerAddition(id, Team.Referee.State);

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// if the controller will produce a state change due to this 
		/// removal, the controller id will be queued up for removal.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public bool RemoveController (SystemControllerIndex id) {

			// Returns true only when the controller is cleared at once. An unknown ID returns
			// false and changes nothing. A deferred removal also returns false, and the controller
			// stays enabled and counted until AssignUserControllerState clears it on the next
			// state change.
			UserController uController = GetUserController(id);

			// remove any player specific info like ball icon
			if (uController != null) {
				if (uController.activeController != null) {
					// The controlled player's per-controller display is removed even when the
					// removal itself is deferred.
					uController.activeController.OnControllerRemoved();
				}
				// CanRemoveController defers the removal only during a Conversion with two users
				// connected.
				if (CanRemoveController(Team.Referee.State)) {
					ClearUserController(id);
					// ClearUserController runs first so that AdjustForControllerRemoval sees the
					// reduced UsersConnected. A count of 0 hides formation indicators; otherwise
					// the remaining controller is set up again for the current state.
					AdjustForControllerRemoval(id, Team.Referee.State);
					return true;
				} else {
					// this controller still has state changes coming
					// up that we want to accommodate. Queue it up for 
					// removal at the controller update time when ready.
					controllersToBeRemoved.Add(id);
				}
			}
			return false;
		}

		/// <summary>
		/// Puts a slot back into its Init condition: no control state, no player, hidden indicator,
		/// vibration stopped, disabled, and the invalid ID. The ID is removed from
		/// validControllerIds even when no slot matched it.
		/// </summary>
		private void ClearUserController (SystemControllerIndex controllerIndex) {
			UserController uController = GetUserController(controllerIndex);
			// found the controller index 
			if (uController != null) {
				uController.ChangeState(UserController.ControlState.None);

				uController.SetPlayer(null);
                uController.PlayerIndicator.SetEnabled(false);

				uController.VibrationManager.StopVibration();

				uController.Enabled = false;
				uController.Id = new SystemControllerIndex(TeamControllerManager.InvalidControllerId);
			}
			validControllerIds.Remove(controllerIndex);
		}

        /// <summary>
        /// Compares the ID against every slot, including disabled ones.
        /// </summary>
        public bool ContainsController (SystemControllerIndex id) {
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers[i].Id == id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing while gameplay is paused. Otherwise every slot gets its input pass,
        /// disabled ones included, and ProcessControllerInput makes no Enabled check of its own.
        /// </summary>
        public void ProcessControllerInput () {
			if (FrameUpdateManager.IsGameplayPaused) {
				return;
			}

            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                UserControllers[i].OnProcessControllerInput();
            }
        }

        public void UpdateControllers () {
			if (FrameUpdateManager.IsGameplayPaused) {
				return;
			}
		
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                UserControllers[i].UpdateController();
            }
        }

        /// <summary>
        /// A player counts as human controlled only when an enabled slot holds it and controls are
        /// not globally disabled.
        /// </summary>
        public bool IsPlayerHumanControlled (Player player) {
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers[i].Enabled && UserControllers[i].Player == player) {
                    return disableControls ? false : true;
                }
            }
            return false;
        }

		/// <summary>
		/// Returns the invalid ID when no enabled slot holds the player. The loop has no break, so
		/// if two slots held the same player the later one would win.
		/// </summary>
		public SystemControllerIndex GetControllerIdFromPlayer (Player player) {
			SystemControllerIndex controllerId = new SystemControllerIndex(InvalidControllerId);
			
			for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
				if (UserControllers[i].Enabled && UserControllers[i].Player == player) {
					controllerId = UserControllers[i].Id;
				}
			}
			return controllerId;
		}

        public UserController GetControllerFromPlayer(Player player)
        {
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i)
            {
                if (UserControllers[i].Enabled && UserControllers[i].Player == player)
                    return UserControllers[i];
            }
            return null;
        }

        /// <summary>
        /// Scans by ID for an enabled slot and returns its player, or null when no enabled slot has
        /// that ID. A later match overrides an earlier one.
        /// </summary>
        public Player GetPlayerFromSystemControllerIndex (SystemControllerIndex controllerId) {
			Player player=null;

			for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
				if (UserControllers[i].Id == controllerId && UserControllers[i].Enabled) {
					player = UserControllers[i].Player;
				}
			}
			return player;
		}

        /// <summary>
        /// Retrieves the user controller with the corresponding controller id
        /// </summary>
        /// <param name="controllerId">Controller identifier</param>
        /// <returns>The user controller with provided controller id or null if not found</returns>
        public UserController GetUserController(SystemControllerIndex controllerId)
        {
            // Returns the first slot whose Id equals the argument, without checking Enabled.
            // Callers that need a live controller, such as BindPlayerToController, test Enabled
            // themselves.
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i)
            {
                if (UserControllers[i].Id == controllerId)
                {
                    return UserControllers[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Gives a new ball carrier to a controller. It skips players already under human control,
        /// and it skips a catch that completes a requested off-the-ball pass to that same player,
        /// because OnBallHeld assigns that case.
        /// </summary>
        public void SetBallHeld(Player player)
        {
			// if human player, do not auto adjust
			// nor for an off the ball pass
            if (IsPlayerHumanControlled(player))
            {
                return;
            }

            // All four conditions must hold before returning: pass info exists, off-the-ball info
            // exists, an off-the-ball pass was requested, and this player is the intended catcher.
            if (player.Ball.PassInfo != null && player.Ball.PassInfo.OffTheBallInfo != null
                && player.Ball.PassInfo.OffTheBallInfo.IsOffTheBallRequested
                && object.ReferenceEquals(player.Ball.PassInfo.IntendedCatcher, player))
            {
                return;
            }

            bool found = false;
            // In co-op the other slot is tried first so carriers alternate. Example: with
            // heldControllerIndex 0, newControllerIndex is 1. If slot 1 is enabled and not in
            // state None, it takes the player and becomes the held slot. Otherwise the index
            // becomes (1+1)%2 = 0, which equals heldControllerIndex, and the loop ends without a
            // match.
            if (UsersConnected > 1) {
                // set controllers to switch between holding players if 2 coop
                int newControllerIndex = (heldControllerIndex + 1) % MAXTEAMCONTROLLERS;
                while (newControllerIndex != heldControllerIndex && found == false) {
                    if (UserControllers[newControllerIndex].Enabled == true && UserControllers[newControllerIndex].State != UserController.ControlState.None) {
                        // forceSet is false here. If the other user already holds this player,
                        // BindPlayerToController leaves that binding alone instead of taking the
                        // player.
                        BindPlayerToController (UserControllers [newControllerIndex].Id, player, false);
                        heldControllerIndex = newControllerIndex;
                        found = true;
                    } else {
                        newControllerIndex = (newControllerIndex + 1) % MAXTEAMCONTROLLERS;
                    }
                }
            }

            // This is the fallback for a single user or when the alternate slot did not qualify.
            // The first enabled slot takes the player with forceSet true, which can pull the
            // player from the other controller.
            if (found == false) {
                for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                    if (UserControllers[i].Enabled == true) {
                        BindPlayerToController (UserControllers[i].Id, player, true);
                        heldControllerIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binds by slot index without an ID lookup. forceOverwrite lets the caller rebind a player
        /// already under human control. controlIndex must be 0 or 1, and a disabled slot is ignored
        /// silently.
        /// </summary>
        public void SetBallHeld(Player player, int controlIndex, bool forceOverwrite = false)
        {
            if (IsPlayerHumanControlled(player) && !forceOverwrite)
            {
                return;
            }

            if (UserControllers [controlIndex].Enabled) {
				UserControllers[controlIndex].SetPlayer(player);
			}
        }


        // switches the specified player's controller to control the player closest to the ball
        public void SwitchToPlayerClosestToBall (SystemControllerIndex controllerId, bool considerOffsidePlayers = true) {
            // Returns at once for an ID no slot carries. Otherwise it picks the controllable team
            // player with the smallest squared XZ distance to the ball, skipping offside players
            // when considerOffsidePlayers is false. Squared distance keeps the ordering without a
            // square root.
            UserController controller = GetUserController(controllerId);
            if (controller == null) {
                return;
            }

            float distance = float.MaxValue;
            Player closestPlayer = null;
            for (int i = 0; i < Team.NumPlayers; ++i) {
                if (Team.Players[i].CanBeUserControlled()) {
                    if (considerOffsidePlayers || Team.Players[i].IsOffside == false) {
                        float dist = Team.Players[i].Position.DistXZSqr(Team.Referee.Ball.Position);
                        if (dist < distance) {
                            distance = dist;
                            closestPlayer = Team.Players[i];
                        }
                    }
                }
            }

            if (!object.ReferenceEquals(closestPlayer, null)) {
                // The bind uses forceSet, so in co-op the other controller can lose this player.
                // BindPlayerToController then moves that controller to its own closest player.
                BindPlayerToController(controllerId, closestPlayer, true);
                Team.ActivePlayer = closestPlayer;
				// The new player's current actions and behaviour are dropped so that input takes
				// over at once. This is skipped when the player is the one expected to pick up the
				// ball or is in the middle of a tackle.
				if (Team.Referee.Ball.WillBePickedUpByPlayer != closestPlayer &&
					!closestPlayer.TackleLogic.IsTackling) {
					closestPlayer.ClearActions();
					closestPlayer.BehaviourLogic.EndBehaviour();
				}
			}
        }

        // switches the specified player's controller to control the player closest to the ball's next bounce
        public void SwitchToPlayerClosestToNextBallBounce(SystemControllerIndex controllerId, bool considerOffsidePlayers = true) {
            // Uses the same selection as SwitchToPlayerClosestToBall but measures to
            // Ball.GetNextBounce. The player is set directly on the controller, so the co-op
            // duplicate check in BindPlayerToController does not run.
            UserController controller = GetUserController(controllerId);
            if (controller == null) {
                return;
            }

            float distance = float.MaxValue;
            Player closestPlayer = null;
            for (int i = 0; i < Team.NumPlayers; ++i) {
                if (Team.Players[i].CanBeUserControlled()) {
                    if (considerOffsidePlayers || Team.Players[i].IsOffside == false) {
                        float dist = Team.Players[i].Position.DistXZSqr(Team.Referee.Ball.GetNextBounce());
                        if (dist < distance) {
                            distance = dist;
                            closestPlayer = Team.Players[i];
                        }
                    }
                }
            }

            if (!object.ReferenceEquals(closestPlayer, null)) {
				controller.SetPlayer(closestPlayer);
                Team.ActivePlayer = closestPlayer;
				if (Team.Referee.Ball.WillBePickedUpByPlayer != closestPlayer &&
					!closestPlayer.TackleLogic.IsTackling) {
					closestPlayer.ClearActions();
					closestPlayer.BehaviourLogic.EndBehaviour();
				}
            }
        }

        /// <summary>
        /// Binds the first enabled controller to the passed in player
        /// does nothing if the player is already human controlled
        /// </summary>
        /// <param name="player">Player to control</param>
        public void SwitchToPlayer(Player player)
        {
            // Players that report IsHuman are left alone. Any other player is given to the first
            // enabled slot only, and if no slot is enabled nothing happens.
            if (!player.IsHuman)
            {
                for (int i = 0; i < MAXTEAMCONTROLLERS; ++i)
                {
                    if(UserControllers[i].Enabled) {
                        UserControllers[i].SetPlayer(player);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This parameterless variant uses full 3D distance and only changes Team.ActivePlayer; it
        /// binds no controller. If no player is controllable, player 0 becomes active.
        /// </summary>
        public void SwitchToPlayerClosestToBall () {
            float distance = float.MaxValue;
            int closestPlayerIndex = 0;
            for (int i = 0; i < Team.NumPlayers; ++i) {
                if (Team.Players [i].CanBeUserControlled()) {
                    float dist = Vector3.Distance (Team.Players [i].Position, Team.Referee.Ball.Position);
                    if (dist < distance) {
                        distance = dist;
                        closestPlayerIndex = i;
                    }
                }
            }

            Team.ActivePlayer = Team.Players [closestPlayerIndex];
        }

        /// <summary>
        /// Considers controllable players whose x, multiplied by the controlling player's
        /// TargetGoalDirection, is no greater than the controlling player's own, and takes the
        /// nearest of them by 3D distance. The multiplication flips the comparison when
        /// TargetGoalDirection is negative. If no candidate qualifies, player 0 is set.
        /// </summary>
        public void SwitchToLeftClosestPlayer(SystemControllerIndex controllerId)
        {
            UserController controller = GetUserController(controllerId);
            if(controller == null)
            {
                return;
            }

            float distance = float.MaxValue;
            int closestPlayerIndex = 0;
            Player controllingPlayer = controller.Player;
            for(int i=0; i<Team.NumPlayers; ++i)
            {
                Player candidatePlayer = Team.Players[i];
                if (candidatePlayer.CanBeUserControlled())
                {
                    // is this player closer to the left than the controlling player

                    if(candidatePlayer.Position.x * controllingPlayer.TargetGoalDirection <= controllingPlayer.Position.x * controllingPlayer.TargetGoalDirection)
                    {
                        float dist = Vector3.Distance(candidatePlayer.Position, controllingPlayer.Position);
                        if(dist < distance)
                        {
                            distance = dist;
                            closestPlayerIndex = i;
                        }
                    }
                }
            }

            controller.SetPlayer(Team.Players[closestPlayerIndex]);
        }

        /// <summary>
        /// Mirrors SwitchToLeftClosestPlayer with the comparison reversed to greater-or-equal. A
        /// player level in x with the controlling player passes both tests.
        /// </summary>
        public void SwitchToRightClosestPlayer(SystemControllerIndex controllerId)
        {
            UserController controller = GetUserController(controllerId);
            if(controller == null)
            {
                return;
            }

            float distance = float.MaxValue;
            int closestPlayerIndex = 0;
            Player controllingPlayer = controller.Player;
            for(int i=0; i<Team.NumPlayers; ++i)
            {
                Player candidatePlayer = Team.Players[i];
                if (candidatePlayer.CanBeUserControlled())
                {
                    // is this player closer to the right than the controlling player
                    if(candidatePlayer.Position.x * controllingPlayer.TargetGoalDirection >= controllingPlayer.Position.x * controllingPlayer.TargetGoalDirection)
                    {
                        float dist = Vector3.Distance(candidatePlayer.Position, controllingPlayer.Position);
                        if(dist < distance)
                        {
                            distance = dist;
                            closestPlayerIndex = i;
                        }
                    }
                }
            }

            controller.SetPlayer(Team.Players[closestPlayerIndex]);
        }

        /// <summary>
        /// Picks the first controllable player holding the ball. If the controller was in
        /// OffTheBall, it goes back to OpenPlay and the team's off-the-ball player is cleared. The
        /// controller is used without a null check, so the ID must match a slot.
        /// </summary>
        public void SwitchToPlayerWithBall (SystemControllerIndex controllerId) {
            UserController controller = GetUserController(controllerId);
            Player choosenPlayer = null;

            for (int i = 0; i < Team.NumPlayers; ++i) {
                if (Team.Players [i].CanBeUserControlled() && Team.Players [i].HasBall) {
                    choosenPlayer = Team.Players[i];
                    break;
                }
            }
            if (!object.ReferenceEquals(choosenPlayer, null)) {
                BindPlayerToController(controllerId, choosenPlayer, true);
                Team.ActivePlayer = choosenPlayer;
                if (controller.State == UserController.ControlState.OffTheBall) {
                    controller.ChangeState (UserController.ControlState.OpenPlay);
                    Team.OffTheBallPlayer = null;
                }
            }
        }

        public void SwitchToNextOffTheBallPlayer (SystemControllerIndex controllerId) {
            // Needs at least two passline entries and at least one controllable player on the
            // team. Otherwise it returns with nothing changed.
            if (Team.Passline.PasslineCount <= 1) {
                return;
            }

            bool allowSwitch = false;

            for (int i = 0; i < Team.Players.Length; ++i)
            {
                if (Team.Players[i].CanBeUserControlled())
                {
                    allowSwitch = true;
                    break;
                }
            }

            if (!allowSwitch)
            {
                return;
            }

            UserController controller = GetUserController (controllerId);
            Player nextPlayer = null;
            int side = Team.Passline.OpenSide;
            // When the controller's player is not in the passline, the search starts from the head
            // and moves toward the open side.
            int index = Team.Passline.HeadIndex;
            if (!object.ReferenceEquals (controller.Player, null)
                && Team.Passline.IsInPassline (controller.Player)) {
                index = Team.Passline.GetPasslinePlayerIndex (controller.Player);
                // For a controller already in the passline, the step direction is the side that
                // player stands on. Example with HeadIndex 2 and OpenSide 1: index 4 gives (4-2)/1
                // = 2, which is above 0, so OpenSide; index 0 gives -2, so BlindSide. Integer
                // division also sends any result of 0 to BlindSide.
                side = (index - Team.Passline.HeadIndex) / Team.Passline.OpenSide > 0
                    ? Team.Passline.OpenSide : Team.Passline.BlindSide;
            }

            // doWrap is true, so running off the end of the line continues from the head in the
            // opposite direction.
            nextPlayer = GetNextOffTheBallPlayer (index, side, true);

            if (nextPlayer != null) {
                BindPlayerToController (controllerId, nextPlayer, true);
                Team.ActivePlayer = nextPlayer;
            }
        }

        /// <summary>
        /// Steps one place from index in the side direction, jumping over the head. If the step
        /// leaves the line, the result is null, or with doWrap the search restarts from the head in
        /// the opposite direction. A player who cannot be user controlled makes the search recurse
        /// one step further. Example: HeadIndex 2, PasslineCount 5, index 4 and side 1 give next 5,
        /// which is out of range, so with wrapping the search restarts at 2 with side -1 and
        /// returns the player at 1.
        /// </summary>
        private Player GetNextOffTheBallPlayer (int index, int side, bool doWrap) {
            Player nextPlayer = null;
            int next = index + side;
            if (next == Team.Passline.HeadIndex) {
                // The head position is never returned. A step that lands on it moves one place
                // further in the same direction.
                next += side;
            }
            if (next >= 0 && next < Team.Passline.PasslineCount) {
                nextPlayer = Team.Passline.GetPasslinePlayer (next);
            } else if (doWrap) {
                nextPlayer = GetNextOffTheBallPlayer (Team.Passline.HeadIndex, side * -1, doWrap);
            }

            if (nextPlayer != null) {
                if (!nextPlayer.CanBeUserControlled ()) {
                    nextPlayer = GetNextOffTheBallPlayer (next, side, doWrap);
                }
            }

            return nextPlayer;
        }

        /// <summary>
        /// Works like SwitchToNextOffTheBallPlayer, but uses the caller's direction as the step and
        /// stops at the end of the line instead of wrapping.
        /// </summary>
        public void SwitchToNextPasslinePlayerInDirection (SystemControllerIndex controllerId, int direction) {
            if (Team.Passline.PasslineCount <= 1) {
                return;
            }

            bool allowSwitch = false;

            for (int i = 0; i < Team.Players.Length; ++i) {
                if (Team.Players [i].CanBeUserControlled ()) {
                    allowSwitch = true;
                    break;
                }
            }

            if (!allowSwitch) {
                return;
            }

            UserController controller = GetUserController (controllerId);
            Player nextPlayer = null;
            int side = direction;
            int index = Team.Passline.HeadIndex;
            if (!object.ReferenceEquals (controller.Player, null)
                && Team.Passline.IsInPassline (controller.Player)) {
                index = Team.Passline.GetPasslinePlayerIndex (controller.Player);
            }

            nextPlayer = GetNextOffTheBallPlayer (index, side, false);

            if (nextPlayer != null) {
                BindPlayerToController (controllerId, nextPlayer, true);
                Team.ActivePlayer = nextPlayer;
            }
        }

        /// <summary>
        /// Maps the stick direction to one angular cone, then picks the nearest controllable
        /// player, by squared XZ distance, whose bearing from the controller's player falls in that
        /// cone. Both the controller and its player are used without checks, so both must exist.
        /// </summary>
        public void SwitchToNextPlayerInDirection (SystemControllerIndex controllerId, Vector3 direction) {

            UserController controller = GetUserController(controllerId);
            Player bestPlayer = null;

            var defensiveTunables = DefensiveTunables.GetInstance();
            float coneAngle = defensiveTunables.AngleOfConeForPlayerSwitching;
            // just use 180 to flip the vetical axis to face our way
            float viewAngleOffset = 180 + coneAngle / 2;

            // The stick angle and each player bearing get the same offset, so both are compared in
            // one frame split into cones of coneAngle width. Example with coneAngle 45: the offset
            // is 180 + 22.5 = 202.5, so a stick angle of 90 becomes 292.5 and lands in the 270–315
            // cone.
            float rightStickAngle = (Util.GetAngleOfVector(direction) * Mathf.Rad2Deg);
            float rightStickAngleFromViewAngleBase = (rightStickAngle + viewAngleOffset) % 360;

            // find the cone that holds the right stick angle
            float minViewAngle = 0;
            float maxViewAngle = minViewAngle + coneAngle;
            // Both bounds are inclusive. A value exactly on a boundary therefore belongs to the
            // lower cone, because that cone is tested first.
            while (minViewAngle < 360) {
                if (rightStickAngleFromViewAngleBase >= minViewAngle && rightStickAngleFromViewAngleBase <= maxViewAngle) {
                    break;
                }
                minViewAngle += coneAngle;
                maxViewAngle += coneAngle;
            }

            float testAngle = 0;
            float tmpAngle = 0;
            float testDist = 0;
            // -1 marks that no candidate has been found yet, since a squared distance is never
            // negative.
            float bestDist = -1;
            for (int i = 0; i < Team.Players.Length; ++i) {
                if (Team.Players[i].CanBeUserControlled()) {
                    // does this player fall within the right stick angle
                    testAngle = Util.GetAngleToPoint(controller.Player.Position, Team.Players[i].Position) * Mathf.Rad2Deg;
                    tmpAngle = (testAngle + viewAngleOffset) % 360;
                    if (tmpAngle >= minViewAngle && tmpAngle <= maxViewAngle) {
                        testDist = controller.Player.Position.DistXZSqr(Team.Players[i].Position);
                        if (bestDist < 0 || testDist < bestDist) {
                            bestDist = testDist;
                            bestPlayer = Team.Players[i];
                        }
                    }
                }
            }

            if (bestPlayer != null) {
                BindPlayerToController(controllerId, bestPlayer, true);
                Team.ActivePlayer = bestPlayer;
            }
        }

        /// <summary>
        /// Finds the controllable player nearest the ruck who is not set to join it, not already a
        /// ruck player and not the scrum half. Falls back to player 0 when none qualifies. The Ruck
        /// branch of AssignUserControllerState uses it for the supporting controller of the team
        /// without possession.
        /// </summary>
        private Player GetClosestNonRuckPlayer () {
            
            float distance = float.MaxValue;
            int closestPlayerIndex = 0;

            for (int i=0, len=Team.NumPlayers; i<len; ++i) {
                Player candidatePlayer = Team.Players[i];
                if (candidatePlayer.ShouldJoinRuck == false &&
                    candidatePlayer.State != Player.PlayerState.RuckPlayer &&
                    candidatePlayer.CurrentRole != PlayerRole.ScrumHalf &&
                    candidatePlayer.CanBeUserControlled()) {
                    float testDist = Vector3.Distance(candidatePlayer.Position, Ruck.GetInstance().RuckPosition);
                    if(testDist < distance)
                    {
                        distance = testDist;
                        closestPlayerIndex = i;
                    }
                }
            }

            return Team.Players[closestPlayerIndex];
        }
        
        /// <summary>
        /// Call to update the player indicators attached to the players for each user
        /// To be called in update
        /// </summary>
        public void IndicatorUpdate() {
            // Only enabled slots that hold a player get an indicator update.
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers[i].Enabled && UserControllers[i].Player != null) {

                    // The indicator is set again only when its user ID differs from the
                    // controller's system index, or its solid flag differs from whether the player
                    // has the ball. This avoids setting it every frame. An offside player's
                    // indicator is not reset.
                    if ((int)UserControllers[i].Id.SysIndex != (int)UserControllers[i].PlayerIndicator.UserID
                        || UserControllers[i].PlayerIndicator.SolidColor != UserControllers[i].Player.HasBall) {
                        if (!UserControllers[i].Player.IsOffside) {
                            PlayerIndicator.UserIdType userID = PlayerIndicator.GetUserIDForSystemController(UserControllers[i].Id);
                            UserControllers[i].PlayerIndicator.SetUserId(userID, UserControllers[i].Player.HasBall);
                        }
                    }
                    // The off-the-ball marker shows only while this controller is in OffTheBall
                    // and the team still records an off-the-ball player.
                    if (Team.OffTheBallPlayer != null && UserControllers[i].State == UserController.ControlState.OffTheBall) {
                        UserControllers [i].PlayerIndicator.SetOffBallEnabled (true);
                    } else {
                        UserControllers [i].PlayerIndicator.SetOffBallEnabled (false);
                    }
                    UserControllers[i].PlayerIndicator.Update();
                }
            }
        }

        /// <summary>
        /// Call to update the vibration stuffs
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public void VibrationUpdate(float deltaTime)
        {
            // Only enabled slots advance their vibration. StopAllPadVibration is what silences
            // every slot.
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers[i].Enabled) {
                    UserControllers [i].VibrationManager.VibrationUpdate(deltaTime);
                }
            }
        }

        /// <summary>
        /// Flips the indicator's solid flag, keeping the same user ID, for every enabled controller
        /// that holds the player.
        /// </summary>
        public void ToggleIndicatorAlpha(Player player) {
            for (int i=0; i<MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers[i].Enabled && UserControllers[i].Player == player) {
                    PlayerIndicator.UserIdType userID = PlayerIndicator.GetUserIDForSystemController(UserControllers[i].Id);
                    UserControllers [i].PlayerIndicator.SetUserId(userID, !UserControllers[i].PlayerIndicator.SolidColor);
                }
            }
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so any connected ID can be
        /// returned. The list must not be empty.
        /// </summary>
        public SystemControllerIndex GetRandomValidControllerId () {
            return validControllerIds [UnityEngine.Random.Range (0, validControllerIds.Count)];
        }

        /// <summary>
        /// Hides the indicator of the controller holding the player, but only during a Conversion
        /// or a PenaltyKickForGoal. Other states, a null player and an unbound player are ignored.
        /// </summary>
        public void HideConversionBallIndicator(Player player) {
            if (Team.Referee.State == Referee.GameState.Conversion || Team.Referee.State == Referee.GameState.PenaltyKickForGoal) {
                if (player != null) {
                    UserController controller = GetControllerFromPlayer(player);
                    if (controller != null)
                    {
                        controller.PlayerIndicator.SetEnabled(false);
                    }
                }
            }
        }

        /************************************/
		/***********  Private Methods *******/
		/************************************/

        private void OnChangeState (GameStateChange eventData) {
            // Every referee state change re-runs the controller assignment with the old and new
            // states.
            AssignUserControllerState(eventData.CurrentState, eventData.NewState);
        }

        /// <summary>
        /// A catch that completes a requested off-the-ball pass puts the controller that requested
        /// it into OffTheBall and records the catcher. Any other catch returns every OffTheBall
        /// controller to OpenPlay and clears the recorded player. The scissor player is cleared on
        /// every catch.
        /// </summary>
        private void OnBallHeld (BallHeld eventData) {
			bool offTheBallFound = false;
			if (eventData.Player.Ball.PassInfo != null) {
				OffTheBallInfo offTheBallInfo = eventData.Player.Ball.PassInfo.OffTheBallInfo;
				if (offTheBallInfo != null && offTheBallInfo.IsOffTheBallRequested
					&& object.ReferenceEquals 
					(eventData.Player.Ball.PassInfo.IntendedCatcher, eventData.Player)) {
					// The controller is looked up by the ID stored when the pass was requested,
					// not by which controller holds the catcher. An unknown ID falls through to
					// the reset below.
					UserController controller = GetUserController (offTheBallInfo.InitiatedByControllerId);
					if (controller != null) {
						controller.ChangeState (UserController.ControlState.OffTheBall);
						Team.OffTheBallPlayer = eventData.Player;
						offTheBallFound = true;
					}
				}
			}
			if (!offTheBallFound) {
				for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
					if (UserControllers [i].State == UserController.ControlState.OffTheBall) {
						UserControllers [i].ChangeState (UserController.ControlState.OpenPlay);
					}
				}
				Team.OffTheBallPlayer = null;
			}
            Team.ScissorPlayer = null;
		}

        /// <summary>
        /// The Conditional attribute removes calls to this method unless CONTROLLER_DEBUG is
        /// defined, so log messages cost nothing in normal builds.
        /// </summary>
        [Conditional("CONTROLLER_DEBUG")]
        private void Log(string message) {
            UnityEngine.Debug.Log(message);
        }
		
        private void AdjustForControllerRemoval(SystemControllerIndex controllerId, Referee.GameState state) {
            // With nobody left, the formation indicator for the current ruck, maul or scrum is
            // hidden. With a controller remaining, AssignUserControllerState sets it up for the
            // current state, using None as the previous state.
            if (UsersConnected == 0) {
                switch(state) {
                case Referee.GameState.Ruck: Team.RuckTeam.ToggleFormationIndicator(false); 
                    break;
                case Referee.GameState.Maul: Team.MaulTeam.ToggleFormationIndicator(false);
                    break;
                case Referee.GameState.Scrum: Team.ScrumTeam.ToggleFormationIndicator(false);
                    break;
                }
            } else {
                //if the player left leave it to it and mimic our current state
                AssignUserControllerState(Referee.GameState.None, state);
            }
        }

		/// <summary>
		/// Determines if there is a pending controller
		/// removal or controller removal will produce a state
		/// change in our current state.
		/// </summary>
		/// <returns><c>true</c> if this instance can remove controller; otherwise, <c>false</c>.</returns>
		/// <param name="state">State.</param>
		private bool CanRemoveController (Referee.GameState state) {
			// In a Conversion with two users, AssignUserControllerState gives one controller the
			// kick and the other None. Removal is held back until the next state change in that
			// case.
			if (state == Referee.GameState.Conversion && UsersConnected == 2) {
				return false;
			} else {
				return true;
			}
		}
        
        /// <summary>
        /// Runs right after AddController records the ID. With two users, the newcomer gets a co-op
        /// role for the current state and the existing controller is left unchanged. Alone, the
        /// newcomer gets the full single-user setup, including player choice and formation
        /// indicators.
        /// </summary>
        private void AdjustForControllerAddition(SystemControllerIndex controllerId, Referee.GameState state) {
            UserController controller = GetUserController(controllerId);
            if (UsersConnected > 1) {
                //2 player co-op specific logic here
				switch (state) {
				case Referee.GameState.OpenPlay:
				case Referee.GameState.Ruck:
				case Referee.GameState.Maul: 
                    // In co-op, open play, rucks and mauls put the newcomer into OpenPlay on the
                    // player closest to the ball.
                    controller.ChangeState(UserController.ControlState.OpenPlay);
                    SwitchToPlayerClosestToBall(controllerId);
                    break;
                case Referee.GameState.Lineout: 
				    controller.ChangeState(UserController.ControlState.Lineout);
				    Team.LineoutTeam.AssignControlIndexes();
				    break;
                case Referee.GameState.Kickoff: 
                    controller.ChangeState(UserController.ControlState.Kickoff);
				    SwitchToPlayerClosestToBall(controllerId);
				    break;
				// In co-op, scrums and drop-outs move the newcomer to the player closest to the
				// ball and limit it to SwitchOnly; any unlisted state gives Waiting instead.
				case Referee.GameState.Scrum: 
				case Referee.GameState.DropOut: 
					SwitchToPlayerClosestToBall(controllerId);
					controller.ChangeState(UserController.ControlState.SwitchOnly);
                    break;
				default:
					{
						SwitchToPlayerClosestToBall(controllerId);
						controller.ChangeState(UserController.ControlState.Waiting);
					}
                    break;
                }
            } else {
                switch(state) {
				case Referee.GameState.OpenPlay: 
				{
                    controller.ChangeState (UserController.ControlState.OpenPlay);
                    // When an AI teammate holds the ball, the user takes the carrier. Otherwise
                    // the user takes the player closest to the ball.
                    if (Team.Referee.Ball.IsHeld && !Team.Referee.Ball.HoldingPlayer.IsHuman && Team.Referee.Ball.HoldingPlayer.Team == Team) {
    					SwitchToPlayer(Team.Referee.Ball.HoldingPlayer);
    				} else {
					    SwitchToPlayerClosestToBall (controllerId);
					}
					break;
				}
				case Referee.GameState.Conversion: 
					// Place kicks bind the taker only for the team in possession. For the other
					// team, the new controller's state is left as it is.
					if (Team == Team.Referee.PossessionTeam) {
						controller.ChangeState (UserController.ControlState.Conversion);
						controller.SetPlayer(Team.PlaceKickTaker);
					}
                    break;
                case Referee.GameState.PenaltyKickForGoal: 
					if (Team == Team.Referee.PossessionTeam) {
						controller.ChangeState (UserController.ControlState.PenaltyKickForGoal);
						controller.SetPlayer(Team.PlaceKickTaker);
					}
                    break;
                case Referee.GameState.PendingLineout: 
				case Referee.GameState.QuickLineout: 
					if (Team == Team.Referee.PossessionTeam) {
						controller.ChangeState (UserController.ControlState.Lineout);
					}
					break;
                case Referee.GameState.Lineout: 
					{
						controller.ChangeState (UserController.ControlState.Lineout);
						Team.LineoutTeam.AssignControlIndexes();
						break;
					}
                case Referee.GameState.Maul: 
					{
						controller.ChangeState (UserController.ControlState.Maul);
						PlayerIndicator.UserIdType maulIndicatorType = PlayerIndicator.GetUserIDForSystemController(controllerId);
						Team.MaulTeam.SetupFormationIndicator(maulIndicatorType, false);
					}
                    break;
                case Referee.GameState.Kickoff: 
                case Referee.GameState.DropOut: 
					if(Team == Team.Referee.PossessionTeam) {
						// The kicking team's controller starts on whoever holds the ball, and the
						// controllers of both teams end in Kickoff.
						controller.SetPlayer(Team.Referee.Ball.HoldingPlayer);
					}
                    controller.ChangeState(UserController.ControlState.Kickoff);
                    break;
                case Referee.GameState.Penalty: 
                case Referee.GameState.FreeKick: 
                case Referee.GameState.PenaltyRun: 
                case Referee.GameState.PenaltyPunt: 
					if (Team == Team.Referee.PossessionTeam) {
						// A shown infringement pop-up flag is reset first. The controller is then
						// bound, with forceSet, to the team's current active player.
						if (Team.Referee.RulesManager.HasShownInfringementPopUp) {
							Team.Referee.RulesManager.HasShownInfringementPopUp = false;
						}
						controller.ChangeState(UserController.ControlState.Infringement);
						BindPlayerToController(controllerId, Team.ActivePlayer, true);
					}
                    break;
				case Referee.GameState.QuickPenalty: 
					if (Team == Team.Referee.PossessionTeam) {
						controller.ChangeState(UserController.ControlState.QuickPenalty);
					}
                    break;
                case Referee.GameState.Ruck: 
					// In a ruck, the team with ruck possession controls its scrum half and the
					// other team takes the player closest to the ball.
					if (Team == Ruck.GetInstance().PossessionTeam) {
						controller.SetPlayer(Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf));
					} else {
						SwitchToPlayerClosestToBall(controllerId);
					}
                    controller.ChangeState(UserController.ControlState.Ruck);
                    break;
				case Referee.GameState.Scrum: 
					{
						controller.ChangeState (UserController.ControlState.Scrum);
						PlayerIndicator.UserIdType indicatorType = PlayerIndicator.GetUserIDForSystemController(controllerId);
						Team.ScrumTeam.SetupFormationIndicator(indicatorType, false);
					}
					break;
				case Referee.GameState.Halftime: 
				case Referee.GameState.Fulltime: 
				case Referee.GameState.ExtraTime1: 
				case Referee.GameState.ExtraTime2: 
				case Referee.GameState.SuddenDeath: 
				case Referee.GameState.PreGame: 
					{
						controller.ChangeState(UserController.ControlState.Presentation);
					}
                    break;
                default:
                    // Any state without its own case gives the controller no control state.
                    controller.ChangeState(UserController.ControlState.None);
                    break;
                }
            }

        }

        // System Controller Index and State Setting helper functions
        private SystemControllerIndex GetFirstValidControllerIndex () {
            // Returns the first enabled slot with a valid ID, or an invalid ID when no such slot
            // exists.
            SystemControllerIndex index = new SystemControllerIndex (TeamControllerManager.InvalidControllerId);
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers [i].Enabled) {
                    if (UserControllers [i].Id.IsValid ()) {
                        index = UserControllers [i].Id;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Applies newState to every enabled slot whose ID is valid.
        /// </summary>
        private void ChangeControllerStates (UserController.ControlState newState, int excludeControllerId) {
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers [i].Enabled) {
                    if (UserControllers [i].Id.IsValid ()) {
                        UserControllers [i].ChangeState(newState);
                    }
                }
            }
        }

        /// <summary>
        /// Applies newState to every enabled slot whose ID is valid. Disabled slots keep the None
        /// state that ClearUserController gave them.
        /// </summary>
        private void ChangeControllerStates (UserController.ControlState newState) {
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                if (UserControllers [i].Enabled) {
                    if (UserControllers [i].Id.IsValid ()) {
                        UserControllers [i].ChangeState(newState);
                    }
                }
            }
        }

        /// <summary>
        /// assigns the user controller states - uses the provided state value for the focus controller and
        /// the remaining state value for all other controllers 
        /// </summary>
        /// <param name="focusPlayerId">Focus controller identifier</param>
        /// <param name="focusPlayerState">Focus controller state</param>
        /// <param name="remainingPlayersState">Remaining controllers state</param>
        private void ChangeControllerStates (SystemControllerIndex focusPlayerId, UserController.ControlState focusPlayerState, UserController.ControlState remainingPlayersState) {
            // The slot whose ID equals focusPlayerId gets focusPlayerState, and every other
            // enabled, valid slot gets remainingPlayersState. If no slot matches, every enabled
            // controller gets remainingPlayersState.
            for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
                UserController uController = UserControllers[i];
                if (uController.Enabled == true) {
                    if (UserControllers[i].Id.IsValid()) {
                        if (uController.Id == focusPlayerId) {
                            uController.ChangeState(focusPlayerState);
                        } else {
                            uController.ChangeState(remainingPlayersState);
                        }
                    }
                }
            }
        }
        ///<summary>
        /// Checks to see if a player with the given id is already controller by an existing user controller
        ///</summary>
        private bool IsPlayerAssignedToAUserController(Player player) {
            // Matches by PlayerId across all slots, enabled or not, and the loop condition stops
            // at the first hit.
            bool retVal = false;
            for(int index=0; (index<MAXTEAMCONTROLLERS && !retVal); index++) {                
                if (UserControllers[index].Player != null && player.PlayerId == UserControllers[index].Player.PlayerId) {
                    retVal = true;
                }
            }

            return retVal;
        }

        // assign the user controller the specified player
        public bool BindPlayerToController(SystemControllerIndex controllerId, Player player, bool forceSet = false)
        {
            // Binds only to an enabled controller with a valid ID. A free player, or any player
            // when one user is connected, is set directly and the method returns false. A player
            // already on this controller returns true with no change. When the other controller
            // holds the player, forceSet false leaves both as they are and returns false. forceSet
            // true moves the player here and returns true.
            bool retVal = false;
            bool alreadyInController = IsPlayerAssignedToAUserController(player);
            UserController controller = GetUserController(controllerId);
            if (controller != null && controller.Enabled)
            {
                if (controller.Id.IsValid())
                {
                    // in a single user mode or the player isn't already assigned to controller
                    if (!alreadyInController || UsersConnected == 1)
                    {
                        // With a single user, the player is set even if
                        // IsPlayerAssignedToAUserController found it on some slot.
                        controller.SetPlayer(player);
                    }
                    // player is already in some controller
                    else
                    {
                        // already attached to this player, then do not change
                        if (controller.Player != null && controller.Player.PlayerId == player.PlayerId)
                        {
                            retVal = true;
                        }
                        // do not bind, fix controller-player mismatch
                        else
                        {
                            // prevent switching
                            retVal = forceSet;
                            // The other slot is found by PlayerId and emptied before this
                            // controller takes the player, so the two slots never hold the same
                            // player.
                            if (forceSet)
                            {
                                SystemControllerIndex tempId = new SystemControllerIndex(InvalidControllerId);
                                for (int i = 0; i < MAXTEAMCONTROLLERS; ++i)
                                {
                                    //search for who it's attached too
                                    if (UserControllers[i].Player != null && UserControllers[i].Player.PlayerId == player.PlayerId)
                                    {
                                        tempId = UserControllers[i].Id;
                                        UserControllers[i].SetPlayer(null);
                                        controller.SetPlayer(player);
                                        // The displaced controller is given its own player closest
                                        // to the ball. That call binds through this method again.
                                        SwitchToPlayerClosestToBall(tempId, true);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retVal;
        }



        /// <summary>
        /// Returns at once when the team has no active human input. Otherwise it first completes
        /// any deferred removals, then sets each controller's state, and often its player, for the
        /// new referee state. States without a case here leave controllers as they are.
        /// </summary>
        private void AssignUserControllerState(Referee.GameState fromState, Referee.GameState toState) {
			// check if we have any pending removals and handle when ready to get a new state
			if (IsHumanControlled == false) {
				return;
			}

			// Pending removals are flushed before the switch because UsersConnected decides,
			// below, between a random controller and the first one.
			if (controllersToBeRemoved.Count > 0) {
				for (int i=0; i<controllersToBeRemoved.Count; ++i) {
					// ClearUserController also removes each ID from validControllerIds, so
					// UsersConnected is current for the choices that follow.
					ClearUserController(controllersToBeRemoved[i]);
				}
				controllersToBeRemoved.Clear();
			}

			switch (toState)
			{
			case Referee.GameState.Init:
				ChangeControllerStates (UserController.ControlState.None);
				break;
			case Referee.GameState.OpenPlay:
				ChangeControllerStates (UserController.ControlState.OpenPlay);
					// this does not alter the controller switch flow but rather changes our team matching the ball holder upon transition away from a scrum to maintain its possession through. 
					if (fromState == Referee.GameState.Scrum && Team.Referee.Ball.IsHeld && !Team.Referee.Ball.HoldingPlayer.IsHuman && Team.Referee.Ball.HoldingPlayer.Team == Team) {
					// When leaving a scrum with an AI teammate holding the ball, the first enabled
					// controller takes the carrier.
					SwitchToPlayer(Team.Referee.Ball.HoldingPlayer);
				}
				break;
			case Referee.GameState.Conversion:
				{
					if (Team.Referee.PossessionTeam == Team) {
						// With two users, one is picked at random to take the kick and the other
						// gets None. A single user takes it alone. The place-kick taker is bound
						// with forceSet so the chosen controller gets him even if the other user
						// held him.
						SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
						ChangeControllerStates (index, UserController.ControlState.Conversion, UserController.ControlState.None);
						BindPlayerToController (index, Team.PlaceKickTaker, true);
					} else {
						ChangeControllerStates (UserController.ControlState.None);
					}
				}
				break;
            case Referee.GameState.PenaltyKickForGoal:
                {
                    if (Team.Referee.PossessionTeam == Team)
                    {
                        SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
                        ChangeControllerStates(index, UserController.ControlState.PenaltyKickForGoal, UserController.ControlState.None);
                        BindPlayerToController(index, Team.PlaceKickTaker, true);
                    }
                    else
                    {
                        ChangeControllerStates(UserController.ControlState.None);
                    }
                }
                break;
			case Referee.GameState.PendingLineout:
				case Referee.GameState.QuickLineout:
				{
					// Only the team in possession has a lineout controller chosen in these pending
					// states. The other team's controllers keep their previous states.
					if (Team.HasPossession) {
							SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
							ChangeControllerStates (index, UserController.ControlState.Lineout, UserController.ControlState.None);
					}
				} break;
				case Referee.GameState.Lineout: 
					ChangeControllerStates (UserController.ControlState.Lineout);
					break;
                case Referee.GameState.Maul: 
					{
						// In possession, the controller that already holds the core mauler gets
						// Maul; if none holds him, the index is invalid and every controller gets
						// OpenPlay. Without possession, a random connected controller gets Maul
						// and the rest get OpenPlay.
						SystemControllerIndex index = new SystemControllerIndex(InvalidControllerId);
						if (Team.HasPossession) {
							index = GetControllerIdFromPlayer (Team.MaulTeam.CoreMauler);
						} else {
							index = GetRandomValidControllerId();
						}
						ChangeControllerStates (index, UserController.ControlState.Maul, UserController.ControlState.OpenPlay);
						PlayerIndicator.UserIdType maulIndicatorType = PlayerIndicator.GetUserIDForSystemController (index);
						Team.MaulTeam.SetupFormationIndicator (maulIndicatorType, false);
					}
					break;
				case Referee.GameState.Kickoff: 
				case Referee.GameState.DropOut: 
					{
						// Every slot is first moved to its player closest to the ball.
						// BindPlayerToController refuses any slot that is not enabled with a valid
						// ID.
						for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
							SwitchToPlayerClosestToBall (UserControllers [i].Id);
						}
						if (Team.HasPossession) {
							SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
							// The controllers of both teams enter Kickoff. The team in possession
							// also binds the kickoff taker to one chosen controller with forceSet.
							ChangeControllerStates (UserController.ControlState.Kickoff);
							BindPlayerToController (index, Team.KickoffTaker, true);
						} else {
							ChangeControllerStates (UserController.ControlState.Kickoff);
						}
					} break;
				case Referee.GameState.QuickPenalty: {
						if (Team.HasPossession) {
							SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
							ChangeControllerStates (index, UserController.ControlState.QuickPenalty, UserController.ControlState.None);
						} else {
							ChangeControllerStates (UserController.ControlState.None);
						}
					} break;
				case Referee.GameState.Penalty: 
				case Referee.GameState.FreeKick: 
				case Referee.GameState.PenaltyPunt: 
					{
						if (Team.HasPossession) {
							SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
							// For penalties, free kicks and punts, the chosen controller takes the
							// Infringement role on the punt taker and any other controller is
							// SwitchOnly. Every controller of the team without possession is
							// SwitchOnly.
							ChangeControllerStates (index, UserController.ControlState.Infringement, UserController.ControlState.SwitchOnly);
							BindPlayerToController(index, Team.PuntTaker, true);
						} else {
							ChangeControllerStates (UserController.ControlState.SwitchOnly);
						}
					}
					break;
				case Referee.GameState.PenaltyRun: 
					{
						if (Team.HasPossession) {
							SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
							ChangeControllerStates (index, UserController.ControlState.Infringement, UserController.ControlState.SwitchOnly);
							BindPlayerToController(index, Team.PuntTaker, true);
						} else {
							// Unlike the Penalty case, a team without possession gets Infringement
							// on every controller here.
							ChangeControllerStates (UserController.ControlState.Infringement);
						}
					}
					break;
				case Referee.GameState.Ruck: 
					{
						SystemControllerIndex runnerIndex = new SystemControllerIndex(InvalidControllerId);
						Player runnerPlayer = null;
						UserController runnerController = null;
						// The runner controller is random in co-op and the first valid one
						// otherwise. It is recorded as ActiveRuckController, and its indicator is
						// hidden before it takes the runner and the Ruck state.
						bool dualInput = UsersConnected > 1;
						// The runner is the team player closest to the ruck, searched across all
						// NumPlayers.
						int closestIndex = Team.FindClosestPlayer(0, Team.NumPlayers, Ruck.GetInstance().RuckPosition);
						runnerPlayer = Team.Players[closestIndex];
						if(dualInput) {
							runnerIndex = GetRandomValidControllerId();
						} else {
							runnerIndex = GetFirstValidControllerIndex();
						}
						runnerController = GetUserController(runnerIndex);
						this.ActiveRuckController = runnerController;
						runnerController.PlayerIndicator.SetEnabled(false);
						runnerController.SetPlayer(runnerPlayer);
						runnerController.ChangeState(UserController.ControlState.Ruck);

						if (dualInput) {
							SystemControllerIndex supportingIndex = new SystemControllerIndex(InvalidControllerId);
							for (int i = 0; i < MAXTEAMCONTROLLERS; ++i) {
								// The supporting controller is the first slot whose ID differs
								// from the runner's.
								if (UserControllers[i].Id != runnerIndex) {
									supportingIndex = UserControllers[i].Id;
									break;
								}
							}

							//if we have possession look around for the scrum half otherwise look for the closest to the ruck who should be able to join
							Player supportingPlayer = null;
							UserController.ControlState supportingState = UserController.ControlState.None;
							if(Team.HasPossession) {
								supportingPlayer = Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
								supportingState = UserController.ControlState.SwitchOnly;
							} else {
								supportingPlayer = GetClosestNonRuckPlayer();
								supportingState = UserController.ControlState.OpenPlay;
							}

							// Attackers support through the scrum half in SwitchOnly, and
							// defenders through the nearest non-ruck player in OpenPlay.
							UserController supportingController = GetUserController(supportingIndex);
							supportingController.SetPlayer(supportingPlayer);

							supportingController.ChangeState(supportingState);
						}
						// The ruck formation indicator takes the runner controller's user ID in
						// both single and co-op play.
						PlayerIndicator.UserIdType ruckIndicatorType = PlayerIndicator.GetUserIDForSystemController(runnerIndex);
						Team.RuckTeam.SetupFormationIndicator(ruckIndicatorType, false);
					} 
					break;
				case Referee.GameState.Scrum: 
					{
						// One controller drives the scrum and any other is limited to SwitchOnly.
						// The formation indicator takes the scrum controller's user ID.
						SystemControllerIndex index = UsersConnected > 1 ? GetRandomValidControllerId() : GetFirstValidControllerIndex();
						ChangeControllerStates (index, UserController.ControlState.Scrum, UserController.ControlState.SwitchOnly);
						PlayerIndicator.UserIdType scrumIndicatorType = PlayerIndicator.GetUserIDForSystemController(index);
						Team.ScrumTeam.SetupFormationIndicator(scrumIndicatorType, false);
					}
					break;
				case Referee.GameState.PostTry: 
					// After a try, every controller is set to None.
					ChangeControllerStates (UserController.ControlState.None);
					break;
				case Referee.GameState.Halftime: 
				case Referee.GameState.Fulltime: 
				case Referee.GameState.ExtraTime1: 
				case Referee.GameState.ExtraTime2: 
				case Referee.GameState.SuddenDeath: 
				case Referee.GameState.PreGame:
					{
						// Breaks and pre-game put every controller into Presentation.
						ChangeControllerStates(UserController.ControlState.Presentation);
					}
					break;
			}
		}

	}
}
