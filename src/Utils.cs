/*
 * Holds the cell kinds stored in level grids, plus static helpers shared across the game for range
 * checks, physics layer masks, marker children used as tags, pooled prefab names and outlined GUI
 * text.
 */
using System;
using UnityEngine;

public enum Type
{
	Obstacle,
	Free,
	Path
}

public class Utils
{
	private static int[] outlineX = { 0, 1, 0, -1, -1, 1, -1, 1};
	private static int[] outlineY = { -1, 0, 1, 0,  -1, 1, 1, -1};

	/// <summary>
	/// Half-open range: n equal to max is outside it.
	/// </summary>
	public static bool IsInRange(int n, int min, int max)
	{
		return n >= min && n < max;
	}

	public static LayerMask GetSeeThroughMask() {
		return 1 << 8;
	}

	public static LayerMask GetGroundObjectMask() {
		return 1 << 9;
	}

	public static LayerMask GetShockWaveMask() {
		return 1 << 10;
	}

	public static LayerMask GetSuspiciousMask() {
		return 1 << 11;
	}

	/// <summary>
	/// A tag here is a child object with that name, added at most once; HasTag looks for that
	/// child.
	/// </summary>
	public static void AddTag(GameObject g, String tag) {
		if(g.transform.Find(tag) == null) {
			GameObject go = new GameObject(tag);
			go.transform.parent = g.transform;
		}
	}

	public static bool HasTag(GameObject g, String tag) {
		return g.transform.Find(tag) != null;
	}

	public static String GetPrefabName(GameObject go) {
		// Removes the last seven characters, the "(Clone)" suffix that Unity adds to instantiated
		// objects.
		return go.name.Substring(0, go.name.Length - "(Clone)".Length);
	}

	/// <summary>
	/// Draws the text eight times in black at one-pixel offsets, in four straight and four diagonal
	/// directions. It then restores the skin's own color and draws the text once more on top.
	/// </summary>
	public static void OutlinedLabel(Rect r, String label) {
		Rect rr;
		Color c = GUI.skin.label.normal.textColor;
		GUI.skin.label.normal.textColor = Color.black;
		for(int i = 0; i < outlineX.Length; i++) {
			if(i < outlineX.Length) {
				rr = new Rect(r.x + outlineX[i], r.y + outlineY[i], r.width, r.height);
				GUI.Label(rr, label);
			} else {
				rr = new Rect(r.x + outlineX[i - outlineX.Length] * 2, r.y + outlineY[i - outlineX.Length] * 2, r.width, r.height);
				GUI.Label(rr, label);
			}
		}
		GUI.skin.label.normal.textColor = c;
		GUI.Label(r, label);
	}

	/// <summary>
	/// The empty button gives the clickable area and background. The label is then drawn with the
	/// button's alignment and font size, and the label settings are restored.
	/// </summary>
	public static bool OutlinedButton(Rect r, String label) {
		bool b = GUI.Button(r, string.Empty);
		TextAnchor oldAlignment = GUI.skin.label.alignment;
		int oldFontSize = GUI.skin.label.fontSize;
		GUI.skin.label.alignment = GUI.skin.button.alignment;
		GUI.skin.label.fontSize = GUI.skin.button.fontSize;
		OutlinedLabel(r, label);
		GUI.skin.label.alignment = oldAlignment;
		GUI.skin.label.fontSize = oldFontSize;
		return b;
	}
}
