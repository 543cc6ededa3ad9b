/*
 * Scatters 50 copies of leavesPrefab at start, each within r horizontally and 1.5 to 2 units up,
 * with random yaw, a scale of 1 to 2.5 and a red tint.
 */
using UnityEngine;

public class Trunk : MonoBehaviour {

	public GameObject leavesPrefab;
	private float r = 3f;

	// Use this for initialization
	void Start () {
	
		for(int i = 0; i < 50; i++){

			float offsetX = Random.Range(-r, r);
			float offsetY = Random.Range(1.5f, 2f);
			float offsetZ = Random.Range(-r, r);
			float scale = Random.Range(1f, 2.5f);

			Vector2 offset = Random.insideUnitCircle * r;
			GameObject o = (GameObject)Instantiate(leavesPrefab, 
			     transform.position + new Vector3(offset[0], offsetY, offset[1]), 
			     Quaternion.Euler(0f, Random.Range(0, 360), 0f));
			o.transform.parent = this.transform;
			o.transform.localScale = Vector3.one*scale;

			int tintLevel = Random.Range(0, 4);
			float f = 0.2f;
			// The integer tintLevel is 0 to 3 and lowers green and blue by 0.2 per step, so level
			// 3 gives (1, 0.4, 0.4).
			Color c = new Color(1f, 1f-(tintLevel*f), 1f-(tintLevel*f));
			o.GetComponentInChildren<MeshRenderer>().material.color = c;

		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
