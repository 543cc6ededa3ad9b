using UnityEngine;

/// <summary>
/// Removes its object delay seconds after it starts.
/// </summary>
public class DelayedKill : MonoBehaviour {

	public float delay = 10f;

	// Use this for initialization
	void Start () {
		Destroy(gameObject, delay);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
