// AnalogPlayerSwitchingHelper
//
// A helper object that can be used to handle the nasty logic of when an analog
// input triggers an explicit switchToPlayer event.  Basically you tell it that such an
// event has occurred and whether analog input seems to be coming from
// the user, and it figures out whether you should really do it or not

using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /** A simple helper for dealing with analog input based player switching.
    */
    public class AnalogPlayerSwitchingHelper
    {

        public enum PlayerSwitchingStrategy
        {
            Passline, // To be used when only the left or right pass player options are available
            Directional, // To be used when directional analog pass player switching is available.
            None,
        };

        public AnalogPlayerSwitchingHelper()
        {

        }

        /** Returns the current player switching strategy appropriate for the game state.
        */
        public PlayerSwitchingStrategy ChoosePlayerSwitchingStrategy(Referee.GameState gameState, bool teamHasPossession)
        {
            // This never returns None. Without possession the stick always switches by direction;
            // with possession only Kickoff and DropOut do.
            PlayerSwitchingStrategy ps = PlayerSwitchingStrategy.None;
            if (!teamHasPossession)
            {
                ps = PlayerSwitchingStrategy.Directional;
            }
            else
            {
                switch (gameState)
                {
                    case Referee.GameState.Kickoff:
                    case Referee.GameState.DropOut:
                        ps = PlayerSwitchingStrategy.Directional;
                        break;
                    default:
                        ps = PlayerSwitchingStrategy.Passline;
                        break;
                }
            }
            return ps;
        }

        /** Updates the state of the switching helper, this should be called once a frame.
        */
        public void UpdateState(Player player, Vector3 rawAnalogData, SystemControllerIndex controllerId)
        {
            // Check if we need to reset the state.
            if (!object.ReferenceEquals(player, lastPlayer) || controllerId != lastControllerId)
            {
                // A new player or controller drops all tracked stick state, so a stick already
                // held at that moment cannot trigger a switch until it returns to centre.
                InvalidateData();
                lastPlayer = player;
                lastControllerId = controllerId;
            }

            // Build the camera-relative direction
            UpdateDirectionData(rawAnalogData);

            // Update state
            switch (state)
            {
                // Invalid is left only through Idle, so a switch always needs a fresh push from
                // the centre.
                case State.Invalid:
                    if (currentDirection == Direction.Idle)
                    {
                        state = State.Idle;
                    }
                    break;

                case State.Idle:
                    if (currentDirection != Direction.Idle && currentDirection != Direction.Invalid)
                    {
                        state = State.Active;
                    }
                    break;

                // Active lasts while the stick holds one direction. A change of direction, or
                // holding longer than MAX_TIME_BEFORE_RESET since the last change, makes it
                // Invalid. For example, pushed right at 2.0 s it is still Active at 2.9 s but
                // Invalid at 3.1 s.
                case State.Active:
                    if (currentDirection == Direction.Idle)
                    {
                        state = State.Idle;
                    }
                    else if (currentDirection != lastDirection || (Time.time - timeOfLastDirChange) > MAX_TIME_BEFORE_RESET)
                    {
                        state = State.Invalid;
                    }

                    break;

                default:
                    Debug.Log("Invalid state");
                    break;
            }
        }

        /** Checks the transition from invalid -> active.  When an analog input triggers
        *   such a transition, it indicates the user must have intended to make a switch,
        *   and therefore the method will call the indicated strategy to execute a switch
        *   to the player. This should NOT be called every frame.
        */
        public void CheckForPlayerSwitch(PlayerSwitchingStrategy strategy, Player player, SystemControllerIndex controllerId)
        {
            // Check that our state is valid and the controller is the one we expect
            if (state == State.Active && object.ReferenceEquals(player, lastPlayer) && controllerId == lastControllerId)
            {
                switch (strategy)
                {
                    case PlayerSwitchingStrategy.Passline:
                        CheckForPasslinePlayerSwitch(player, controllerId);
                        break;

                    case PlayerSwitchingStrategy.Directional:
                        CheckForDirectionalPlayerSwitch(player, normalizedCameraRelativeAnalogData, controllerId);
                        break;

                    default:
                        break;

                }
            }
        }

        /// Private Methods ///////

        /** Call this method to invalidate the state of the object.  This will be
        *   called if you call it with a player which is not an expected player,
        *   or with a controller which is not the expected controller
        */
        private void InvalidateData()
        {
            lastDirection = Direction.Invalid;
            currentDirection = Direction.Invalid;
            state = State.Invalid;
            cameraRelativeAnalogData = Vector3.zero;
            normalizedCameraRelativeAnalogData = Vector3.zero;
        }

        private void UpdateDirectionData(Vector3 rawAnalogData)
        {
            // Requires a camera tagged MainCamera. Stick input is rotated into camera space so
            // directions match the view on screen.
            cameraRelativeAnalogData = Camera.main.transform.TransformDirection(rawAnalogData).Flattened();
            normalizedCameraRelativeAnalogData = cameraRelativeAnalogData.normalized;
            // Saved before recomputing so UpdateState can compare this frame's direction with the
            // previous one.
            lastDirection = currentDirection;
            // The threshold applies to squared length: a vector of length 0.7 gives 0.49 and still
            // reads as Idle, while length 0.71 gives about 0.504 and counts.
            if (cameraRelativeAnalogData.sqrMagnitude > ANALOG_THRESHOLD)
            {
                // The larger horizontal axis picks the direction; equal x and z go to Forward or
                // Back.
                if (Mathf.Abs(cameraRelativeAnalogData.x) > Mathf.Abs(cameraRelativeAnalogData.z))
                {
                    currentDirection = (cameraRelativeAnalogData.x > 0.0f) ? Direction.Right : Direction.Left;
                }
                else
                {
                    currentDirection = (cameraRelativeAnalogData.z > 0.0f) ? Direction.Forward : Direction.Back;
                }
            }
            else
            {
                currentDirection = Direction.Idle;
            }

            if (currentDirection != lastDirection)
            {
                // Any change, including to or from Idle, restarts the hold timer that UpdateState
                // uses for the reset.
                timeOfLastDirChange = Time.time;
            }
        }

        /** Switches to the next player in the direction given by the
        *   normalized camera-relative analog input.
        */
        private void CheckForDirectionalPlayerSwitch(Player player, Vector3 normalizedCameraRelativeAnalogData, SystemControllerIndex controllerId)
        {
            player.Team.TeamControllerManager.SwitchToNextPlayerInDirection(controllerId, normalizedCameraRelativeAnalogData);
        }

        /** Checks if the analog input represents a switch to the left or right
        *   and switches to a pass-relative player if it does.  Pass relative
        *   meaning player to the in-goal side or in-field side of the switching player.
        */
        private void CheckForPasslinePlayerSwitch(Player player, SystemControllerIndex controllerId)
        {
            // Forward and Back do nothing in passline switching.
            switch (currentDirection)
            {
                case Direction.Right:
                    // The sign follows the attacking direction. Right gives +1 and Left -1 when
                    // TargetGoalDirection is positive, and the reverse otherwise.
                    int rightDirIdx = player.TargetGoalDirection > 0 ? 1 : -1;
                    player.Team.TeamControllerManager.SwitchToNextPasslinePlayerInDirection(controllerId, rightDirIdx);
                    break;

                case Direction.Left:
                    int leftDirIdx = (player.TargetGoalDirection > 0) ? -1 : 1;
                    player.Team.TeamControllerManager.SwitchToNextPasslinePlayerInDirection(controllerId, leftDirIdx);
                    break;

                default:
                    break;
            }
        }

        /// Private Data Members ///////
        private enum State
        {
            Invalid = 0,
            Idle,
            Active,
        };

        private enum Direction
        {
            Right = 0,
            Left,
            Forward,
            Back,
            Idle,
            Invalid,
        };

        /// <summary>
        /// Starts as Invalid, the enum's zero value.
        /// </summary>
        private State state;
        private Direction lastDirection = Direction.Invalid;
        private Direction currentDirection = Direction.Invalid;
        private float timeOfLastDirChange;
        private Vector3 cameraRelativeAnalogData = Vector3.zero;
        private Vector3 normalizedCameraRelativeAnalogData = Vector3.zero;

        private Player lastPlayer = null;
        /// <summary>
        /// Together with the null lastPlayer, this makes the first call with a real player or
        /// controller reset the state.
        /// </summary>
        private SystemControllerIndex lastControllerId = new SystemControllerIndex(-1);

        // Constant Data
        private const float ANALOG_THRESHOLD = 0.5f;
        /// <summary>
        /// In seconds.
        /// </summary>
        private const float MAX_TIME_BEFORE_RESET = 1.0f;
    }
}
