using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// The team's tackle clips, and the choice of clips for a tackle: the pair whose contact
	/// fits the tackler's angle of approach and the carrier's speed, whether the tackle is
	/// broken or becomes a struggle, and the clips each stage continues into. Clips used often
	/// lose a little of their score (tackleVariationIncentiveMultiplier), so tackles vary.
	/// </summary>
	public class TackleAnimationDatabase : ScriptableObject
	{
		public List<TackleAnimationData> animations = new List<TackleAnimationData>();

		private readonly Dictionary<TackleAnimationData, int> timesUsed = new Dictionary<TackleAnimationData, int>();

		/// <summary>
		/// Readies the database for a match: forgets which clips were used, and tells
		/// PlayerAnimator which of the clips' states are special moves, escapes or the player on
		/// the ground.
		/// </summary>
		public void Initialize()
		{
			timesUsed.Clear();
			for (int i = 0; i < animations.Count; i++)
			{
				TackleAnimationData data = animations[i];
				if (data == null || data.clip == null)
				{
					continue;
				}
				int state = Animator.StringToHash("Tackle." + data.clip.name);
				if (data.role == TackleAnimationData.RoleType.Offense && data.clipType == TackleAnimationData.ClipType.PreContact)
				{
					if (data.specialCase == TackleAnimationData.SpecialCase.Spin)
					{
						PlayerAnimator.RegisterStates(PlayerAnimator.StateKind.Spin, state);
					}
					else if (data.specialCase != TackleAnimationData.SpecialCase.None && data.specialCase != TackleAnimationData.SpecialCase.Miss)
					{
						PlayerAnimator.RegisterStates(PlayerAnimator.StateKind.SpecialMove, state);
					}
				}
				else if (data.role == TackleAnimationData.RoleType.Offense && data.clipType == TackleAnimationData.ClipType.Escape)
				{
					PlayerAnimator.RegisterStates(PlayerAnimator.StateKind.TackleEscape, state);
				}
				else if (data.clipType == TackleAnimationData.ClipType.TakeDown || data.clipType == TackleAnimationData.ClipType.Dive)
				{
					PlayerAnimator.RegisterStates(PlayerAnimator.StateKind.GetUp, state);
				}
			}
		}

		public List<TackleAnimationData> GetAllAnimations(TackleAnimationData.RoleType role, TackleAnimationData.ClipType clipType)
		{
			List<TackleAnimationData> found = new List<TackleAnimationData>();
			for (int i = 0; i < animations.Count; i++)
			{
				if (animations[i] != null && animations[i].role == role && animations[i].clipType == clipType)
				{
					found.Add(animations[i]);
				}
			}
			return found;
		}

		/// <summary>
		/// The clip of that role and stage that passes the filter and scores highest, among those
		/// that pair with pairedWith when it is given; null when there is none.
		/// </summary>
		public TackleAnimationData FindAnimation(TackleAnimationData.RoleType role, TackleAnimationData.ClipType clipType, TackleAnimationData pairedWith,
		                                         Func<TackleAnimationData, bool> filter, Func<TackleAnimationData, float> score)
		{
			List<TackleAnimationData> candidates = GetAllAnimations(role, clipType);
			TackleAnimationData best = null;
			float bestScore = float.MinValue;
			for (int i = 0; i < candidates.Count; i++)
			{
				TackleAnimationData candidate = candidates[i];
				if (pairedWith != null && !Pairs(pairedWith, candidate))
				{
					continue;
				}
				if (filter != null && !filter(candidate))
				{
					continue;
				}
				float candidateScore = (score != null ? score(candidate) : 0f) - VariationPenalty(candidate);
				if (best == null || candidateScore > bestScore)
				{
					best = candidate;
					bestScore = candidateScore;
				}
			}
			Use(best);
			return best;
		}

		private static bool Pairs(TackleAnimationData a, TackleAnimationData b)
		{
			return a.pairsWith.Contains(b) || b.pairsWith.Contains(a);
		}

		private float VariationPenalty(TackleAnimationData data)
		{
			int uses;
			if (!timesUsed.TryGetValue(data, out uses))
			{
				return 0f;
			}
			return uses * (TackleTunables.Exists() ? TackleTunables.GetInstance().tackleVariationIncentiveMultiplier : 0f);
		}

		private void Use(TackleAnimationData data)
		{
			if (data != null)
			{
				int uses;
				timesUsed.TryGetValue(data, out uses);
				timesUsed[data] = uses + 1;
			}
		}

		/// <summary>
		/// A playback of the two contact clips between these animators, meeting where the
		/// tacklee's clip puts the contact and with the tackler facing as it says.
		/// </summary>
		public TacklePlaybackInfo GeneratePlaybackInfo(Animator tacklerAnimator, Animator tackleeAnimator, TackleAnimationData tacklerData, TackleAnimationData tackleeData)
		{
			Transform tacklee = tackleeAnimator.transform;
			return new TacklePlaybackInfo
			{
				phase = TackleAnimationData.ClipType.PreContact,
				tacklerAnimator = tacklerAnimator,
				tackleeAnimator = tackleeAnimator,
				tacklerAnimData = tacklerData,
				tackleeAnimData = tackleeData,
				tacklerPhase1AnimData = tacklerData,
				tackleePhase1AnimData = tackleeData,
				contactPoint = tacklee.TransformPoint(tackleeData.pointOfContactAtEnd),
				tacklerOrientation = tacklee.rotation * Quaternion.LookRotation(tackleeData.directionOfContact, Vector3.up),
			};
		}

		/// <summary>
		/// Chooses the tackle of tackler on tacklee. The carrier's clip is his special move when
		/// he is making one, else the pre-contact clip whose contact direction is nearest the
		/// tackler's approach and whose speed is nearest his own; near the try line a strong
		/// tackler may hold him up (a clip that gains no ground). The tackler's clip is the one
		/// paired with it that best faces the carrier. The tackle is broken with the break
		/// chance (BreakChance); a tackle both clips allow to struggle becomes one with
		/// struggleChanceMultiplier times that chance. The clips are sped up to the carrier's
		/// speed (up to maxSpeedIncrease) and start later when the players are already closer
		/// than the clips begin (up to maxTimeSkip).
		/// </summary>
		public TacklePlaybackInfo GetTackleInfo(Player tackler, Player tacklee)
		{
			TackleTunables tunables = TackleTunables.GetInstance();
			TackleTunables.DifficultyTackleTunables difficulty = tunables.GetDifficultyTunables();

			Vector3 approach = tacklee.transform.InverseTransformDirection(tackler.Forward).Flattened().normalized;
			float carrierSpeed = tacklee.MovementLogic.TotalSpeed;

			TackleAnimationData tackleeData = null;
			if (tacklee.State == Player.PlayerState.SpecialMove && tacklee.SpecialMoveLogic.SpecialMoveTackleData != null)
			{
				tackleeData = tacklee.SpecialMoveLogic.SpecialMoveTackleData;
			}
			else
			{
				float maxGain;
				bool pushback = ShouldPushBack(tackler, tacklee, difficulty, out maxGain);
				tackleeData = FindAnimation(TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.PreContact, null,
					anim => anim.specialCase == TackleAnimationData.SpecialCase.None && (!pushback || Gain(anim) <= maxGain),
					anim => Vector3.Dot(anim.directionOfContact.normalized, approach) - Mathf.Abs(anim.velocity.magnitude - carrierSpeed) * 0.1f);
				if (tackleeData == null)
				{
					tackleeData = FindAnimation(TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.PreContact, null,
						anim => anim.specialCase == TackleAnimationData.SpecialCase.None,
						anim => Vector3.Dot(anim.directionOfContact.normalized, approach));
				}
			}

			TackleAnimationData tacklerData = FindAnimation(TackleAnimationData.RoleType.Defense, TackleAnimationData.ClipType.PreContact, tackleeData, null,
				anim => -Mathf.Abs(anim.velocity.magnitude - tackler.MovementLogic.TotalSpeed));
			if (tacklerData == null && tackleeData.pairsWith.Count > 0)
			{
				tacklerData = tackleeData.pairsWith[0];
			}

			TacklePlaybackInfo info = GeneratePlaybackInfo(tackler.Animator.Animator, tacklee.Animator.Animator, tacklerData, tackleeData);
			info.tackler = tackler;
			info.tacklee = tacklee;

			info.breakChance = BreakChance(tackler, tacklee, tackleeData, difficulty);
			info.tacklerDominatedStruggle = Vector3.Dot(tackler.Forward, tacklee.Forward) < tunables.struggleTacklerDominantDotProduct;
			if (tackleeData.specialCase != TackleAnimationData.SpecialCase.None)
			{
				// A carrier's own move beats the tackle or is caught: no struggle.
				info.escaped = tackleeData.specialCase == TackleAnimationData.SpecialCase.Miss || Random.value < info.breakChance;
			}
			else if (tackleeData.canStruggle && tacklerData.canStruggle &&
			         Random.value < info.breakChance * tunables.struggleChanceMultiplier * (info.tacklerDominatedStruggle ? tunables.struggleChanceTacklerDominantMultiplier : 1f))
			{
				info.struggle = true;
				info.struggleTimeRemaining = Random.Range(tunables.minStruggleTime, tunables.maxStruggleTime);
			}
			else
			{
				info.escaped = Random.value < info.breakChance;
			}

			float clipSpeed = tackleeData.velocity.magnitude;
			info.speed = clipSpeed > 0f ? Mathf.Clamp(carrierSpeed / clipSpeed, 1f, tunables.maxSpeedIncrease) : 1f;

			float clipsStartApart = (tackleeData.rootPositionCurve.Evaluate(tackleeData.endRetargetTime) - tackleeData.rootPositionCurve.Evaluate(0f)).MagXZ()
				+ (tacklerData.rootPositionCurve.Evaluate(tacklerData.endRetargetTime) - tacklerData.rootPositionCurve.Evaluate(0f)).MagXZ();
			float closing = Mathf.Max(carrierSpeed + tackler.MovementLogic.TotalSpeed, 1f);
			info.skipTime = Mathf.Clamp((clipsStartApart - tackler.Position.DistXZ(tacklee.Position)) / closing, 0f, tunables.maxTimeSkip);
			return info;
		}

		/// <summary>
		/// How far a carrier's clip carries him forward by the contact.
		/// </summary>
		private static float Gain(TackleAnimationData data)
		{
			return data.rootPositionCurve.Evaluate(data.endRetargetTime).z - data.rootPositionCurve.Evaluate(0f).z;
		}

		/// <summary>
		/// Near his own try line (for a human side from HumanPushbackNearEndZoneLine, for the CPU
		/// from CPUPushbackNearEndZoneLine) a tackler may hold the carrier up, the more likely the
		/// better he tackles; more so against a scrum half's run from the set piece, which he may
		/// also stop elsewhere while the ball is fresh.
		/// </summary>
		private static bool ShouldPushBack(Player tackler, Player tacklee, TackleTunables.DifficultyTackleTunables tunables, out float maxGain)
		{
			float line = tackler.Team.IsHumanControlled ? tunables.HumanPushbackNearEndZoneLine : tunables.CPUPushbackNearEndZoneLine;
			bool nearLine = tacklee.Position.z * tacklee.TargetGoalDirection >= line;
			bool scrumHalfRun = tacklee.Team.FormationScrumHalfAction == Team.ScrumHalfAction.Run && tacklee.Ball.TimeHeld < tunables.PushbackOnScrumHalfAllowedTimeThreshold;
			float tackling = tackler.Attributes.GetTackling();
			float chance = 0f;
			maxGain = tunables.PushbackMaxDistance;
			if (nearLine)
			{
				chance = Util.ScaleToRange(tackling, tunables.PushbackNearGoalLineMinTackleRating, tunables.PushbackNearGoalLineMaxTackleRating,
					tunables.PushbackNearGoalLineMinChance, tunables.PushbackNearGoalLineMaxChance, true);
				if (scrumHalfRun)
				{
					chance *= tunables.PushbackNearGoalLineScrumHalfRunBonusMultiplier;
				}
			}
			else if (scrumHalfRun)
			{
				chance = Util.ScaleToRange(tackling, tunables.PushbackOnScrumHalfRunMinTackleRating, tunables.PushbackOnScrumHalfRunMaxTackleRating,
					tunables.PushbackOnScrumHalfRunMinChance, tunables.PushbackOnScrumHalfRunMaxChance, true);
				maxGain = tunables.PushbackOnScrumHalfRunMaxDistance;
			}
			return chance > 0f && Random.value < chance;
		}

		/// <summary>
		/// The carrier's chance of breaking the tackle: from the base chance for the tackler's
		/// overall rating (baseBreakChanceMinTacklerOVR at 0 to baseBreakChanceMaxTacklerOVR at
		/// 100), scaled by the carrier's health (baseBreakChanceHealthMultiplier at full health),
		/// plus the bonus of his special move or advanced juke, less consecutiveBreakPenalty for
		/// each tackle he has just broken.
		/// </summary>
		public static float BreakChance(Player tackler, Player tacklee, TackleAnimationData tackleeData, TackleTunables.DifficultyTackleTunables tunables)
		{
			float chance = Util.ScaleToRange(tackler.Attributes.GetCurrentOVR(), 0f, 100f, tunables.baseBreakChanceMinTacklerOVR, tunables.baseBreakChanceMaxTacklerOVR, true);
			chance *= tunables.baseBreakChanceHealthMultiplier * tacklee.Attributes.Health / 100f;
			switch (tackleeData.specialCase)
			{
			case TackleAnimationData.SpecialCase.Charge:
				chance += tunables.shoulderChargeBonusBreakChance;
				break;
			case TackleAnimationData.SpecialCase.SideStep:
				chance += tunables.sideStepBonusBreakChance;
				break;
			case TackleAnimationData.SpecialCase.Spin:
				chance += tunables.spinMoveBonusBreakChance;
				break;
			case TackleAnimationData.SpecialCase.Bar:
				chance += tunables.armBarBonusBreakChance;
				break;
			}
			if (tacklee.SpecialMoveLogic.IsInSuccessfulAdvancedJukeState())
			{
				chance += tacklee.SpecialMoveLogic.GetAdvancedJukeBonusToTackleBreak();
			}
			chance -= tunables.consecutiveBreakPenalty * tacklee.TackleLogic.NumConsecutiveBreaks;
			return Mathf.Clamp01(chance);
		}

		/// <summary>
		/// Chooses the clips the tackle goes on with at that stage: the carrier's among those his
		/// current clip (the struggle clip after a struggle) may continue into, and the tackler's
		/// among his own current clip's continuations that pair with it. A struggle clip follows
		/// who dominates. Without a listed continuation any clip of the stage serves, and without
		/// any the current clips carry on.
		/// </summary>
		public void FindTackleContinuation(TackleAnimationData.ClipType clipType, TacklePlaybackInfo info)
		{
			bool afterStruggle = clipType != TackleAnimationData.ClipType.Struggle && info.tackleeStruggleAnimData != null;
			TackleAnimationData tackleeFrom = afterStruggle ? info.tackleeStruggleAnimData : info.tackleeAnimData;
			TackleAnimationData tacklerFrom = afterStruggle ? info.tacklerStruggleAnimData : info.tacklerAnimData;

			Func<TackleAnimationData, bool> fitsStruggle = anim => clipType != TackleAnimationData.ClipType.Struggle || anim.tacklerDominant == info.tacklerDominatedStruggle;
			TackleAnimationData tacklee = FindContinuation(TackleAnimationData.RoleType.Offense, clipType, tackleeFrom, null, fitsStruggle);
			TackleAnimationData tackler = FindContinuation(TackleAnimationData.RoleType.Defense, clipType, tacklerFrom, tacklee, fitsStruggle);

			if (clipType == TackleAnimationData.ClipType.Struggle)
			{
				info.tackleeStruggleAnimData = tacklee ?? tackleeFrom;
				info.tacklerStruggleAnimData = tackler ?? tacklerFrom;
			}
			else
			{
				info.tackleeFallAnimData = tacklee ?? tackleeFrom;
				info.tacklerFallAnimData = tackler ?? tacklerFrom;
			}
			info.phase = clipType;
		}

		private TackleAnimationData FindContinuation(TackleAnimationData.RoleType role, TackleAnimationData.ClipType clipType, TackleAnimationData from,
		                                             TackleAnimationData pairedWith, Func<TackleAnimationData, bool> fits)
		{
			List<TackleAnimationData> listed = from != null ? from.GetTransitions(clipType) : new List<TackleAnimationData>();
			TackleAnimationData found = FindAnimation(role, clipType, pairedWith, anim => listed.Contains(anim) && fits(anim), anim => Random.value);
			if (found == null)
			{
				found = FindAnimation(role, clipType, pairedWith, fits, anim => Random.value);
			}
			if (found == null && pairedWith != null)
			{
				found = FindAnimation(role, clipType, null, fits, anim => Random.value);
			}
			return found;
		}
	}
}
