/*
 * Builds an in-memory tackle animation database for tests. Database creates every clip through
 * Clip, which also registers it in the database. It then pairs carrier and tackler clips through
 * pairsWith and links the pre-contact clips to their continuations with AddTransition. It calls
 * Initialize only once every clip exists and is linked.
 */
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace Tests.Match
{
	// Tackle clips as the tackle editor records them, in a database a team holds: a front and a
	// side tackle with their struggle, take-down and escape continuations, a dive tackle, and the
	// carrier's special moves. Each clip runs one second and meets the other half way.
	internal static class TackleClips
	{
		public static TackleAnimationDatabase Database()
		{
			TackleAnimationDatabase database = ScriptableObject.CreateInstance<TackleAnimationDatabase>();

			// Carrier clips face contact from behind and tackler clips face forward. The speed
			// argument sets both the velocity and the root's travel, so the front clip moves its
			// root 5 units along z.
			TackleAnimationData front = Clip(database, "TackledFront", TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.PreContact, Vector3.back, 5f);
			TackleAnimationData side = Clip(database, "TackledSide", TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.PreContact, Vector3.left, 7f);
			TackleAnimationData tackleFront = Clip(database, "TackleFront", TackleAnimationData.RoleType.Defense, TackleAnimationData.ClipType.PreContact, Vector3.forward, 5f);
			TackleAnimationData tackleSide = Clip(database, "TackleSide", TackleAnimationData.RoleType.Defense, TackleAnimationData.ClipType.PreContact, Vector3.forward, 7f);
			front.pairsWith.Add(tackleFront);
			side.pairsWith.Add(tackleSide);
			// Only the front carrier and tackler clips get canStruggle set here; the side pair
			// keeps whatever default the type has.
			front.canStruggle = tackleFront.canStruggle = true;

			// Each stage makes one carrier and one tackler clip, named by the stage, for example
			// "TackleeStruggle". Both carrier pre-contact clips transition to the same carrier
			// clip, and both tackler clips to the same tackler clip.
			foreach (TackleAnimationData.ClipType stage in new[] { TackleAnimationData.ClipType.Struggle, TackleAnimationData.ClipType.TakeDown, TackleAnimationData.ClipType.Escape })
			{
				TackleAnimationData carrier = Clip(database, "Tacklee" + stage, TackleAnimationData.RoleType.Offense, stage, Vector3.back, 2f);
				TackleAnimationData tackler = Clip(database, "Tackler" + stage, TackleAnimationData.RoleType.Defense, stage, Vector3.forward, 2f);
				carrier.pairsWith.Add(tackler);
				foreach (TackleAnimationData from in new[] { front, side })
				{
					from.AddTransition(stage, carrier);
				}
				tackleFront.AddTransition(stage, tackler);
				tackleSide.AddTransition(stage, tackler);
			}

			TackleAnimationData dive = Clip(database, "DiveTackle", TackleAnimationData.RoleType.Defense, TackleAnimationData.ClipType.Dive, Vector3.forward, 6f);
			// The dive gets a second keyframe at 0.2, besides the EndRetarget one that Clip sets.
			dive.SetKeyframe(TackleAnimationData.KeyFrameType.DiveLeftGround, 0.2f);
			TackleAnimationData divedOn = Clip(database, "DivedOn", TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.Dive, Vector3.back, 3f);
			dive.pairsWith.Add(divedOn);

			// The four special moves are carrier pre-contact clips that all pair with tackleFront,
			// so that tackle answers five carrier clips in all.
			foreach (TackleAnimationData.SpecialCase move in new[] { TackleAnimationData.SpecialCase.Spin, TackleAnimationData.SpecialCase.Bar, TackleAnimationData.SpecialCase.SideStep, TackleAnimationData.SpecialCase.Charge })
			{
				TackleAnimationData special = Clip(database, move.ToString(), TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.PreContact, Vector3.back, 5f);
				special.specialCase = move;
				special.pairsWith.Add(tackleFront);
			}
			// Called last, after all clips and links are in place.
			database.Initialize();
			return database;
		}

		/// <summary>
		/// The root runs linearly from the origin to (0, 0, speed) over the clip's 0 to 1 span,
		/// matching the velocity. The body stays one unit up and every orientation stays at
		/// identity.
		/// </summary>
		static TackleAnimationData Clip(TackleAnimationDatabase database, string name, TackleAnimationData.RoleType role, TackleAnimationData.ClipType clipType, Vector3 contact, float speed)
		{
			TackleAnimationData data = ScriptableObject.CreateInstance<TackleAnimationData>();
			data.clip = new AnimationClip { name = name };
			data.role = role;
			data.clipType = clipType;
			data.directionOfContact = contact;
			data.velocity = new Vector3(0f, 0f, speed);
			data.SetKeyframe(TackleAnimationData.KeyFrameType.EndRetarget, 0.5f);
			data.rootPositionCurve.AddKey(0f, Vector3.zero);
			data.rootPositionCurve.AddKey(1f, new Vector3(0f, 0f, speed));
			data.rootOrientationCurve.AddKey(0f, Quaternion.identity);
			data.rootOrientationCurve.AddKey(1f, Quaternion.identity);
			data.bodyPositionCurve.AddKey(0f, Vector3.up);
			data.bodyPositionCurve.AddKey(1f, Vector3.up);
			data.bodyOrientationCurve.AddKey(0f, Quaternion.identity);
			data.bodyOrientationCurve.AddKey(1f, Quaternion.identity);
			database.animations.Add(data);
			return data;
		}
	}
}
