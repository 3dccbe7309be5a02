// A plain stand-in for the Unity engine, not the real one: an Animator that keeps its parameters, layer weights and the state last played, and moves on each frame; no clips are sampled and there is no root motion.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum HumanBodyBones
	{
		LeftFoot,
		RightFoot,
		Chest,
		Head,
		LeftHand,
		RightHand,
	}

	public enum AvatarTarget
	{
		Root = 0,
		Body = 1,
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
	}

	public struct MatchTargetWeightMask
	{
		readonly Vector3 positionXYZWeight;
		readonly float rotationWeight;

		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			this.positionXYZWeight = positionXYZWeight;
			this.rotationWeight = rotationWeight;
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>Seconds; clips here have no curves, so each lasts one second.</summary>
		public float length { get { return 1f; } }
	}

	public class AnimationClipPair
	{
		public AnimationClip originalClip;
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public AnimationClipPair[] clips { get; set; } = new AnimationClipPair[0];
	}

	public struct AnimatorStateInfo
	{
		internal int fullHash;
		internal int shortHash;
		internal float time;

		public int nameHash { get { return fullHash; } }

		/// <summary>Time in the state: the integer part counts the loops, the fraction is the progress.</summary>
		public float normalizedTime { get { return time; } }

		/// <summary>True for the state's full name ("Layer.State") or its own name.</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == fullHash || hash == shortHash;
		}
	}

	public struct AnimationInfo
	{
		public AnimationClip clip;
	}

	public class Animator : Behaviour
	{
		// Parameters by name hash; triggers are bools that stay set until reset.
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly Dictionary<int, int> integers = new Dictionary<int, int>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
		readonly AnimationClip clip = new AnimationClip();

		static Animator()
		{
			EngineHost.AnimationHook += AnimateAll;
		}

		// Each frame every enabled animator on an active object moves on, then its scripts take the (absent) root motion.
		static void AnimateAll(float deltaTime)
		{
			foreach (Animator animator in FindObjectsOfType<Animator>())
			{
				if (!animator.enabled)
					continue;
				animator.Update(deltaTime);
				EngineHost.SendToBehaviours(animator.gameObject, "OnAnimatorMove");
			}
		}

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		/// <summary>The same number for the same name on every run (its CRC-32).</summary>
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name);
			return (int)(Crc32.Update(0xFFFFFFFFu, bytes, 0, bytes.Length) ^ 0xFFFFFFFFu);
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { floats[id] = value; }

		/// <summary>Moves the parameter towards value, most of the way over dampTime seconds.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			floats[id] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		public float GetFloat(int id)
		{
			float value;
			return floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetBool(int id, bool value) { bools[id] = value; }

		public bool GetBool(int id)
		{
			bool value;
			return bools.TryGetValue(id, out value) && value;
		}

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { integers[id] = value; }

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { bools[id] = true; }
		public void ResetTrigger(int id) { bools[id] = false; }

		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

		/// <summary>Makes the named state current on the layer (-1: the base layer) at normalizedTime (default: its start).</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int dot = stateName.LastIndexOf('.');
			int shortHash = StringToHash(dot < 0 ? stateName : stateName.Substring(dot + 1));
			Enter(StringToHash(stateName), shortHash, layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Enter(stateNameHash, stateNameHash, layer, normalizedTime);
		}

		/// <summary>As Play: there is no blend, so the state is current at once.</summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTime);
		}

		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		void Enter(int fullHash, int shortHash, int layer, float normalizedTime)
		{
			states[Math.Max(layer, 0)] = new AnimatorStateInfo
			{
				fullHash = fullHash,
				shortHash = shortHash,
				time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
			};
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo state;
			states.TryGetValue(layerIndex, out state);
			return state;
		}

		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
		{
			return new[] { new AnimationInfo { clip = clip } };
		}

		public bool IsInTransition(int layerIndex) { return false; }

		/// <summary>Advances every layer's state by deltaTime at this animator's speed.</summary>
		public void Update(float deltaTime)
		{
			foreach (int layer in new List<int>(states.Keys))
			{
				AnimatorStateInfo state = states[layer];
				state.time += deltaTime * speed / clip.length;
				states[layer] = state;
			}
		}

		/// <summary>Where the root is: the object's own position, as no clip moves it.</summary>
		public Vector3 rootPosition { get { return transform.position; } }
		public Quaternion rootRotation { get { return transform.rotation; } }
		public Vector3 bodyPosition { get { return transform.position; } }
		public Quaternion bodyRotation { get { return transform.rotation; } }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		/// <summary>The child named after the bone, if there is one; else this object's transform.</summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string boneName = humanBoneId.ToString();
			foreach (Transform child in GetComponentsInChildren<Transform>())
				if (child.name == boneName)
					return child;
			return transform;
		}

		public bool isMatchingTarget { get { return false; } }

		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }

		public void InterruptMatchTarget(bool completeMatch = true) { }

		public float recorderStopTime { get { return 0f; } }

		public void StartRecording(int frameCount) { }
		public void StopRecording() { }
		public void StartPlayback() { }
		public void StopPlayback() { }
	}
}
