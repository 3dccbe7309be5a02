using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The single prompt that tells the player which button opens the pause menu: one button
    /// icon and one line of text, shown and hidden by playing its child tweens as ControlPrompt
    /// does.
    /// </summary>
    public class PausePrompt : MonoBehaviour
    {
        public UISprite Button = null;
        public UILabel Instruction = null;
        private bool Enabled = true;
        private TweenPosition[] tweenPositions;
        private TweenAlpha[] tweenAlphas;

        public void Awake()
        {
            tweenPositions = GetComponentsInChildren<TweenPosition>();
            tweenAlphas = GetComponentsInChildren<TweenAlpha>();
            SetEnabled(false);
        }

        public void OnDestroy()
        {
            tweenPositions = null;
            tweenAlphas = null;
        }

        public void SetButton(ControlPromptManager.ButtonsPrompt button)
        {
            Button.spriteName = ControlPrompt.GetSpriteNameFromButton(button);
        }

        public void SetInstructions(string instructions)
        {
            Instruction.text = instructions;
        }

        public void SetEnabled(bool enabled)
        {
            if (Enabled == enabled)
            {
                return;
            }
            for (int i = 0; i < tweenPositions.Length; i++)
            {
                tweenPositions[i].enabled = true;
                tweenPositions[i].Play(enabled);
            }
            for (int i = 0; i < tweenAlphas.Length; i++)
            {
                tweenAlphas[i].enabled = true;
                tweenAlphas[i].Play(enabled);
            }
            Enabled = enabled;
        }
    }
}
