/*
 * Slides an object with a horizontal velocity set by impacts, damping it each frame and bouncing
 * off walls. It moves through its CharacterController when it has one and otherwise moves its
 * transform directly.
 */
using UnityEngine;

public class InertObject : MonoBehaviour {

	public float damping = 0.9f;
	public float margin = 0.5f;
	public float mass = 5f;

	private Vector3 speed = Vector3.zero;
	private CharacterController controller;

	public void SetImpact(Vector3 s, float m)
	{
		// Matches kinetic energy, treating m as the impact mass: |speed| = |s|·sqrt(m/mass), so
		// |s| 2, m 1000 and mass 5 give about 28.3.
		speed = Mathf.Sqrt((s.magnitude*s.magnitude*m)/mass)*s.normalized;
		speed = new Vector3(speed.x, 0f, speed.z);
	}

	public Vector3 GetSpeed()
	{
		return speed;
	}

	// Use this for initialization
	void Start () {
		controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 motion = speed * Time.deltaTime;
		RaycastHit hit;
		bool preventSlowDown = false;

		if(Physics.Raycast(transform.position, motion, out hit, motion.magnitude+margin)
		   && hit.collider.tag == "Wall"){
			// weird bug, dont let speed.y diff. 0
			preventSlowDown = true;
			speed = Vector3.Reflect(speed, hit.normal);
			speed = new Vector3(speed.x, 0, speed.z);
			motion = motion.normalized*(hit.distance-margin);
		}

		if(controller)
			controller.Move(motion);
		else
			transform.position += motion;

		if(!preventSlowDown)
			speed *= damping;
	}
}
