// Stand-in for the engine's player program: the start. It loads the first scene (the menu manager),
// runs the frame loop, and takes typed commands for input and for printing the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Game
{
	public static void Main() {
		Start();
		string line;
		while(!Engine.quit && (line = Console.ReadLine()) != null) {
			Console.Write(Run(line));
		}
	}

	public static void Start() {
		Engine.assets = Assets.Load;
		Engine.firstScene = () => ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Utils/menuManager"))).name = "menuManager";
		Engine.quit = false;
		Engine.LoadFirstScene();
	}

	/// <summary>Runs one command; returns what it prints.</summary>
	public static string Run(string line) {
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0) {
			return string.Empty;
		}
		string rest = string.Join(" ", w.Skip(1));
		switch(w[0]) {
			case "wait":
				for(int i = 0; i < int.Parse(rest) && !Engine.quit; i++) {
					Engine.Frame();
				}
				return string.Empty;
			case "key":
				KeyCode k;
				if(!Enum.TryParse(rest, out k)) {
					return "no key " + rest + "\n";
				}
				Input.Press(rest);
				return string.Empty;
			case "fire":
				Input.Press("Fire" + rest);
				return string.Empty;
			case "axis":
				Input.axes[string.Join(" ", w.Skip(1).Take(w.Length - 2))] = Number(w[w.Length - 1]);
				return string.Empty;
			case "mouse":
				Input.mousePosition = new Vector3(Number(w[1]), Screen.height - Number(w[2]), 0);
				return string.Empty;
			case "aim":
				if(Camera.main == null) {
					return "no camera\n";
				}
				Vector3 v = Camera.main.WorldToViewportPoint(new Vector3(Number(w[1]), 0, Number(w[2])));
				Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
				return string.Empty;
			case "click":
				float x, y;
				if(w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
					return Click(new Vector2(x, y));
				}
				foreach(Drawn b in Buttons()) {
					if(b.text == rest) {
						return Click(new Vector2(b.rect.x + b.rect.width / 2, b.rect.y + b.rect.height / 2));
					}
				}
				return "no button " + rest + "\n";
			case "screen":
				return Show();
		}
		return "unknown command " + w[0] + "\n";
	}

	static float Number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static string Click(Vector2 p) {
		GUI.click = p;
		Input.mousePosition = new Vector3(p.x, Screen.height - p.y, 0);
		return string.Empty;
	}

	/// <summary>The last frame's buttons, each with the text drawn over it.</summary>
	static List<Drawn> Buttons() {
		List<Drawn> buttons = new List<Drawn>();
		foreach(Drawn d in GUI.draws) {
			if(d.kind == "button") {
				Drawn b = d;
				if(string.IsNullOrEmpty(b.text)) {
					b.text = GUI.draws.Where(l => l.kind == "label" && l.rect.Equals(d.rect)).Select(l => l.text).LastOrDefault();
				}
				buttons.Add(b);
			}
		}
		return buttons;
	}

	/// <summary>Each text drawn (once, not its outline copies), each button, and a top view of the camera's area.</summary>
	public static string Show() {
		StringBuilder s = new StringBuilder();
		string last = null;
		foreach(Drawn d in GUI.draws) {
			if(d.kind == "label" && !string.IsNullOrEmpty(d.text) && d.text != last) {
				s.Append("text: ").Append(d.text.Replace("\n", " / ")).Append('\n');
			}
			last = d.kind == "label" ? d.text : null;
		}
		foreach(Drawn b in Buttons()) {
			s.Append(string.Format(CultureInfo.InvariantCulture, "button [{0:0} {1:0} {2:0} {3:0}] {4}\n", b.rect.x, b.rect.y, b.rect.width, b.rect.height, b.text));
		}
		Camera c = Camera.main;
		if(c == null) {
			return s.ToString();
		}
		int halfX = Mathf.RoundToInt(c.orthographicSize * Screen.width / Screen.height), halfZ = Mathf.RoundToInt(c.orthographicSize);
		int x0 = Mathf.RoundToInt(c.transform.position.x) - halfX, z0 = Mathf.RoundToInt(c.transform.position.z) + halfZ;
		char[,] view = new char[2 * halfZ + 1, 2 * halfX + 1];
		int[,] rank = new int[2 * halfZ + 1, 2 * halfX + 1];
		foreach(GameObject root in Engine.Roots()) {
			foreach(MeshRenderer r in root.GetComponentsInChildren<MeshRenderer>()) {
				int x = Mathf.RoundToInt(r.transform.position.x) - x0, z = z0 - Mathf.RoundToInt(r.transform.position.z);
				// Characters and items are drawn over walls, paths and the ground.
				int order = r.glyph == '.' ? 1 : "#T?".IndexOf(r.glyph) >= 0 ? 2 : 3;
				if(r.glyph > ' ' && z >= 0 && z < view.GetLength(0) && x >= 0 && x < view.GetLength(1) && order >= rank[z, x]) {
					view[z, x] = r.glyph;
					rank[z, x] = order;
				}
			}
		}
		s.Append(string.Format(CultureInfo.InvariantCulture, "view x {0}..{1}, z {2}..{3}:\n", x0, x0 + 2 * halfX, z0, z0 - 2 * halfZ));
		for(int z = 0; z < view.GetLength(0); z++) {
			for(int x = 0; x < view.GetLength(1); x++) {
				s.Append(view[z, x] == '\0' ? ' ' : view[z, x]);
			}
			s.Append('\n');
		}
		return s.ToString();
	}
}
