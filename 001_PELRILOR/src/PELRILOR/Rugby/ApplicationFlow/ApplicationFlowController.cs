using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// Moves the game between its states (title, menus, match) one at a time: a queued state is
    /// entered once the transition before it has finished. Transitioning stays true from the queuing
    /// until the state's loading is done, and menu input waits meanwhile.
    /// </summary>
    public class ApplicationFlowController : MonoBehaviour
    {
        private readonly List<State> queue = new List<State>();
        private bool transitioning;

        public State CurrentState { get; private set; }

        public bool Transitioning
        {
            get { return transitioning || queue.Count > 0; }
        }

        /// <summary>
        /// True while the state reached or being loaded is a match.
        /// </summary>
        public bool IsStateLoadingGameplay
        {
            get { return CurrentState != null && CurrentState.LoadsGameplay; }
        }

        /// <summary>
        /// A state already waiting in the queue is not queued twice.
        /// </summary>
        public void QueueTransitionTo(State state)
        {
            if (state != null && !queue.Contains(state))
            {
                queue.Add(state);
            }
        }

        private void Update()
        {
            if (!transitioning && queue.Count > 0)
            {
                State next = queue[0];
                queue.RemoveAt(0);
                StartCoroutine(Transition(next));
            }
        }

        private IEnumerator Transition(State next)
        {
            transitioning = true;
            State previous = CurrentState;
            CurrentState = next;
            yield return StartCoroutine(next.Enter(this, previous));
            transitioning = false;
        }
    }
}
