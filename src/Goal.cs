using UnityEngine;

/// <summary>
/// Counted for the player and removed once the player comes within 1 unit.
/// </summary>
public class Goal : MonoBehaviour {

	private Transform player;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		if((player.position - transform.position).magnitude < 1f)
		{
			player.GetComponent<Player>().AddGoalReached();
			Destroy(gameObject);	
		}
	}
}
