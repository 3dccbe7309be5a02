using PELRILOR.Rugby.GameEvents;
using UnityEngine;
namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Floating icon placed in field space over a player or formation. Its sprite is only set in
    /// OnAnimationComplete, so a new button shows once that method runs.
    /// </summary>
    public class ButtonPrompt : MonoBehaviour
    {
        /// <summary> Player button prompts will be higher by this value, to help defineate between them and Formation prompts. </summary>
        private const float yPositionPlayer = 2.5f;
        /// <summary> Prompts with an x position below this value are treated as being at the far sideline. </summary>
        private const float closeToFarSideLine = -30f;
        /// <summary> Height used for formation prompts at the far sideline.  Due to the angle of the camera, the positioning is different at lower and top. </summary>
        private const float farSideFieldFormationPositionY = 2.5f;
        /// <summary> Formation button prompts will be higher by this value, to help defineate between them and Player prompts. </summary>
        private const float yPositionFormation = 3f;
        private const float yPositionFormationTeam = 2f;
        private const float zPositionOffset = 1.5f;
        public UISprite Button;
        private ControlPromptManager.ButtonsPrompt AssignedButton;
        private bool isEnabled;
        private bool updateTransforms;
        /// <summary> 
        /// Track the initial scale of the prompt.
        /// This will be used to identify the difference in Fixed Camera orientation, and will be used along with a scalar constant
        /// to identify what the standard distance ball prompt should be. 
        /// </summary>
        private Vector3 initialScale;
        /// <summary> Assign the animation to be used on the UI sprite. </summary>
        private UITweener tweenAnimation;
        /// <summary> To hide the buttons offscreen, we can position them outside the viewable camera. </summary>
        private Vector3 offScreen = new Vector3(-1000f, -1000f, -1000f);
        /// <summary>
        /// Example: an initialScale of 1 and a prompt 50 units in front of the camera plane give a
        /// scale of 1.5.
        /// </summary>
        public float objectScalar = .03f;

        /// <summary>
        /// Calls to this method are removed from builds that do not define DEBUGBUILD.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string logMessage)
        {
        }
        /// <summary> Disable all button prompts, and save away the scale for this prompt. </summary>
        private void Start()
        {
            updateTransforms = false;
            // isEnabled is set true first so SetEnabled(false) gets past its no-change check and
            // clears the sprite to None. The tween is still null here, so nothing animates.
            isEnabled = true;
            SetEnabled(false);
            // Captured only here; until Start runs initialScale is zero, so SetScale under the
            // fixed camera would shrink the prompt to nothing.
            initialScale = transform.localScale;
            tweenAnimation = Button.GetComponent<UITweener>();
            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChanged);
            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
        }
        private void OnDestroy()
        {
            Button = null;
            // During teardown the event manager may already be gone, so only unregister while it
            // exists.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChanged);
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
            }
        }
        public void SetPosition(Vector3 position)
        {
            transform.localPosition = position;
            SetScale();
        }

        /// <summary>
        /// Sets a general offset between the two popup types.
        /// </summary>
        /// <param name="position">Position to replace the y coordinate.</param>
        public void SetPositionPlayer(Vector3 position)
        {
            position.y = yPositionPlayer;

            transform.localPosition = position;
            SetScale();
        }
        public void SetPositionFormation(Vector3 position)
        {
            // is it on the far side?
            if (position.x < closeToFarSideLine)
            {
                position.y = farSideFieldFormationPositionY;
            }
            else
            {
                position.y = yPositionFormation;
            }

            transform.localPosition = position;
            SetScale();
        }

        public void SetPositionFormationTeam(Vector3 position, int targetDirection)
        {
            position.y = yPositionFormationTeam;
            // Example: a targetDirection of 1 moves z by -1.5, and -1 moves it by +1.5.
            position.z -= zPositionOffset * targetDirection;

            transform.localPosition = position;
            SetScale();
        }

        public void SetInputBasedPosition(Vector3 position, Vector3 direction, int targetDirection)
        {
            position.y = yPositionFormationTeam;
            position.z -= zPositionOffset * targetDirection;
            // Applied after the height is set, so any y in direction still lifts or lowers the
            // prompt. Example: a direction of (4,0,0) with a scalar of 2 moves x by 2.
            position += direction / ControlTunables.GetInstance().GameHUDInputScalar;

            transform.localPosition = position;
            SetScale();
        }

        /// <summary>
        /// To keep the transforms at a readable size, enforce a modifier based on the camera's orientation and distance of the object from the plane.
        /// </summary>
        private void SetScale()
        {
            // Only the side-on camera rescales; with other settings the prompt keeps its last scale.
            if (GameManager.Exists() && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.SIDE_ON)
            {
                Plane plane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
                // Signed distance from the camera plane, so scale grows in step with depth and the
                // on-screen size stays roughly constant.
                float distance = plane.GetDistanceToPoint(transform.localPosition);
                transform.localScale = initialScale * distance * objectScalar;
            }
        }

        public void SetOpacity(float alpha)
        {
            Button.alpha = alpha;
        }
        /// <summary> Any button can hide, based on the internal state of the button.. </summary>
        /// <param name="enabled">If the button is supposed to be active.</param>
        public void SetEnabled(bool enabled)
        {
            // Calls that change nothing return here, so repeated hides do not restart the reverse
            // tween.
            if (enabled == isEnabled)
            {
                return;
            }
            isEnabled = enabled;
            if (enabled)
            {
                // Face the camera before showing, since hidden prompts miss the calls that turn
                // them.
                transform.up = Camera.main.transform.up;
                transform.forward = Camera.main.transform.forward;
                OnAnimationComplete();
            }
            else
            {
                // isEnabled is already false, so this clears the sprite at once, before the
                // reverse tween starts.
                SetButton(ControlPromptManager.ButtonsPrompt.None);
                if (tweenAnimation != null)
                {
                    tweenAnimation.ResetToBeginning(false);
                    tweenAnimation.PlayReverse();
                }
            }
        }

        /// <summary> If the button being sent in is the same, apply any additional changes to the prompt, or not. </summary>
        public void SetButton(ControlPromptManager.ButtonsPrompt button)
        {
            // The same button is ignored while enabled. While disabled it still runs and
            // re-applies the sprite.
            if (AssignedButton == button && isEnabled)
            {
                return;
            }
            AssignedButton = button;
            if (isEnabled)
            {
                // When the button changes while shown, only the out animation plays here; the new
                // sprite is applied when OnAnimationComplete is next called.
                if (tweenAnimation != null)
                {
                    tweenAnimation.PlayReverse();
                }
            }
            else
            {
                OnAnimationComplete();
            }
        }
        /// <summary>
        /// Applies the sprite of the assigned button, and plays the animation forward while the prompt is enabled.
        /// </summary>
        public void OnAnimationComplete()
        {
            // Values not in the switch leave an empty sprite name, so no icon is drawn.
            string buttonToUse = string.Empty;

            // Keep in step with ControlPrompt.GetSpriteNameFromButton, which maps the same buttons
            // to the same sprite names.
            switch (AssignedButton)
            {
                case ControlPromptManager.ButtonsPrompt.Button_A:
                    buttonToUse = "button0";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_B:
                    buttonToUse = "button1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_X:
                    buttonToUse = "button3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Y:
                    buttonToUse = "button2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Select:
                    buttonToUse = "selectButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Start:
                    buttonToUse = "startButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LB:
                    buttonToUse = "L1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LT:
                    buttonToUse = "L2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_L3:
                    buttonToUse = "L3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RB:
                    buttonToUse = "R1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RT:
                    buttonToUse = "R2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_R3:
                    buttonToUse = "R3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LStick:
                    buttonToUse = "lsButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStick:
                    buttonToUse = "rsbutton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStickUp:
                    buttonToUse = "rsbuttonUp";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStickDown:
                    buttonToUse = "rsbuttonDown";
                    break;
                case ControlPromptManager.ButtonsPrompt.None:
                    buttonToUse = string.Empty;
                    break;
            }

            Button.spriteName = buttonToUse;

            // Only a shown prompt animates in; a hidden one just gets its sprite.
            if (isEnabled && tweenAnimation != null)
            {
                tweenAnimation.PlayForward();
            }
        }

        private void OnSettingsChanged(SettingsChanged eventData)
        {
            // Turning to face the camera waits for the next unpause instead of happening now.
            updateTransforms = true;
        }

        private void OnPauseChange(GamePauseChange eventData)
        {
            // A settings change made while not paused waits for the next unpause. The flag clears
            // once the update is applied.
            if (!eventData.Paused && updateTransforms)
            {
                ForceTransformUpdate();
                updateTransforms = false;
            }
        }
        /// <summary>
        /// When buttons prompt manager is turned off, the buttons prompts are disabled too.  When enabling again, make sure each 
        /// prompt is facing the correct direction bcase they are disabled, which basically means they are skipped over by the session calls
        /// which turn them properly.  They are turned off initially, and won't activate again.  This function forces the orientation change,
        /// and can be called from anywhere.
        /// </summary>
        public void ForceTransformUpdate()
        {
            transform.up = Camera.main.transform.up;
            transform.forward = Camera.main.transform.forward;
        }

    }
}
