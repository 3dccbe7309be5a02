using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tackle clip and what the tackle code needs to know of it, as the tackle editor
/// (ScrubbingEditor) records it: its role and stage, the root and body motion sampled from the
/// clip, where the contact point sits, its keyframes (normalized clip times), the clips of the
/// other role it pairs with and the clips it may continue into. The clip is played as the state
/// "Tackle." + clip.name.
/// </summary>
public class TackleAnimationData : ScriptableObject
{
	/// <summary>The stages of a tackle, in the order they play.</summary>
	public enum ClipType
	{
		Dive,
		PreContact,
		Struggle,
		TakeDown,
		Escape
	}

	/// <summary>Offense: the ball carrier being tackled. Defense: the tackler.</summary>
	public enum RoleType
	{
		Offense,
		Defense
	}

	/// <summary>
	/// Pre-contact clips of the ball carrier that are a move of his own: a missed tackle, a
	/// shoulder charge, a spin, a hand-off (bar) or a side step.
	/// </summary>
	public enum SpecialCase
	{
		None,
		Miss,
		Charge,
		Spin,
		Bar,
		SideStep
	}

	public enum KeyFrameType
	{
		/// <summary>Where root matching ends: the moment of contact.</summary>
		EndRetarget,
		/// <summary>A dive tackle's take-off.</summary>
		DiveLeftGround,
		/// <summary>The end of the window in which the tacklee can still offload.</summary>
		EndHandoffs,
		/// <summary>From here a ruck may form.</summary>
		StartRuck
	}

	public AnimationClip clip;
	public RoleType role;
	public ClipType clipType;
	public SpecialCase specialCase;
	public bool canStruggle;
	/// <summary>For a struggle clip: the tackler has the upper hand.</summary>
	public bool tacklerDominant;
	/// <summary>0 none, 1 at least a normal body, 2 a hero body.</summary>
	public int bodyTypeRequirement;

	/// <summary>The root's average velocity over the clip, flat, in the clip's own space.</summary>
	public Vector3 velocity;
	/// <summary>For a tacklee clip: the way the tackler faces at contact, in the tacklee's space.</summary>
	public Vector3 directionOfContact = Vector3.back;
	/// <summary>The contact point relative to the body (hips).</summary>
	public Vector3 pointOfContactOffset;

	public Vector3AnimationCurve rootPositionCurve = new Vector3AnimationCurve();
	public QuaternionAnimationCurve rootOrientationCurve = new QuaternionAnimationCurve();
	public Vector3AnimationCurve bodyPositionCurve = new Vector3AnimationCurve();
	public QuaternionAnimationCurve bodyOrientationCurve = new QuaternionAnimationCurve();

	public List<TackleAnimationData> pairsWith = new List<TackleAnimationData>();

	[SerializeField]
	private List<TackleAnimationData> struggleTransitions = new List<TackleAnimationData>();
	[SerializeField]
	private List<TackleAnimationData> takeDownTransitions = new List<TackleAnimationData>();
	[SerializeField]
	private List<TackleAnimationData> escapeTransitions = new List<TackleAnimationData>();

	/// <summary>Indexed by KeyFrameType; below 0 when not set.</summary>
	[SerializeField]
	private float[] keyframes = { -1f, -1f, -1f, -1f };

	/// <summary>Seconds of the clip at speed 1.</summary>
	public float clipLength
	{
		get { return clip != null ? clip.length : 0f; }
	}

	/// <summary>The EndRetarget keyframe, or the clip's end without one.</summary>
	public float endRetargetTime
	{
		get { return HasKeyFrame(KeyFrameType.EndRetarget) ? GetKeyframe(KeyFrameType.EndRetarget) : 1f; }
	}

	/// <summary>The contact point, in the root's space at the moment of contact.</summary>
	public Vector3 pointOfContactAtEnd
	{
		get
		{
			float u = endRetargetTime;
			return bodyPositionCurve.Evaluate(u) + bodyOrientationCurve.Evaluate(u) * pointOfContactOffset;
		}
	}

	public bool HasKeyFrame(KeyFrameType type)
	{
		return keyframes[(int)type] >= 0f;
	}

	/// <summary>The keyframe's normalized time; 0 when it is not set.</summary>
	public float GetKeyframe(KeyFrameType type)
	{
		return Mathf.Max(keyframes[(int)type], 0f);
	}

	public void SetKeyframe(KeyFrameType type, float normalizedTime)
	{
		keyframes[(int)type] = normalizedTime;
	}

	/// <summary>
	/// The clips of this role this one may continue into at that stage (struggle, take-down or
	/// escape); empty for the other stages.
	/// </summary>
	public List<TackleAnimationData> GetTransitions(ClipType type)
	{
		switch (type)
		{
		case ClipType.Struggle:
			return struggleTransitions;
		case ClipType.TakeDown:
			return takeDownTransitions;
		case ClipType.Escape:
			return escapeTransitions;
		default:
			return new List<TackleAnimationData>();
		}
	}

	public void AddTransition(ClipType type, TackleAnimationData next)
	{
		List<TackleAnimationData> transitions = GetTransitions(type);
		if (!transitions.Contains(next))
		{
			transitions.Add(next);
		}
	}

	public void RemoveTransition(ClipType type, TackleAnimationData next)
	{
		GetTransitions(type).Remove(next);
	}
}
