using System.Collections.Generic;

namespace PELRILOR
{
    /// <summary>
    /// Holds a current state. Setting a different state raises onStateChange with the state left
    /// and the state entered; setting the same state again raises nothing.
    /// </summary>
    public class StateMachine<T>
    {
        public delegate void StateChangeHandler(T currentState, T newState);

        public event StateChangeHandler onStateChange;

        private T state;

        public T State
        {
            get { return state; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(state, value))
                {
                    return;
                }

                T previous = state;
                state = value;
                if (onStateChange != null)
                {
                    onStateChange(previous, value);
                }
            }
        }

        /// <summary>
        /// Drops every handler.
        /// </summary>
        public void ReleaseResources()
        {
            onStateChange = null;
        }
    }
}
