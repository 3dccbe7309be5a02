using System;
using UnityEngine;

namespace uUnit
{
    /// <summary>
    /// What a runner off the main thread is handed from it: the engine values it cannot read
    /// there, and the callbacks that create and destroy components on the main thread.
    /// </summary>
    class MainThreadObjects
    {
        public bool IsEditor { get; set; }
        public string UnityVersion { get; set; }
        public DateTime TestStartTime { get; set; }
        public Action<Action> ComponentDestroyer { get; set; }
        public Action<Type, Action<Component>> ComponentBuilder { get; set; }
    }
}
