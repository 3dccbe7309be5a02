/*
 * Plays an animated bar wipe between gameplay states by driving an Animator on a transition object
 * and switching its camera on and off. Awake takes the object and camera from the
 * GameplayTransitionManager when one exists, otherwise it finds them by name in the scene. Play
 * flags the HUD for screen-wipe callbacks, shows the camera and object, and runs the base Play
 * coroutine. FirstHalf and SecondHalf each fire the "Transition" trigger and poll once per frame
 * until a named idle state is reached, freezing the animation while gameplay is paused or a replay
 * is held. The camera is active only while both visibility flags are true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Gameplay 
{
	public class DiagonalBarTransition : GameplayTransition 
	{
		private GameObject transitionObject;
		private GameObject transitionCamera;
		
		/// <summary>
		/// Records whether a half has frozen the animator, so the freeze and resume steps run once
		/// per change rather than every frame; both halves share it.
		/// </summary>
		private bool transitionPaused = false;
		/// <summary>
		/// SetVisible and SetCameraActive each write one of these two flags and then reapply their
		/// AND to the camera, so neither call can show the camera while the other flag is false.
		/// </summary>
		private bool cameraVisible    = false;
		
		private bool geometryVisible  = true;

		public DiagonalBarTransition()
		{
		}
		
		override public void Awake()
		{
			base.Awake();
			// When using prefab objects, transition object is in the GameplayTransitionManager
			if (GameplayTransitionManager.Exists())
			{
				transitionObject = GameplayTransitionManager.GetInstance().TransitionEffectObject;
				transitionCamera = GameplayTransitionManager.GetInstance().TransitionEffectCamera;
			}
			// Otherwise grab transition objects from the level itself.
			else
			{
				// GameObject.Find returns null when no active object has the name; SetVisible,
				// SetCameraActive and Play check for null before using these fields.
				transitionObject = GameObject.Find("TransitionBars");
				transitionCamera = GameObject.Find("TransitionSceneCamera");
			}
		}
		
		override public void OnDestroy()
		{
			base.OnDestroy();
			transitionObject = null;
			transitionCamera = null;
		}

		/// <summary>
		/// With a camera, hiding turns the whole camera off. Without one, every MeshRenderer under
		/// the transition object is toggled using `visible` alone, ignoring cameraVisible.
		/// </summary>
		private void SetVisible(bool visible) 
		{
			geometryVisible = visible;

			// Most of the transition objects will have a camera.
			if (transitionCamera != null)
			{
				transitionCamera.SetActive(geometryVisible && cameraVisible);
			}
			// Without a camera, disable the transition geometry directly.
			// Note: This will not function correctly with particles.
			else if (transitionObject != null)
			{
				MeshRenderer[] renderers = transitionObject.GetComponentsInChildren<MeshRenderer>();
				for(int i = 0; i < renderers.Length; ++i)
				{
					renderers[i].enabled = visible;
				}
			}
		}
		
		private void SetCameraActive(bool visible)
		{
			cameraVisible = visible;
			if (transitionCamera != null)
			{
				transitionCamera.SetActive(geometryVisible && cameraVisible);
			}
		}
		
		public override IEnumerator Play()
		{
			//Allow gameplay code to know the game state is transitioning
			PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().EnableScreenWipeCallbacks(true);

			// The camera can still stay off here if an earlier replay pause left geometryVisible
			// false.
			SetCameraActive(true);
			if (transitionObject != null)
			{
				transitionObject.SetActive(true);
			}
			
			//Wait for both sides of the transition
			if (transitionObject != null)
			{
				// The halves run only when a transition object exists. Either way the HUD flag
				// below is still cleared.
				yield return StartCoroutine(base.Play());
			}

			//Clear gameplay code flag
			PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().EnableScreenWipeCallbacks(false);
		}

		protected override IEnumerator FirstHalf() 
		{
			// Assumes transitionObject carries an Animator. The loop ends once layer 0's current
			// state is named "OnScreenIdle".
			Animator anim = transitionObject.GetComponent<Animator>();
			
			anim.SetTrigger("Transition");
			while(anim.GetCurrentAnimatorStateInfo(0).IsName("OnScreenIdle") == false)
			{
				// Freezes when gameplay is paused, or when a replay is showing, has not reached
				// its marker and has ForcePause set. Only the replay case also hides the geometry.
				if (FrameUpdateManager.IsGameplayPaused || (ReplayManager.IsShowingReplaySafe() == true && ReplayManager.Instance.IsMarkerReached == false && ReplayManager.Instance.ForcePause == true))
				{
					if (transitionPaused == false)
					{
						transitionPaused = true;
						anim.speed = 0f;
						if (ReplayManager.IsShowingReplaySafe())
						{
							SetVisible(false);
						}
					}
				}
				
				// Resumes only when gameplay is unpaused and either no replay is showing or the
				// marker is reached with ForcePause cleared. For example, a replay before its
				// marker with ForcePause false meets neither condition, so the current paused or
				// playing state is kept.
				if (FrameUpdateManager.IsGameplayPaused == false)
				{
					if (ReplayManager.IsShowingReplaySafe() == false || (ReplayManager.Instance.IsMarkerReached == true && ReplayManager.Instance.ForcePause == false))
					{
						if (transitionPaused == true)
						{
							transitionPaused = false;
							anim.speed = 1f;
							SetVisible(true);
						}
					}
				}	
				// Waits one frame before checking the animator state again.
				yield return null;
			}
		}
		
		protected override IEnumerator SecondHalf() 
		{
			Animator anim = transitionObject.GetComponent<Animator>();
			
			anim.SetTrigger("Transition");
			// Uses the same pause and resume handling as FirstHalf, but waits for the state named
			// "StartIdle".
			while(anim.GetCurrentAnimatorStateInfo(0).IsName("StartIdle") == false)
			{
				if (FrameUpdateManager.IsGameplayPaused || (ReplayManager.IsShowingReplaySafe() == true && ReplayManager.Instance.IsMarkerReached == false && ReplayManager.Instance.ForcePause == true))
				{
					if (transitionPaused == false)
					{
						transitionPaused = true;
						anim.speed = 0f;
						if (ReplayManager.IsShowingReplaySafe())
						{
							SetVisible(false);
						}
					}
				}
				
				if (FrameUpdateManager.IsGameplayPaused == false)
				{
					if (ReplayManager.IsShowingReplaySafe() == false || (ReplayManager.Instance.IsMarkerReached == true && ReplayManager.Instance.ForcePause == false))
					{
						if (transitionPaused == true)
						{
							transitionPaused = false;
							anim.speed = 1f;
							SetVisible(true);
						}
					}
				}	
				yield return null;
			}

			// Both are hidden only after the animator reaches "StartIdle", which ends the wipe.
			SetCameraActive(false);
			transitionObject.SetActive(false);
		}
	}
}
