// Stand-in for Unity's physics, plainly: a Rigidbody keeps its values, forces change its
// velocities by ForceMode and the step moves it by its velocity (no gravity, no solver). Colliders
// are boxes and spheres tested by their world bounds: a new overlap sends OnTriggerEnter to both
// sides when either is a trigger, else OnCollisionEnter; raycasts test the same bounds.
// WheelCollider only holds its values: its rpm is 0 and it never touches the ground.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool isKinematic;

		static Vector3 Change(Vector3 force, ForceMode mode, float mass)
		{
			switch (mode)
			{
				// The change is applied at once using the frame's Time.deltaTime, while Unity
				// applies a Force over the next physics step's fixed timestep.
				case ForceMode.Force: return force * Time.deltaTime / mass;
				case ForceMode.Acceleration: return force * Time.deltaTime;
				case ForceMode.Impulse: return force / mass;
				default: return force;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode, mass); }
		/// <summary>
		/// In the Force and Impulse modes, torque here is divided by mass like a force, whereas
		/// Unity divides it by the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode, mass); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

		internal void Integrate(float dt)
		{
			if (isKinematic || dt <= 0f) return;
			velocity *= 1f / (1f + dt * drag);
			angularVelocity *= 1f / (1f + dt * angularDrag);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position += velocity * dt;
			float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var body = t.gameObject.rigidbody;
					if (body != null) return body;
				}
				return null;
			}
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
				// A rotated box yields the world-axis box around its eight corners, larger than
				// the box itself, while Unity tests the rotated box exactly.
				for (int i = 0; i < 8; i++)
				{
					var corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					var p = transform.TransformPoint(corner);
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	public struct WheelHit
	{
		public float sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, motorTorque, brakeTorque, steerAngle;
		public float rpm { get { return 0f; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			return false;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { var body = rigidbody; return body != null ? body.transform : collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Clear() { touching.Clear(); }

		static Collider[] ActiveColliders()
		{
			return Engine.AllSceneObjects().Where(go => go.activeInHierarchy)
				.SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled && !(c is WheelCollider)).ToArray();
		}

		internal static void Step(float dt)
		{
			foreach (var go in Engine.AllSceneObjects().ToArray())
				if (go.activeInHierarchy)
					foreach (var body in go.GetComponents<Rigidbody>()) body.Integrate(dt);

			var colliders = ActiveColliders();
			var bounds = colliders.Select(c => c.bounds).ToArray();
			var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			var entered = new List<(int, int)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j] && bodies[i] != null) continue;
					if (!bounds[i].Intersects(bounds[j])) continue;
					var key = (colliders[i], colliders[j]);
					now.Add(key);
					if (!touching.Contains(key)) entered.Add((i, j));
				}
			touching = now;
			// Only enter messages are sent here: no OnTriggerStay, OnTriggerExit, OnCollisionStay
			// or OnCollisionExit, all of which Unity sends.
			foreach (var (i, j) in entered)
			{
				Collider a = colliders[i], b = colliders[j];
				if (a.isTrigger || b.isTrigger)
				{
					Trigger(a, b);
					Trigger(b, a);
				}
				else
				{
					Collide(a, b, bounds[i], bounds[j]);
					Collide(b, a, bounds[j], bounds[i]);
				}
			}
		}

		static void Trigger(Collider self, Collider other)
		{
			if (!self || !other) return;
			Messages.Deliver(self.gameObject, "OnTriggerEnter", other);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) Messages.Deliver(body.gameObject, "OnTriggerEnter", other);
		}

		static void Collide(Collider self, Collider other, Bounds selfBounds, Bounds otherBounds)
		{
			if (!self || !other) return;
			var selfBody = self.attachedRigidbody;
			var otherBody = other.attachedRigidbody;
			var overlapMin = Vector3.Max(selfBounds.min, otherBounds.min);
			var overlapMax = Vector3.Min(selfBounds.max, otherBounds.max);
			var collision = new Collision
			{
				collider = other,
				rigidbody = otherBody,
				relativeVelocity = (selfBody != null ? selfBody.velocity : Vector3.zero) - (otherBody != null ? otherBody.velocity : Vector3.zero),
				contacts = new[] { new ContactPoint { point = (overlapMin + overlapMax) * 0.5f, normal = (selfBounds.center - otherBounds.center).normalized } }
			};
			Messages.Deliver(selfBody != null ? selfBody.gameObject : self.gameObject, "OnCollisionEnter", collision);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// <summary>The nearest collider whose bounds the ray enters within the distance; a ray that
		/// starts inside a collider does not hit it.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool hit = false;
			foreach (var c in ActiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!c.bounds.IntersectRay(ray, out float d) || d > best) continue;
				best = d;
				hit = true;
				var p = ray.GetPoint(d);
				// The normal points from the bounds' center to the hit point, not along the
				// surface normal Unity reports, so an off-center hit on a box face gives a slanted
				// normal.
				hitInfo = new RaycastHit { point = p, distance = d, collider = c, normal = (p - c.bounds.center).normalized };
			}
			return hit;
		}
	}
}
