// Stand-in for Unity's physics (not Unity's code): rigidbodies moved by their velocity, then slowed by ground
// friction (6 units/s² off the horizontal velocity: Unity's default 0.6 times gravity), axis-aligned colliders,
// raycasts, and trigger / collision enter and exit messages each fixed step. No gravity, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineHost;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
		FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		/// <summary>
		/// This stub's step never reads drag, so a body loses speed only to the ground friction,
		/// whereas Unity slows the velocity by the drag every physics step.
		/// </summary>
		public float drag;
		public float mass = 1;
		public RigidbodyConstraints constraints;

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);
		}
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public abstract Bounds bounds { get; }

		public Rigidbody attachedRigidbody
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody> ();
					if (r != null) {
						return r;
					}
				}
				return null;
			}
		}

		internal bool IsLive { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.asset; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds (transform.TransformPoint (center), size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { return new Bounds (transform.TransformPoint (center), Vector3.one * radius * 2); } }
	}

	public static class Physics
	{
		const float groundFriction = 6;
		internal static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool> ();

		static Collider[] Live () { return Host.Objects.SelectMany (g => g.Components.OfType<Collider> ()).Where (c => c.IsLive).ToArray (); }

		static bool Overlap (Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		internal static void Step (float dt)
		{
			foreach (Rigidbody r in Host.Objects.Where (g => g.activeInHierarchy && !g.asset).SelectMany (g => g.Components.OfType<Rigidbody> ()).ToArray ()) {
				if (r.isKinematic) {
					continue;
				}
				Vector3 v = r.velocity * dt;
				RigidbodyConstraints c = r.constraints;
				r.transform.position += new Vector3 ((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : v.x,
					(c & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : v.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : v.z);
				float speed = new Vector3 (r.velocity.x, 0, r.velocity.z).magnitude;
				float k = speed > 0 ? Math.Max (speed - groundFriction * dt, 0) / speed : 0;
				r.velocity = new Vector3 (r.velocity.x * k, r.velocity.y, r.velocity.z * k);
			}
			Collider[] live = Live ();
			Rigidbody[] bodies = live.Select (c => c.attachedRigidbody).ToArray ();
			Bounds[] bounds = live.Select (c => c.bounds).ToArray ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			List<Action> messages = new List<Action> ();
			for (int i = 0; i < live.Length; i++) {
				for (int j = i + 1; j < live.Length; j++) {
					// Here any pair with a rigidbody on at least one side makes contact, kinematic
					// or not. Unity sends collision messages only when at least one of the
					// rigidbodies is not kinematic, though trigger messages still arrive with a
					// kinematic one.
					if ((bodies [i] == null && bodies [j] == null) || bodies [i] == bodies [j] || !Overlap (bounds [i], bounds [j])) {
						continue;
					}
					var key = (live [i], live [j]);
					now.Add (key);
					if (!contacts.ContainsKey (key)) {
						bool trigger = live [i].isTrigger || live [j].isTrigger;
						contacts [key] = trigger;
						Collider a = live [i], b = live [j];
						messages.Add (() => Notify (a, b, trigger, "Enter"));
					}
				}
			}
			foreach (var p in contacts.ToArray ()) {
				if (!now.Contains (p.Key)) {
					contacts.Remove (p.Key);
					if (p.Key.Item1.IsLive && p.Key.Item2.IsLive) {
						messages.Add (() => Notify (p.Key.Item1, p.Key.Item2, p.Value, "Exit"));
					}
				}
			}
			foreach (Action m in messages) {
				m ();
			}
		}

		// to the objects of both colliders and of their rigidbodies
		static void Notify (Collider a, Collider b, bool trigger, string phase)
		{
			foreach (var pair in new [] { (a, b), (b, a) }) {
				object arg = trigger ? (object)pair.Item2 : new Collision { collider = pair.Item2 };
				string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
				GameObject own = pair.Item1.gameObject;
				Rigidbody body = pair.Item1.attachedRigidbody;
				if (own.activeInHierarchy) {
					Host.SendToAll (own, message, arg);
				}
				if (body != null && body.gameObject != own && body.gameObject.activeInHierarchy) {
					Host.SendToAll (body.gameObject, message, arg);
				}
			}
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity)
		{
			hit = new RaycastHit ();
			Vector3 d = direction.normalized;
			float best = maxDistance;
			foreach (Collider c in Live ()) {
				// Trigger colliders are always skipped here, whereas Unity's raycasts hit triggers
				// by default unless queriesHitTriggers is turned off.
				if (c.isTrigger) {
					continue;
				}
				Bounds b = c.bounds;
				Vector3 min = b.min, max = b.max;
				if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z) {
					continue;
				}
				float tmin = 0, tmax = float.MaxValue;
				int axis = -1;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++) {
					float o = k == 0 ? origin.x : k == 1 ? origin.y : origin.z;
					float dk = k == 0 ? d.x : k == 1 ? d.y : d.z;
					float lo = k == 0 ? min.x : k == 1 ? min.y : min.z;
					float hi = k == 0 ? max.x : k == 1 ? max.y : max.z;
					if (Math.Abs (dk) < 1e-8f) {
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / dk, t2 = (hi - o) / dk;
					if (t1 > t2) {
						float s = t1; t1 = t2; t2 = s;
					}
					if (t1 > tmin) {
						tmin = t1;
						axis = k;
					}
					tmax = Math.Min (tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || tmin > best || axis < 0) {
					continue;
				}
				best = tmin;
				Vector3 n = Vector3.zero;
				float sign = (axis == 0 ? d.x : axis == 1 ? d.y : d.z) > 0 ? -1 : 1;
				if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
				hit = new RaycastHit { point = origin + d * tmin, normal = n, distance = tmin, collider = c };
			}
			return hit.collider != null;
		}

		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity)
		{
			return Raycast (ray.origin, ray.direction, out hit, maxDistance);
		}

		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hit)
		{
			return Raycast (start, end - start, out hit, Vector3.Distance (start, end));
		}
	}
}
