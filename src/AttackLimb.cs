/*
 * Exposes a limb's attack type and switches its collider on or off; Enable does nothing when there
 * is no collider.
 */
using UnityEngine;

public class AttackLimb : MonoBehaviour {

	public eAttackLimb type;

	public eAttackLimb Type
	{
		get
		{
			return type;
		}
	}

	public void Enable (bool enable)
	{
		if (GetComponent<Collider>())
			GetComponent<Collider>().enabled = enable;
	}

}
