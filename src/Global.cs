/*
 * Holds shared static settings: debug overlay toggles with their keys, texture and quad scale
 * factors, a debug flag, the score key suffix and a font scale.
 */
using UnityEngine;

public static partial class Global  {
	public static bool showEnemyState = false; 
	public static KeyCode enemyStateKey = KeyCode.K;
	public static bool showFOV = false;
	public static KeyCode fovKey = KeyCode.V;
	public static bool showAStar = false;
	public static KeyCode aStarKey = KeyCode.J;

	public static float textureScale = 10.0f;
	public static float quadScale = 0.05f;

	public static bool debug = false;

	public static string statScore = "score";
	
	public static float fontScale = 0.5f;

}
