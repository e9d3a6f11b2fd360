using UnityEngine;

public class EnemyParameters : MonoBehaviour
{
	//enemy level
	public float level;
	//enemy health
	public float health;
	//attack power
	public float attack;
	//physical resistance 
	public float defense;
	
	// Use this for initialization
	void Start ()
	{
		//for tempory purpose, health is 10 + level *10 * 0.1
		this.level = 1;
		// With level fixed at 1 these give health 11, attack 1.1 and defense 0.275.
		this.health = 10 + level * 10 * 0.1f;
		//for tempory purpose
		this.attack = 1 + level * 1 * 0.1f;
		//for tempory purpose
		this.defense = 0.25f + level * 0.25f * 0.1f;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
