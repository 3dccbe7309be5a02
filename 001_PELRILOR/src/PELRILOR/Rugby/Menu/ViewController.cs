using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A screen that WidgetOverlayStack pushes: after Init, the stack enters it with OnEnter and
    /// leaves it with OnExit. panelType decides how the stack stacks it.
    /// </summary>
    public class ViewController : Widget
    {
        public enum PanelType
        {
            /// <summary>A screen of its own: pushing one exits the full screen below it.</summary>
            FULL_SCREEN_PANEL,
            /// <summary>Kept at the bottom of the stack, never twice.</summary>
            BACKGROUND,
            /// <summary>Over the screen below, which keeps running and is entered again when it closes.</summary>
            POPUP,
            PrimaryRoot,
            SCREEN
        }

        public PanelType panelType = PanelType.FULL_SCREEN_PANEL;

        /// <summary>
        /// DEACTIVATE_ON_TRANSITION_OFF turns the screen's object off when it is exited; its
        /// OnEnter turns it on again.
        /// </summary>
        public WidgetOverlayStack.PanelActivationType panelActivationType = WidgetOverlayStack.PanelActivationType.STAY_ACTIVE;

        public virtual IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            yield return RunCoroutine(AnimateIn());
        }

        public virtual IEnumerator OnExit()
        {
            yield return RunCoroutine(AnimateOut());

            if (panelActivationType == WidgetOverlayStack.PanelActivationType.DEACTIVATE_ON_TRANSITION_OFF)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// On the overlay stack, as the screens do, since this object may be inactive.
        /// </summary>
        private Coroutine RunCoroutine(IEnumerator routine)
        {
            MonoBehaviour host = WidgetOverlayStack.Exists() ? (MonoBehaviour)WidgetOverlayStack.GetInstance() : this;
            return host.StartCoroutine(routine);
        }
    }
}
