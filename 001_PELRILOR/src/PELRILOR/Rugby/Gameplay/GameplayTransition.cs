/*
 * Covers the screen, runs a task while it is hidden, then uncovers it. Subclasses supply the
 * covering and uncovering routines, and the manager drives them. The manager calls Awake before
 * Play and OnDestroy after it, so the done-event listener is only registered while the transition
 * plays. Play goes through the manager's CurrentState states in order: FirstHalf, Midpoint, then
 * SecondHalf.
 */
using System.Collections;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// A screen transition between phases of play, run by GameplayTransitionManager. Play covers
    /// the screen (FirstHalf), runs the hidden task and waits until the task reports
    /// GameplayTransitionHiddenTaskDone, then uncovers it (SecondHalf).
    /// </summary>
    public abstract class GameplayTransition
    {
        protected float duration;

        private bool hiddenTaskDone;
        private System.Action hiddenTask;

        internal System.Action HiddenTask
        {
            get { return hiddenTask; }
            set { hiddenTask = value; }
        }

        public virtual void Awake()
        {
            GameEventManager.Instance.AddEventListener<GameplayTransitionHiddenTaskDone>(OnHiddenTaskComplete);
        }

        public virtual void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameplayTransitionHiddenTaskDone>(OnHiddenTaskComplete);
            }
        }

        public virtual IEnumerator Play()
        {
            GameplayTransitionManager manager = GameplayTransitionManager.GetInstance();

            manager.CurrentState = GameplayTransitionManager.GameplayTransitionState.FirstHalf;
            yield return StartCoroutine(FirstHalf());

            manager.CurrentState = GameplayTransitionManager.GameplayTransitionState.Midpoint;
            GameEventManager.Instance.FireEvent<GameplayTransitionMidpoint>(new GameplayTransitionMidpoint());
            // Reset before the task runs, so a task that fires the done event from inside its own
            // call still ends the wait below.
            hiddenTaskDone = false;
            RunHiddenTask();
            // Any GameplayTransitionHiddenTaskDone event ends this wait. Until one arrives, the
            // screen stays covered.
            while (!hiddenTaskDone)
            {
                yield return null;
            }

            manager.CurrentState = GameplayTransitionManager.GameplayTransitionState.SecondHalf;
            yield return StartCoroutine(SecondHalf());
        }

        /// <summary>
        /// Runs the hidden task once; a transition that skips its Play still gets it run.
        /// </summary>
        internal void RunHiddenTask()
        {
            System.Action task = hiddenTask;
            // Cleared before invoking, so the task runs at most once even though the manager calls
            // this again after Play. The manager's duplicate check then no longer matches it.
            hiddenTask = null;
            if (task != null)
            {
                task();
            }
        }

        protected abstract IEnumerator FirstHalf();

        protected abstract IEnumerator SecondHalf();

        /// <summary>
        /// This class is not a MonoBehaviour, so its routines run on the manager, which must exist
        /// while the transition plays.
        /// </summary>
        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return GameplayTransitionManager.GetInstance().StartCoroutine(routine);
        }

        protected void OnHiddenTaskComplete(GameplayTransitionHiddenTaskDone eventData)
        {
            hiddenTaskDone = true;
        }
    }
}
