/*
 * Keeps inactive objects in lists keyed by prefab name, and Instantiate hands out the oldest
 * stored object before creating a new one. The keys match because Instantiate uses the last part
 * of the resource path and Destroy strips "(Clone)" from the object's name. The lists are static,
 * so they outlive a level until Clear is called.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

// instead of destroying one Instantiated object to the pool 
// the method destroy simply desactivate those object 
// and it's only when it's instantiated again that it it's reactivted
// thus avoiding memory leak
public class PoolManager : MonoBehaviour {
	private static Dictionary<String, List<GameObject>> dico = new Dictionary<String, List<GameObject>>();
	public static GameObject poolManager = null;

	public static PoolManager Get() {
		GameObject poolManager = GameObject.FindGameObjectWithTag("PoolManager");
		if(poolManager == null) {
			poolManager = (GameObject)(Instantiate(Resources.Load("Prefabs/Utils/poolManager")));
		}
		return poolManager.GetComponent<PoolManager>();
	}

	public static void Destroy(GameObject go) {
		go.SetActive(false);
		Debug.DrawLine(go.transform.position + Vector3.up, go.transform.position + 0.5f * Vector3.right + Vector3.up, Color.red, 5);
		String goName = Utils.GetPrefabName(go);
		if(!dico.ContainsKey(goName)) {
			dico.Add(goName, new List<GameObject>());
		}
		dico[goName].Add(go);
	}

	public static GameObject Instantiate(String name, Vector3 pos, Quaternion rot) {
		String prefabName = Path.GetFileName(name);
		GameObject go;
		// For "Prefabs/Architecture/groundRoot" the key is "groundRoot".
		if(dico.ContainsKey(prefabName) && dico[prefabName].Count > 0) {
			go = dico[prefabName][0];
			dico[prefabName].RemoveAt(0);
		} else {
			// Falls back to Unity's own Instantiate when nothing of that prefab is stored.
			go = (GameObject)(Instantiate(Resources.Load(name)));
		}
		go.transform.position = pos;
		go.transform.rotation = rot;
		go.SetActive(true);
		Debug.DrawLine(pos, pos + 0.5f * Vector3.right, Color.green, 5);
		return go;
	}

	/// <summary>
	/// Drops the references without destroying the objects.
	/// </summary>
	public static void Clear() {
		dico.Clear();
	}

	void Awake() {
		poolManager = GameObject.FindGameObjectWithTag("PoolManager");
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
