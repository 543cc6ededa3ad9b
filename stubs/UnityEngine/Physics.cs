// Stand-in for the engine (UnityEngine): its physics, in plain rules. Every collider is a world
// axis-aligned box (its size times the world scale, at its object's position plus its centre), a
// trigger or not, on its object's layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		/// <summary>The box's centre from the object's origin, so the box's bottom is at its y.</summary>
		public Vector3 center = new Vector3(0, 0.5f, 0);
		public bool isTrigger;

		internal bool live { get { return !destroyed && gameObject.activeInHierarchy; } }

		internal void Box(Vector3 at, out Vector3 min, out Vector3 max) {
			Vector3 s = transform.lossyScale, c = at + Vector3.Scale(center, s), h = Vector3.Scale(size, s) / 2;
			h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
			min = c - h;
			max = c + h;
		}

		internal bool Overlaps(Vector3 at, Collider other) {
			Vector3 min, max, otherMin, otherMax;
			Box(at, out min, out max);
			other.Box(other.transform.position, out otherMin, out otherMax);
			return min.x < otherMax.x && otherMin.x < max.x && min.y < otherMax.y && otherMin.y < max.y
				&& min.z < otherMax.z && otherMin.z < max.z;
		}
	}

	public class CharacterController : Collider
	{
		public CharacterController() {
			size = new Vector3(0.6f, 1, 0.6f);
		}

		/// <summary>
		/// Moves unless the new box enters a non-trigger collider of another object; then tries the x
		/// and z parts alone. A collider the box already overlaps does not hold it back.
		/// </summary>
		public void Move(Vector3 motion) {
			Vector3 p = transform.position;
			Vector3[] tries = { motion, new Vector3(motion.x, motion.y, 0), new Vector3(0, motion.y, motion.z) };
			foreach(Vector3 m in tries) {
				if(Free(p, p + m)) {
					transform.position = p + m;
					return;
				}
			}
		}

		bool Free(Vector3 from, Vector3 to) {
			foreach(Collider c in Engine.colliders) {
				if(c.live && !c.isTrigger && c.gameObject != gameObject && Overlaps(to, c) && !Overlaps(from, c)) {
					return false;
				}
			}
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
	}

	public static class Physics
	{
		static Dictionary<Collider, HashSet<Collider>> touching = new Dictionary<Collider, HashSet<Collider>>();

		/// <summary>No mask: every layer but 2.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
			return Raycast(origin, direction, out hit, maxDistance, ~(1 << 2));
		}

		/// <summary>The nearest box entered within the distance; a ray that starts inside a box does not hit it.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			if(d.sqrMagnitude == 0) {
				return false;
			}
			hit.distance = float.MaxValue;
			foreach(Collider c in Engine.colliders) {
				if(!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) {
					continue;
				}
				Vector3 min, max;
				c.Box(c.transform.position, out min, out max);
				float enter = float.MinValue, exit = float.MaxValue;
				int axis = -1;
				for(int i = 0; i < 3; i++) {
					float o = Get(origin, i), v = Get(d, i), lo = Get(min, i), hi = Get(max, i);
					if(v == 0) {
						if(o < lo || o > hi) {
							exit = float.MinValue;
						}
						continue;
					}
					float t0 = (lo - o) / v, t1 = (hi - o) / v;
					if(t0 > t1) {
						float t = t0; t0 = t1; t1 = t;
					}
					if(t0 > enter) {
						enter = t0;
						axis = i;
					}
					exit = Math.Min(exit, t1);
				}
				if(enter > 0 && enter <= exit && enter <= maxDistance && enter < hit.distance) {
					hit.distance = enter;
					hit.collider = c;
					hit.point = origin + d * enter;
					float[] n = new float[3];
					n[axis] = Get(d, axis) > 0 ? -1 : 1;
					hit.normal = new Vector3(n[0], n[1], n[2]);
				}
			}
			return hit.collider != null;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		/// <summary>Every box within the radius of the centre.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			List<Collider> found = new List<Collider>();
			foreach(Collider c in Engine.colliders) {
				Vector3 min, max;
				if(!c.live) {
					continue;
				}
				c.Box(c.transform.position, out min, out max);
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if((nearest - position).magnitude <= radius) {
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		/// <summary>A trigger whose object has OnTriggerEnter gets it once for each collider that starts to overlap it.</summary>
		internal static void SendTriggers() {
			foreach(Collider trigger in Engine.colliders.ToArray()) {
				if(!trigger.live || !trigger.isTrigger) {
					continue;
				}
				List<MonoBehaviour> receivers = new List<MonoBehaviour>();
				foreach(Component c in trigger.gameObject.components) {
					MonoBehaviour b = c as MonoBehaviour;
					if(b is object && b.started && Engine.HasMethod(b, "OnTriggerEnter")) {
						receivers.Add(b);
					}
				}
				if(receivers.Count == 0) {
					continue;
				}
				HashSet<Collider> before;
				if(!touching.TryGetValue(trigger, out before)) {
					before = new HashSet<Collider>();
				}
				HashSet<Collider> now = new HashSet<Collider>();
				foreach(Collider c in Engine.colliders.ToArray()) {
					if(c.live && c.gameObject != trigger.gameObject && trigger.Overlaps(trigger.transform.position, c)) {
						now.Add(c);
						if(!before.Contains(c)) {
							foreach(MonoBehaviour b in receivers) {
								Engine.Send(b, "OnTriggerEnter", c);
							}
						}
					}
				}
				touching[trigger] = now;
			}
			foreach(Collider c in new List<Collider>(touching.Keys)) {
				if(c.destroyed) {
					touching.Remove(c);
				}
			}
		}
	}
}
