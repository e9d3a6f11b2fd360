using UnityEngine;

/// <summary>
/// A fighter beside the player: it fights the stage's enemies and keeps near the player when none
/// is in reach.
/// </summary>
public class CAICompanion : CAIBase
{
	public float followDistance = 3f;

	protected override void OnNoTarget()
	{
		CPController player = cbattleManager != null ? cbattleManager.activePlayer : null;
		if(player == null || Vector3.Distance(position, player.position) <= followDistance)
		{
			StopMove();
			return;
		}
		LookAt(player.position);
		targetWalkSpeed = 1f;
	}
}
