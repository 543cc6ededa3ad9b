using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

/// <summary>
/// Starts the game through the Host in a fresh folder whose Levels/ holds the given maps, one
/// character a cell (top row the highest z), and plays it by the Host's commands.
/// </summary>
public class Play
{
	static Dictionary<char, byte[]> colors = new Dictionary<char, byte[]> {
		{ '#', new byte[] { 128, 128, 128 } }, { '.', new byte[] { 255, 255, 0 } }, { '@', new byte[] { 0, 0, 255 } },
		{ 'E', new byte[] { 255, 0, 0 } }, { 'G', new byte[] { 255, 255, 255 } }, { 'h', new byte[] { 255, 0, 255 } },
		{ 'k', new byte[] { 255, 64, 255 } }, { 'b', new byte[] { 255, 128, 255 } }, { 'm', new byte[] { 255, 191, 255 } },
		{ 'T', new byte[] { 0, 255, 128 } }, { ' ', new byte[] { 0, 0, 0 } },
	};

	public StringWriter log = new StringWriter();

	/// <summary>Each level is a name and its rows; the game is started and its menu shown.</summary>
	public Play(params (string name, string[] rows)[] levels) {
		string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(dir, "Levels"));
		foreach((string name, string[] rows) in levels) {
			Write(Path.Combine(dir, "Levels", name + ".png"), rows);
		}
		Directory.SetCurrentDirectory(dir);
		PlayerPrefs.Reload();
		Input.axes.Clear();
		Global.showEnemyState = Global.showFOV = Global.showAStar = false;
		Console.SetOut(log);
		Game.Start();
		Run("wait 2");
	}

	public static void Write(string path, string[] rows) {
		List<byte> data = new List<byte>();
		foreach(string row in rows) {
			foreach(char c in row) {
				data.AddRange(colors[c]);
			}
		}
		using(FileStream f = File.Create(path)) {
			new ImageWriter().WritePng(data.ToArray(), rows[0].Length, rows.Length, ColorComponents.RedGreenBlue, f);
		}
	}

	/// <summary>Opens the first level of the menu.</summary>
	public static Play Level(params string[] rows) {
		Play p = new Play(("level", rows));
		p.Run("click 1/1", "wait 2");
		return p;
	}

	public Play Run(params string[] commands) {
		foreach(string c in commands) {
			log.Write(Game.Run(c));
		}
		return this;
	}

	public string Screen() {
		return Game.Show();
	}

	/// <summary>Runs frame by frame until the screen shows the text; false if it never does.</summary>
	public bool Until(string text, int frames) {
		return Until(() => Screen().Contains(text), frames);
	}

	/// <summary>Runs frame by frame until the condition holds; false if it never does.</summary>
	public bool Until(Func<bool> done, int frames) {
		for(int i = 0; i < frames; i++) {
			Run("wait 1");
			if(done()) {
				return true;
			}
		}
		return false;
	}

	static System.Reflection.FieldInfo PrivateField(object o, string name) {
		return o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
	}

	/// <summary>A script's private field, for counts that the screen shows only at the level's end.</summary>
	public static T Field<T>(object o, string name) {
		return (T)PrivateField(o, name).GetValue(o);
	}

	/// <summary>Sets a script's private field, for counts that a test gives directly.</summary>
	public static void SetField(object o, string name, object value) {
		PrivateField(o, name).SetValue(o, value);
	}

	/// <summary>The grid cell an object stands in: its x and z, rounded.</summary>
	public static string Cell(GameObject go) {
		return Mathf.RoundToInt(go.transform.position.x) + " " + Mathf.RoundToInt(go.transform.position.z);
	}

	public static GameObject Tagged(string tag) {
		return GameObject.FindGameObjectWithTag(tag);
	}

	public static Player Player { get { return Tagged("Player").GetComponent<Player>(); } }
}
