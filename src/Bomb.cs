/*
 * Counts down a bomb and detonates it. A Timer bomb explodes when its duration runs out. A
 * Proximity bomb instead records, at that moment, the positions of the colliders it can see within
 * proximityRadius, then explodes if any visible collider is new or has moved more than 0.5 units.
 * Boom removes the bomb and spawns particles and a DamageShockWave of the given radius under
 * levelDynamics. OnGUI draws the remaining seconds, or "Armed", above the bomb, and Inactive bombs
 * skip both updating and drawing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : MonoBehaviour {

	public enum BombType{
		Timer,
		Proximity,
		Triggered,
		Inactive
	};

	public GUISkin skin;

	public BombType type;
	public float proximityRadius = 2f;
	public float radius = 15f;
	private float duration = 5f;
	private float periodCheck = 1f;

	private Material armed;
	private float yPhysicsOffset = 0.2f;

	/// <summary>
	/// Maps instance IDs to the positions recorded by InitStill; it stays null until a Proximity
	/// bomb arms, which is how Update runs InitStill only once.
	/// </summary>
	private Dictionary<int, Vector3> still;
	private struct StillObject{
		private Vector3 position;
		private GameObject o;
	}

	// Use this for initialization
	void Start () {
		armed = (Material)Resources.Load("Materials/searchFov");
	}

	public void Boom()
	{
		Destroy(gameObject);
		GameObject o = (GameObject)Instantiate(
			Resources.Load("Prefabs/Effects/bulletParticles"),
			this.transform.position, Quaternion.identity);		
		o.transform.parent = GameObject.Find("levelDynamics").transform;

		o = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/DamageShockWaveRoot"));
		o.transform.position = this.transform.position;
		o.GetComponent<DamageShockWave>().radius = radius;
		o.transform.parent = GameObject.Find("levelDynamics").transform;
	}

	private void InitStill()
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, proximityRadius);
		still = new Dictionary<int, Vector3>();

		foreach(Collider c in colliders)
		{
			Vector3 v = c.transform.position - transform.position;
			RaycastHit hit;

			// Contando con que todos los objetos tienen que tener 
			// colisionador y el que genera el fov no
			if (Physics.Raycast(transform.position + Vector3.up*yPhysicsOffset, v, out hit, v.magnitude, ~(Utils.GetShockWaveMask()|Utils.GetSuspiciousMask())) &&
				   hit.collider.gameObject == c.gameObject) {
				still.Add(c.gameObject.GetInstanceID(), c.transform.position);
			}

		}

		GetComponentInChildren<Fov>().SetMaterial(armed);
	}

	private bool SomethingMoved()
	{
		// The scan runs at most once per second; between scans this reports that nothing moved.
		periodCheck -= Time.deltaTime;
		if(periodCheck > 0)
			return false;
		periodCheck = 1f;

		Collider[] colliders = Physics.OverlapSphere(transform.position, proximityRadius);
		
		foreach(Collider c in colliders)
		{
			Vector3 v = c.transform.position - transform.position;
			RaycastHit hit;

			// Contando con que todos los objetos tienen que tener 
			// colisionador y el que genera el fov no
			if (Physics.Raycast(transform.position + Vector3.up*yPhysicsOffset,  v, out hit, v.magnitude, ~(Utils.GetShockWaveMask()|Utils.GetSuspiciousMask())) &&
				   hit.collider.gameObject == c.gameObject) {
				if(!still.ContainsKey(c.gameObject.GetInstanceID())){
					return true; // asumo posición infinita cuando aparece por primera vez
				}

				// Si la posición almacenada y la actual dif. en fov
				float delta = (still[c.gameObject.GetInstanceID()] - c.transform.position).magnitude;

				if(delta > 0.5f){
					return true;
				}
			}
		}

		return false;
	}

	// Update is called once per frame
	void Update () {
		if(type == BombType.Inactive)
			return;

		duration -= Time.deltaTime;
		if(type == BombType.Timer && duration < 0)
			Boom();
	
		// Because duration keeps falling, InitStill runs on the first frame past zero, and the
		// movement check starts on that same frame.
		if(type == BombType.Proximity && still == null && duration < 0f)
			InitStill();

		if(type == BombType.Proximity && duration < 0f && SomethingMoved())
			Boom();
	}

	void OnGUI(){
		if(type == BombType.Inactive)
			return;
		
		float sw = Screen.width;
		float sh = Screen.height;		
		GUI.skin = skin;
		GUI.skin.label.fontSize = (int)(0.03125f*sh*Global.fontScale);
		
		Vector3 p = transform.position + Vector3.forward*0.5f;
		Vector3 screenPos = Camera.main.WorldToViewportPoint(p);
		
		string s = "Armed";
		// Shows tenths while counting down, so 2.34 displays as "2.3".
		if(duration > 0){
			s = duration.ToString("0.0");
		}
		Utils.OutlinedLabel(new Rect(screenPos.x*sw, (1f-screenPos.y-0.03f)*sh, sw, sh), s);
	}
}
