/*
 * Grows a flat ring to diameter 2·radius over radius/speed seconds while fading its tint from
 * opaque to clear, then destroys itself.
 */
using UnityEngine;

public class ShockWave : MonoBehaviour {

	public float radius = 5f;
	public float speed = 10f;
	private float start;
	private float duration;

	// Use this for initialization
	void Start () {

		start = Time.time;
		duration = radius / speed;
		transform.localScale = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
	
		// t runs from 0 to 1 over the ring's lifetime.
		float t = (Time.time - start) / duration;
		transform.localScale = new Vector3(radius * t * 2f, 1f, radius * t * 2f);
		GetComponentInChildren<Renderer>().material.SetColor("_TintColor",
                          new Color(1f, 1f, 1f, 1f - t));

		if(t > 1f)
			Destroy(gameObject);
	}
}
