using UnityEngine;

namespace PELRILOR.Rugby.AnimationTagging
{
	/// <summary>
	/// A moment marked on an animation state: where the root is and where the tagged point (hand,
	/// foot, ball) sits relative to it at NormalizedTimeStamp of a clip Length seconds long. Kicks,
	/// pickups, lineouts, mauls and scrum-half actions read them to time and place the ball.
	/// </summary>
	public interface IAnimationTag
	{
		string name { get; }

		/// <summary>The animation state the tag belongs to (an Animator.StringToHash value).</summary>
		int StateHash { get; }

		/// <summary>The root's offset from the state's start at the tagged moment.</summary>
		Vector3 rootPosition { get; }

		/// <summary>The tagged point; its position is its offset from the root.</summary>
		Transform Transform { get; }

		/// <summary>Seconds of the tagged clip.</summary>
		float Length { get; }

		/// <summary>When the tag falls, as a fraction of Length.</summary>
		float NormalizedTimeStamp { get; }
	}
}
