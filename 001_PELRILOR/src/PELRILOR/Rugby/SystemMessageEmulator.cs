/*
 * Inspector switches fake system events on the next Update: a primary user signing out, storage
 * being removed, or an exception thrown eight calls deep. Each switch resets itself, so it fires
 * once per toggle.
 */
using System;
using PELRILOR.Rugby;
using SystemEvents = PELRILOR.SystemEvents;
using GameEvents = PELRILOR.Rugby.GameEvents;
using UnityEngine;
using PELRILOR.UserManagement;

namespace PELRILOR.Rugby
{
    public class SystemMessageEmulator : MonoBehaviour
    {
        public bool SignOutPrimaryUser = false;
        public bool DisconnectStorage = false;
        public bool ThrowRandomException = false;
        public bool ThrowRandomError = false;
        public bool ExcludeCounters = false;
        public bool FakeSaveLoadErrors = false;

        int messageCounter = 0;

        void Start()
        {
        }

        void Update()
        {
            if(SignOutPrimaryUser)
            {
                SignOutPrimaryUser = false;
                int primaryUserId = (int)UserManager.GetInstance().GetPrimaryUser().localId;
                GameEventManager.Instance.FireEvent( new SystemEvents.PrimaryUserSignedOut(){ UserId = primaryUserId} );
            }

            if(DisconnectStorage)
            {
                DisconnectStorage = false;
                GameEventManager.Instance.FireEvent( new GameEvents.SystemStorageRemoved( ) );
            }
            if(ThrowRandomException)
            {
                ThrowRandomException = false;
                GiveCallstackDepth(8, true);
            }
            if(ThrowRandomError)
            {
                ThrowRandomError = false;
                GiveCallstackDepth(8, false);
            }
        }

        /// <summary>
        /// Recurses depth times to lengthen the call stack, then increments messageCounter. The
        /// exception text carries that count, or 0 when ExcludeCounters is set; with isException
        /// false the call only increments the counter.
        /// </summary>
        void GiveCallstackDepth(int depth, bool isException)
        {
            if(depth<=0)
            {
                messageCounter++;
                int currentMessageNumber = ExcludeCounters? 0 : messageCounter; 
                if(isException)
                {
                    throw new Exception("SystemMessageEmulator Test - Exception " + currentMessageNumber);
                }
            }
            else
            {
                GiveCallstackDepth(depth-1, isException);
            }
        }
    }
}
