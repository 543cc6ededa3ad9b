/*
 * Moves a projectile in a straight line at a fixed speed. Each frame it sweeps a ray over the
 * distance just covered to find what it struck. Hits on bombs, the player, enemies or inert
 * objects pass the impact on to them. Running out of range or striking scenery spawns a shock
 * wave, and each hit or range end spawns hit particles under levelDynamics.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	public Vector3 direction;
	public GameObject origin;

    GameObject player;
    Player playerScript;

    float speed = 200.0f;
    public float range = 15.0f;

	void Start () {
		direction.Normalize();
		transform.rotation = Quaternion.LookRotation(direction);

        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<Player>();

        // Backstop removal after one second in case neither range nor a hit ends the bullet.
        Destroy(gameObject, 1.0f);
	}
	
	void Update () {
        bool destroyBullet = false;
        bool createShockWave = false;

        Vector3 explosionPosition;
        Vector3 impactPosition;
        Vector3 startPosition = transform.position;

		float moveDist = speed * Time.deltaTime;

        // Example: speed 200 and a 0.02 s frame give 4 units per frame, so range goes 15, 11, 7,
        // 3, -1. The last step adds -1, so the bullet moves 3 and stops exactly 15 units out.
        range -= moveDist;
        if(range < 0.0f) { // Stop the bullet.
            moveDist += range; // Remove the distance the bullet don't have to move.
            destroyBullet = true;
            createShockWave = true;
        }

		transform.position += direction * moveDist;

        explosionPosition = transform.position;
        impactPosition = transform.position;

        RaycastHit hit;
        // The ray starts where the bullet was before this move and reaches 0.25 past it, so
        // nothing crossed in between is skipped. Shock-wave layers are ignored, and no hit is
        // tested while time is stopped.
        if(Time.timeScale > 0.0f && Physics.Raycast(startPosition, direction, out hit, moveDist + 0.25f, ~Utils.GetShockWaveMask())) { // Close enough.
            if(hit.collider.gameObject == origin) { // Do nothing, ignore the impact and try again.
                return;
            }
            else {
                if (hit.collider.tag == "Bomb") {
                    hit.collider.GetComponent<Bomb>().Boom();
                } 
                if(hit.collider.tag == "Player") {
                    playerScript.Damage(1, direction * speed, 0.2f);
                }
                else if(hit.collider.tag == "Enemy") {
                    hit.collider.GetComponent<Enemy>().Damage(1, direction * speed, 0.2f);
                }
                else if(hit.collider.GetComponent<InertObject>() != null) {
                    hit.collider.GetComponent<InertObject>().SetImpact(direction * speed, 0.2f);
                }

                destroyBullet = true;

                explosionPosition = hit.point;

                if(hit.collider.tag != "Enemy" && hit.collider.tag != "Player" && hit.collider.tag != "Bomb") { // Create shock wave?
                    createShockWave = true;
                    // The shock wave sits on the ground plane, nudged 0.05 along the surface
                    // normal so it lies just off the wall that was hit.
                    impactPosition = new Vector3(hit.point.x + hit.normal.x * 0.05f, 0, hit.point.z + hit.normal.z * 0.05f);
                }
            }
        }

        if(destroyBullet) { // Create bullet explosion particles and destroy.
            Destroy(gameObject);
            GameObject particles = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/bulletParticles"), explosionPosition, Quaternion.identity);
            particles.transform.parent = GameObject.Find("levelDynamics").transform;
        }
        if(createShockWave) {
            GameObject shockWaveRoot = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/shockWaveRoot"));
            shockWaveRoot.transform.position = impactPosition;
            shockWaveRoot.transform.parent = GameObject.Find("levelDynamics").transform;
        }
	}
}
