using PELRILOR.Rugby;
using UnityEngine;

namespace PELRILOR.UserManagement
{
    /// <summary>
    /// A user signed in on this machine: the controller he plays with, his id on the platform,
    /// the name and picture the menus show (no picture: null).
    /// </summary>
    public class User
    {
        public SystemControllerIndex controllerIndex;
        public ulong localId;
        public string displayName;
        public Texture2D userImage;
    }
}
