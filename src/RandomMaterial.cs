using UnityEngine;

/// <summary>
/// Picks a material at start from ascending thresholds: r = 0.5 with thresholds {0.3, 1} selects
/// material 1, and no match keeps the default.
/// </summary>
public class RandomMaterial : MonoBehaviour {

	public Material[] materials;
	public float[] randomThreshold;

	void Start () {
		float r = Random.Range(0, 1.0f);
		for(int i = 0; i < randomThreshold.Length; i++) {
			if(r < randomThreshold[i]) {				
				GetComponentInChildren<Renderer>().material = materials[i];
				return;
			}
		}
	}
	
	void Update () {
	
	}
}
