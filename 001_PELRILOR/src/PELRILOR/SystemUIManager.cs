namespace PELRILOR
{
    /// <summary>
    /// The state of the platform's own UI drawn over the game (account pickers, storage pickers,
    /// overlays), which the game waits on before it shows its own prompts. This desktop build has
    /// no such UI: the state stays Inactive and the system never shuts the game down from under
    /// it, so there is nothing for DisableShutdown to hold off.
    /// </summary>
    public class SystemUIManager
    {
        public enum SystemUIState
        {
            Inactive,
            Active,
        }

        private static SystemUIManager instance = null;

        public static SystemUIManager GetInstance()
        {
            return instance;
        }

        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new SystemUIManager();
            }
        }

        public static void DestroyInstance()
        {
            instance = null;
        }

        /// <summary>
        /// True while the system is closing the game; code that must finish (a save on a worker
        /// thread) waits for it to pass.
        /// </summary>
        public static bool IsShuttingDown()
        {
            return false;
        }

        public static void DisableShutdown()
        {
        }

        public static void AllowShutdown()
        {
        }

        /// <summary>
        /// Hooks the platform's notifications of its UI opening and closing. The desktop player has
        /// none to hook.
        /// </summary>
        public void RegisterCallbacks()
        {
        }

        public SystemUIState GetCurrentSystemUIState()
        {
            return SystemUIState.Inactive;
        }
    }
}
