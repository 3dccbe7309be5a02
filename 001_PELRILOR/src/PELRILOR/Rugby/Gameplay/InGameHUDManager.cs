/*
 * Holds one scene HUD manager in a static field and uses it to hide the in-match prompts:
 * HideAllControlUI clears the button prompts through HideAllButtonPrompts, then the control
 * prompts, skipping whichever prompt manager is absent.
 */
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Clears the in-match prompts from the HUD at a stoppage: the button prompts over the
    /// players and the control prompts along the screen's edges.
    /// </summary>
    public class InGameHUDManager : MonoBehaviour
    {
        private static InGameHUDManager instance;

        public static InGameHUDManager GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        public static void DestroyInstance()
        {
            if (instance != null)
            {
                // Destroy removes only this component, not its GameObject; its OnDestroy runs
                // later and finds the field already cleared.
                Destroy(instance);
                instance = null;
            }
        }

        private void Awake()
        {
            // The most recently awakened manager replaces any earlier one.
            instance = this;
        }

        private void OnDestroy()
        {
            // Only the registered manager clears the field, so destroying a replaced one leaves
            // the newer instance in place.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void HideAllButtonPrompts()
        {
            if (ButtonPromptManager.GetInstance() != null)
            {
                ButtonPromptManager.GetInstance().HideButtonPrompts();
            }
        }

        public void HideAllControlUI()
        {
            HideAllButtonPrompts();
            if (GameHudViewController.Exists() && GameHudViewController.GetInstance().controlPromptManager != null)
            {
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
            }
        }
    }
}
