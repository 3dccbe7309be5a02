using UnityEngine;

namespace PELRILOR.Rugby.AnimationTagging
{
	/// <summary>
	/// The component a tag is authored as: one object per tag under the AnimationTagCollection,
	/// its own transform being the tagged point. Category and State are the names hashed with
	/// Animator.StringToHash (a category such as "KickBall", a state such as "Kick.Punt").
	/// </summary>
	public class AnimationTag : MonoBehaviour, IAnimationTag
	{
		public string Category;
		public string State;
		public Vector3 RootPosition;
		public float ClipLength = 1f;
		public float TimeStamp;

		public int CategoryHash { get { return Animator.StringToHash(Category); } }

		public int StateHash { get { return Animator.StringToHash(State); } }

		public Vector3 rootPosition { get { return RootPosition; } }

		public Transform Transform { get { return transform; } }

		public float Length { get { return ClipLength; } }

		public float NormalizedTimeStamp { get { return TimeStamp; } }
	}
}
