/*
 * Shows referee messages one at a time in a title and body bar that animate in and out through all
 * child position and alpha tweens. A message goes straight to the screen when none is current and
 * otherwise waits in a first-in, first-out queue. UpdateDisplay counts the shown time and plays
 * the hide tweens when DisplayTime runs out. A DisplayTime of -1 means no timer. The class never
 * moves to the next message by itself. A caller must call ClearCurrentMessage and then
 * ShowNextMessage, or later messages stay in the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{

    public class RefMessageDisplay : MonoBehaviour
    {
        public bool UseTimer = false;
        public float DisplayTime = 0.0f;
        public UILabel TitleLabel;
        public UILabel MessageLabel;

        public UISprite TitleBar;
        public UISprite MessageBar;
        public UISprite TitleStump;
        public UISprite BodyStump;

        private UITweener[] messageTweens;
        /// <summary>
        /// Starts true so that the first SetEnabled(false) in Awake passes the change check and
        /// plays the hide tweens.
        /// </summary>
        public bool Enabled = true;

        public float MessageTimer = 0.0f;

        public GameHudViewController.Side HUDSide;

        public bool IsAnimatingIn
        {
            get;
            private set;
        }

        public bool IsUsingTimer
        {
            get { return (DisplayTime != -1); }
        }

        public bool IsShowingMessage
        {
            get { return (currentMessage != null); }
        }

        /// <summary>
        /// Stays set after the hide tweens play. IsShowingMessage is true until ClearCurrentMessage
        /// runs, and until then new messages are queued.
        /// </summary>
        public RefereeMessage currentMessage = null;
        public Queue<RefereeMessage> queuedMessages = new Queue<RefereeMessage>();

        public void Awake()
        {

            TweenPosition[] positionTweens = GetComponentsInChildren<TweenPosition>();
            TweenAlpha[] alphaTweens = GetComponentsInChildren<TweenAlpha>();

            // Position tweens fill the front of the array and alpha tweens follow them, so
            // SetEnabled can drive both kinds in one loop.
            messageTweens = new UITweener[positionTweens.Length + alphaTweens.Length];
            System.Array.Copy(positionTweens, messageTweens, positionTweens.Length);
            System.Array.Copy(alphaTweens, 0, messageTweens, positionTweens.Length, alphaTweens.Length);

            SetEnabled(false);
            SetEnabled(false);
        }

        private void OnDestroy()
        {
            messageTweens = null;
        }

        public void SetEnabled(bool newValue)
        {
            // Repeated requests for the current value do nothing, so tweens are never restarted by
            // a redundant call.
            if (newValue != Enabled)
            {
                for (int index1 = 0; index1 < messageTweens.Length; ++index1)
                {
                    messageTweens[index1].enabled = newValue;
                    messageTweens[index1].Play(newValue);
                }

                IsAnimatingIn = newValue;
                Enabled = newValue;
            }
        }

        public bool HasPendingMessages
        {
            get
            {
                if (queuedMessages.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public void UpdateDisplay()
        {
            if ((IsShowingMessage) && (DisplayTime != -1) && (enabled == true))
            {
                MessageTimer += UnityEngine.Time.deltaTime;
                if (MessageTimer > DisplayTime)
                {
                    // Setting -1 turns off the timer, so the hide runs once. The message stays
                    // current until a caller clears it.
                    DisplayTime = -1;
                    SetEnabled(false);
                }
            }
        }

        public void ClearCurrentMessage()
        {
            currentMessage = null;
        }

        public void ClearPendingMessages()
        {
            queuedMessages.Clear();
        }

        public void AddNewRefereeMessage(RefereeMessage newMessage)
        {
            if (IsShowingMessage)
            {
                queuedMessages.Enqueue(newMessage);
            }
            else
            {
                SetRefereeMessage(newMessage);
            }
        }

        public void ShowNextMessage()
        {
            if (queuedMessages != null)
            {
                if (HasPendingMessages)
                {
                    SetRefereeMessage(queuedMessages.Dequeue());
                }
            }
        }

        /// <summary>
        /// If a message is current, the new one becomes the only queued item and the current
        /// message's hide tweens play. Otherwise the new one is shown at once.
        /// </summary>
        public void ShowImmediateMessage(RefereeMessage newMessage)
        {
            bool bumpCurrent = IsShowingMessage;
            ClearPendingMessages();
            AddNewRefereeMessage(newMessage);
            if (bumpCurrent)
            {
                SetEnabled(false);
            }
        }

        /// <summary>
        /// No null check is made. Filling the text, the timer value and the colour happens before
        /// SetEnabled(true), so the show tweens reveal the new content.
        /// </summary>
        public void SetRefereeMessage(RefereeMessage message)
        {
            currentMessage = message;
            SetTitle(currentMessage.Title);
            SetBody(currentMessage.Body);

            DisplayTime = currentMessage.DisplayTime;
            SetColor(currentMessage.TitleBarColor);
            MessageTimer = 0.0f;

            SetEnabled(true);
        }

        private void SetColor(Color newColor)
        {
            // The title bar colour goes to both stumps and the body text. Each is skipped when
            // unassigned.
            if (TitleStump != null)
            {
                TitleStump.color = newColor;
            }
            if (BodyStump != null)
            {
                BodyStump.color = newColor;
            }

            if (MessageLabel != null)
            {
                MessageLabel.color = newColor;
            }
        }

        private void EnableBottomBar(bool enabled)
        {
            if (MessageLabel != null)
            {
                MessageLabel.enabled = enabled;
            }

            if (MessageBar != null)
            {
                MessageBar.enabled = enabled;
            }
        }

        private void SetTitle(string title)
        {
            TitleLabel.text = title.ToUpper();
        }

        private void SetBody(string message)
        {
            MessageLabel.text = message;
            // A null or empty body hides the body stump, the message label and the bottom bar, so
            // only the title bar is shown.
            if (!string.IsNullOrEmpty(message))
            {
                BodyStump.enabled = true;
            }
            else
            {
                BodyStump.enabled = false;
            }
            EnableBottomBar(!string.IsNullOrEmpty(message));
        }
    }
}
