// A plain stand-in for the Unity engine, not the real one: the plane of points p with Dot(normal, p) + distance = 0.
namespace UnityEngine
{
	public struct Plane
	{
		Vector3 normal;
		float distance;

		/// <summary>The plane through point at right angles to inNormal.</summary>
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		/// <summary>Signed distance: positive on the side the normal points to.</summary>
		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(normal, point) + distance;
		}

		/// <summary>Where along ray it meets the plane; false when it runs parallel or the plane lies behind its origin.</summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, normal);
			float toPlane = -GetDistanceToPoint(ray.origin);
			if (Mathf.Approximately(along, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}
}
