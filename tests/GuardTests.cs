/*
 * Guard behaviour is checked by building small maps with Play.Level, advancing the game frame by
 * frame, and reading the guard's position, the screen text and the player's private counters. On
 * these maps a cell is written "x z", with z counting up from the bottom row. Walk turns a run of
 * frames into the guard's route, and Rays collects the field-of-view ray objects for the debug-key
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuardTests
{
	/// <summary>
	/// Any one of these lines may show when a guard spots the player, so the chase test accepts
	/// whichever appears.
	/// </summary>
	static string[] alerts = { "text: Hey!\n", "text: Hey! You!\n", "text: Freeze!\n" };

	// The cells where the guard stood exactly, in the order it reached them, over the frames.
	static List<string> Walk(Play p, int frames) {
		List<string> cells = new List<string>();
		for(int i = 0; i < frames; i++) {
			p.Run("wait 1");
			Vector3 v = Play.Tagged("Enemy").transform.position;
			string cell = v.x + " " + v.z;
			// Only whole-number positions count, which skips the in-between frames of a move, and
			// a repeat of the last cell is dropped. For example, positions 3 1, 3.5 1, 4 1, 4 1
			// give "3 1", "4 1".
			if(v.x == Mathf.RoundToInt(v.x) && v.z == Mathf.RoundToInt(v.z) && (cells.Count == 0 || cells[cells.Count - 1] != cell)) {
				cells.Add(cell);
			}
		}
		return cells;
	}

	[Fact]
	public void AGuardWalksItsLoopOfPath() {
		Play p = Play.Level("########", "#@#    #", "###... #", "#  .E. #", "#  ... #", "########");
		List<string> cells = Walk(p, 1000);
		string[] loop = { "3 1", "4 1", "5 1", "5 2", "5 3", "4 3", "3 3", "3 2" };
		// Assert.Subset takes the superset first, so this checks that every loop cell was visited.
		Assert.Subset(new HashSet<string>(cells), new HashSet<string>(loop));
		// Every visited cell lies on the loop or is the start cell 4 2.
		Assert.Subset(new HashSet<string>(loop.Append("4 2")), new HashSet<string>(cells));
		// With a way on, it never turns back.
		Assert.DoesNotContain(Enumerable.Range(0, cells.Count - 2), i => cells[i] == cells[i + 2]);
	}

	[Fact]
	public void AGuardTurnsBackAtADeadEnd() {
		Play p = Play.Level("#########", "#@#     #", "###E....#", "#########");
		string cells = string.Join(",", Walk(p, 1500));
		// The guard goes up to x 7 against the wall, back to x 4, then forward again. Here it
		// reverses at x 4 rather than stepping back onto its start cell 3.
		Assert.Contains("5 1,6 1,7 1,6 1,5 1,4 1,5 1", cells);
	}

	[Fact]
	public void AGuardsNeighboursLeaveOutWallsButNotTheOutside() {
		Play.Level("####", "#@E.", "####");
		Enemy enemy = Play.Tagged("Enemy").GetComponent<Enemy>();
		// GetNeighbors is a private instance method, so it is reached by reflection.
		System.Reflection.MethodInfo neighbours = typeof(Enemy).GetMethod("GetNeighbors", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		System.Func<int, int, string> around = (x, y) => string.Join(",",
			((List<AStarNode>)neighbours.Invoke(enemy, new object[] { new AStarNode(x, y) })).Select(n => n.x + " " + n.y));
		// Around 2 1, the player's cell 1 1 is kept while the walls above and below are left out.
		// Around 3 1, the cell 4 1 lies past the map's edge yet is included.
		Assert.Equal("1 1,3 1", around(2, 1));
		Assert.Equal("2 1,4 1", around(3, 1));
	}

	[Fact]
	public void AGuardSeesThePlayerInFrontAlertsChasesShootsAndTheGameEnds() {
		Play p = Play.Level("#######", "#  @  #", "#     #", "#     #", "#  E  #", "#######");
		p.Run("wait 2");
		Assert.Contains(alerts, a => p.Screen().Contains(a));
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbAlarms"));
		p.Run("wait 10");
		Assert.True(Play.Tagged("Enemy").transform.position.z > 1);
		Assert.True(p.Until(() => Play.Player.GetLife() == 0, 500));
		// Game Over appears more than 95 frames and at most 105 frames after the player's life
		// reaches 0.
		p.Run("wait 95");
		Assert.DoesNotContain("Game Over", p.Screen());
		p.Run("wait 10");
		Assert.Contains("text: Game Over", p.Screen());
		Assert.Contains("] Try again", p.Screen());
		Assert.Contains("] Main menu", p.Screen());
	}

	[Fact]
	public void AGuardDoesNotSeeThePlayerBesideItOrBehindAWall() {
		Play p = Play.Level("#######", "#     #", "#@   E#", "#######");
		p.Run("wait 50");
		Assert.Equal(0, Play.Field<int>(Play.Player, "nbAlarms"));
		p = Play.Level("#######", "#  @  #", "# ### #", "#  E  #", "#######");
		p.Run("wait 50");
		Assert.Equal(0, Play.Field<int>(Play.Player, "nbAlarms"));
	}

	[Fact]
	public void AGuardThatLosesSightSearchesWhereItLastSawThePlayer() {
		Play p = Play.Level("#######", "#@    #", "####  #", "#     #", "#    E#", "#######");
		p.Run("axis Horizontal 1");
		p.Until(() => Play.Field<int>(Play.Player, "nbAlarms") > 0, 40);
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbAlarms"));
		// The player walks back out of sight for 40 frames and stops, and the guard must then show
		// its searching line.
		p.Run("axis Horizontal -1", "wait 40", "axis Horizontal 0");
		Assert.True(p.Until("text: What...?", 200));
	}

	[Fact]
	public void AShockWaveMakesACalmGuardSearchThenGiveUpAndGoBack() {
		// The wall at x 3 stands between the player and the guard.
		Play p = Play.Level("#########", "#@k#E...#", "#########").Run("axis Horizontal 1", "wait 3", "axis Horizontal 0");
		p.Run("aim 5 1", "fire 2");
		Assert.True(p.Until("text: What...?", 50));
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbWarnings"));
		Assert.True(p.Until("text: Nothing here...", 1500));
		p.Run("key K");
		Assert.True(p.Until("text: :)", 500));
		p.Run("wait 100");
		Vector3 v = Play.Tagged("Enemy").transform.position;
		Assert.Equal(1, v.z);
		// After giving up, the guard is back on its row z 1, somewhere between its start x 4 and
		// the path's end x 7.
		Assert.InRange(v.x, 4, 7);
	}

	[Fact]
	public void ASuspiciousBodyInSightMakesAGuardGoAndCheckIt() {
		Play p = FightTests.SlashAtTheDiagonal("##########", "#        #", "#        #", "#        #", "#        #", "# E      #", "#@      E#", "##########");
		p.Run("axis Horizontal 1", "wait 3", "axis Horizontal 0", "fire 3", "wait 1", "axis Horizontal 1", "wait 33", "axis Horizontal 0", "wait 5");
		// No warning has been counted before the later shot.
		Assert.Equal(0, Play.Field<int>(Play.Player, "nbWarnings"));
		p.Run("aim 7 6", "fire 2");
		string[] checks = { "text: What's that?", "text: What is it?", "text: What the..." };
		Assert.True(p.Until(() => checks.Any(c => p.Screen().Contains(c)), 100));
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbWarnings"));
	}

	[Fact]
	public void KShowsTheGuardsStateVTheFieldOfViewAndJTheSearch() {
		Play p = Play.Level("#######", "#     #", "#     #", "#  E  #", "#@#####", "#######");
		p.Run("key K", "wait 1");
		Assert.Contains("text: :)", p.Screen());
		p.Run("key K", "wait 1");
		Assert.DoesNotContain("text: :)", p.Screen());
		Transform[] rays = Rays(Play.Tagged("Enemy"));
		// A guard has 91 rays, with index 45 in the middle. V shortens that middle ray from 20 to
		// 2.5.
		Assert.Equal(91, rays.Length);
		Assert.Equal(20, rays[45].localScale.z);
		p.Run("key V", "wait 1");
		Assert.Equal(2.5f, rays[45].localScale.z, 2);
		p.Run("key J", "wait 1");
		Assert.True(Global.showAStar);
		p.Run("key J", "wait 1");
		Assert.False(Global.showAStar);
		// A guard spawned facing sideways fans its rays out around its own facing.
		GameObject turned = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/ennemyRoot"), Vector3.zero, Quaternion.Euler(0, 90, 0));
		// Rotated 90 degrees about y, the middle ray points along +x, as the guard does.
		Assert.Equal(1, Rays(turned)[45].forward.x, 3);
		Object.DestroyImmediate(turned);
	}

	static Transform[] Rays(GameObject guard) {
		Transform fov = guard.transform.Find("fieldOfViewRoot");
		// GetComponentsInChildren also returns the root itself, which the name filter drops along
		// with any child not cloned from the ray prefab.
		return fov.GetComponentsInChildren<Transform>().Where(t => t.gameObject.name == "fovRayRoot(Clone)").ToArray();
	}
}
