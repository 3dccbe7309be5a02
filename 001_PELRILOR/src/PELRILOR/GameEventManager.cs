using System;
using System.Collections;
using System.Collections.Generic;

namespace PELRILOR
{
    /// <summary>
    /// Represents an event that can be dispatched to listeners.
    /// </summary>
    public class Event
    {
        
    }

    /// <summary>
    /// A global repository for publishing, subscribing and unsubscribing to events.
    /// </summary>
    public sealed class GameEventManager
    {
        /// <summary>
        /// Represents a method delegate with parameter type T, which is an Event.
        /// </summary>
        /// <typeparam name="T">The event type.</typeparam>
        /// <param name="param">The event.</param>
        public delegate void EventDelegate<T>(T param) where T : Event;

        /// <summary>
        /// The initial size of the event delegates table.
        /// </summary>
        private const int INITIAL_EVENTLIST_SIZE = 750;

        /// <summary>
        /// The scoped event manager instance.
        /// </summary>
        private GameEventManager scopedEventManager;

        /// <summary>
        /// The table of event delegates.
        /// </summary>
        private Dictionary<Type, Delegate> eventDelegates = new Dictionary<Type, Delegate>(INITIAL_EVENTLIST_SIZE);

        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static GameEventManager instance = null;

        /// <summary>
        /// Clears all the listeners.
        /// </summary>
        private void ClearListeners()
        {
            // The new dictionary gets the default capacity, not INITIAL_EVENTLIST_SIZE.
            eventDelegates = new Dictionary<Type, Delegate>();
        }

        /// <summary>
        /// Walks all the listeners.
        /// </summary>
        private void PrintAllListeners()
        {
            foreach (var pair in eventDelegates)
            {
                var delegates = pair.Value.GetInvocationList();

                foreach (Delegate del in delegates)
                {
                }
            }
        }

        /// <summary>
        /// Gets the number of delegates recorded
        /// </summary>
        public int GetListenerCount()
        {
            // Counts handlers, not event types: two listeners on one type and one on another give
            // 3.
            int count = 0;
            foreach (var pair in eventDelegates)
            {
                count += pair.Value.GetInvocationList().Length;
            }

            return count;
        }

        /// <summary>
        /// Starts the manager scope.
        /// </summary>
        public static void StartScope()
        {
            // CreateInstance must run first. Calling this again while a scope is open keeps the
            // existing scope and its listeners.
            if (instance.scopedEventManager == null)
            {
                instance.scopedEventManager = new GameEventManager();
            }
        }

        /// <summary>
        /// Ends the manager scope.
        /// </summary>
        public static void EndScope()
        {
            // Discards every listener added during the scope and leaves the main manager's
            // listeners untouched. Without an open scope this does nothing.
            if (instance.scopedEventManager != null)
            {
                int count = instance.scopedEventManager.GetListenerCount();
                if (count > 0)
                {
                    instance.scopedEventManager.PrintAllListeners();
                }

                instance.scopedEventManager.ClearListeners();
                instance.scopedEventManager = null;
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static GameEventManager Instance
        {
            get
            {
                return instance;
            }
        }
        
        /// <summary>
        /// Whether the instance exists.
        /// </summary>
        public static bool Exists()
        {
            return !object.ReferenceEquals(instance, null);
        }


        /// <summary>
        /// Creates the instance.
        /// </summary>
        public static void CreateInstance()
        {
            // A second call keeps the existing instance and its listeners.
            if (instance == null)
            {
                instance = new GameEventManager();
            }
        }

        /// <summary>
        /// Destroys the instance.
        /// </summary>
        public static void DestroyInstance()
        {
            // Clears the scoped and main listeners before dropping the instance, so Exists then
            // returns false.
            if (instance != null)
            {
                instance.ClearAllHandlers();
            }
            instance = null;
        }

        /// <summary>
        /// Publishes an event to all subscribing listeners.
        /// </summary>
        /// <param name="gameEvent">The event to publish.</param>
        /// <exception cref="System.ArgumentNullException">If gameEvent is null.</exception>
        public void FireEvent<T>(T gameEvent) where T : Event
        {
            // Use the scoped event manager if it exists
            if (!object.ReferenceEquals(scopedEventManager, null))
            {
                // Scoped listeners run first, then the main manager's, so both receive every event
                // while a scope is open. A null event throws from the scoped manager before
                // reaching here.
                scopedEventManager.FireEvent<T>(gameEvent);
            }

            if (gameEvent == null)
            {
                throw (new System.ArgumentNullException(typeof(T).ToString()));
            }

            Delegate delegateOut = null;
            // Lookup uses the compile-time T, not the runtime type. FireEvent<Event>(new
            // BallInPlay()) never reaches BallInPlay listeners.
            if (eventDelegates.TryGetValue(typeof(T), out delegateOut))
            {
                EventDelegate<T> del = delegateOut as EventDelegate<T>;
                if (del != null)
                {
                    // The invocation list is captured, so handlers added or removed during
                    // dispatch count only from the next fire. A throwing handler stops the rest.
                    del(gameEvent);
                }
            }
        }

        /// <summary>
        /// Publishes an event to all subscribing listeners after the given delay.
        /// </summary>
        /// <param name="gameEvent">The event to publish.</param>
        /// <param name="seconds">The delay in seconds.</param>
        public IEnumerator FireDelayedEvent<T>(T gameEvent, float seconds) where T : Event
        {
            // Runs only when started as a coroutine. WaitForSeconds uses scaled time, and the
            // scope is checked when the event fires, not at this call.
            yield return new UnityEngine.WaitForSeconds(seconds);
            FireEvent(gameEvent);
        }

        /// <summary>
        /// Attaches an event listener for events of the given event type. No action is taken if the listener for the given
        /// event type already exists.
        /// </summary>
        /// <param name="eventDelegate">The listener to be added.</param>
        public void AddEventListener<T>(EventDelegate<T> eventDelegate) where T : Event
        {
            // Use the scoped event manager if it exists
            if (!object.ReferenceEquals(scopedEventManager, null))
            {
                // While a scope is open, new listeners live only there and are dropped at
                // EndScope.
                scopedEventManager.AddEventListener<T>(eventDelegate);
                return;
            }

            if (eventDelegates.ContainsKey(typeof(T)))
            {
                Delegate existingDelegate = eventDelegates[typeof(T)];
                // Delegate equality compares method and target, so adding the same handler twice
                // is ignored.
                Delegate checkDelegate = Array.Find(existingDelegate.GetInvocationList(), p => p.Equals(eventDelegate));
                if (checkDelegate == null)
                {
                    eventDelegates[typeof(T)] = Delegate.Combine(existingDelegate, eventDelegate);
                }
            }
            else
            {
                eventDelegates[typeof(T)] = eventDelegate;
            }
            
        }

        /// <summary>
        /// Removes the event listener of the given event type.
        /// </summary>
        /// <param name="eventDelegate">The listener to be removed.</param>
        public void RemoveEventListener<T>(EventDelegate<T> eventDelegate) where T : Event
        {
            // Use the scoped event manager if it exists
            if (!object.ReferenceEquals(scopedEventManager, null))
            {
                // While scoped, removal searches the scoped manager and then the main one, so a
                // listener added before the scope comes off too.
                scopedEventManager.RemoveEventListener<T>(eventDelegate);
            }

            if (eventDelegates.ContainsKey(typeof(T)))
            {
                // Removing an unregistered handler leaves the list unchanged. An emptied list
                // comes back null, so the key is dropped.
                Delegate result = Delegate.Remove(eventDelegates[typeof(T)], eventDelegate);

                if (result == null)
                {
                    eventDelegates.Remove(typeof(T));
                }
                else
                {
                    eventDelegates[typeof(T)] = result;
                }
            }
        }

        /// <summary>
        /// Clears all the handlers.
        /// </summary>
        private void ClearAllHandlers()
        {
            // Destroy the scoped event manager if it exists
            if (!object.ReferenceEquals(scopedEventManager, null))
            {
                scopedEventManager.ClearAllHandlers();
                scopedEventManager = null;
            }

            eventDelegates.Clear();
        }

    }
}
