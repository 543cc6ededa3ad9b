/*
 * Builds a fan of ray objects, one per whole degree from angleMin up to but not including angleMax
 * (91 rays with the defaults). Each frame it stretches every ray to the first physics hit, or to
 * fovDistance if nothing is hit. Global.showFOV turns the updates off, and SetMaterial recolours
 * every ray at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fov : MonoBehaviour {

	public float fovDistance = 20f;
	public float yRenderOffset = 0.1f;
	public float yPhysicsOffset; // esto no se toca, lo define el padre himself
	public int angleMin = -45, angleMax = 46;
	public bool autoUpdate = true;

	private float scaleFactor;
	private List<GameObject> rays = new List<GameObject>();
	private List<Renderer> rayRenderers = new List<Renderer>();

	public void SetMaterial(Material m)
	{
		foreach(Renderer r in rayRenderers)
			r.material = m;
	}

	public void UpdateFOV()
	{
		int i = 0;
		// Walks the same angle range as Awake, so the index i lines up with the rays list.
		for(int angle = angleMin; angle < angleMax; angle++){
			RaycastHit hit;
			if (Physics.Raycast(transform.position + Vector3.up*yPhysicsOffset, rays[i].transform.forward, out hit, fovDistance,
			                    ~Utils.GetShockWaveMask())){
				// scaleFactor undoes the parent's x scale, so the ray's length matches the world
				// hit distance.
				rays[i].transform.localScale = Vector3.one*hit.distance*scaleFactor;
			}
			else{
				rays[i].transform.localScale = Vector3.one*fovDistance*scaleFactor;
			}
			i++;
		}
	}

	// Use this for initialization
	void Awake () {
	
		scaleFactor = 1f/transform.parent.localScale.x;

		for(int angle = angleMin; angle < angleMax; angle++){
			Quaternion q = transform.rotation * Quaternion.Euler(0, angle, 0);

			GameObject ray = (GameObject) Instantiate(Resources.Load("Prefabs/Utils/fovRayRoot"),
				 transform.position+Vector3.up*yRenderOffset, q);

			ray.transform.parent = this.transform;
			ray.transform.localScale = Vector3.one*fovDistance*scaleFactor;

			rays.Add(ray);
			rayRenderers.Add(ray.GetComponentInChildren<Renderer>());
		}

	}
	
	// Update is called once per frame
	void Update () {

		if(Global.showFOV == false)
			return;

		if(autoUpdate)
			UpdateFOV();

	}
}
