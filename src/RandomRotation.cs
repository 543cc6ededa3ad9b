using UnityEngine;

/// <summary>
/// Turns the object to a random multiple of 90 degrees at start.
/// </summary>
public class RandomRotation : MonoBehaviour {

	void Start () {
		transform.rotation = Quaternion.Euler(0, Random.Range(0, 4) * 90, 0);
	}
	
	void Update () {
	
	}
}
