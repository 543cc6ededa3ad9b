// Stand-in for the engine (UnityEngine): its object model. Objects with the engine's fake null,
// GameObjects in a scene or kept as assets, components, Instantiate and Destroy, and transforms
// with local and world poses.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		internal bool destroyed;

		public string name;

		public int GetInstanceID() { return id; }

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original) {
			// Only a GameObject can be copied here, since anything else fails this cast; Unity's
			// Instantiate also clones a single component or other object.
			GameObject source = (GameObject)original;
			return Instantiate(original, source.transform.localPosition, source.transform.localRotation);
		}

		/// <summary>
		/// Copies the hierarchy into the scene: public fields are copied, references into the copied
		/// hierarchy point at the copies, private fields keep their initial values, then Awake runs.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy((GameObject)original, copies);
			copy.name = original.name + "(Clone)";
			foreach(KeyValuePair<Object, Object> pair in copies) {
				if(pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields((Component)pair.Key, (Component)pair.Value, copies);
				}
			}
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Engine.roots.Add(copy);
			foreach(Component c in copy.GetComponentsInChildren<Component>()) {
				Engine.Send(c, "Awake");
			}
			return copy;
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> copies) {
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.active = source.active;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			copies[source] = go;
			copies[source.transform] = go.transform;
			foreach(Component c in source.components) {
				if(!(c is Transform)) {
					Component copy = go.Add((Component)Activator.CreateInstance(c.GetType()));
					copies[c] = copy;
					if(copy is Collider) {
						Engine.colliders.Add((Collider)copy);
					}
					if(copy is Camera) {
						Engine.cameras.Add((Camera)copy);
					}
				}
			}
			foreach(Transform child in source.transform.children) {
				Copy(child.gameObject, copies).transform.SetParent(go.transform);
			}
			return go;
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies) {
			for(Type t = source.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(source);
					Object o = value as Object;
					if(o is object && copies.ContainsKey(o)) {
						value = copies[o];
					}
					// A reference-type value such as a list or array is shared by the original and
					// the copy, whereas Unity gives the clone its own copy of a serialized list or
					// array.
					f.SetValue(copy, value);
				}
			}
		}

		public static void Destroy(Object o) {
			Destroy(o, 0);
		}

		/// <summary>Takes effect at the end of the frame t seconds of game time from now.</summary>
		public static void Destroy(Object o, float t) {
			Engine.pendingDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		public static void DestroyImmediate(Object o) {
			GameObject go = o as GameObject;
			if(go is object && !go.destroyed) {
				go.MarkDestroyed();
				go.transform.SetParent(null);
			}
			o.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isAsset;

		public string tag = "Untagged";
		public int layer;

		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene) {
			this.name = name;
			transform = (Transform)Add(new Transform());
			if(inScene) {
				Engine.roots.Add(this);
			}
		}

		internal Component Add(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>For the Host's asset table: no Awake, as assets get no messages.</summary>
		public T AddComponent<T>() where T : Component, new() {
			return (T)Add(new T());
		}

		internal void MarkDestroyed() {
			destroyed = true;
			foreach(Component c in components) {
				c.destroyed = true;
			}
			foreach(Transform child in transform.children) {
				child.gameObject.MarkDestroyed();
			}
		}

		internal bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes; Unity also sends OnEnable or OnDisable to the object's
		/// behaviours, which this stub never does.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T GetComponent<T>() where T : class {
			foreach(Component c in components) {
				if(c is T) {
					return c as T;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : class {
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : class {
			if(!active) {
				return;
			}
			foreach(Component c in components) {
				if(c is T) {
					found.Add(c as T);
				}
			}
			foreach(Transform child in transform.children) {
				child.gameObject.Collect(found);
			}
		}

		/// <summary>Active scene objects only, never assets.</summary>
		public static GameObject Find(string name) {
			return Engine.FindInScene(go => go.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.FindInScene(go => go.tag == tag);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossyScale {
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
			set {
				if(parent == null) {
					localPosition = value;
				} else {
					Vector3 p = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
					localPosition = new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
				}
			}
		}

		static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>Setting the parent keeps the world pose.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParent(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
			}
		}

		internal void SetParent(Transform value) {
			if(parentTransform != null) {
				parentTransform.children.Remove(this);
			} else {
				Engine.roots.Remove(gameObject);
			}
			parentTransform = value;
			if(value != null) {
				value.children.Add(this);
			} else if(!gameObject.destroyed && !gameObject.isAsset) {
				Engine.roots.Add(gameObject);
			}
		}

		/// <summary>A direct child, active or not.</summary>
		public Transform Find(string name) {
			return children.Find(c => c.gameObject.name == name);
		}
	}
}
