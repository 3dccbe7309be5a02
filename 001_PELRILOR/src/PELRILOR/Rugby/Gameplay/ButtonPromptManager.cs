using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Holds the five prompts. Every field must be assigned, since the hide and update calls use
    /// each one with no null check.
    /// </summary>
    public class ButtonPromptManager : MonoBehaviour
    {
        public ButtonPrompt GenericPrompt;
        public ButtonPrompt HomeOpenPlayPrompt;
        public ButtonPrompt HomeLineoutPrompt;
        public ButtonPrompt AwayOpenPlayPrompt;
        public ButtonPrompt AwayLineoutPrompt;
        private static ButtonPromptManager instance = null;
        public static ButtonPromptManager GetInstance()
        {
            return instance;
        }
        public void Start()
        {
            // Set in Start, not Awake, so GetInstance returns null before this runs and after the
            // manager is destroyed.
            instance = this;
            HideButtonPrompts();
        }
        private void OnDestroy()
        {
            instance = null;
        }
        /// <summary> An easy check for hiding all prompts on the screen </summary>
        public void HideButtonPrompts()
        {
            HomeOpenPlayPrompt.SetEnabled(false);
            HomeLineoutPrompt.SetEnabled(false);
            AwayOpenPlayPrompt.SetEnabled(false);
            AwayLineoutPrompt.SetEnabled(false);
            GenericPrompt.SetEnabled(false);
        }

        /// <summary> This force calls each button prompt to update its transforms.  This function should be used after all UI is visible again, after 
        /// a pause, or if the ButtonPrompt has been turned off for any amount of time. </summary>
        public void ForceTransformUpdate()
        {
            // Only turns the prompts to face the camera; their position and scale stay as they
            // are.
            HomeOpenPlayPrompt.ForceTransformUpdate();
            HomeLineoutPrompt.ForceTransformUpdate();
            AwayOpenPlayPrompt.ForceTransformUpdate();
            AwayLineoutPrompt.ForceTransformUpdate();
            GenericPrompt.ForceTransformUpdate();
        }
    }
}
