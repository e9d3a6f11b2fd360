using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A stage enemy. It waits until SpawnManager brings it on, fights the active team member, and
/// reports its death to the battle.
/// </summary>
public class CAIEnemy : CAIBase
{
	public bool isLeader;

	private bool _isSpawned;
	protected override bool isActivated{get{return _isSpawned;}}

	/// <summary>Brings the enemy on with the stage's strafe chance, delay and combo length.</summary>
	public void Spawn(Vector3 point, Transform target)
	{
		Stage stage = StageListingData.instance.GetCurrentStage();
		if(stage != null)
		{
			strafeChance = stage.strafeChance;
			delay = stage.delay;
			maxCombo = stage.maxCombo;
		}
		position = point;
		gameObject.SetActive(true);
		_isSpawned = true;
		if(target != null)
		{
			targetCharacter = target;
			LookAt(target.position);
			if(targetCharacterBase != null)
				targetCharacterBase.AddPursuers(this);
		}
	}

	/// <summary>Enemies grow with their level, not with the player's.</summary>
	protected override float GetStatValue(CharacterData.StatType type)
	{
		return cdata.GetBaseStat(type) + cdata.GetComputedUpgradeStat(type);
	}

	/// <summary>The active team member and the companions beside it.</summary>
	protected override List<CBaseCharacterController> GetOpponents()
	{
		List<CBaseCharacterController> opponents = new List<CBaseCharacterController>();
		if(cbattleManager == null)
			return opponents;
		foreach(CBaseCharacterController c in cbattleManager.GetFieldMembers())
			if(c != null && c.isAlive && c.gameObject.activeInHierarchy)
				opponents.Add(c);
		foreach(CAICompanion c in FindObjectsOfType<CAICompanion>())
			if(c.isAlive)
				opponents.Add(c);
		return opponents;
	}

	protected override void OnDeath(CBaseCharacterController killer)
	{
		base.OnDeath(killer);
		_isSpawned = false;
		cbattleManager.OnEnemyDead(this);
	}
}
