// A plain stand-in for the Unity engine, not the real one: rigidbodies fall and move under their velocities and forces in the fixed step and meet a flat ground at y = 0; there is no other collision.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class CharacterController : Collider
	{
	}

	public struct ContactPoint
	{
		/// <summary>The collider that was touched.</summary>
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; }
	}

	public static class Physics
	{
		// Of the ground at y = 0: the share of the downward speed that a landing body keeps going up,
		// the slowest bounce that does not come to rest, and the sliding friction coefficient.
		const float Bounciness = 0.5f;
		const float RestSpeed = 0.5f;
		const float Friction = 0.6f;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>Moves every rigidbody on an active object on by one fixed step of dt seconds.</summary>
		internal static void Simulate(float dt)
		{
			Collider ground = null;
			bool groundLooked = false;
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				if (body.isKinematic)
					continue;
				body.Integrate(dt);
				Collider collider = body.GetComponent<Collider>();
				bool touching = false;
				if (collider != null && collider.enabled && body.transform.position.y <= 0f)
				{
					touching = true;
					TouchGround(body, dt);
					if (!body.onGround)
					{
						if (!groundLooked)
						{
							GameObject groundObject = GameObject.FindGameObjectWithTag("Ground");
							ground = groundObject != null ? groundObject.GetComponent<Collider>() : null;
							groundLooked = true;
						}
						if (ground != null)
						{
							var contact = new ContactPoint { otherCollider = ground };
							EngineHost.SendToBehaviours(body.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { contact } });
						}
					}
				}
				body.onGround = touching;
			}
		}

		// Holds the body on the ground, bounces it back up from a fall and slows its sliding.
		static void TouchGround(Rigidbody body, float dt)
		{
			Vector3 position = body.transform.position;
			position.y = 0f;
			body.transform.position = position;
			Vector3 velocity = body.velocity;
			if (velocity.y < 0f)
				velocity.y = -velocity.y * Bounciness < RestSpeed ? 0f : -velocity.y * Bounciness;
			Vector3 sliding = new Vector3(velocity.x, 0f, velocity.z);
			float slowing = Friction * -gravity.y * dt;
			sliding = sliding.magnitude <= slowing ? Vector3.zero : sliding - sliding.normalized * slowing;
			body.velocity = new Vector3(sliding.x, velocity.y, sliding.z);
		}
	}

	public class Rigidbody : Component
	{
		Vector3 force;
		Vector3 torque;
		internal bool onGround;

		static Rigidbody()
		{
			EngineHost.FixedStepHook += Physics.Simulate;
		}

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7f;
		public bool isKinematic { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>Force acts over the next fixed step; Impulse and VelocityChange change the velocity at once.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force)
				this.force += force;
			else
				velocity += mode == ForceMode.Impulse ? force / mass : force;
		}

		/// <summary>As AddForce, for turning; the body turns as a sphere whose moment of inertia is its mass.</summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force)
				this.torque += torque;
			else
				angularVelocity += mode == ForceMode.Impulse ? torque / mass : torque;
		}

		/// <summary>AddTorque with the torque given in the body's own axes.</summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			AddTorque(transform.rotation * torque, mode);
		}

		internal void Integrate(float dt)
		{
			velocity += (Physics.gravity + force / mass) * dt;
			Vector3 spin = (angularVelocity + torque / mass * dt) * Math.Max(0f, 1f - angularDrag * dt);
			angularVelocity = spin.magnitude > maxAngularVelocity ? spin.normalized * maxAngularVelocity : spin;
			force = torque = Vector3.zero;
			transform.position += velocity * dt;
			float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (turn > 0f)
				transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
		}
	}
}
