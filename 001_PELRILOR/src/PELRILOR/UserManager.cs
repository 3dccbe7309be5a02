using System;
using PELRILOR.Rugby;
using PELRILOR.UserManagement;

namespace PELRILOR
{
    /// <summary>
    /// The users signed in on this machine. On this desktop build that is the machine's local
    /// user, signed in from the start, playing with the first controller and without a picture;
    /// the platform has no sign-in of its own, so no other user signs in and nobody signs out.
    /// </summary>
    public class UserManager
    {
        private static UserManager instance = null;

        private User primaryUser = null;

        public static bool Exists()
        {
            return instance != null;
        }

        public static UserManager GetInstance()
        {
            return instance;
        }

        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new UserManager();
                instance.UpdateUserInformation();
            }
        }

        public static void DestroyInstance()
        {
            instance = null;
        }

        public User GetPrimaryUser()
        {
            return primaryUser;
        }

        public int GetPrimaryUserIndex()
        {
            return 0;
        }

        public int GetNumUsersSignedIn()
        {
            return (primaryUser != null) ? 1 : 0;
        }

        /// <summary>
        /// Reads the local user again. When he is not the primary user yet, he becomes it, and
        /// UserUpdated, NewPrimaryUser and AccountSignedIn are fired.
        /// </summary>
        public void UpdateUserInformation()
        {
            string name = Environment.UserName;
            if (primaryUser != null && primaryUser.displayName == name)
            {
                return;
            }

            primaryUser = new User { controllerIndex = new SystemControllerIndex(0), localId = 0, displayName = name, userImage = null };

            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.FireEvent(new SystemEvents.UserUpdated { ControllerIdx = primaryUser.controllerIndex.SysIndex, SignedIn = true });
                GameEventManager.Instance.FireEvent(new SystemEvents.NewPrimaryUser());
                GameEventManager.Instance.FireEvent(new SystemEvents.AccountSignedIn());
            }
        }
    }
}
