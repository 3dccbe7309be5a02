/*
 * Drives a help bar that shows the primary user's name and image, friend and message counts, and a
 * queue of timed messages. Init subscribes to help-bar-message and new-primary-user events and
 * fills in the user details, and OnDestroy unsubscribes. Incoming messages are added to the end of
 * a queue. Each frame Update counts down the timer of the message at the front and shows the next
 * one when it expires, so messages appear one at a time in the order they arrive.
 */
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One queued message; DisplayTimer holds the seconds remaining and only counts down while the
    /// message is at the front of the queue.
    /// </summary>
    public class HelpBarMessage
    {
        public string MessageTitle  = string.Empty;
        public string MessageBody = string.Empty;
        public float DisplayTimer;

        public HelpBarMessage() {}
        public HelpBarMessage(string title , string body , float timer)
        {
            MessageTitle = title;
            MessageBody = body;
            DisplayTimer = timer;
        }
    };

    public class HelpBarViewController : ViewController
    {
        #region Constants
        private const int MESSAGE_OFFSET = 15;
        #endregion

        public UILabel UserNameLabel;
        public UILabel Info1Label;
        public UILabel Info2Label;
        public UILabel FriendCountLabel;
        public UILabel MessageCountLabel;
        public UILabel MessageTitleLabel;
        public UILabel MessageBodyLabel;
        public UITexture UserImage;

        private int friendCount = 0;
        private int messageCount = 0;

        /// <summary>
        /// Starts true and is set again whenever the front message may have changed; Update only
        /// writes the labels when this flag is set.
        /// </summary>
        private bool	refreshMessage	= true;
        private List<HelpBarMessage> messageQueue = new List<HelpBarMessage>();
        
        /// <summary>
        /// A LocalizedTextObject on the label, if present, replaces the raw name with its processed
        /// text. A null name clears the label, while an empty non-null name with a label present
        /// goes through the first branch and sets empty text.
        /// </summary>
        public void SetUserName( string newName )
        {
            if ( null != UserNameLabel && null != newName)
            {
                UserNameLabel.text = newName;
                LocalizedTextObject localizedUsername = UserNameLabel.GetComponent<LocalizedTextObject>();
                if (null != localizedUsername)
                {
                    UserNameLabel.text = localizedUsername.ReplaceCharactersInString( newName );
                }
            }
            else if (string.IsNullOrEmpty(newName))
            {
                UserNameLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// A null image is ignored, so the previous picture stays.
        /// </summary>
        public void SetUserImage(Texture2D image)
        {
            if (null != UserImage && image != null)
            {
                UserImage.mainTexture = image;
            }
        }
        
        public void SetFriendCount( int newFriendCount )
        {
            friendCount = newFriendCount;
            if ( null != FriendCountLabel )
            {
                FriendCountLabel.text = friendCount.ToString();
            }
        }

        public void SetMessageCount( int newMessageCount )
        {
            messageCount = newMessageCount;
            if ( null != MessageCountLabel )
            {
                MessageCountLabel.text = messageCount.ToString();
            }
        }

        /// <summary>
        /// Only the front message's timer runs. For example, a 3-second message at 60 fps is
        /// removed after about 180 frames, and the next queued message is written on that same
        /// frame because the refresh check comes after the removal.
        /// </summary>
        public void Update()
        {
            if (messageQueue.Count > 0)
            {
                messageQueue[0].DisplayTimer -= Time.deltaTime;
                // The comparison is strict, so a timer that reaches exactly zero lasts one more
                // frame.
                if (messageQueue[0].DisplayTimer < 0.0f)
                {
                    messageQueue.RemoveAt(0);
                    refreshMessage = true;
                }
            }
            
            if (refreshMessage)
            {
                // When the queue empties, the labels keep the last message's text.
                if (messageQueue.Count > 0)
                {
                    MessageTitleLabel.text	= messageQueue[0].MessageTitle;
                    MessageBodyLabel.text		= messageQueue[0].MessageBody;
                }
                
                refreshMessage = false;
            }
        }


        /// <summary>
        /// User information is refreshed before the primary user's name and image are read, so the
        /// labels show the updated data.
        /// </summary>
        public override IEnumerator Init()
        {
            RegisterEventHandlers();

            UserManager.GetInstance().UpdateUserInformation();
            SetUserName(UserManager.GetInstance().GetPrimaryUser().displayName);
            SetUserImage(UserManager.GetInstance().GetPrimaryUser().userImage);

            if (AchievementManager.Exists())
                AchievementManager.GetInstance().UpdateTicker(true);
            
            // Waits one frame before the coroutine finishes.
            yield return null;
        }
        
        /// <summary>
        /// Pairs with the RegisterEventHandlers call in Init, so a destroyed help bar stops
        /// receiving events.
        /// </summary>
        public void OnDestroy()
        {
            ReleaseEventHandlers();

            UserImage = null;

            if (null != messageQueue)
            {
                messageQueue.Clear();
                messageQueue = null;
            }
        }



        public void RegisterEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.HelpBarMessage>(OnHelpBarMessage);
            GameEventManager.Instance.AddEventListener<PELRILOR.SystemEvents.NewPrimaryUser>(OnNewPrimaryUser);
        }

        public void ReleaseEventHandlers()
        {
            // Skips removal when no GameEventManager exists, for example when it has already gone
            // during teardown.
            if(GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.HelpBarMessage>(OnHelpBarMessage);
                GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.NewPrimaryUser>(OnNewPrimaryUser);
            }
        }

        /// <summary>
        /// The message waits behind any message already queued; the refresh flag only redraws
        /// whichever entry is at the front.
        /// </summary>
        public void OnHelpBarMessage(PELRILOR.Rugby.GameEvents.HelpBarMessage messageEvent)
        {
            messageQueue.Add(messageEvent.Message);
            refreshMessage = true;
        }
        
        public void OnNewPrimaryUser(PELRILOR.SystemEvents.NewPrimaryUser eventData)
        {
            SetUserName(UserManager.GetInstance().GetPrimaryUser().displayName);
            SetUserImage(UserManager.GetInstance().GetPrimaryUser().userImage);
        }
    };
}
