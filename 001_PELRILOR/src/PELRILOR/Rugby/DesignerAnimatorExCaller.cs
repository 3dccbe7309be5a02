/*
 * Forwards Unity's OnAnimatorMove to AnimatorEx.DoMove, so that component applies root motion
 * instead of the Animator, and gives the clips' animation events empty handlers to call.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(AnimatorEx))]
	public class DesignerAnimatorExCaller : MonoBehaviour
	{
		private AnimatorEx animatorX;
	
		private void Awake()
		{
			animatorX = GetComponent<AnimatorEx>();
		}
		
		
		private void OnAnimatorMove()
		{
			animatorX.DoMove();
		}
		
		/**
		 * Animation Events
		 */
		public void EnterTackledCheckForTryEvent()
		{
		}
		
		public void ExitTackledCheckForTryEvent()
		{
		}
		
		
		public void OnAudioAnimationEvent(int tag)
		{
		}
		
		
		public void TackledWaitToReleaseEvent()
		{
			
		}
		
		public void FreezeForRuck()
		{
		}
	}
}
