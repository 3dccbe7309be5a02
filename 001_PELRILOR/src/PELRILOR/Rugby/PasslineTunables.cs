/*
 * Holds passline movement settings as Inspector fields and, through the Init coroutine, fills a
 * table of TacticPasslineTunables components indexed by the integer value of OffensiveTactic. Init
 * first looks for each of eight tactic objects under TunablesManager/Tactics. It starts an
 * asynchronous Resources load only for those not found and waits frame by frame until every
 * started load is done. It then instantiates the loaded prefabs under the Tactics object and
 * stores their components. GetTacticTunables only reads that table, so Init must have run to
 * completion first; until then the array field is null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using static PELRILOR.Rugby.Gameplay.Team;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Passline tunables.
	/// </summary>
	public class PasslineTunables : MonoBehaviour
	{
		/// <summary>
		/// Being const, these counts are fixed at compile time, shared by every instance and never
		/// shown or saved in the Inspector.
		/// </summary>
		[HideInInspector] public const int NumberOfPredefinedSlots = 5;
		[HideInInspector] public const int NumberOfHeadSupport = 2;
		[HideInInspector] public const int NumberOfFirstSlotOpenSupport = 2;
		[HideInInspector] public const int NumberOfFirstSlotBlindSupport = 2;
		[HideInInspector] public const int NumberOfGenericSupport = 1;
		
		public Vector2 PassShortOpenOffset = new Vector2(5, -0.8f);
		public float DeferredJoinDistance = 3;
		public float HigherPriorityOtherPlayerDistanceThreshold = 4.0f;
		
		/// <summary>
		/// The four close-enough radii give a min and a max for each end of the 40 to 100 agility
		/// range: 1.0 to 2.0 at the low end and 0.4 to 0.8 at the high end by default.
		/// </summary>
		public int MinAgilityRatingForCloseEnough = 40;
		public int MaxAgilityRatingForCloseEnough = 100;
		public float MinCloseEnoughRadiusMinAgility = 1.0f;
		public float MaxCloseEnoughRadiusMinAgility = 2.0f;
		public float MinCloseEnoughRadiusMaxAgility = 0.4f;
		public float MaxCloseEnoughRadiusMaxAgility = 0.8f;
		
		public float TargetDelayDistanceThreshold = 0.2f;
		public float FirstOptionTargetDelayTime = 0.07f;
		/// <summary>
		/// Has no initializer, so it is 0 unless a value is saved on the component.
		/// </summary>
		public float FirstOptionTargetDelayInterpolationTime;
		
		public float FirstOptionAccelerationMultiplier = 1;
		public float FirstPasslineOptionFormationAccelerationMultiplier = 1;
		public float SupportLineFormationAccelerationMultiplier = 2.5f;
		public float FirstOptionSpeedMultiplier = 1;
		public float TargetDelayMinTime = 0.1f;
		public float TargetDelayMaxTime = 0.4f;
		public float TargetDelayMinMultiplier = 1.1f;
		public float TargetDelayMaxMultiplier = 1.3f;
		public float TargetDelayMinCap = 1;
		public float TargetDelayMaxCap = 1.5f;
		public float TargetDelayInterpolationMinTime = 0.1f;
		public float TargetDelayInterpolationMaxTime = 0.4f;
		public float TargetDelayBeforeNextDelay = 1.5f;
		public float SupportLineRunOntoBallDelay = 0.4f;

		public float FallenBehindDistance = 5;
		public float FallenBehindAverageMultiplier = 1.7f;
		public float SupportPlayerTakeFirstSlotDistThreshold = 5;
		public float SupportPlayerTakeEmptySlotDistThreshold = 8;
		public float AbandonBlindSideThreshold = 4;

		/// <summary>
		/// Does not search the scene; it returns whatever Passline reference the TunablesManager
		/// instance holds.
		/// </summary>
		public static PasslineTunables GetInstance()
		{
			return TunablesManager.GetInstance ().Passline;
		}

		/// <summary>
		/// One slot per OffensiveTactic name, filled only by Init. A slot stays null for any tactic
		/// Init does not assign, or whose object lacks the component, since GetComponent then
		/// returns null.
		/// </summary>
		private TacticPasslineTunables[] offenseTacticsTunables;


		/// <summary>
		/// Casts the tactic straight to an index, so every OffensiveTactic value must be below the
		/// count of enum names used to size the array in Init.
		/// </summary>
		public TacticPasslineTunables GetTacticTunables (OffensiveTactic tactic)
		{
			return offenseTacticsTunables[(int)tactic];
		}

		/// <summary>
		/// This is an iterator, so calling it without StartCoroutine or another driver of MoveNext
		/// runs none of its body.
		/// </summary>
		public System.Collections.IEnumerator Init ()
		{
			// Sized from the count of enum names, so a tactic added to the enum gets a slot
			// automatically, but that slot stays null until a block below fills it.
			offenseTacticsTunables = new TacticPasslineTunables[Enum.GetNames (typeof(OffensiveTactic)).Length];

			// Checking For Objects
			GameObject tacticsObject = GameObject.Find ("TunablesManager/Tactics");

			// The Tactics holder is created on demand and parented under the active object named
			// TunablesManager, which must exist for this step to work.
			if (tacticsObject == null)
			{
				tacticsObject = new GameObject("Tactics");
				tacticsObject.transform.parent = GameObject.Find("TunablesManager").transform;
			}

			// A request stays null for a tactic whose object is already in the scene, and the wait
			// loop skips null requests.
			ResourceRequest expansiveRequest = null;
			ResourceRequest crashBallRequest = null;
			ResourceRequest pickAndGoRequest = null;
			ResourceRequest setPlayOneRequest = null;
			ResourceRequest setPlayTwoRequest = null;
			ResourceRequest setPlayThreeRequest = null;
			ResourceRequest setPlayFourRequest = null;
			ResourceRequest kickRequest = null;

			// Find with a path only matches active objects. Instances made below are renamed and
			// parented to these exact paths, so a second Init run reuses them instead of loading
			// again.
			GameObject expansiveTunables = GameObject.Find("TunablesManager/Tactics/ExpansivePasslineTunables");
			GameObject crashBallTunables = GameObject.Find("TunablesManager/Tactics/CrashBallPasslineTunables");
			GameObject pickAndGoTunables = GameObject.Find("TunablesManager/Tactics/PickAndGoPasslineTunables");
			GameObject setPlayOneTunables = GameObject.Find("TunablesManager/Tactics/SetPlayOnePasslineTunables");
			GameObject setPlayTwoTunables = GameObject.Find("TunablesManager/Tactics/SetPlayTwoPasslineTunables");
			GameObject setPlayThreeTunables = GameObject.Find("TunablesManager/Tactics/SetPlayThreePasslineTunables");
			GameObject setPlayFourTunables = GameObject.Find("TunablesManager/Tactics/SetPlayFourPasslineTunables");
			GameObject kickTunables = GameObject.Find("TunablesManager/Tactics/KickPasslineTunables");

			// All loads are started before any waiting so they can progress together.
			if (expansiveTunables == null)
			{
				expansiveRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/ExpansivePasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (crashBallTunables == null)
			{
				crashBallRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/CrashBallPasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (pickAndGoTunables == null)
			{
				pickAndGoRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/PickAndGoPasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (setPlayOneTunables == null)
			{
				setPlayOneRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/SetPlayOnePasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (setPlayTwoTunables == null)
			{
				setPlayTwoRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/SetPlayTwoPasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (setPlayThreeTunables == null)
			{
				setPlayThreeRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/SetPlayThreePasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (setPlayFourTunables == null)
			{
				setPlayFourRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/SetPlayFourPasslineTunables", typeof (UnityEngine.Object));
			}
			
			if (kickTunables == null)
			{
				kickRequest = Resources.LoadAsync ("Gameplay/Tunables/Tactics/KickPasslineTunables", typeof (UnityEngine.Object));
			}

			// Yields one frame at a time until every started request reports isDone. The inner
			// parentheses group the set-play checks without changing the result, since && binds
			// tighter than ||.
			while 
			(
				(expansiveRequest != null && !expansiveRequest.isDone) ||
				(crashBallRequest != null && !crashBallRequest.isDone) ||
				(pickAndGoRequest != null && !pickAndGoRequest.isDone) ||
				(kickRequest != null && !kickRequest.isDone) ||

				(setPlayOneRequest != null && !setPlayOneRequest.isDone || 
				setPlayTwoRequest != null && !setPlayTwoRequest.isDone ||
				setPlayThreeRequest != null && !setPlayThreeRequest.isDone ||
				setPlayFourRequest != null && !setPlayFourRequest.isDone)
			)
			{
				yield return null;
			}


			if (expansiveTunables == null)
			{
				// Relies on the resource existing at that path as a GameObject prefab. Renaming
				// drops the "(Clone)" suffix that Instantiate adds, which keeps the path lookups
				// above matching on later runs.
				expansiveTunables = Instantiate (expansiveRequest.asset) as GameObject;
				expansiveTunables.name = "ExpansivePasslineTunables";
				expansiveTunables.transform.parent = tacticsObject.transform;
			}

			// Stored by the enum's integer value; each tactic below repeats the same
			// find-or-instantiate-then-store pattern.
			offenseTacticsTunables[(int)OffensiveTactic.Expansive] = expansiveTunables.GetComponent<TacticPasslineTunables>();

			if (crashBallTunables == null)
			{
				crashBallTunables = Instantiate (crashBallRequest.asset) as GameObject;
				crashBallTunables.name = "CrashBallPasslineTunables";
				crashBallTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.CrashBall] = crashBallTunables.GetComponent<TacticPasslineTunables>();


			if (pickAndGoTunables == null)
			{
				pickAndGoTunables = Instantiate (pickAndGoRequest.asset) as GameObject;
				pickAndGoTunables.name = "PickAndGoPasslineTunables";
				pickAndGoTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.PickAndGo] = pickAndGoTunables.GetComponent<TacticPasslineTunables>();


			if (setPlayOneTunables == null)
			{
				setPlayOneTunables = Instantiate (setPlayOneRequest.asset) as GameObject;
				setPlayOneTunables.name = "SetPlayOnePasslineTunables";
				setPlayOneTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.SetPlayOne] = setPlayOneTunables.GetComponent<TacticPasslineTunables>();

			if (setPlayTwoTunables == null)
			{
				setPlayTwoTunables = Instantiate (setPlayTwoRequest.asset) as GameObject;
				setPlayTwoTunables.name = "SetPlayTwoPasslineTunables";
				setPlayTwoTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.SetPlayTwo] = setPlayTwoTunables.GetComponent<TacticPasslineTunables>();
			
			if (setPlayThreeTunables == null)
			{
				setPlayThreeTunables = Instantiate (setPlayThreeRequest.asset) as GameObject;
				setPlayThreeTunables.name = "SetPlayThreePasslineTunables";
				setPlayThreeTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.SetPlayThree] = setPlayThreeTunables.GetComponent<TacticPasslineTunables>();
			
			if (setPlayFourTunables == null)
			{
				setPlayFourTunables = Instantiate (setPlayFourRequest.asset) as GameObject;
				setPlayFourTunables.name = "SetPlayFourPasslineTunables";
				setPlayFourTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.SetPlayFour] = setPlayFourTunables.GetComponent<TacticPasslineTunables>();

			if (kickTunables == null)
			{
				kickTunables = Instantiate (kickRequest.asset) as GameObject;
				kickTunables.name = "KickPasslineTunables";
				kickTunables.transform.parent = tacticsObject.transform;
			}

			offenseTacticsTunables[(int)OffensiveTactic.Kick] = kickTunables.GetComponent<TacticPasslineTunables>();


			expansiveRequest = null;
			crashBallRequest = null;
			pickAndGoRequest = null;
			setPlayOneRequest = null;
			setPlayTwoRequest = null;
			setPlayThreeRequest = null;
			setPlayFourRequest = null;
			kickRequest = null;
		}
	}
}
