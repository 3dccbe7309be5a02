// A plain stand-in for the Unity engine, not the real one: position, rotation and scale in a parent-child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
			hasChanged = true;
		}

		/// <summary>Raised whenever this transform or one above it moves, turns or scales; the caller clears it.</summary>
		public bool hasChanged { get; set; }

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; MarkChanged(); } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; MarkChanged(); } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; MarkChanged(); } }

		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		/// <summary>
		/// Read-only in this stub, unlike Unity, where setting right turns the transform so that
		/// its right axis points that way.
		/// </summary>
		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>Setting the parent keeps the world position, rotation and (as near as it can) scale.</summary>
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				if (value == parentValue) return;
				for (Transform t = value; t != null; t = t.parentValue)
				{
					if (t == this) return;
				}
				bool wasActive = gameObject.activeInHierarchy;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = LossyScale();
				DetachFromParent();
				parentValue = value;
				if (value != null) value.children.Add(this);
				Vector3 parentScale = value == null ? Vector3.one : value.LossyScale();
				localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				position = worldPosition;
				rotation = worldRotation;
				gameObject.ActiveChanged(wasActive);
			}
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
		/// Unity, which throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A child by name, or a descendant by path "A/B"; inactive ones count.</summary>
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPositionValue + localRotationValue * Scale(point, localScaleValue);
			return parentValue == null ? p : parentValue.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentValue == null ? point : parentValue.InverseTransformPoint(point);
			Vector3 local = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
			return new Vector3(Divide(local.x, localScaleValue.x), Divide(local.y, localScaleValue.y), Divide(local.z, localScaleValue.z));
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotationValue * Quaternion.Euler(eulerAngles); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public void SetLocalPositionRotation(Vector3 localPosition, Quaternion localRotation)
		{
			this.localPosition = localPosition;
			this.localRotation = localRotation;
		}

		internal Transform root { get { return parentValue == null ? this : parentValue.root; } }

		internal void DetachFromParent()
		{
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = null;
		}

		/// <summary>For Instantiate: the same local values under the clone's parent.</summary>
		internal void CopyLocal(Transform source, Transform newParent)
		{
			parentValue = newParent;
			if (newParent != null) newParent.children.Add(this);
			localPositionValue = source.localPositionValue;
			localRotationValue = source.localRotationValue;
			localScaleValue = source.localScaleValue;
		}

		Vector3 LossyScale()
		{
			return parentValue == null ? localScaleValue : Scale(parentValue.LossyScale(), localScaleValue);
		}

		void MarkChanged()
		{
			hasChanged = true;
			foreach (Transform child in children) child.MarkChanged();
		}

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
