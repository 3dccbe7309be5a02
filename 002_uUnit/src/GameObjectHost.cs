using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace uUnit
{
    /// <summary>
    /// Shared static state holds only one pending component, so only one HostScript or
    /// DestroyAllComponents wait should run at a time.
    /// </summary>
    public static class GameObjectHost
    {
        private static readonly List<Component> _createdComponents = new List<Component>();

        private static Action<Type, Action<Component>> _componentCreator;
        private static Action<Action> _componentsDestroyed;

        private static Component createdComponent;
        private static bool isCreated;
        private static bool isDestroyed;

        /// <summary>
        /// This method will attach a script of type argument supplied to the type parameter as a component to a new
        /// GameObject, returning it to the caller. This method is guaranteed to be executed on the main thread, and
        /// is safe to use with [Test] and [UnityTest] methods.
        /// </summary>
        /// <typeparam name="TScriptType">The type of some class that inherits from UnityEngine.Component.</typeparam>
        /// <returns>A newly created Component instance.</returns>
        public static TScriptType HostScript<TScriptType>() where TScriptType : Component
        {
            if (_componentCreator == null)
            {
                throw new Exception("Component creator has not been initialised. Are you using this method outside of"
                                    + " a [Test] or [SetUp] method?");
            }

            // The creator receives the type and must call CreatorCallback with the new component,
            // which ends the wait below.
            _componentCreator(typeof(TScriptType), CreatorCallback);

            // Each MoveNext sleeps 12 ms and returns true while the callback has not fired, so
            // this polls in 12 ms steps and blocks until CreatorCallback runs.
            while (AwaitCreatedCallback().MoveNext()) { }

            var component = createdComponent;

            // Reset before returning so the next HostScript call waits for its own callback
            // instead of reusing this component.
            createdComponent = null;
            isCreated = false;

            _createdComponents.Add(component);
            return (TScriptType)component;
        }

        private static IEnumerator AwaitCreatedCallback()
        {
            Thread.Sleep(12);

            if (!isCreated)
            {
                yield return true;
            }
        }

        private static void CreatorCallback(Component component)
        {
            createdComponent = component;
            isCreated = true;
        }

        internal static void SetComponentCreatorFunc(Action<Type, Action<Component>> componentCreator)
        {
            _componentCreator = componentCreator;
        }

        internal static void SetComponentDestroyedCallback(Action<Action> destroyedCallback)
        {
            _componentsDestroyed = destroyedCallback;
        }

        internal static void DestroyAllComponents()
        {
            if (_componentsDestroyed == null)
            {
                Debug.LogError("SetComponentDestroyedCallback() has not yet been called!");
                return;
            }

            _componentsDestroyed(AllComponentsDestroyedCallback);

            // Same 12 ms polling as HostScript, blocking until AllComponentsDestroyedCallback
            // runs.
            while (AwaitDestroyedCallback().MoveNext()) { }

            // Reset so the next destroy waits afresh.
            isDestroyed = false;
        }

        private static IEnumerator AwaitDestroyedCallback()
        {
            Thread.Sleep(12);

            if (!isDestroyed)
            {
                yield return true;
            }
        }

        private static void AllComponentsDestroyedCallback()
        {
            isDestroyed = true;
        }
    }
}
