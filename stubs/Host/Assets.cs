// Stand-in for the engine's editor-made assets: the table that Resources.Load reads. Each prefab is
// built in its plainest working form (shared/prefabs.md): the components the scripts look up, the
// children they find by name, tags, layers and the public values they depend on. Art is blank.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Assets
{
	const int ground = 9, shockWave = 10, suspicious = 11;

	static Dictionary<string, Func<UnityEngine.Object>> table = new Dictionary<string, Func<UnityEngine.Object>> {
		{ "Prefabs/Utils/menuManager", () => { GameObject go = Root("Prefabs/Utils/menuManager", "MenuManager"); go.AddComponent<MenuManager>().back = Texture("back"); return go; } },
		{ "Prefabs/Utils/levelManager", () => { GameObject go = Root("Prefabs/Utils/levelManager", "LevelManager"); go.AddComponent<LevelManager>().mouseCursor = Texture("mouseCursor"); return go; } },
		{ "Prefabs/Utils/poolManager", () => { GameObject go = Root("Prefabs/Utils/poolManager", "PoolManager"); go.AddComponent<PoolManager>(); return go; } },
		{ "Prefabs/Utils/mainCamera", MainCameraPrefab },
		{ "Prefabs/Utils/defaultLight", () => Root("Prefabs/Utils/defaultLight") },
		{ "Prefabs/Utils/fovRayRoot", () => Mesh(Root("Prefabs/Utils/fovRayRoot"), '\0') },
		{ "Prefabs/Utils/suspiciousRoot", () => { GameObject go = Mesh(Box(Root("Prefabs/Utils/suspiciousRoot", "Untagged", suspicious), true), '?'); Child(go, "suspicious", 0); return go; } },
		{ "Prefabs/Utils/Sounds/slashSoundRoot", SlashSoundPrefab },
		{ "Prefabs/Characters/playerRoot", PlayerPrefab },
		{ "Prefabs/Characters/ennemyRoot", EnemyPrefab },
		{ "Prefabs/Characters/stunnedEnemyRoot", () => { GameObject go = Root("Prefabs/Characters/stunnedEnemyRoot", "StunnedEnemy"); go.AddComponent<CharacterController>(); go.AddComponent<InertObject>(); return Mesh(go, 'x'); } },
		{ "Prefabs/Architecture/wallRoot", () => Mesh(Box(Root("Prefabs/Architecture/wallRoot", "Wall"), false), '#') },
		{ "Prefabs/Architecture/pathRoot", PathPrefab },
		{ "Prefabs/Architecture/groundRoot", () => { GameObject go = Root("Prefabs/Architecture/groundRoot", "Untagged", ground); go.AddComponent<Ground>(); return Mesh(go, ' '); } },
		{ "Prefabs/Nature/trunkRoot", () => { GameObject go = Box(Root("Prefabs/Nature/trunkRoot"), false); go.AddComponent<Trunk>().leavesPrefab = (GameObject)Resources.Load("Prefabs/Nature/leavesRoot"); return Mesh(go, 'T'); } },
		{ "Prefabs/Nature/leavesRoot", () => { GameObject go = Root("Prefabs/Nature/leavesRoot"); go.AddComponent<Wind>(); return Mesh(go, '\0'); } },
		{ "Prefabs/Items/goalRoot", () => { GameObject go = Root("Prefabs/Items/goalRoot"); go.AddComponent<Goal>(); return Mesh(go, 'G'); } },
		{ "Prefabs/Items/arrowPickUpRoot", () => PickUpPrefab("arrowPickUpRoot", PickUp.PickUpType.Ammo, Player.Weapon.Kunai, 5, 'k') },
		{ "Prefabs/Items/bombPickUpRoot", () => PickUpPrefab("bombPickUpRoot", PickUp.PickUpType.Ammo, Player.Weapon.Bomb, 1, 'b') },
		{ "Prefabs/Items/minePickUpRoot", () => PickUpPrefab("minePickUpRoot", PickUp.PickUpType.Ammo, Player.Weapon.Mine, 1, 'm') },
		{ "Prefabs/Items/lifePickUpRoot", () => PickUpPrefab("lifePickUpRoot", PickUp.PickUpType.Life, Player.Weapon.Kunai, 3, 'h') },
		{ "Prefabs/Items/bombRoot", () => BombPrefab("bombRoot", Bomb.BombType.Timer, 'B') },
		{ "Prefabs/Items/mineRoot", () => { GameObject go = BombPrefab("mineRoot", Bomb.BombType.Proximity, 'M'); Child(go, "fov", 0).AddComponent<Fov>(); return go; } },
		{ "Prefabs/arrowRoot", () => { GameObject go = Root("Prefabs/arrowRoot"); go.AddComponent<Bullet>(); return go; } },
		{ "Prefabs/bulletRoot", () => { GameObject go = Root("Prefabs/bulletRoot"); go.AddComponent<Bullet>(); return go; } },
		{ "Prefabs/Effects/bulletParticles", () => { GameObject go = Root("Prefabs/Effects/bulletParticles"); go.AddComponent<DelayedKill>().delay = 1; return go; } },
		{ "Prefabs/Effects/wallParticlesRoot", () => { GameObject go = Root("Prefabs/Effects/wallParticlesRoot"); go.AddComponent<DelayedKill>().delay = 1; return go; } },
		{ "Prefabs/Effects/shockWaveRoot", () => { GameObject go = Box(Root("Prefabs/Effects/shockWaveRoot", "ShockWave", shockWave), true); go.AddComponent<ShockWave>(); return Mesh(go, '\0'); } },
		{ "Prefabs/Effects/DamageShockWaveRoot", () => { GameObject go = Box(Root("Prefabs/Effects/DamageShockWaveRoot", "ShockWave", shockWave), true); go.AddComponent<DamageShockWave>(); return Mesh(go, '\0'); } },
		{ "Materials/fov", () => new Material { name = "fov" } },
		{ "Materials/seenFov", () => new Material { name = "seenFov" } },
		{ "Materials/searchFov", () => new Material { name = "searchFov" } },
		{ "baseSkin", () => new GUISkin { name = "baseSkin" } },
	};

	/// <summary>Builds the asset at that path; Resources.Load keeps it, so it is built once.</summary>
	public static UnityEngine.Object Load(string path) {
		Func<UnityEngine.Object> build;
		return table.TryGetValue(path, out build) ? build() : null;
	}

	static GameObject Root(string path, string tag = "Untagged", int layer = 0) {
		GameObject go = Engine.Asset(System.IO.Path.GetFileName(path));
		go.tag = tag;
		go.layer = layer;
		return go;
	}

	static GameObject Child(GameObject parent, string name, float y) {
		GameObject go = Engine.Asset(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(0, y, 0);
		return go;
	}

	/// <summary>A child named mesh whose renderer carries the glyph of the Host's top view.</summary>
	static GameObject Mesh(GameObject go, char glyph) {
		MeshRenderer r = Child(go, "mesh", 0).AddComponent<MeshRenderer>();
		// Each material is made without a shader. Unity's Material has no constructor without
		// arguments; it takes a Shader or another Material.
		r.material = new Material();
		r.glyph = glyph;
		return go;
	}

	static GameObject Box(GameObject go, bool trigger) {
		// A bare Collider is added here. In Unity, Collider is an abstract base, and AddComponent
		// refuses it.
		go.AddComponent<Collider>().isTrigger = trigger;
		return go;
	}

	static Texture2D Texture(string name) {
		return new Texture2D(1, 1) { name = name };
	}

	static GUISkin Skin() {
		return (GUISkin)Resources.Load("baseSkin");
	}

	static GameObject MainCameraPrefab() {
		GameObject go = Root("Prefabs/Utils/mainCamera", "MainCamera");
		Camera c = go.AddComponent<Camera>();
		c.orthographicSize = 10;
		c.farClipPlane = 1000;
		go.AddComponent<CameraControl>();
		go.transform.localRotation = Quaternion.Euler(90, 0, 0);
		return go;
	}

	static GameObject SlashSoundPrefab() {
		GameObject go = Root("Prefabs/Utils/Sounds/slashSoundRoot");
		go.AddComponent<AudioSource>();
		RandomSound s = go.AddComponent<RandomSound>();
		s.volumeMin = 0.8f;
		s.volumeMax = 1;
		s.pitchMin = 0.9f;
		s.pitchMax = 1.1f;
		go.AddComponent<DelayedKill>().delay = 1;
		return go;
	}

	static GameObject PlayerPrefab() {
		GameObject go = Root("Prefabs/Characters/playerRoot", "Player");
		go.AddComponent<CharacterController>();
		go.AddComponent<InertObject>();
		go.AddComponent<Speaker>();
		Player p = go.AddComponent<Player>();
		p.skin = Skin();
		foreach(FieldInfo f in typeof(Player).GetFields()) {
			if(f.FieldType == typeof(Texture2D)) {
				f.SetValue(p, Texture(f.Name));
			}
		}
		Child(go, "slashRoot", 0.5f).AddComponent<TrailRenderer>();
		Child(go, "leftHand", 0.5f);
		Child(go, "rightHand", 0.5f);
		return Mesh(go, '@');
	}

	static GameObject EnemyPrefab() {
		GameObject go = Box(Root("Prefabs/Characters/ennemyRoot", "Enemy"), false);
		// The size set here belongs to the stub's Collider. Unity's Collider has no size; concrete
		// kinds such as BoxCollider do.
		go.GetComponent<Collider>().size = new Vector3(0.6f, 1, 0.6f);
		go.AddComponent<Speaker>();
		go.AddComponent<Enemy>().skin = Skin();
		Child(go, "fieldOfViewRoot", 0).AddComponent<Fov>().yPhysicsOffset = 0.5f;
		return Mesh(go, 'E');
	}

	static GameObject PathPrefab() {
		GameObject go = Root("Prefabs/Architecture/pathRoot", "Untagged", ground);
		go.AddComponent<RandomRotation>();
		RandomMaterial m = go.AddComponent<RandomMaterial>();
		m.materials = new Material[] { new Material(), new Material() };
		m.randomThreshold = new float[] { 0.5f, 1 };
		return Mesh(go, '.');
	}

	static GameObject PickUpPrefab(string name, PickUp.PickUpType type, Player.Weapon weapon, int value, char glyph) {
		GameObject go = Root("Prefabs/Items/" + name);
		PickUp p = go.AddComponent<PickUp>();
		p.type = type;
		p.weaponType = weapon;
		p.val = value;
		return Mesh(go, glyph);
	}

	static GameObject BombPrefab(string name, Bomb.BombType type, char glyph) {
		GameObject go = Box(Root("Prefabs/Items/" + name, "Bomb"), false);
		Bomb b = go.AddComponent<Bomb>();
		b.type = type;
		b.skin = Skin();
		return Mesh(go, glyph);
	}
}
