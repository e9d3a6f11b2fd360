using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the list of the owner's opponents within its radius, so the owner can react to those
/// swinging at it.
/// </summary>
public class AIBaseSensor : MonoBehaviour
{
	public CBaseCharacterController owner;

	private List<CBaseCharacterController> _detected = new List<CBaseCharacterController>();
	public List<CBaseCharacterController> detected{get{return _detected;}}

	void Update()
	{
		_detected.Clear();
		if(owner == null || CBattleManager.GetInstance() == null)
			return;
		bool ownerIsEnemy = owner is CAIEnemy;
		List<CBaseCharacterController> side = ownerIsEnemy ? CBattleManager.GetInstance().GetFieldMembers() : CBattleManager.GetInstance().GetEnemies();
		for(int a=0;a<side.Count;a++)
		{
			CBaseCharacterController c = side[a];
			if(c != null && c.isAlive && c.gameObject.activeInHierarchy && Vector3.Distance(c.position, owner.position) <= owner.sweepRadius)
				_detected.Add(c);
		}
	}

	/// <summary>True when a detected opponent within reach is attacking.</summary>
	public bool IsThreatened(float reach)
	{
		for(int a=0;a<_detected.Count;a++)
			if(_detected[a] != null && _detected[a].isAttacking && Vector3.Distance(_detected[a].position, owner.position) <= reach)
				return true;
		return false;
	}
}
