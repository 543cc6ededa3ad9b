/*
 * Returns a ground tile to the pool once its rounded offset from the camera exceeds 25 in x or 15
 * in z, first clearing its backgroundLevel cell, which is indexed [z, x].
 */
using UnityEngine;

public class Ground : MonoBehaviour {

	private int radiusX = 25;
	private int radiusY = 15;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 v = transform.position - Camera.main.transform.position;
		int dx = Mathf.Abs(Mathf.RoundToInt(v.x));
		int dy = Mathf.Abs(Mathf.RoundToInt(v.z));

		if(dx > radiusX || dy > radiusY){
			gameObject.SetActive(false);

			int x, y;
			x = Mathf.RoundToInt(transform.position.x);
			y = Mathf.RoundToInt(transform.position.z);
			LevelManager.Get().backgroundLevel[y, x].go = null;

			PoolManager.Destroy(gameObject);
		}
	}
}
