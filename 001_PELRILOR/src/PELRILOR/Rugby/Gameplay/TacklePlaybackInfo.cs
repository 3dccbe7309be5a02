using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One tackle as it plays, shared by the tackler's and the tacklee's TackleLogic: the two
	/// players and animators, the clips chosen for each stage, where they meet, and how it goes
	/// (broken, struggling, done). TackleAnimationDatabase fills it; the tackle code plays it.
	/// </summary>
	public class TacklePlaybackInfo
	{
		public Player tackler;
		public Player tacklee;
		public Animator tacklerAnimator;
		public Animator tackleeAnimator;

		/// <summary>The stage playing now; PreContact for a tackle, Dive for a dive tackle.</summary>
		public TackleAnimationData.ClipType phase;

		/// <summary>The contact clips playing.</summary>
		public TackleAnimationData tacklerAnimData;
		public TackleAnimationData tackleeAnimData;
		/// <summary>The contact clips the tackle started with.</summary>
		public TackleAnimationData tacklerPhase1AnimData;
		public TackleAnimationData tackleePhase1AnimData;
		public TackleAnimationData tacklerStruggleAnimData;
		public TackleAnimationData tackleeStruggleAnimData;
		/// <summary>The take-down or escape clips.</summary>
		public TackleAnimationData tacklerFallAnimData;
		public TackleAnimationData tackleeFallAnimData;

		/// <summary>Where the two meet, in the world.</summary>
		public Vector3 contactPoint;
		/// <summary>The way the tackler faces at contact.</summary>
		public Quaternion tacklerOrientation = Quaternion.identity;

		/// <summary>Playback speed, and seconds of the contact clips skipped at the start.</summary>
		public float speed = 1f;
		public float skipTime;

		/// <summary>The tacklee breaks the tackle.</summary>
		public bool escaped;
		public bool struggle;
		public bool tacklerDominatedStruggle;
		public float struggleTimeRemaining;
		/// <summary>The chance of breaking free at each of the struggle's escape tests.</summary>
		public float breakChance;

		/// <summary>The tacklee may still offload; closed at the clip's EndHandoffs keyframe.</summary>
		public bool canHandoff = true;
		public bool HadHandoffTag;
		public bool HadStartRuckTag;
		public bool WasStartRuckTagHit;

		/// <summary>The tacklee was freed before the end, on an escape.</summary>
		public bool separated;
		public bool done;

		public void ReleaseResources()
		{
			tackler = null;
			tacklee = null;
			tacklerAnimator = null;
			tackleeAnimator = null;
			tacklerAnimData = null;
			tackleeAnimData = null;
			tacklerPhase1AnimData = null;
			tackleePhase1AnimData = null;
			tacklerStruggleAnimData = null;
			tackleeStruggleAnimData = null;
			tacklerFallAnimData = null;
			tackleeFallAnimData = null;
		}
	}
}
