/*
 * Defines the screenshot key and the string keys that name game statistics, each prefixed with an
 * asterisk.
 */
using UnityEngine;

public static partial class Global {

	public static KeyCode screenshotKey = KeyCode.F1;

	public static string statTime = "*Time";
	public static string statLowestKills = "*LowestKills";
	public static string statHighestKills = "*HighestKills";
	public static string statAlarms = "*Alarms";
	public static string statArrows = "*Arrows";
	public static string statRewards = "*Rewards";
}
