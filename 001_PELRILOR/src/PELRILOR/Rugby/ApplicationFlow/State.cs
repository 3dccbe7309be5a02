using System.Collections;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// One state of the application flow. Enter does the state's loading; the flow counts as
    /// transitioning until it ends.
    /// </summary>
    public abstract class State
    {
        /// <summary>
        /// "Title", "Menu", "SeasonMenu", "Match" or "Practice"; StaticLoadingScreen reads it.
        /// </summary>
        public readonly string name;

        protected State(string name)
        {
            this.name = name;
        }

        public virtual bool LoadsGameplay
        {
            get { return false; }
        }

        public abstract IEnumerator Enter(ApplicationFlowController flow, State previous);

        protected static IEnumerator LoadScene(string sceneName)
        {
            AsyncOperation load = Application.LoadLevelAsync(sceneName);
            while (!load.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Pushes the screen and waits until it has been entered.
        /// </summary>
        protected static IEnumerator PushScreen(RUGBY_SCREENS screen)
        {
            WidgetOverlayStack stack = WidgetOverlayStack.GetInstance();
            if (stack != null)
            {
                yield return stack.StartCoroutine(stack.PushPanel(screen));
            }
        }

        /// <summary>
        /// Drops every screen of the state left behind, and the popups still waiting.
        /// </summary>
        protected static void ClearScreens()
        {
            GenericPopUpViewController.ClearMessageQueue();
            if (WidgetOverlayStack.Exists())
            {
                WidgetOverlayStack.GetInstance().CleanStack();
            }
        }
    }
}
