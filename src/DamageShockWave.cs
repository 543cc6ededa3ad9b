/*
 * Expands a flat ring from zero to the given radius over radius/speed seconds, fading its tint as
 * it grows. Whatever the trigger touches is damaged or pushed, and the strength falls linearly
 * with distance. Walls within a quarter of the radius are destroyed, their level cells are cleared
 * to Free, and particles and a suspicious marker take their place. Bombs the ring reaches are set
 * off.
 */
using UnityEngine;

public class DamageShockWave : MonoBehaviour {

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
	
		float t = (Time.time - start) / duration;
		// Scale is the diameter, radius*t*2; with radius 5 and speed 10, after 0.25 s t is 0.5 and
		// the width is 5.
		transform.localScale = new Vector3(radius * t * 2f, 1f, radius * t * 2f);
		GetComponentInChildren<Renderer>().material.SetColor("_TintColor",
                          new Color(1f, 1f, 1f, 1f - t));

		if(t > 1f)
			Destroy(gameObject);
	}

	void OnTriggerEnter(Collider c)
	{
		Vector3 v = c.transform.position - transform.position;
		float dist = v.magnitude;
		// s is 1 at the centre and 0 at the radius; at distance 2.5 of 5 it is 0.5, giving a push
		// of 5 along the direction away from the wave.
		float s = Mathf.Lerp (1f, 0f, dist/radius);

		if(c.tag == "Enemy"){
			c.GetComponent<Enemy>().Damage(1, s*v.normalized*10f, 1000f);
		}
		else if(c.tag == "Player"){
			c.GetComponent<Player>().Damage((int)(s*10f), s*v.normalized*10f, 1000f);
		}
		else if(c.tag == "StunnedEnemy"){
			c.GetComponent<InertObject>().SetImpact(s*v.normalized*10f, 1000f);
		}
		else if(c.GetComponent<InertObject>() != null){
			c.GetComponent<InertObject>().SetImpact(s*v.normalized*10f, 1000f);
		}

		if(c.tag == "Wall" && dist < radius*0.25f){
			GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/wallParticlesRoot"),
			                      c.transform.position, Quaternion.identity);
			o.transform.parent = LevelManager.Get().GetDynamicsParent().transform;
			Block b = LevelManager.Get().level[Mathf.RoundToInt(c.transform.position.z),
			               Mathf.RoundToInt(c.transform.position.x)];
			b.type = Type.Free;
			b.go = null;
			b.prefab = null;
			Destroy(c.gameObject);

			o = (GameObject) Instantiate(
				Resources.Load("Prefabs/Utils/suspiciousRoot"),
				c.transform.position, Quaternion.identity);
			o.transform.parent = LevelManager.Get().GetDynamicsParent().transform;
		}

		if(c.tag == "Bomb")
			c.GetComponent<Bomb>().Boom();
	}
}
