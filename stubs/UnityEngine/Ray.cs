// A plain stand-in for the Unity engine, not the real one: a half-line from origin along a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 start;
		Vector3 towards;

		public Ray(Vector3 origin, Vector3 direction)
		{
			start = origin;
			towards = direction.normalized;
		}

		public Vector3 origin { get { return start; } }
		public Vector3 direction { get { return towards; } }

		public Vector3 GetPoint(float distance) { return start + towards * distance; }
	}
}
