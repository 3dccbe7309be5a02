/*
 * Drives one on-screen control hint, a button sprite with an instruction label, drawn on either a
 * left-hand or a right-hand set of widgets. Content setters write to both sides at once and mark
 * the prompt dirty. SetEnabled then plays every child position and alpha tween forward to show the
 * prompt or in reverse to hide it. Awake must run first, since it gathers those tweens and starts
 * the prompt hidden.
 */
using UnityEngine;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
    public class ControlPrompt : MonoBehaviour
    {
        public UISprite ButtonLeft = null;
        public UISprite ButtonRight = null;
        public UISprite StumpLeft = null;
        public UISprite StumpRight = null;
        public UISprite BackgroundLeft = null;
        public UISprite BackgroundRight = null;
        public UILabel InstructionLeft = null;
        public UILabel InstructionRight = null;
        /// <summary>
        /// Enabled begins true and Dirty begins true, so the first SetEnabled(false) in Awake does
        /// not return early and plays the hide tweens.
        /// </summary>
        private bool Enabled = true;
        private bool Dirty = true;
        private ControlPromptManager.ButtonsPrompt Button;
        private string Instructions;
        /// <summary>
        /// Gathered once in Awake from this object and its children; SetEnabled loops over these
        /// arrays, so it relies on Awake having run.
        /// </summary>
        private TweenPosition[] tweenPositions;
        private TweenAlpha[] tweenAlphas;
        public void Awake()
        {
            tweenPositions = GetComponentsInChildren<TweenPosition>();
            tweenAlphas = GetComponentsInChildren<TweenAlpha>();
            SetEnabled(false);
            SetEnabled(false);
        }
        public void OnDestroy()
        {
            tweenPositions = null;
            tweenAlphas = null;
        }
        /// <summary>
        /// Turns on the four widgets of one side and turns off the matching four on the other. Text
        /// and sprite are already set on both sides, so switching sides needs no further setup.
        /// </summary>
        public void SetLeftSide(bool left)
        {
            ButtonLeft.enabled = left;
            StumpLeft.enabled = left;
            InstructionLeft.enabled = left;
            BackgroundLeft.enabled = left;
            ButtonRight.enabled = !left;
            StumpRight.enabled = !left;
            InstructionRight.enabled = !left;
            BackgroundRight.enabled = !left;
        }
        /// <summary>
        /// Both labels get the same text. Setting Dirty makes the next SetEnabled replay its tweens
        /// even if the visible state is unchanged.
        /// </summary>
        public void SetInstructions(string instructions)
        {
            Instructions = instructions;
            InstructionLeft.text = instructions;
            InstructionRight.text = instructions;
            Dirty = true;
        }
        public string GetInstructions()
        {
            return Instructions;
        }
        /// <summary>
        /// The sprite name comes from the shared static mapping below and is applied to both button
        /// sprites. Marking the prompt dirty makes the next SetEnabled call animate the change.
        /// </summary>
        public void SetButton(ControlPromptManager.ButtonsPrompt button)
        {
            Button = button;
            string buttonName = GetSpriteNameFromButton(Button);
            ButtonLeft.spriteName = buttonName;
            ButtonRight.spriteName = buttonName;
            Dirty = true;
        }
        public ControlPromptManager.ButtonsPrompt GetButton()
        {
            return Button;
        }
        /// <summary>
        /// Returns early only when the requested state matches the current one and no content has
        /// changed since the last call. For example, with Enabled false and Dirty false,
        /// SetEnabled(false) does nothing, but after SetButton it plays the hide tweens again.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (Enabled == enabled && !Dirty)
            {
                return;
            }
            // Play(enabled) receives false here, which runs each tween in reverse back toward its
            // starting values.
            if (!enabled)
            {
                for (int i = 0; i < tweenPositions.Length; i++)
                {
                    // Each tween component is switched on before it plays, because a disabled
                    // component does not advance.
                    tweenPositions[i].enabled = true;
                    tweenPositions[i].Play(enabled);
                }
                for (int i = 0; i < tweenAlphas.Length; i++)
                {
                    tweenAlphas[i].enabled = true;
                    tweenAlphas[i].Play(enabled);
                }
            }
            else if (enabled)
            {
                for (int i = 0; i < tweenPositions.Length; i++)
                {
                    tweenPositions[i].enabled = true;
                    tweenPositions[i].PlayForward();
                }
                for (int i = 0; i < tweenAlphas.Length; i++)
                {
                    tweenAlphas[i].enabled = true;
                    tweenAlphas[i].PlayForward();
                }
            }
            // State is recorded only after the tweens have started, and Dirty is cleared so
            // repeated identical calls become no-ops.
            Enabled = enabled;
            Dirty = false;
        }
        /// <summary>
        /// Static so the mapping can be used without an instance. Any value without a case, such as
        /// None, leaves the name as an empty string.
        /// </summary>
        public static string GetSpriteNameFromButton(ControlPromptManager.ButtonsPrompt button)
        {
            string buttonName = string.Empty;
            switch (button)
            {
                case ControlPromptManager.ButtonsPrompt.Button_A:
                    buttonName = "button0";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_B:
                    buttonName = "button1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_X:
                    buttonName = "button3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Y:
                    buttonName = "button2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Select:
                    buttonName = "selectButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_Start:
                    buttonName = "startButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LB:
                    buttonName = "L1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LT:
                    buttonName = "L2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_L3:
                    buttonName = "L3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RB:
                    buttonName = "R1";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RT:
                    buttonName = "R2";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_R3:
                    buttonName = "R3";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_LStick:
                    buttonName = "lsButton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStick:
                    buttonName = "rsbutton";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStickUp:
                    buttonName = "rsbuttonUp";
                    break;
                case ControlPromptManager.ButtonsPrompt.Button_RStickDown:
                    buttonName = "rsbuttonDown";
                    break;
            }
            return buttonName;
        }
    }
}
