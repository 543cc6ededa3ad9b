/*
 * Gives its contents to a living player standing within 1 unit, announces the gain through the
 * player's Speaker, and removes itself. A Life pickup stays in place while the player is at full
 * life.
 */
using UnityEngine;

public class PickUp : MonoBehaviour {

	public enum PickUpType{
		Ammo,
		Life
	};

	public PickUpType type;
	public Player.Weapon weaponType;
	public int val;
	private Transform player;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		Player p = player.GetComponent<Player>();

		if((player.position - transform.position).magnitude < 1f
		   && p.GetLife() > 0){
			if(type == PickUpType.Life && p.GetLife() < p.GetLifeMax())
				p.Heal(val);
			else if(type == PickUpType.Life)
				return;

			if(type == PickUpType.Ammo)
				p.AddAmmo(weaponType, val);

			Speaker s = p.GetComponent<Speaker>();
			if(type == PickUpType.Life)
				s.AddSentence("Life +"+val);
			if(type == PickUpType.Ammo)
				s.AddSentence(weaponType.ToString()+" +"+val);
			Destroy(gameObject);	
		}
	}
}
