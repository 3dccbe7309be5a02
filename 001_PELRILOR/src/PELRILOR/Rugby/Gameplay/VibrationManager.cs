/*
 * Drives one gamepad's rumble motors for rugby events. A caller picks an effect with Vibrate,
 * which stores the motor strengths, rewinds the heartbeat cycle and zeroes the pulse timer.
 * VibrationUpdate must then be called every frame with the frame time; it pushes values to GamePad
 * and ends timed effects. Vibrate and VibrationUpdate share the type, motor, timer and heartbeat
 * fields, so a new Vibrate call replaces whatever effect is running. StopVibration writes zeros to
 * the pad without touching that state.
 */
using InputLib;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class VibrationManager
    {
        private UserController UserController;
        private float leftMotor;
        private float rightMotor;
        private float timeSinceLastPulse;
        private VibrationType vibrationType;
        private HeartbeatState heartbeatState;

        /// <summary>
        /// Default strengths per effect, as left then right motor. Maul, Ruck and Scrum have no
        /// entry here, so Vibrate(type) gives them zero on both motors and they are only felt
        /// through the three-argument overload.
        /// </summary>
        private VibrationObject[] vibrationObjects = new VibrationObject[]
        {
                new VibrationObject(VibrationType.None, 0f, 0f),
                new VibrationObject(VibrationType.Tackle, 0.3f, 0.3f),
                new VibrationObject(VibrationType.Heartbeat, 0.3f, 0.1f),
                new VibrationObject(VibrationType.Lineout, 0.15f, 0.15f),
                new VibrationObject(VibrationType.Kick, 0.3f, 0.3f)
        };

        public enum VibrationType
        {
            None,
            Tackle,
            Maul,
            Ruck,
            Scrum,
            Heartbeat,
            Lineout,
            Kick
        }

        private enum HeartbeatState
        {
            LeftVentricle,
            RightVentricle,
            Pause
        }

        private struct VibrationObject
        {
            public VibrationType vibrationType;
            public float leftMotor;
            public float rightMotor;

            public VibrationObject(VibrationType vt, float lm, float rm)
            {
                vibrationType = vt;
                leftMotor = lm;
                rightMotor = rm;
            }
        }

        public VibrationManager(UserController userController)
        {
            this.UserController = userController;
        }

        /// <summary>
        /// Linear search of the table; a type not found leaves both motors at 0. Example: Lineout
        /// gives 0.15 on each motor.
        /// </summary>
        public void Vibrate(VibrationType vibrationType)
        {
            float leftMotor = 0f;
            float rightMotor = 0f;
            for (int i = 0; i < vibrationObjects.Length; i++)
            {
                if(vibrationObjects[i].vibrationType == vibrationType)
                {
                    leftMotor = vibrationObjects[i].leftMotor;
                    rightMotor = vibrationObjects[i].rightMotor;
                }
            }
            Vibrate(vibrationType, leftMotor, rightMotor);
        }

        public void Vibrate(VibrationType vibrationType, float leftMotor, float rightMotor)
        {
            this.vibrationType = vibrationType;
            this.leftMotor = leftMotor;
            this.rightMotor = rightMotor;
            // Rewinding the heartbeat state and the timer makes every call restart its effect from
            // the beginning instead of continuing an earlier pulse.
            heartbeatState = HeartbeatState.LeftVentricle;
            timeSinceLastPulse = 0f;
        }

        /// <summary>
        /// Leaves vibrationType as it is, so unless that is None the next VibrationUpdate sends the
        /// stored strengths again.
        /// </summary>
        public void StopVibration()
        {
            GamePad.SetVibration(UserController.Id, 0, 0);
        }

        public void VibrationUpdate(float deltaTime)
        {
            // The timer grows before the switch, so the time checks below already include this
            // frame.
            timeSinceLastPulse += deltaTime;

            switch (vibrationType)
            {
                case VibrationType.None:
                    {
                        // None sends zeros every frame, which is how a timed effect ends one
                        // update after switching to None.
                        leftMotor = rightMotor = 0f;
                        GamePad.SetVibration(UserController.Id, leftMotor, rightMotor);
                        
                        break;
                    }
                case VibrationType.Tackle:
                case VibrationType.Kick:
                    {
                        GamePad.SetVibration(UserController.Id, leftMotor, rightMotor);

                        // Example: at 60 fps, with dt about 0.0167, the timer passes 0.25 on the
                        // 16th update, so a tackle or kick rumbles for about a quarter second.
                        if (timeSinceLastPulse > 0.25f)
                        {
                            this.vibrationType = VibrationType.None;
                        }

                        break;
                    }
                case VibrationType.Maul:
                case VibrationType.Ruck:
                case VibrationType.Scrum:
                {
                    GamePad.SetVibration(UserController.Id, leftMotor, rightMotor);
                    // Maul, ruck and scrum send a single frame of rumble, then fall back to None.
                    vibrationType = VibrationType.None;

                    break;
                }
                case VibrationType.Lineout:
                    {
                        GamePad.SetVibration(UserController.Id, leftMotor, rightMotor);

                        if (timeSinceLastPulse > 0.15f)
                        {
                            this.vibrationType = VibrationType.None;
                        }

                        break;
                    }
                // Heartbeat repeats until another Vibrate call: a right-motor pulse, more than 0.5
                // s later a left-motor pulse, then a wait of more than 1 s, so one beat takes a
                // little over 1.5 s. With the table entry that is 0.1 on the right, then 0.3 on
                // the left.
                case VibrationType.Heartbeat:
                    switch (heartbeatState)
                    {
                        case HeartbeatState.LeftVentricle:
                            {
                                GamePad.SetVibration(UserController.Id, 0f, rightMotor);
                                // Resetting here starts the 0.5 s gap from this pulse.
                                timeSinceLastPulse = 0f;
                                heartbeatState = HeartbeatState.RightVentricle;

                                break;
                            }
                        case HeartbeatState.RightVentricle:
                            {
                                if (timeSinceLastPulse > .5f)
                                {
                                    GamePad.SetVibration(UserController.Id, leftMotor, 0);
                                    timeSinceLastPulse = 0f;
                                    heartbeatState = HeartbeatState.Pause;
                                }

                                break;
                            }
                        case HeartbeatState.Pause:
                            {
                                // Pause sends nothing; it only waits before the cycle starts again
                                // with the right pulse.
                                if (timeSinceLastPulse > 1f)
                                {
                                    timeSinceLastPulse = 0f;
                                    heartbeatState = HeartbeatState.LeftVentricle;
                                }

                                break;
                            }
                    }

                    break;
            }
        }
    }
}
