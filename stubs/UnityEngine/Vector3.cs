// A plain stand-in for the Unity engine, not the real one: a 3D vector with approximate equality.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize() { this = normalized; }

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float SqrMagnitude(Vector3 v) { return v.sqrMagnitude; }

		/// <summary>The unsigned angle between the two, in degrees; 0 when either is zero.</summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < 1e-15f)
				return 0f;
			float cos = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
			return (float)Math.Acos(cos) * Mathf.Rad2Deg;
		}

		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

		/// <summary>Turns a towards b as directions and blends their lengths linearly.</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float lengthA = a.magnitude, lengthB = b.magnitude;
			if (lengthA < 1e-5f || lengthB < 1e-5f)
				return Lerp(a, b, t);
			float length = lengthA + (lengthB - lengthA) * t;
			float angle = Angle(a, b) * Mathf.Deg2Rad;
			if (angle < 1e-5f)
				return Lerp(a, b, t).normalized * length;
			return TurnTowards(a / lengthA, b / lengthB, angle * t) * length;
		}

		/// <summary>Turns current towards target by at most maxRadiansDelta and moves its length by at most maxMagnitudeDelta.</summary>
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float lengthCurrent = current.magnitude, lengthTarget = target.magnitude;
			if (lengthCurrent < 1e-5f || lengthTarget < 1e-5f)
				return MoveTowards(current, target, maxMagnitudeDelta);
			float length = Mathf.MoveTowards(lengthCurrent, lengthTarget, maxMagnitudeDelta);
			float angle = Angle(current, target) * Mathf.Deg2Rad;
			if (angle <= maxRadiansDelta)
				return target / lengthTarget * length;
			return TurnTowards(current / lengthCurrent, target / lengthTarget, maxRadiansDelta) * length;
		}

		// Turns unit vector from by angle (radians) towards unit vector to, in their common plane.
		static Vector3 TurnTowards(Vector3 from, Vector3 to, float angle)
		{
			Vector3 axis = Cross(from, to);
			if (axis.sqrMagnitude < 1e-10f)
			{
				axis = Cross(from, Vector3.up);
				if (axis.sqrMagnitude < 1e-10f)
					axis = Cross(from, Vector3.right);
			}
			return Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * from;
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 delta = target - current;
			float distance = delta.magnitude;
			// A distance under 1e-5 snaps to target in this stub, unlike Unity, which returns
			// target only at exactly zero distance or when the step reaches it.
			if (distance <= maxDistanceDelta || distance < 1e-5f)
				return target;
			return current + delta / distance * maxDistanceDelta;
		}

		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqr = onNormal.sqrMagnitude;
			// A normal shorter than 1e-5 gives zero in this stub, unlike Unity, which gives zero
			// only below Mathf.Epsilon and still projects onto shorter normals.
			if (sqr < 1e-10f)
				return zero;
			return onNormal * (Dot(vector, onNormal) / sqr);
		}

		/// <summary>Normalizes normal and makes tangent a unit vector at right angles to it.</summary>
		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
		{
			normal = normal.magnitude > 1e-5f ? normal.normalized : Vector3.forward;
			Vector3 t = tangent - Project(tangent, normal);
			if (t.magnitude <= 1e-5f)
			{
				t = Cross(normal, Vector3.up);
				if (t.magnitude <= 1e-5f)
					t = Cross(normal, Vector3.right);
			}
			tangent = t.normalized;
		}

		/// <summary>A critically damped spring towards target over about smoothTime seconds of frame time.</summary>
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			float deltaTime = Time.deltaTime;
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			Vector3 change = current - target;
			Vector3 temp = (currentVelocity + change * omega) * deltaTime;
			currentVelocity = (currentVelocity - temp * omega) * decay;
			Vector3 output = target + (change + temp) * decay;
			if (Dot(target - current, output - target) > 0f)
			{
				output = target;
				currentVelocity = zero;
			}
			return output;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		/// <summary>True when the two are closer than 1e-5.</summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (!(other is Vector3))
				return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
