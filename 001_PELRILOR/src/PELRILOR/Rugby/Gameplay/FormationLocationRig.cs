using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One per team: the spots its players bind to in a ruck or maul. The rig stands where the two
	/// sides meet, facing the team's attacking direction, and its slots lie behind that line. A
	/// maul pushes the rig along, so the bound players follow the slots.
	/// </summary>
	public class FormationLocationRig : MonoBehaviour
	{
		private const int SlotCount = 8;

		/// <summary>
		/// Slot 0 is the ruck's centre; the ruck binds its players to slots 1 to 3 at the offsets
		/// RuckTeam gives its three ruck players.
		/// </summary>
		private static readonly Vector3[] RuckSlots = new Vector3[]
		{
			new Vector3(0.0f, 0.0f, 0.0f),
			new Vector3(-0.25f, 0.0f, -0.25f),
			new Vector3(0.25f, 0.0f, -0.25f),
			new Vector3(0.0f, 0.0f, -0.5f),
			new Vector3(-0.5f, 0.0f, -1.0f),
			new Vector3(0.5f, 0.0f, -1.0f),
			new Vector3(-0.25f, 0.0f, -1.5f),
			new Vector3(0.25f, 0.0f, -1.5f)
		};

		/// <summary>
		/// Maul slots as MaulPlayer numbers them: the core mauler in front, the left, right and
		/// centre binds behind, then the back line.
		/// </summary>
		private static readonly Vector3[] MaulSlots = new Vector3[]
		{
			new Vector3(0.0f, 0.0f, -0.4f),
			new Vector3(-0.45f, 0.0f, -0.55f),
			new Vector3(0.45f, 0.0f, -0.55f),
			new Vector3(0.0f, 0.0f, -1.0f),
			new Vector3(-0.5f, 0.0f, -1.5f),
			new Vector3(0.5f, 0.0f, -1.5f),
			new Vector3(-0.25f, 0.0f, -2.0f),
			new Vector3(0.25f, 0.0f, -2.0f)
		};

		private Transform[] slots;

		public FormationType FormationType { get; private set; }

		private void Awake()
		{
			slots = new Transform[SlotCount];
			for (int i = 0; i < SlotCount; ++i)
			{
				Transform slot = transform.FindChild("Slot" + i);
				if (slot == null)
				{
					slot = new GameObject("Slot" + i).transform;
					slot.parent = transform;
				}
				slots[i] = slot;
			}
			SetFormationType(FormationType.None);
		}

		/// <summary>
		/// Lays the slots out for a ruck or a maul; any other formation gathers them at the rig.
		/// </summary>
		public void SetFormationType(FormationType formationType)
		{
			FormationType = formationType;

			Vector3[] layout = null;
			if (formationType == FormationType.Ruck)
			{
				layout = RuckSlots;
			}
			else if (formationType == FormationType.Maul)
			{
				layout = MaulSlots;
			}

			for (int i = 0; i < SlotCount; ++i)
			{
				slots[i].localPosition = layout != null ? layout[i] : Vector3.zero;
				slots[i].localRotation = Quaternion.identity;
			}
		}

		public void SetFormationPosition(Vector3 position, Team team)
		{
			transform.position = position;
			transform.rotation = Quaternion.LookRotation(new Vector3(0.0f, 0.0f, team.TargetDirection));
		}

		public Transform GetPlayerFormationTransform(int index)
		{
			return slots[index];
		}

		/// <summary>
		/// Moves the rig in world space, keeping its facing.
		/// </summary>
		public void Translate(Vector3 translation)
		{
			transform.position += translation;
		}
	}
}
