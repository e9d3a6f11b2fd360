using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A fighter the game drives: it picks the nearest opponent, walks up to it, strafes at times,
/// blocks when an opponent swings at it and attacks in combos of up to maxCombo hits, waiting
/// delay seconds between combos. It keeps its own special gauge.
/// </summary>
public class CAIBase : CBaseCharacterController
{
	public float strafeChance = 0.2f;
	public float delay = 1f;
	public int maxCombo = 3;
	/// <summary>Seconds between two choices of approach, strafe or block.</summary>
	public float decisionInterval = 0.5f;

	/// <summary>0 asks the pursuer to step back once a switch ends; -1 leaves it be.</summary>
	public int bumpIndex = -1;

	protected bool _onSwitchPause;
	private float _decisionTime;
	private float _comboCooldown;
	private float _strafeTime;
	private float _strafeSide = 1f;
	private bool _onCombo;

	private float _specialAttackGaugeValue;
	public override float currentSpecialAttackGaugeValue
	{
		get{return _specialAttackGaugeValue;}
		set{_specialAttackGaugeValue = Mathf.Max(0f, value);}
	}

	/// <summary>False until the AI may act, as before an enemy's wave.</summary>
	protected virtual bool isActivated{get{return true;}}

	protected override void Update()
	{
		base.Update();
		if(!isAlive || !isActivated || _onSwitchPause || moveTo || isGrounded || hitRatio >= 0f || SpawnManager.isSomethingHappening)
			return;
		Think();
	}

	private void Think()
	{
		if(!CheckCurrentTarget())
		{
			CBaseCharacterController previous = targetCharacterBase;
			SetTarget();
			if(previous != null && previous != targetCharacterBase)
				previous.RemovePursuer(this);
			if(targetCharacterBase != null)
				targetCharacterBase.AddPursuers(this);
		}
		if(targetCharacter == null)
		{
			OnNoTarget();
			return;
		}
		if(_onCombo)
			return;

		if(_comboCooldown > 0f)
			_comboCooldown -= Time.deltaTime;

		LookAt(targetCharacter.position);
		float distance = Vector3.Distance(position, targetCharacter.position);

		// Blocks while an opponent within reach is swinging.
		bool threatened = flinchAISensor.IsThreatened(ATTACK_REACH * 1.2f);
		if(threatened != onBlock && (!threatened || Random.value < strafeChance + 0.3f))
		{
			onBlock = threatened;
			targetWalkSpeed = 0f;
		}
		if(onBlock)
			return;

		if((_decisionTime -= Time.deltaTime) <= 0f)
		{
			_decisionTime = decisionInterval;
			if(distance > ATTACK_REACH && distance < ATTACK_REACH * 3f && Random.value < strafeChance)
			{
				_strafeTime = decisionInterval;
				_strafeSide = Random.value < 0.5f ? -1f : 1f;
			}
		}

		if(_strafeTime > 0f)
		{
			_strafeTime -= Time.deltaTime;
			transform.position += transform.right * _strafeSide * MOVE_SPEED * 0.5f * Time.deltaTime;
			targetWalkSpeed = 0f;
		}
		else if(distance > ATTACK_REACH * 0.8f)
		{
			targetWalkSpeed = 1f;
		}
		else
		{
			targetWalkSpeed = 0f;
			walkSpeed = 0f;
			if(_comboCooldown <= 0f)
				StartCoroutine("AIComboCoroutine");
		}
	}

	/// <summary>Without an opponent on the field the AI stands.</summary>
	protected virtual void OnNoTarget()
	{
		StopMove();
	}

	/// <summary>A combo of 1 to maxCombo jabs, the last a final when it has 3 hits or more.</summary>
	private IEnumerator AIComboCoroutine()
	{
		_onCombo = _isAttacking = true;
		int hits = Random.Range(1, Mathf.Max(1, maxCombo) + 1);
		ResetAttackTypeMapQueue("Jab", "Final");
		for(int a=0;a<hits && CheckCurrentTarget();a++)
		{
			string type = targetCharacterBase.isLegitlyGrounded ? "Ground" : (a == hits - 1 && hits >= 3 ? "Final" : "Jab");
			AttackDataHandler handler = attackTypeMapC[type];
			AttackData ad = handler.GetRandomAttack();
			attackTypeMapC[type] = handler;
			LookAt(targetCharacter.position);
			expectedAnimationHash = SetAttackIndex(ad);
			while(expectedAnimationHash == currentAnimatorStateInfoNameHash)
				yield return null;
		}
		_onCombo = _isAttacking = false;
		_comboCooldown = delay;
	}

	protected override void PreHitAnimationAction(CBaseCharacterController cbase)
	{
		StopCoroutine("AIComboCoroutine");
		_onCombo = false;
		_comboCooldown = delay;
		base.PreHitAnimationAction(cbase);
	}

	public override void StopAttack()
	{
		StopCoroutine("AIComboCoroutine");
		_onCombo = false;
		base.StopAttack();
	}

	public void OnPursuerSwitchStart()
	{
		_onSwitchPause = true;
		StopAttack();
		StopMove();
		onBlock = false;
	}

	/// <summary>A pursuer bumped by the newcomer steps back before fighting on.</summary>
	public void OnPursuerSwitchFinished()
	{
		_onSwitchPause = false;
		if(bumpIndex == 0 && targetCharacter != null)
		{
			Vector3 away = position - targetCharacter.position;
			away.y = 0f;
			NonNavMeshMoveTo(position + away.normalized * 1.5f, 1f, 0.1f);
		}
		bumpIndex = -1;
	}

	protected override void OnDeath(CBaseCharacterController killer)
	{
		StopCoroutine("AIComboCoroutine");
		_onCombo = false;
		if(targetCharacterBase != null)
			targetCharacterBase.RemovePursuer(this);
	}

	/// <summary>Settles the body after the fight: kinematic half a second later.</summary>
	public IEnumerator CleanCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		StopAttack();
		StopMove();
		if(rigidbody != null)
			rigidbody.isKinematic = true;
	}
}
