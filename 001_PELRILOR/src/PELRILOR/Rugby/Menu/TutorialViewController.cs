using System;
using System.Collections;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// A page of the tutorial (Tutorial_00 to Tutorial_11, one screen each). A moves on to the next
    /// page; B, or A on the last page, closes the tutorial and runs TutorialCompleteCallback.
    /// </summary>
    public class TutorialViewController : ViewController
    {
        /// <summary>
        /// Set by whoever opens the tutorial; run once it closes.
        /// </summary>
        public static Action TutorialCompleteCallback;

        private RUGBY_SCREENS page = RUGBY_SCREENS.Tutorial_00;
        private bool leaving;

        public override IEnumerator Init()
        {
            RegisterAction(InputType.aButton, OnNextPage);
            RegisterAction(InputType.bButton, OnClose);
            yield break;
        }

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            page = transitionData.newScreenID;
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));
        }

        private void OnNextPage(InputData data)
        {
            if (page == RUGBY_SCREENS.Tutorial_11)
            {
                OnClose(data);
                return;
            }

            if (!leaving)
            {
                leaving = true;
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
                WidgetOverlayStack stack = WidgetOverlayStack.GetInstance();
                stack.StartCoroutine(stack.PushPanel(page + 1));
                stack.PopPanel(page);
            }
        }

        private void OnClose(InputData data)
        {
            if (!leaving)
            {
                leaving = true;
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
                WidgetOverlayStack.GetInstance().PopPanel(page);
                if (TutorialCompleteCallback != null)
                {
                    TutorialCompleteCallback();
                }
            }
        }
    }
}
