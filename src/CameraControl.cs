/*
 * Follows the player from above with an orthographic camera whose size eases toward a scroll-wheel
 * zoom level.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

    Transform player;

    float zoom = 10;
    float zoomSpeed = 0.5f;

	void Start () {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        transform.position = player.position + Vector3.up * camera.farClipPlane / 2;
	}

    void FixedUpdate () {
        // Scrolling scales zoom multiplicatively: a wheel value of 0.1 gives zoom *= 0.95, which
        // is then clamped to 5..50.
        zoom *= -Input.GetAxis("Mouse ScrollWheel") * zoomSpeed + 1;
        zoom = Mathf.Clamp(zoom, 5, 50);
        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoom, 0.1f);

        if(player) {
            Vector3 dest = new Vector3(player.position.x, transform.position.y, player.position.z);
		    transform.position = Vector3.Lerp(transform.position, dest, 0.1f);
        }
	}
}
