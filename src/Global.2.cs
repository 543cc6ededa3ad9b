using UnityEngine;

/// <summary>
/// Shared debug switches, toggle keys, stat names and UI font scale.
/// </summary>
public class Global {

	public static bool showAStar = false;
	public static bool showEnemyState = false;
	public static bool debug = true;
	public static bool showFOV = true;

	public static KeyCode aStarKey = KeyCode.A;
	public static KeyCode enemyStateKey = KeyCode.E;
	public static KeyCode screenshotKey = KeyCode.F1;
	public static KeyCode fovKey = KeyCode.F;

	/// <summary>
	/// Keys under which game statistics are stored.
	/// </summary>
	public static string statTime = "*Time";
	public static string statLowestKills = "*LowestKills";
	public static string statHighestKills = "*HighestKills";
	public static string statAlarms = "*Alarms";
	public static string statArrows = "*Arrows";
	public static string statScore = "*Score";
	public static string statRewards = "*Rewards";

	public static float fontScale = 1.25f;
}
