/*
 * Fades the screen out and back in by animating the alpha of the scene's TransitionQuad material,
 * as the two halves of a GameplayTransition. Awake sets a five second duration, subscribes to the
 * hidden-task-done event and finds the quad by name. Play runs the base sequence only when the
 * quad was found. Each half steps alpha by 0.1 per frame, and only on frames when gameplay is
 * running.
 */
using System.Collections;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class ScreenFadeTransition : GameplayTransition
    {
        private GameObject transitionQuad; 
        
		//---------------------------------------------------------------------
		#region Methods (6) 

		// Constructors (1) 

        public ScreenFadeTransition() 
        {
        }

		// Interface Methods (3) 

        public override void Awake() 
        {
            // Set the transition period.
            duration = 5.0f;
            
            GameEventManager.Instance.AddEventListener<GameplayTransitionHiddenTaskDone>(OnHiddenTaskComplete);
            
			//Grab the TransitionQuad object in the scene
			transitionQuad = GameObject.Find("TransitionQuad");
        }

        public override void OnDestroy()
        {
            if(GameEventManager.Exists())
            {
                // The Exists guard keeps teardown from reaching an event manager that is already
                // gone.
                GameEventManager.Instance.RemoveEventListener<GameplayTransitionHiddenTaskDone>(OnHiddenTaskComplete);
            }
        }

        public override IEnumerator Play() 
        {
            if (transitionQuad != null) 
            {
                // With no quad the coroutine ends at once and neither half runs; both halves read
                // the quad's material.
                yield return StartCoroutine(base.Play());
            }
        }

		// Protected Methods (2) 

        protected override IEnumerator FirstHalf()
        {
            Material mat = transitionQuad.renderer.material;
            float alpha = mat.color.a;
            // Alpha is tracked in a local and written back each step, and the loop ends once the
            // material's alpha passes 1, about ten running frames from fully clear.
            while (mat.color.a <= 1.0f)
            {
                // A frame is skipped while gameplay is paused, or while a replay is showing unless
                // its marker is reached and it is not force-paused.
                if 
                (
                    !FrameUpdateManager.IsGameplayPaused
                    && 
                    (
                        !ReplayManager.IsShowingReplaySafe() 
                        || (ReplayManager.Instance.IsMarkerReached && !ReplayManager.Instance.ForcePause)
                    )
                )
                {
                    alpha += 0.1f;
                    Color c = mat.color;
                    c.a = alpha;
                    mat.color = c;
                }
                
                yield return null;
            }
        }

        protected override IEnumerator SecondHalf()
        {
            Material mat = transitionQuad.renderer.material;
            float alpha = mat.color.a;
            while (mat.color.a >= 0.0f)
            {
                if 
                (
                    !FrameUpdateManager.IsGameplayPaused
                    && 
                    (
                        !ReplayManager.IsShowingReplaySafe() 
                        || (ReplayManager.Instance.IsMarkerReached && !ReplayManager.Instance.ForcePause)
                    )
                )
                {
                    alpha -= 0.1f;
                    Color c = mat.color;
                    c.a = alpha;
                    mat.color = c;
                }
                
                yield return null;
            }
        }

		#endregion 
    }
}
