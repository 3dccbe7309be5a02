using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Plays the screen transitions between phases of play, one at a time in the order they are
    /// asked for. The task hidden behind a transition runs while the screen is covered; with no
    /// manager there is nothing to play and the task runs at once.
    /// </summary>
    public class GameplayTransitionManager : MonoBehaviour
    {
        public enum GameplayTransitionState
        {
            None,
            FirstHalf,
            Midpoint,
            SecondHalf,
        }

        private static GameplayTransitionManager instance;

        private readonly Queue<GameplayTransition> pending = new Queue<GameplayTransition>();

        public GameObject TransitionEffectObject { get; set; }

        public GameObject TransitionEffectCamera { get; set; }

        public GameplayTransitionState CurrentState { get; set; }

        public static bool IsPlayingTransition
        {
            get { return instance != null && instance.CurrentState != GameplayTransitionState.None; }
        }

        public static GameplayTransitionManager GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        public static void StartTransition<T>(Action onHidden) where T : GameplayTransition, new()
        {
            if (instance == null)
            {
                if (onHidden != null)
                {
                    onHidden();
                }
                return;
            }

            // The transition playing stays first in the queue until it ends. A task asked for again
            // before it has run (an update asks each frame until then) is not played twice.
            foreach (GameplayTransition waiting in instance.pending)
            {
                if (Equals(waiting.HiddenTask, onHidden))
                {
                    return;
                }
            }

            T transition = new T();
            transition.HiddenTask = onHidden;
            instance.pending.Enqueue(transition);
            if (instance.CurrentState == GameplayTransitionState.None)
            {
                instance.StartCoroutine(instance.PlayPending());
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private IEnumerator PlayPending()
        {
            while (pending.Count > 0)
            {
                GameplayTransition transition = pending.Peek();
                CurrentState = GameplayTransitionState.FirstHalf;
                transition.Awake();
                GameEventManager.Instance.FireEvent<GameplayTransitionStarted>(new GameplayTransitionStarted());

                yield return StartCoroutine(transition.Play());

                transition.RunHiddenTask();
                transition.OnDestroy();
                pending.Dequeue();
                CurrentState = GameplayTransitionState.None;
                GameEventManager.Instance.FireEvent<GameplayTransitionComplete>(new GameplayTransitionComplete());
            }
        }
    }
}
