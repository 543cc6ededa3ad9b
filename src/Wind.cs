/*
 * Sways an object in a small horizontal circle around its starting position and swings its yaw
 * back and forth. The phase comes from its position plus noise, so nearby objects move out of
 * step.
 */
using UnityEngine;

public class Wind : MonoBehaviour {

	private float posRadius = 0.2f;
	private float rotAmplitude = 20f;
	
	private Vector3 pos0;
	private Quaternion rot0;
	private float timeOffset;
	
	// Use this for initialization
	void Start () {
		pos0 = transform.position;
		rot0 = transform.rotation;
		timeOffset = transform.position.x + transform.position.z + Random.Range(-0.5f, 0.5f);
		posRadius = Random.Range(0.05f, 0.08f)*transform.localScale.x;
		// The integer overload gives a whole number of degrees from 0 to 19.
		rotAmplitude = Random.Range(0, 20);
	}
	
	// Update is called once per frame
	void Update () {
		
		float t = Time.time + timeOffset;
		Vector3 offsetPos = new Vector3(Mathf.Cos(t), 0, Mathf.Sin(t));
		transform.position = pos0 + posRadius*offsetPos;
		
		float offsetRot = Mathf.Cos(t)*(rotAmplitude);
		transform.rotation = Quaternion.Euler(0f, rot0.eulerAngles.y + offsetRot, 0f);
	}
}
