/*
 * Builds a playable grid level from a PNG image, one cell per pixel, and then streams ground tiles
 * around the player. Awake keeps every PNG under Levels that passes CheckLevel. LoadLevel replaces
 * the previous scene roots, maps each pixel color to a prefab, and fills level and
 * backgroundLevel, whose [row, column] indices match world z and x. Placed objects go under a
 * "level" root and pooled ground tiles under "levelDynamics". After loading, Update keeps a window
 * of ground tiles around the player through PoolManager: it spawns tiles on the window's edge and
 * returns those just outside it to the pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Placed objects indexed [row, column]; the row is the image row and world z, the column is
	/// world x.
	/// </summary>
	public Block[,] level;
	/// <summary>
	/// Ground layer with the same shape as level; each cell names the ground prefab and holds a
	/// live object only while it is inside the player's window.
	/// </summary>
	public Block[,] backgroundLevel;
	public Texture2D mouseCursor;
	/// <summary>
	/// Reference pixel colors compared by colorEqual; each one selects a prefab in CreateObject,
	/// and any other color leaves an empty free cell.
	/// </summary>
	public static Color playerColor = Color.blue;
	public static Color enemyColor = Color.red;
	public static Color wallColor = new Color(0.5f, 0.5f, 0.5f);
	public static Color pathColor = new Color(1, 1, 0);
	public static Color goalColor = new Color(1, 1, 1);
	public static Color lifeColor = new Color(1, 0, 1);
	public static Color arrowColor = new Color(1, 0.25f, 1);
	public static Color bombColor = new Color(1, 0.5f, 1);
	public static Color mineColor = new Color(1, 0.75f, 1);
	public static Color cherryTreeColor = new Color(0, 1, 0.5f);

	/// <summary>
	/// Pixels of the last loaded image in row-major order, width entries per row.
	/// </summary>
	private Color[] colors;
	private string fileName;
	private List<string> levelNames;
	private GameObject dynamicsParent;
	private GameObject player;
	/// <summary>
	/// True while LoadLevel rebuilds the grids, so Update skips streaming meanwhile.
	/// </summary>
	private bool loading;
	/// <summary>
	/// Half-size of the ground window in cells; 20 and 15 give a 41 by 31 cell window centred on
	/// the player.
	/// </summary>
	private int radiusX = 20, radiusY = 15;
	private int nbGoalsMax = 0;
	/// <summary>
	/// Column and row of the player pixel found by the most recent CheckLevel call.
	/// </summary>
	private int initPlayerX;
	private int initPlayerY;

	public int GetNbGoalsMax() {
		return nbGoalsMax;
	}

	public int GetWidth() {
		return level.GetLength(1);
	}

	public int GetHeight() {
		return level.GetLength(0);
	}

	public GameObject GetDynamicsParent() {
		return dynamicsParent;
	}

	public String GetLevelName() {
		return fileName;
	}

	/// <summary>
	/// Returns the LevelManager on the object tagged "LevelManager", creating one from the prefab
	/// resource when none is in the scene.
	/// </summary>
	public static LevelManager Get() {
		GameObject levelManager = GameObject.FindGameObjectWithTag("LevelManager");
		if(levelManager == null) {
			levelManager = (GameObject)(Instantiate(Resources.Load("Prefabs/Utils/levelManager")));
		}
		return levelManager.GetComponent<LevelManager>();
	}

	public List<String> GetLevelList() {
		return levelNames;
	}

	private void LoadLevelList() {
		// Paths are read from the Levels folder relative to the working directory. Sorting fixes
		// the order that the menu and LoadNextLevel use.
		levelNames = new List<string>(Directory.GetFiles("Levels", "*.png"));
		levelNames.Sort();
		// CheckLevel returns a texture or null, and Unity's object-to-bool conversion treats null
		// as false. Files that fail to decode, or that lack exactly one player pixel, are
		// therefore dropped.
		levelNames.RemoveAll(s => !CheckLevel(s));
		Debug.Log("Found " + levelNames.Count + " levels");
	}

	private bool colorEqual(Color c, Color refC) {
		// Per-channel tolerance lets decoded colors that differ slightly from a reference still
		// match; alpha is ignored.
		float epsilon = 0.005874694f;
		return Mathf.Abs(c.r - refC.r) < epsilon
				&& Mathf.Abs(c.g - refC.g) < epsilon
				&& Mathf.Abs(c.b - refC.b) < epsilon;
	}

	/// <summary>
	/// Given a resource path, instantiates the prefab at (x, 0, y) under parent; given null, stores
	/// an empty cell. In both cases level[y, x] is overwritten.
	/// </summary>
	private GameObject CreateObject(int x, int y, String name, Type type, Transform parent) {
		GameObject go = null;
		if(name != null) {
			go = ((GameObject)Instantiate(Resources.Load(name), new Vector3(x, 0, y), Quaternion.identity));
			go.transform.parent = parent;
		}
		level[y, x] = new Block(go, type, name);
		return go;
	}

	/// <summary>
	/// The first reference color that matches decides the prefab and cell type, and unmatched
	/// colors become empty free cells. Every cell also gets a ground entry that has no object yet.
	/// </summary>
	private void CreateObject(int x, int y, Color c, Transform p) {
		if(colorEqual(c, playerColor)) {
			// Kept so the ground window can follow this object.
			player = CreateObject(x, y, "Prefabs/Characters/playerRoot", Type.Free, p);
		} else if(colorEqual(c, enemyColor)) {
			CreateObject(x, y, "Prefabs/Characters/ennemyRoot", Type.Free, p);
		} else if(colorEqual(c, wallColor)) {
			CreateObject(x, y, "Prefabs/Architecture/wallRoot", Type.Obstacle, p);
		} else if(colorEqual(c, pathColor)) {
			CreateObject(x, y, "Prefabs/Architecture/pathRoot", Type.Path, p);
		} else if(colorEqual(c, goalColor)) {
			CreateObject(x, y, "Prefabs/Items/goalRoot", Type.Free, p);
			nbGoalsMax++;
		} else if(colorEqual(c, arrowColor)) {
			CreateObject(x, y, "Prefabs/Items/arrowPickUpRoot", Type.Free, p);
		} else if(colorEqual(c, lifeColor)) {
			CreateObject(x, y, "Prefabs/Items/lifePickUpRoot", Type.Free, p);
		} else if(colorEqual(c, mineColor)) {
			CreateObject(x, y, "Prefabs/Items/minePickUpRoot", Type.Free, p);
		} else if(colorEqual(c, bombColor)) {
			CreateObject(x, y, "Prefabs/Items/bombPickUpRoot", Type.Free, p);
		} else if(colorEqual(c, cherryTreeColor)) {
			CreateObject(x, y, "Prefabs/Nature/trunkRoot", Type.Obstacle, p);
		} else {
			CreateObject(x, y, null, Type.Free, p);
		}
		// Ground objects are spawned later, on demand, by the window loaders.
		backgroundLevel[y, x] = new Block(null, Type.Free, "Prefabs/Architecture/groundRoot");
	}

	/// <summary>
	/// Decodes the file and counts the pixels that match playerColor. Returns the texture only when
	/// there is exactly one; the caller then owns it and must destroy it. Returns null on a decode
	/// failure or on zero or several players.
	/// </summary>
	public Texture2D CheckLevel(String fileName) {
		// The size is a placeholder; LoadImage resizes the texture to fit the image.
		Texture2D tex = new Texture2D(4, 4);
		if(!tex.LoadImage(File.ReadAllBytes(fileName))) {
			Destroy(tex);
			return null;
		}
		Color[] colors = tex.GetPixels();
		int width = tex.width;
		int playerCount = 0;
		for(int i = 0; i < tex.height; i++) {
			for(int j = 0; j < tex.width; j++) {
				// Pixel (j, i) is at index i * width + j; with width 8, column 3 of row 2 is index
				// 19.
				if(colorEqual(colors[i * width + j], playerColor)) {
					initPlayerX = j;
					initPlayerY = i;
					playerCount++;
				}
			}
		}
		if(playerCount == 1) {
			return tex;
		}
		Debug.Log("Not one player on level " + fileName);
		Destroy(tex);
		return null;
	}

	/// <summary>
	/// Returns false early when the file fails CheckLevel; otherwise rebuilds both grids and the
	/// scene roots from the image.
	/// </summary>
	public bool LoadLevel(String fileName) {
		loading = true;
		
		Texture2D tex = CheckLevel(fileName);
		if(tex == null) {
			return false;
		}

		Time.timeScale = 1;

		// Pooled ground tiles sit under the old levelDynamics object destroyed below, so the pool
		// drops its references to them before they are destroyed.
		PoolManager.Clear();

		this.fileName = fileName;


		dynamicsParent = GameObject.Find("levelDynamics");
		if(dynamicsParent != null) {
			// DestroyImmediate removes the old root now rather than at the end of the frame, so
			// later lookups by name find only the new root.
			DestroyImmediate(dynamicsParent);
		}
		dynamicsParent = new GameObject("levelDynamics");

		GameObject levelRoot = GameObject.Find("level");
		if(levelRoot != null) {
			DestroyImmediate(levelRoot);
		}
		levelRoot = new GameObject("level");

		level = new Block[tex.height, tex.width];
		backgroundLevel = new Block[tex.height, tex.width];
		nbGoalsMax = 0;


		DateTime startTime = DateTime.Now;
		colors = tex.GetPixels();
		int width = tex.width;

		for(int i = 0; i < tex.height; i++) {
			for(int j = 0; j < width; j++) {
				CreateObject(j, i, colors[i * width + j], levelRoot.transform);
			}
		}
		double time = (DateTime.Now - startTime).TotalSeconds;
		Debug.Log("Loaded in " + time + " s ie " + time / (tex.height * tex.width) + " s/pixel");

		GameObject go = (GameObject)(Instantiate(Resources.Load("Prefabs/Utils/mainCamera")));
		go.transform.parent = levelRoot.transform;
		go = (GameObject)(Instantiate(Resources.Load("Prefabs/Utils/defaultLight")));
		go.transform.parent = levelRoot.transform;
		go = (GameObject)(Instantiate(Resources.Load("Prefabs/Architecture/groundRoot")));
		// One ground plane covers the grid. Cells lie at 0 to width-1, so for width 10 the centre
		// is 4.5; the scale and texture tiling give one texture repeat per cell.
		go.transform.position = new Vector3(0.5f * tex.width - 0.5f, 0, 0.5f * tex.height - 0.5f);
		go.transform.localScale = new Vector3(tex.width, 1, tex.height);
		go.transform.parent = levelRoot.transform;
		go.GetComponentInChildren<Renderer>().material.mainTextureScale = new Vector2(tex.width, tex.height);
		Destroy(tex);

		// Fills the whole window once; later frames only maintain its edges.
		FirstLocalBackgroundLoad(player);
		loading = false;
		return true;
	}

	public bool ReLoadLevel() {
		return LoadLevel(fileName);
	}

	/// <summary>
	/// Returns false when the current file is the last one in the list or is not in it.
	/// </summary>
	public bool LoadNextLevel() {
		for(int i = 0; i < levelNames.Count; i++) {
			if(levelNames[i] == fileName && i < levelNames.Count - 1) {
				fileName = levelNames[i + 1];
				return LoadLevel(fileName);
			}
		}
		return false;
	}

	public bool IsLastLevel() {
		// Throws when the level list is empty.
		return fileName == levelNames[levelNames.Count - 1];
	}
	
	void Awake() {
		LoadLevelList();
	}

	/// <summary>
	/// Puts a pooled ground tile, turned by a random multiple of 90 degrees, in every empty cell of
	/// the window. The bounds are clamped to the grid and the upper bounds are exclusive: at x = 5
	/// with width 100, columns 0 to 25 are filled.
	/// </summary>
	void FirstLocalBackgroundLoad(GameObject player) {
		int minX = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.x) - radiusX, 0, level.GetLength(1));
		int maxX = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.x) + radiusX + 1, 0, level.GetLength(1));
		int minZ = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.z) - radiusY, 0, level.GetLength(0));
		int maxZ = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.z) + radiusY + 1, 0, level.GetLength(0));

		for(int i = minZ; i < maxZ; i++) {
			for(int j = minX; j < maxX; j++) {
				if(backgroundLevel[i, j].go == null) {
					GameObject go = PoolManager.Instantiate(backgroundLevel[i, j].prefab, new Vector3(j, 0, i), Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
					go.transform.parent = dynamicsParent.transform;
					backgroundLevel[i, j].go = go;
				}
			}
		}
	}

	/// <summary>
	/// Spawns tiles only on the window's outermost rows and columns, then pools any tile on the
	/// ring one cell beyond. Working on the borders alone keeps the interior filled as long as the
	/// window moves at most one cell between frames.
	/// </summary>
	void LocalBackgroundLoad(GameObject player) {
		int minX = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.x) - radiusX, 0, level.GetLength(1));
		int maxX = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.x) + radiusX + 1, 0, level.GetLength(1));
		int minZ = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.z) - radiusY, 0, level.GetLength(0));
		int maxZ = Mathf.Clamp(Mathf.RoundToInt(player.transform.position.z) + radiusY + 1, 0, level.GetLength(0));
		for(int j = minX; j < maxX; j++) {
			if(backgroundLevel[minZ, j].go == null) {
				GameObject go = PoolManager.Instantiate(backgroundLevel[minZ, j].prefab, new Vector3(j, 0, minZ), Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
				go.transform.parent = dynamicsParent.transform;
				backgroundLevel[minZ, j].go = go;
			}
			if(backgroundLevel[maxZ - 1, j].go == null) {
				GameObject go = PoolManager.Instantiate(backgroundLevel[maxZ - 1, j].prefab, new Vector3(j, 0, maxZ - 1), Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
				go.transform.parent = dynamicsParent.transform;
				backgroundLevel[maxZ - 1, j].go = go;
			}
		}
		for(int i = minZ; i < maxZ; i++) {
			if(backgroundLevel[i, minX].go == null) {
				GameObject go = PoolManager.Instantiate(backgroundLevel[i, minX].prefab, new Vector3(minX, 0, i), Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
				go.transform.parent = dynamicsParent.transform;
				backgroundLevel[i, minX].go = go;
			}
			if(backgroundLevel[i, maxX - 1].go == null) {
				GameObject go = PoolManager.Instantiate(backgroundLevel[i, maxX - 1].prefab, new Vector3(maxX -1, 0, i), Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
				go.transform.parent = dynamicsParent.transform;
				backgroundLevel[i, maxX - 1].go = go;
			}
		}

		//clear 
		int minLX = Mathf.Clamp(Mathf.RoundToInt(minX - 1), 0, level.GetLength(1));
		// The removal ring lies one cell outside the spawn window on each side, clamped to the
		// grid.
		int maxLX = Mathf.Clamp(Mathf.RoundToInt(maxX + 1), 0, level.GetLength(1));
		int minLZ = Mathf.Clamp(Mathf.RoundToInt(minZ - 1), 0, level.GetLength(0));
		int maxLZ = Mathf.Clamp(Mathf.RoundToInt(maxZ + 1), 0, level.GetLength(0));
		for(int j = minLX; j < maxLX; j++) {
			if(backgroundLevel[minLZ, j].go != null) {
				PoolManager.Destroy(backgroundLevel[minLZ, j].go);
				backgroundLevel[minLZ, j].go = null;
			}
			if(backgroundLevel[maxLZ - 1, j].go != null) {
				PoolManager.Destroy(backgroundLevel[maxLZ - 1, j].go);
				backgroundLevel[maxLZ - 1, j].go = null;
			}
		}
		for(int i = minLZ; i < maxLZ; i++) {
			if(backgroundLevel[i, minLX].go != null) {				
				PoolManager.Destroy(backgroundLevel[i, minLX].go);
				backgroundLevel[i, minLX].go = null;
			}
			if(backgroundLevel[i, maxLX - 1].go != null) {
				PoolManager.Destroy(backgroundLevel[i, maxLX - 1].go);
				backgroundLevel[i, maxLX - 1].go = null;
			}
		}
	}

	void Start() {
		// The system cursor is hidden because OnGUI draws mouseCursor in its place.
		Screen.showCursor = false;
	}
	
	void Update() {
		if(loading || player == null) {
			return;
		}
		LocalBackgroundLoad(player);
	}

	void OnGUI() {
		// Input measures y from the bottom of the screen and GUI from the top, hence the flip.
		Vector3 mPos = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0);
		GUI.DrawTexture(new Rect(mPos.x, mPos.y, 64, 64), mouseCursor);
	}
}
