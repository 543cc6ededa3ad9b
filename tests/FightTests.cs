/*
 * Plays scripted levels through Play and checks combat. It covers movement that walls and trees
 * stop, slashes, kunai, bombs, mines, and carrying or throwing a stunned body. Each test builds a
 * level from text rows, where a row's characters run along x and later rows lie at lower z. It
 * then sends input steps and asserts on tagged objects, named clones, Player fields and the screen
 * text. Helpers return the Play they ran, so steps chain against the same level.
 */
using UnityEngine;
using Xunit;

public class FightTests
{
	// The player steps down from (1, 1) and slashes at a guard on the diagonal, at (2, 2).
	public static Play SlashAtTheDiagonal(params string[] rows) {
		// In a four-row level, row 2 column 1 is the player's cell (1, 1) and row 1 column 2 is
		// (2, 2). The player gets one step of downward input, then a slash aimed at that cell and
		// twenty steps for it to land.
		return Play.Level(rows).Run("axis Vertical -1", "wait 1", "axis Vertical 0", "aim 2 2", "fire 1", "wait 20");
	}

	static Play Choose(Play p, string icon) {
		// Opens the weapon menu with Space and picks a weapon by clicking its icon's button, so a
		// later fire 2 uses that weapon.
		return p.Run("key Space", "wait 1", "click " + icon, "wait 2");
	}

	[Fact]
	public void WallsAndTreesStopThePlayer() {
		// The player starts at (1, 2) with the tree at x 3, and moving right must stop between x
		// 2.0 and 2.2, short of the tree's cell.
		Play.Level("#####", "#@ T#", "#   #", "#####").Run("axis Horizontal 1", "wait 20");
		Transform player = Play.Tagged("Player").transform;
		Assert.InRange(player.position.x, 2.0f, 2.2f);
		Play.Level("#####", "#@ T#", "#   #", "#####").Run("axis Vertical 1", "wait 20");
		// Moving up from z 2 runs into the top wall row at z 3 and must stop in the same band.
		Assert.InRange(Play.Tagged("Player").transform.position.z, 2.0f, 2.2f);
	}

	[Fact]
	public void ASlashKillsAGuardInReachUnlessAWallIsBetween() {
		// The guard at (2, 2) is diagonal to the player, and a kill must leave a stunned body on
		// that cell and add one to nbKills.
		SlashAtTheDiagonal("#####", "# E #", "#@  #", "#####");
		Assert.Null(Play.Tagged("Enemy"));
		Assert.Equal("2 2", Play.Cell(Play.Tagged("StunnedEnemy")));
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbKills"));
		// Here walls fill both cells beside the diagonal, (1, 2) and (2, 1), so the slash must not
		// reach the guard.
		SlashAtTheDiagonal("#####", "##E #", "#@# #", "#####");
		Assert.NotNull(Play.Tagged("Enemy"));
		Assert.Equal(0, Play.Field<int>(Play.Player, "nbKills"));
	}

	[Fact]
	public void ASlashSetsOffABomb() {
		// Walking right onto the b cell at (2, 2) gives a bomb, which is chosen and then placed
		// with fire 2.
		Play p = Choose(Play.Level("#####", "#@b #", "#   #", "#####").Run("axis Horizontal 1", "wait 3", "axis Horizontal 0"), "bombIcon");
		// The player steps down away from the bomb and slashes toward it, which must set it off
		// and leave a damage shock wave clone.
		p.Run("fire 2", "wait 1", "axis Vertical -1", "wait 8", "axis Vertical 0", "aim 1.42 2", "fire 1", "wait 15");
		Assert.Null(Play.Tagged("Bomb"));
		Assert.NotNull(GameObject.Find("DamageShockWaveRoot(Clone)"));
	}

	[Fact]
	public void AKunaiKillsTheFirstGuardOnItsLineOrHitsAWallAndIsSpentOnce() {
		// Guards stand at x 4 and x 6 on the player's row, z 2, and the k cell at x 2 gives the
		// kunai.
		Play p = Play.Level("#########", "#@k E E #", "#       #", "#########").Run("axis Horizontal 1", "wait 3", "axis Horizontal 0");
		// A kunai thrown along the row must stop at the first guard, so only the one at x 4 is
		// stunned.
		p.Run("aim 7 2", "fire 2", "wait 10");
		Assert.NotNull(Play.Tagged("StunnedEnemy"));
		Assert.Equal(1, Play.Field<int>(Play.Player, "nbKills"));
		Assert.Equal("6 2", Play.Cell(Play.Tagged("Enemy")));
		// The pickup gives five kunai, and this throw leaves 4 on screen.
		Assert.Contains("text: 4\n", p.Screen());
		p.Run("aim 1.42 0", "fire 2", "wait 3");
		// Thrown down at the bottom wall row at z 0, the kunai must end in a shock wave at z 0.55,
		// just in front of it.
		Assert.Equal(0.55f, GameObject.Find("shockWaveRoot(Clone)").transform.position.z, 3);
		// Three more throws spend the 3 left, so the count must not stop at 1.
		p.Run("fire 2", "wait 1", "fire 2", "wait 1", "fire 2", "wait 1");
		Assert.DoesNotContain("text: 1\n", p.Screen());
		// With none left, a throw made after the earlier kunai have had time to end must create no
		// kunai clone.
		p.Run("wait 50", "fire 2", "wait 1");
		Assert.Null(GameObject.Find("arrowRoot(Clone)"));
	}

	[Fact]
	public void AKunaiEndsAtItsRangeWithAShockWave() {
		// A 22-wide corridor leaves room past the kunai's range; the player's x after the pickup
		// is where the throw starts.
		Play p = Play.Level("######################", "#@k                  #", "######################").Run("axis Horizontal 1", "wait 3", "axis Horizontal 0");
		float x = Play.Tagged("Player").transform.position.x;
		p.Run("aim 20 1", "fire 2", "wait 10");
		// The shock wave must land 15 units along x from the player, the kunai's range, to two
		// decimal places.
		Assert.Equal(x + 15, GameObject.Find("shockWaveRoot(Clone)").transform.position.x, 2);
	}

	[Fact]
	public void ABombGoesOffAfterFiveSecondsAndItsBlastHurtsStunsBreaksAndChains() {
		// Player at (1, 2), b and m pickups at x 2 and x 3, a guard at (6, 2) and a sword at (8,
		// 1); walking right collects both weapons.
		Play p = Play.Level("##########", "#@bm  E  #", "#       G#", "##########").Run("axis Horizontal 1", "wait 10", "axis Horizontal 0");
		Choose(p, "mineIcon").Run("fire 2", "wait 1", "axis Horizontal -1", "wait 8", "axis Horizontal 0");
		Choose(p, "bombIcon").Run("fire 2", "wait 1", "axis Vertical -1", "wait 8", "axis Vertical 0");
		GameObject bomb = GameObject.Find("bombRoot(Clone)");
		// The bomb's distance to the player, taken after the player has stepped away, sets the
		// damage expected below.
		float distance = (Play.Tagged("Player").transform.position - bomb.transform.position).magnitude;
		// The bomb must still exist after this wait and be gone ten steps later, which bounds when
		// its fuse ends.
		p.Run("wait 235");
		Assert.True(bomb);
		p.Run("wait 10");
		Assert.False(bomb);
		p.Run("wait 30");
		// The blast must set off the mine as well.
		Assert.False(GameObject.Find("mineRoot(Clone)"));
		// Damage falls linearly from 10 at the bomb to 0 at 15 units and is truncated. At distance
		// 3, (1 - 3 / 15) * 10 = 8, which leaves 2 of the player's 10 life.
		Assert.Equal(10 - (int)((1 - distance / 15) * 10), Play.Player.GetLife());
		Assert.Null(Play.Tagged("Enemy"));
		// The blast must push the stunned guard off x 6.
		Assert.NotEqual(6, Play.Tagged("StunnedEnemy").transform.position.x);
		// The left outer wall at (0, 2) must break to Free, while the right one at (9, 2), out of
		// reach, stays an Obstacle; level is indexed [z, x].
		Assert.Equal(Type.Free, LevelManager.Get().level[2, 0].type);
		Assert.Equal(Type.Obstacle, LevelManager.Get().level[2, 9].type);
		// The broken wall's cell must get a suspicious clone under the dynamics parent.
		Assert.Contains(LevelManager.Get().GetDynamicsParent().GetComponentsInChildren<Transform>(),
			t => t.gameObject.name == "suspiciousRoot(Clone)" && Play.Cell(t.gameObject) == "0 2");
	}

	[Fact]
	public void AMineArmsAfterFiveSecondsAndGoesOffWhenSomethingMovesNearIt() {
		// The player picks up the mine at x 2 on row z 1, places it and walks right, far from it.
		Play p = Play.Level("##########", "#@m      #", "##########").Run("axis Horizontal 1", "wait 3", "axis Horizontal 0");
		Choose(p, "mineIcon").Run("fire 2", "wait 1", "axis Horizontal 1", "wait 25", "axis Horizontal 0");
		// While the mine arms, the screen shows a countdown that is already below 5 after the 25
		// steps.
		Assert.Contains("text: 4.", p.Screen());
		Assert.True(p.Until("text: Armed", 300));
		p.Run("wait 100");
		// An armed mine with nothing moving near it must not go off on its own.
		Assert.True(GameObject.Find("mineRoot(Clone)"));
		// Walking back toward the mine must set it off and leave a damage shock wave.
		p.Run("axis Horizontal -1", "wait 15", "axis Horizontal 0", "wait 60");
		Assert.False(GameObject.Find("mineRoot(Clone)"));
		Assert.NotNull(GameObject.Find("DamageShockWaveRoot(Clone)"));
	}

	[Fact]
	public void ABodyIsGrabbedCarriedDroppedAndThrownToBounceOffAWall() {
		// The slash leaves a stunned guard at (2, 2) in a 10-wide room.
		Play p = SlashAtTheDiagonal("##########", "# E      #", "#@       #", "##########");
		GameObject body = Play.Tagged("StunnedEnemy");
		p.Run("axis Horizontal 1", "wait 3", "axis Horizontal 0", "fire 3", "wait 1");
		// A fire 3 next to the body must grab it, which tags it suspicious.
		Assert.True(Utils.HasTag(body, "suspicious"));
		p.Run("axis Horizontal 1", "wait 20", "axis Horizontal 0", "wait 5");
		Vector3 player = Play.Tagged("Player").transform.position;
		// While carried, the body must stay within 0.7 of the player.
		Assert.InRange((body.transform.position - player).magnitude, 0, 0.7f);
		p.Run("fire 1", "wait 1");
		float dropped = body.transform.position.x;
		p.Run("axis Horizontal -1", "wait 10", "axis Horizontal 0");
		// After fire 1 drops it, the body must stay where it fell as the player walks away.
		Assert.Equal(dropped, body.transform.position.x, 3);
		// The body is grabbed again and thrown right with fire 2 toward the wall at x 9.
		p.Run("axis Horizontal 1", "wait 8", "axis Horizontal 0", "fire 3", "wait 1", "aim 9 1", "fire 2", "wait 1");
		InertObject inert = body.GetComponent<InertObject>();
		float speed = inert.GetSpeed().x;
		Assert.True(speed > 0);
		p.Run("wait 15");
		// After hitting the wall the body must move back left, slower than it was thrown, and stay
		// inside the walls.
		Assert.True(inert.GetSpeed().x < 0 && -inert.GetSpeed().x < speed);
		Assert.InRange(body.transform.position.x, 1, 8.5f);
	}
}
