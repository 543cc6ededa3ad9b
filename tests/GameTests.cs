/*
 * Plays levels and menus through Play and checks the game around the fights. It covers the level
 * menu, building a level from its image, the camera, ground laid near the player, pickups, swords
 * and the way out. It also covers scoring, pausing and rejecting bad level files. Levels are given
 * as text rows and stored as Levels/name.png. Menus are driven by clicks on button captions and
 * read back from the screen text, and best scores live in PlayerPrefs under the level's path plus
 * Global.statScore.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// One player and one sword, for tests that need a valid level.
	/// </summary>
	static string[] small = { "#####", "#@ G#", "#####" };
	/// <summary>
	/// The gap in the bottom row at (1, 0) lets the player walk straight out of the level from (1,
	/// 1).
	/// </summary>
	static string[] exit = { "###", "#@#", "# #" };

	/// <summary>
	/// Keeps the screen from the word view onward and cuts trailing spaces from each line, so map
	/// rows compare exactly.
	/// </summary>
	static string View(Play p) {
		string screen = p.Screen();
		string[] lines = screen.Substring(screen.IndexOf("view")).Split('\n');
		return string.Join("\n", System.Array.ConvertAll(lines, l => l.TrimEnd()));
	}

	[Fact]
	public void TheMenuListsTheLevelsShowsTheHoveredOneAndQuits() {
		Play p = new Play(("a", small), ("b", new[] { "###", "# #", "###" }), ("c", small));
		// Level b has no player, so it is logged and left out, which makes a and c the menu's 1/2
		// and 2/2.
		Assert.Contains("Not one player on level Levels/b.png", p.log.ToString());
		PlayerPrefs.SetInt("Levels/c.png" + Global.statScore, 42);
		// The buttons are 80 wide from x 20 and x 121, so x 160 hovers the second one, level c,
		// and x 60 below hovers the first.
		p.Run("mouse 160 420", "wait 1");
		Assert.Contains("button [20 399 80 46] 1/2", p.Screen());
		Assert.Contains("button [121 399 80 46] 2/2", p.Screen());
		Assert.Contains("text: c / Best score : 42", p.Screen());
		p.Run("mouse 60 420", "wait 1");
		// Level a has no stored best score, so nothing follows its name.
		Assert.Contains("text: a / \n", p.Screen());
		p.Run("click Quit", "wait 1");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ALevelIsBuiltFromItsImageAndTheCameraFollowsAndZooms() {
		// With four rows, row r becomes z = 3 - r and level is indexed [z, x]. So the T at row 1
		// column 4 is level[2, 4], an Obstacle, the dot at (6, 1) is a Path, and the G cell stays
		// Free.
		Play p = Play.Level("#######", "#@  T #", "# G  E.", "#######");
		LevelManager levelManager = LevelManager.Get();
		Assert.Equal(Type.Obstacle, levelManager.level[2, 4].type);
		Assert.Equal(Type.Obstacle, levelManager.level[0, 3].type);
		Assert.Equal(Type.Path, levelManager.level[1, 6].type);
		Assert.Equal(Type.Free, levelManager.level[1, 2].type);
		// The view draws the map as text, with the rows after the first indented by 12 spaces.
		Assert.Contains("#######\n" + new string(' ', 12) + "#@  T #\n" + new string(' ', 12) + "# G  E.\n", View(p));
		Assert.Equal("5 1", Play.Cell(Play.Tagged("Enemy")));
		Assert.Contains("Find the sword, and get away!", p.Screen());
		// After a short move and a scroll, the camera must sit on the player's z and zoom in below
		// size 5.1.
		p.Run("axis Vertical 1", "wait 4", "axis Vertical 0", "axis Mouse ScrollWheel 1", "wait 60");
		Camera camera = Camera.main;
		Assert.Equal(Play.Tagged("Player").transform.position.z, camera.transform.position.z, 1);
		Assert.True(camera.orthographicSize < 5.1f);
	}

	[Fact]
	public void TheGroundIsLaidAroundThePlayerAsItMoves() {
		string row = "#" + new string(' ', 48) + "#";
		Play p = Play.Level(new string('#', 50), "#@" + row.Substring(2), new string('#', 50));
		Block[,] ground = LevelManager.Get().backgroundLevel;
		// Ground reaches 20 cells past the player at x 1, out to x 21, and must reach x 22 once
		// the player moves right.
		Assert.True(ground[1, 21].go);
		Assert.False(ground[1, 22].go);
		p.Run("axis Horizontal 1", "wait 10");
		Assert.True(ground[1, 22].go);
		Assert.Equal("groundRoot(Clone)", ground[1, 22].go.name);
	}

	[Fact]
	public void ThePlayerMovesWithTheAxes() {
		Play p = Play.Level("#####", "#   #", "# @ #", "#   #", "#####");
		// Both axes at once must move 0.7 in total over 5 steps, not 0.7 along each, so each axis
		// changes by 0.7 / √2 ≈ 0.495 from the start at (2, 2).
		p.Run("axis Horizontal 1", "axis Vertical -1", "wait 5");
		Vector3 position = Play.Tagged("Player").transform.position;
		Assert.Equal(2 + 0.7f / Mathf.Sqrt(2), position.x, 3);
		Assert.Equal(2 - 0.7f / Mathf.Sqrt(2), position.z, 3);
	}

	[Fact]
	public void APickUpGivesItsAmmoOrLifeAndALifePickUpWaitsWhileLifeIsFull() {
		Play p = Play.Level("########", "#@k  h #", "########");
		p.Run("axis Horizontal 1", "wait 3", "axis Horizontal 0", "wait 1");
		Assert.Contains("text: Kunai +5", p.Screen());
		Assert.Contains("text: 5\n", p.Screen());
		// With life full, the h pickup at (5, 1) must stay in place.
		p.Run("axis Horizontal 1", "wait 30", "axis Horizontal 0", "wait 1");
		Assert.True(LevelManager.Get().level[1, 5].go);
		// Life 10 less 4 is 6, and the waiting pickup's 3 must bring it to 9 and remove the
		// pickup.
		Play.Player.Damage(4);
		p.Run("wait 1");
		Assert.Equal(9, Play.Player.GetLife());
		Assert.False(LevelManager.Get().level[1, 5].go);
		p.Run("wait 170");
		Assert.Contains("text: Life +3", p.Screen());
	}

	[Fact]
	public void SwordsAreCollectedAndLeavingWithAllShowsTheScoreAndKeepsIt() {
		// Swords at (3, 1) and (4, 1), and the gap at (1, 0) is the way out.
		Play p = Play.Level("######", "#@ GG#", "# ####");
		Assert.Contains("Find the 2 swords, and get away!", p.Screen());
		// Stepping out and back before any sword is taken must not finish the level.
		p.Run("axis Vertical -1", "wait 20", "axis Vertical 1", "wait 20", "axis Vertical 0", "wait 1");
		Assert.DoesNotContain("Congratulations", p.Screen());
		p.Run("axis Horizontal 1", "wait 10");
		Assert.Contains("Find the sword, and get away!", p.Screen());
		p.Run("wait 15", "axis Horizontal -1", "wait 30", "axis Horizontal 0");
		Assert.Contains("Now get out of the area!", p.Screen());
		p.Run("axis Vertical -1", "wait 20");
		string screen = p.Screen();
		Assert.Contains("text: Congratulations! You finished the game!", screen);
		Assert.Contains("text: \nNew high score!".Replace("\n", " / "), screen);
		int score = Play.Player.ComputeScore();
		// Two swords and a full life of 10 lead the score screen's figures.
		Assert.Contains("text: 2 / 10 / ", screen);
		Assert.Contains(" s / 0 / 0 / 0 /  / " + score, screen);
		// The file keeps the score as the key, a tab, then the value.
		Assert.Contains("Levels/level.png" + Global.statScore + "\t" + score, File.ReadAllText(PlayerPrefs.file));
		Assert.Contains("Try again", screen);
		// This is the only level, so no Next Level is offered.
		Assert.DoesNotContain("Next Level", screen);
	}

	[Fact]
	public void TheScoreWeighsSwordsLifeKillsAlarmsWarningsAndTime() {
		Play.Level("###", "#@#", "###");
		Player player = Play.Player;
		Play.SetField(player, "nbGoals", 2);
		Play.SetField(player, "life", 7);
		Play.SetField(player, "nbKills", 1);
		Play.SetField(player, "nbAlarms", 1);
		Play.SetField(player, "nbWarnings", 3);
		Play.SetField(player, "totalLevelTime", 45.6f);
		Assert.Equal(2064, player.ComputeScore());
	}

	[Fact]
	public void TheScoreScreenLeadsToTheNextLevelAgainOrTheMenu() {
		// Two levels that can each be left at once; leaving a offers Next Level, which must load b
		// with the player back at z 1.
		Play p = new Play(("a", exit), ("b", exit));
		p.Run("click 1/2", "wait 2", "axis Vertical -1", "wait 20", "axis Vertical 0", "click Next Level", "wait 2");
		Assert.Equal("Levels/b.png", LevelManager.Get().GetLevelName());
		Assert.Equal(1, Play.Tagged("Player").transform.position.z);
		// Try again restarts the level and must leave the time scale at 1.
		p.Run("axis Vertical -1", "wait 20", "axis Vertical 0", "click Try again", "wait 2");
		Assert.Equal(1, Play.Tagged("Player").transform.position.z);
		Assert.Equal(1, Time.timeScale);
		// Main menu returns to the level list and leaves no player.
		p.Run("axis Vertical -1", "wait 20", "click Main menu", "wait 2");
		Assert.Contains("] 2/2", p.Screen());
		Assert.Null(Play.Tagged("Player"));
	}

	[Fact]
	public void EscapePausesAndSpaceOpensTheWeaponMenu() {
		Play p = Play.Level("#######", "#@b   #", "#######");
		// Escape pauses by setting the time scale to 0.
		p.Run("axis Horizontal 1", "wait 3", "axis Horizontal 0", "key Escape", "wait 1");
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("text: Pause", p.Screen());
		Assert.Contains("] Try again", p.Screen());
		Assert.Contains("] Main menu", p.Screen());
		p.Run("click Resume", "wait 2");
		Assert.Equal(1, Time.timeScale);
		p.Run("key Space", "wait 1");
		// The weapon menu lists only weapons picked up, here the bomb but not the kunai.
		Assert.Contains("] bombIcon", p.Screen());
		Assert.DoesNotContain("] kunaiIcon", p.Screen());
		p.Run("click bombIcon", "wait 2", "fire 2", "wait 1");
		Assert.NotNull(Play.Tagged("Bomb"));
	}

	[Fact]
	public void ABestScoreIsKeptUntilItIsBeaten() {
		Play p = new Play(("a", exit));
		// A stored best of 99999 that this run cannot beat must stay unchanged, with no new high
		// score message.
		PlayerPrefs.SetInt("Levels/a.png" + Global.statScore, 99999);
		p.Run("click 1/1", "wait 2", "axis Vertical -1", "wait 20");
		Assert.Contains("Congratulations", p.Screen());
		Assert.DoesNotContain("New high score", p.Screen());
		Assert.Equal(99999, PlayerPrefs.GetInt("Levels/a.png" + Global.statScore));
	}

	[Fact]
	public void AFileThatIsNoImageOrHasTwoPlayersIsNoLevel() {
		Play p = new Play(("two", new[] { "@@" }));
		// A file with a png name but text content sits beside a level with two players.
		File.WriteAllText("Levels/text.png", "not an image");
		LevelManager levelManager = LevelManager.Get();
		Assert.Null(levelManager.CheckLevel("Levels/text.png"));
		Assert.Null(levelManager.CheckLevel("Levels/two.png"));
		// Both files are rejected, so the level list is empty.
		Assert.Empty(levelManager.GetLevelList());
	}
}
