/*
 * Holds one level grid cell: its scene object, its Type and an optional prefab name, defaulting to
 * an empty Free cell with no object.
 */
using UnityEngine;

public class Block {

	public GameObject go;
	public Type type;
	public string prefab;
	
	public Block(){
		go = null;
		type = Type.Free;
		prefab = null;
	}

	public Block(GameObject go, Type type){
		this.go = go;
		this.type = type;
		this.prefab = null;
	}

	public Block(GameObject go, Type type, string prefab){
		this.go = go;
		this.type = type;
		this.prefab = prefab;
	}
}
