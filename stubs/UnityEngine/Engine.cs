// Stand-in for the engine (UnityEngine): its runtime. The frame loop and its messages, time, input,
// the screen and recorded IMGUI draws, the main camera, assets, scenes, PlayerPrefs and logging.
// Art is a blank placeholder: textures, materials, renderers and audio only hold their values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop, driven by the Host: Start for new components, FixedUpdate (while time runs),
	/// triggers, Update, OnGUI, then the destroys that are due and a requested scene load.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Camera> cameras = new List<Camera>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool loadLevel;

		/// <summary>The Host's asset table, read by Resources.Load.</summary>
		public static Func<string, Object> assets;
		/// <summary>Builds the first scene, at the start and for Application.LoadLevel.</summary>
		public static Action firstScene;
		public static bool quit;

		/// <summary>A GameObject kept as an asset: never in the scene, and no messages.</summary>
		public static GameObject Asset(string name) {
			GameObject go = new GameObject(name, false);
			go.isAsset = true;
			return go;
		}

		internal static bool HasMethod(Component c, string message) {
			return Method(c, message) != null;
		}

		static MethodInfo Method(Component c, string message) {
			if(!(c is MonoBehaviour)) {
				return null;
			}
			string key = c.GetType().FullName + "." + message;
			MethodInfo m;
			if(!methods.TryGetValue(key, out m)) {
				m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message if the component has it; an exception is logged, as the engine does.</summary>
		internal static void Send(Component c, string message, params object[] args) {
			MethodInfo m = Method(c, message);
			if(m == null || c.destroyed) {
				return;
			}
			try {
				m.Invoke(c, args);
			} catch(TargetInvocationException e) {
				Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			}
		}

		internal static GameObject FindInScene(Predicate<GameObject> match) {
			foreach(GameObject root in roots.ToArray()) {
				foreach(Transform t in root.GetComponentsInChildren<Transform>()) {
					if(match(t.gameObject)) {
						return t.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject[] Roots() {
			return roots.ToArray();
		}

		public static void LoadFirstScene() {
			foreach(GameObject go in roots.ToArray()) {
				Object.DestroyImmediate(go);
			}
			firstScene();
		}

		public static void Frame() {
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			GUI.draws.Clear();
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach(GameObject root in roots.ToArray()) {
				behaviours.AddRange(root.GetComponentsInChildren<MonoBehaviour>());
			}
			foreach(MonoBehaviour b in behaviours) {
				if(!b.started && Alive(b)) {
					b.started = true;
					Send(b, "Start");
				}
			}
			if(Time.timeScale > 0) {
				SendAll(behaviours, "FixedUpdate");
			}
			Physics.SendTriggers();
			SendAll(behaviours, "Update");
			SendAll(behaviours, "OnGUI");
			GUI.click = null;
			foreach(KeyValuePair<Object, float> d in pendingDestroys.ToArray()) {
				if(d.Value <= Time.time) {
					pendingDestroys.Remove(d);
					Object.DestroyImmediate(d.Key);
				}
			}
			colliders.RemoveAll(c => c.destroyed);
			cameras.RemoveAll(c => c.destroyed);
			if(loadLevel) {
				loadLevel = false;
				LoadFirstScene();
			}
		}

		static bool Alive(MonoBehaviour b) {
			return !b.destroyed && b.gameObject.activeInHierarchy;
		}

		static void SendAll(List<MonoBehaviour> behaviours, string message) {
			foreach(MonoBehaviour b in behaviours) {
				if(b.started && Alive(b)) {
					Send(b, message);
				}
			}
		}

		internal static void RequestLoad() {
			loadLevel = true;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float time { get; internal set; }
		public static float deltaTime { get { return 0.02f * timeScale; } }
	}

	/// <summary>Presses last one frame; axes hold their value; the mouse is in pixels from the bottom left.</summary>
	public static class Input
	{
		static HashSet<string> down = new HashSet<string>(), next = new HashSet<string>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		/// <summary>Presses a key (a KeyCode name) or a button (Fire1...) for the next frame.</summary>
		public static void Press(string name) {
			next.Add(name);
		}

		internal static void BeginFrame() {
			down = next;
			next = new HashSet<string>();
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
		public static bool GetButtonDown(string button) { return down.Contains(button); }

		public static float GetAxis(string axis) {
			float v;
			return axes.TryGetValue(axis, out v) ? v : 0;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor = true;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle();
		public GUIStyle[] customStyles = { new GUIStyle() };
	}

	/// <summary>What one GUI call drew this frame: a label, box, texture or button.</summary>
	public struct Drawn
	{
		public string kind, text;
		public Rect rect;
		public Color color;
	}

	/// <summary>Records each draw for the screen; a click goes to the first Button whose rect holds it.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static List<Drawn> draws = new List<Drawn>();
		/// <summary>A click in GUI coordinates (from the top left), delivered in the next frame.</summary>
		public static Vector2? click;

		static void Draw(string kind, Rect r, string text) {
			draws.Add(new Drawn { kind = kind, rect = r, text = text, color = skin.label.normal.textColor });
		}

		public static void Label(Rect r, string text) { Draw("label", r, text); }
		public static void Box(Rect r, string text) { Draw("box", r, text); }
		public static void DrawTexture(Rect r, Texture2D image) { Draw("texture", r, image == null ? null : image.name); }

		public static bool Button(Rect r, string text) {
			Draw("button", r, text);
			if(click.HasValue && r.Contains(click.Value)) {
				click = null;
				return true;
			}
			return false;
		}

		public static bool Button(Rect r, Texture2D image, GUIStyle style) {
			return Button(r, image == null ? null : image.name);
		}
	}

	public class Texture2D : Object
	{
		Color[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>Decodes a PNG; false for bytes that are not an image.</summary>
		public bool LoadImage(byte[] data) {
			ImageResult image;
			try {
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			} catch(Exception) {
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			for(int i = 0; i < pixels.Length; i++) {
				// The file's top row comes first; the engine's pixels start at the bottom row.
				int p = ((height - 1 - i / width) * width + i % width) * 4;
				byte[] d = image.Data;
				pixels[i] = new Color(d[p] / 255f, d[p + 1] / 255f, d[p + 2] / 255f, d[p + 3] / 255f);
			}
			return true;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
	}

	public class Material : Object
	{
		public Vector2 mainTextureScale;
		public Color color = Color.white;

		public void SetColor(string property, Color c) { color = c; }
	}

	public class Renderer : Component
	{
		public Material material;
		/// <summary>What the Host's top view shows for this object; 0 for nothing.</summary>
		public char glyph;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth;
	}

	public class AudioSource : Component
	{
		public float volume = 1, pitch = 1;
	}

	/// <summary>An orthographic camera; the aspect is the screen's.</summary>
	public class Camera : Component
	{
		public float orthographicSize = 5, farClipPlane = 1000;

		public static Camera main {
			get { return Engine.cameras.Find(c => !c.destroyed && c.gameObject.activeInHierarchy && c.tag == "MainCamera"); }
		}

		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }
		Vector3 up { get { return transform.rotation * Vector3.up; } }

		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 origin = transform.position
				+ transform.right * (p.x / Screen.width - 0.5f) * 2 * halfWidth
				+ up * (p.y / Screen.height - 0.5f) * 2 * orthographicSize;
			return new Ray { origin = origin, direction = transform.forward };
		}

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 v = p - transform.position;
			return new Vector3(Vector3.Dot(v, transform.right) / (2 * halfWidth) + 0.5f,
				Vector3.Dot(v, up) / (2 * orthographicSize) + 0.5f, Vector3.Dot(v, transform.forward));
		}
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The same asset every time, from the Host's asset table.</summary>
		public static Object Load(string path) {
			Object o;
			if(!loaded.TryGetValue(path, out o)) {
				o = Engine.assets(path);
				loaded[path] = o;
			}
			return o;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get { return 0; } }

		/// <summary>Clears the scene and builds the first scene again, at the end of the frame.</summary>
		public static void LoadLevel(int level) { Engine.RequestLoad(); }

		public static void Quit() { Engine.quit = true; }

		public static void CaptureScreenshot(string fileName) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	/// <summary>Kept in a plain key/value file in the working directory, read on first use.</summary>
	public static class PlayerPrefs
	{
		public const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values {
			get {
				if(values == null) {
					values = new Dictionary<string, string>();
					if(File.Exists(file)) {
						foreach(string line in File.ReadAllLines(file)) {
							int tab = line.IndexOf('\t');
							values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { int i; return int.TryParse(Get(key), out i) ? i : 0; }
		public static float GetFloat(string key) { float f; return float.TryParse(Get(key), out f) ? f : 0; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

		public static void Save() {
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> p in Values) {
				lines.Add(p.Key + "\t" + p.Value);
			}
			File.WriteAllLines(file, lines);
		}

		/// <summary>Forgets what was read, so the file is read again on next use.</summary>
		public static void Reload() { values = null; }
	}
}
