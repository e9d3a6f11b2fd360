/*
 * Runs a fighter frame by frame. Update refills stamina, drops a block that can no longer be held,
 * moves the fighter by walk speed or by a straight move-to, then lets UpdateAnimationState pick
 * the animator state from shared flags: the current attack, hitRatio and groundedRatio. An attack
 * starts with SetAttackIndex; UpdateAnimationState calls LandAttack at hitMoment, and LandAttack
 * calls the target's OnHit, which works out damage and then leads to Die and OnDeath, a hit
 * reaction or a fall. Targeting takes the nearest of GetOpponents within sweepRadius. Subclasses
 * change behaviour through the virtual hooks and the opponent list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of every fighter: health, stamina and stats from cdata, targeting, the attack machinery,
/// hits, block, falling and standing up, pursuers, moving and the special gauge. Animator states
/// are played by name; the hit of an attack lands when its state passes hitMoment and the target
/// is within reach in front.
/// </summary>
public class CBaseCharacterController : MonoBehaviour
{
	public const float DAMAGE_PER_ATTACK = 5f;		// damage per attack point before defence
	public const float BLOCK_DAMAGE_RATIO = 0.2f;	// share of the damage a block lets through
	public const float CRITICAL_MULTIPLIER = 1.5f;
	/// <summary>
	/// Max stamina is the stamina stat times this, so a stat of 8 gives 80 at multiplier 1.
	/// </summary>
	public const float STAMINA_PER_POINT = 10f;
	/// <summary>
	/// LandAttack misses beyond this distance; approach code stops at 0.8 of it (1.2 units) so the
	/// swing lands.
	/// </summary>
	public const float ATTACK_REACH = 1.5f;
	/// <summary>
	/// Half-angle on the ground plane: IsInFront accepts up to 60 degrees either side of forward, a
	/// 120-degree cone.
	/// </summary>
	public const float FRONT_ANGLE = 60f;
	public const float MOVE_SPEED = 3f;				// units a second at a walk ratio of 1
	/// <summary>
	/// Compared with the Hit state's normalizedTime, so this is a share of the clip, not seconds:
	/// the reaction ends 40% of the way through.
	/// </summary>
	public const float HIT_DURATION = 0.4f;
	/// <summary>
	/// Seconds a fallen fighter lies before groundedRatio reaches 1 and StandUp is forced.
	/// </summary>
	public const float GROUNDED_DURATION = 2.5f;

	/// <summary>
	/// Compared with currentAnimatorStateInfoNameHash; SetAttackIndex builds attack hashes with the
	/// same "Base Layer." prefix, so state names and this prefix must match the animator for any
	/// comparison to succeed.
	/// </summary>
	protected static readonly int idleHash = Animator.StringToHash("Base Layer.Idle");
	public static readonly int moveHash = Animator.StringToHash("Base Layer.Move");
	public static readonly int blockHash = Animator.StringToHash("Base Layer.Block");
	public static readonly int hitHash = Animator.StringToHash("Base Layer.Hit");
	public static readonly int onGroundHash = Animator.StringToHash("Base Layer.OnGround");
	public static readonly int standUpHash = Animator.StringToHash("Base Layer.StandUp");
	public static readonly int dieHash = Animator.StringToHash("Base Layer.Die");

	// Other objects

	private CBattleManager _cbattleManager;
	/// <summary>
	/// Looked up once and cached after the first non-null result.
	/// </summary>
	protected CBattleManager cbattleManager{get{return _cbattleManager ?? (_cbattleManager = CBattleManager.GetInstance());}}

	/// <summary>
	/// These singletons are read on every access, unlike the cached lookups around them.
	/// </summary>
	protected PlayerDataController pdataController{get{return PlayerDataController.instance;}}

	protected AttackListingData attackListingData{get{return AttackListingData.instance;}}

	protected DamageManager damageManager{get{return DamageManager.instance;}}

	protected TeamMemberSwitchController teamMemberSwitchController{get{return TeamMemberSwitchController.instance;}}

	private CJoystickController _cjoystickController;
	protected CJoystickController cjoystickController{get{return _cjoystickController ?? (_cjoystickController = GetComponent<CJoystickController>());}}

	private FixCameraFollow _fixCameraFollow;
	protected FixCameraFollow fixCameraFollow{get{return _fixCameraFollow ?? (_fixCameraFollow = FixCameraFollow.instance);}}

	private AIBaseSensor _flinchAISensor;
	/// <summary>
	/// Made on first read: a child sensor that lists the opponents within sweepRadius.
	/// </summary>
	protected AIBaseSensor flinchAISensor
	{
		get
		{
			if(_flinchAISensor == null)
			{
				// The sensor is a child, so it moves with the fighter.
				_flinchAISensor = new GameObject("FlinchAISensor").AddComponent<AIBaseSensor>();
				_flinchAISensor.transform.parent = transform;
				_flinchAISensor.transform.localPosition = Vector3.zero;
				_flinchAISensor.owner = this;
			}
			return _flinchAISensor;
		}
	}

	protected Transform specialAttackBackground{get{return cbattleManager.specialAttackBackground;}}

	private NavMeshAgent _navMeshAgent;
	public NavMeshAgent navMeshAgent{get{return _navMeshAgent ?? (_navMeshAgent = GetComponent<NavMeshAgent>());}}

	private Animator _animator;
	/// <summary>
	/// The first Animator on this object or its children; every Play and state query goes through
	/// it.
	/// </summary>
	public Animator animator{get{return _animator ?? (_animator = GetComponentInChildren<Animator>());}}

	private RagdollManager _ragdollManager;
	public RagdollManager ragdollManager{get{return _ragdollManager ?? (_ragdollManager = GetComponent<RagdollManager>());}}

	private Rigidbody _rigidbody;
	/// <summary>
	/// new hides the inherited Component.rigidbody member, so callers get this cached GetComponent
	/// result.
	/// </summary>
	public new Rigidbody rigidbody{get{return _rigidbody ?? (_rigidbody = GetComponent<Rigidbody>());}}

	private Renderer _hitEffectRenderer;
	public Renderer hitEffectRenderer{get{return _hitEffectRenderer ?? (_hitEffectRenderer = GetComponentInChildren<Renderer>());}}
	/// <summary>
	/// The renderer's materials as they were at Awake.
	/// </summary>
	protected Material[] defaultHitMaterials;

	public CharacterData cdata;

	// Stats

	protected int _level = 1;
	public int level{get{return _level;}}
	protected float _attack;
	public float attack{get{return _attack;}}
	protected float _defence;
	public float defence{get{return _defence;}}
	protected float _bravery;
	public float bravery{get{return _bravery;}}

	/// <summary>
	/// Starts at 1 rather than 0 so isAlive is true and currentHealthRatio divides by a non-zero
	/// value before LoadStats runs.
	/// </summary>
	protected float _maxHealth = 1f;
	public float maxHealth{get{return _maxHealth;}}
	protected float _currentHealth = 1f;
	public float currentHealth{get{return _currentHealth;}}
	public float currentHealthRatio{get{return _currentHealth / _maxHealth;}}
	public bool isAlive{get{return _currentHealth > 0f;}}

	protected float _maxStamina = 1f;
	protected float _currentStamina = 1f;
	public float currentStamina{get{return _currentStamina;}}
	public float currentStaminaRatio{get{return _currentStamina / _maxStamina;}}

	// Transform shortcuts

	public Vector3 position{get{return transform.position;}set{transform.position = value;}}
	public Quaternion rotation{get{return transform.rotation;}set{transform.rotation = value;}}
	public Vector3 eulerAngles{get{return transform.eulerAngles;}set{transform.eulerAngles = value;}}
	public Vector3 forward{get{return transform.forward;}}

	// Animation state

	public int currentAnimatorStateInfoNameHash{get{return animator.GetCurrentAnimatorStateInfo(0).nameHash;}}
	/// <summary>
	/// Set from SetAttackIndex by the attack coroutines, which wait while the animator stays in
	/// that state.
	/// </summary>
	public int expectedAnimationHash = -1;
	protected int _lastAnimationHash = -1;
	protected AttackData _currentAttackData;
	/// <summary>
	/// UpdateAnimationState treats the attack as running only while the animator's state equals
	/// this hash.
	/// </summary>
	private int _currentAttackHash;
	/// <summary>
	/// Keeps LandAttack to one call per SetAttackIndex; reset there.
	/// </summary>
	private bool _didHitThisAttack;
	/// <summary>
	/// The share of an attack state at which its hit lands (0.1 s into a one-second state), before
	/// a held combo's next swing starts about 0.15 s in (CPController.AttackCoroutine).
	/// </summary>
	public float hitMoment = 0.1f;

	/// <summary>
	/// SetAttackIndex records ad.index in the field matching ad.attackType; each stays -1 until an
	/// attack of its type is played.
	/// </summary>
	public int jabIndex = -1, idleJabIndex = -1, finalIndex = -1, idleFinalIndex = -1, groundIndex = -1, tauntIndex = -1;
	/// <summary>
	/// direction rotates the backward block step in UpdateWalk by direction times 360 degrees, so
	/// 0.25 turns it 90 degrees. sweepRadius bounds targeting and the sensor.
	/// </summary>
	public float targetBattleRatio, battleIdleRatio, idleRatio, direction, targetWalkSpeed, sweepRadius = 10f;
	/// <summary>Below 0 when not reacting to a hit; from 0 to 1 through the hit reaction.</summary>
	public float hitRatio = -1f;

	/// <summary>
	/// Either ghostMode or a false acceptHit makes OnHit ignore a hit entirely: no damage, no
	/// reaction.
	/// </summary>
	public bool ghostMode;
	public bool acceptHit = true;
	/// <summary>
	/// While true, Update runs UpdateMoveTo instead of UpdateWalk; cleared on arrival, on a hit, on
	/// disable, on death and by ResetAll.
	/// </summary>
	public bool moveTo;
	public bool canPreAttackMove = true;
	public bool onSpecialAttackSlowMotion;
	/// <summary>
	/// While lying down with this set, StandUp starts early once stamina is at least half.
	/// </summary>
	protected bool _willAutoStandUp;

	protected bool _isAttacking;
	public bool isAttacking{get{return _isAttacking;}}
	protected bool _onPreAttackFollow;
	public bool onPreAttackFollow{get{return _onPreAttackFollow;}}
	protected bool _onSpecialAttackPattern;
	public bool onSpecialAttackPattern{get{return _onSpecialAttackPattern;}}
	protected bool _onSpecialAttackPatternCoroutine;

	protected bool _onUnlockedAnimation;
	public bool onUnlockedAnimation{get{return _onUnlockedAnimation;}}

	private int _attackAnimationCount;
	/// <summary>Attack animations started so far; the tutorial counts them.</summary>
	public int attackAnimationCount{get{return _attackAnimationCount;}}
	/// <summary>
	/// Counted by SetAttackIndex only when an attack starts within 1.5 s of the previous one:
	/// starts at 0, 1.0 and 3.0 s count once, for the second.
	/// </summary>
	private int _comboAttackCount;
	/// <summary>Attacks started within a combo, the first hit of each chain excluded.</summary>
	public int comboAttackCount{get{return _comboAttackCount;}}
	/// <summary>
	/// -10 so the very first attack can never fall within the 1.5 s window.
	/// </summary>
	private float _lastAttackStartTime = -10f;

	// Moving

	private float _walkSpeed;
	/// <summary>
	/// A ratio of MOVE_SPEED, eased toward targetWalkSpeed by UpdateWalk or set directly by
	/// UpdateMoveTo.
	/// </summary>
	protected virtual float walkSpeed{get{return _walkSpeed;}set{_walkSpeed = value;}}
	/// <summary>
	/// Set by NonNavMeshMoveTo and read by UpdateMoveTo.
	/// </summary>
	private Vector3 _moveToPoint;
	private float _moveToSpeed;
	private float _moveToStopDistance;

	// Falling and standing up

	private float _groundedRatio = -1f;
	/// <summary>Below 0 when standing; from 0 to 1 while lying on the ground.</summary>
	protected virtual float groundedRatio
	{
		get{return _groundedRatio;}
		set
		{
			// Hooks fire only when the value crosses zero: 0.3 to 0.5 fires nothing, -1 to 0 fires
			// OnGroundedRatioFallDown, 1 to -1 fires OnGroundedRatioStandUp; each gets the old
			// value.
			float previous = _groundedRatio;
			_groundedRatio = value;
			if(previous < 0f && value >= 0f)
				OnGroundedRatioFallDown(previous);
			else if(previous >= 0f && value < 0f)
				OnGroundedRatioStandUp(previous);
		}
	}
	public bool isGrounded{get{return _groundedRatio >= 0f;}}
	/// <summary>Grounded and not yet getting up.</summary>
	public bool isLegitlyGrounded{get{return isGrounded && currentAnimatorStateInfoNameHash != standUpHash;}}
	/// <summary>
	/// The chance that a Final or IdleFinal that lands unblocked knocks the fighter down instead of
	/// a plain Hit.
	/// </summary>
	protected virtual float onHitKnockbackChance{get{return 0.1f;}}

	// Block

	private bool _onBlock;
	public virtual bool onBlock
	{
		get{return _onBlock;}
		// A request to block is dropped when isBlockAvailable(true) fails, as with no stamina
		// left; lowering always goes through.
		set{_onBlock = value && isBlockAvailable(value);}
	}
	/// <summary>
	/// While set, Update no longer drops the block when stamina runs out.
	/// </summary>
	private bool _persistentBlock;

	// Targeting

	private Transform _targetCharacter;
	private CBaseCharacterController _targetCharacterBase;
	public Transform targetCharacter
	{
		get{return _targetCharacter;}
		set
		{
			_targetCharacter = value;
			// The controller is cached along with the transform; a transform without a
			// CBaseCharacterController gives a null targetCharacterBase.
			_targetCharacterBase = value != null ? value.GetComponent<CBaseCharacterController>() : null;
		}
	}
	public CBaseCharacterController targetCharacterBase{get{return _targetCharacterBase;}}
	public CAIBase targetCharacterAI{get{return _targetCharacterBase as CAIBase;}}
	/// <summary>
	/// While true, Update turns the fighter toward its target every frame.
	/// </summary>
	private bool _onLookAtOneShot;

	/// <summary>The opponents who chase this fighter; a switch hands them to the newcomer.</summary>
	protected List<CAIBase> _pursuers = new List<CAIBase>();
	public List<CAIBase> pursuers{get{return _pursuers;}}

	// Attacks

	public Dictionary<string, AttackDataHandler> attackTypeMapC = new Dictionary<string, AttackDataHandler>();
	/// <summary>
	/// Keyed by each AttackLimb's Type name; Awake keeps the first limb found of each type.
	/// </summary>
	public Dictionary<string, AttackLimb> attackColliderMap = new Dictionary<string, AttackLimb>();
	public AttackData lastAttackData;
	/// <summary>
	/// Set by LandAttack to the attacking limb's object, or to the fighter's own when the attack
	/// has no known limb.
	/// </summary>
	public GameObject lastOnTriggerObjectHit;

	// Special gauge

	/// <summary>
	/// The team shares one gauge, kept by the battle manager; CAIBase keeps its own.
	/// </summary>
	public virtual float currentSpecialAttackGaugeValue
	{
		get{return cbattleManager.currentSpecialAttackGaugeValue;}
		set{cbattleManager.currentSpecialAttackGaugeValue = value;}
	}
	public bool canSpecialAttack{get{return currentSpecialAttackGaugeValue >= 1f;}}
	private int _currentSpecialComboCount;
	/// <summary>
	/// The first special hit of a pattern fixes the pattern's length to the whole gauge units held
	/// then.
	/// </summary>
	public int currentSpecialComboCount
	{
		get{return _currentSpecialComboCount;}
		set
		{
			// With a gauge of 2.7 the first set above 0 fixes the max at 2; later sets leave it
			// until StopSpecialAttackPattern or ResetAll puts it back to -1.
			if(_currentSpecialMaxCombo < 0 && value > 0)
				_currentSpecialMaxCombo = Mathf.FloorToInt(currentSpecialAttackGaugeValue);
			_currentSpecialComboCount = value;
		}
	}
	protected int _currentSpecialMaxCombo = -1;
	/// <summary>
	/// Before a pattern starts this follows the live gauge, floored.
	/// </summary>
	public int currentSpecialMaxCombo{get{return _currentSpecialMaxCombo < 0 ? Mathf.FloorToInt(currentSpecialAttackGaugeValue) : _currentSpecialMaxCombo;}}

	// Aura

	public Dictionary<string, ParticleSystem[]> jointsAuraMap = new Dictionary<string, ParticleSystem[]>();
	public Dictionary<string, GameObject> jointsAuraContainerMap = new Dictionary<string, GameObject>();

	protected virtual void Awake()
	{
		// Needs AttackListingData ready, since the copies come from its attackTypeMap.
		ResetAttackTypeMap();
		// The true argument includes inactive children, so limbs hidden at start are still mapped.
		foreach(AttackLimb limb in GetComponentsInChildren<AttackLimb>(true))
		{
			string key = limb.Type.ToString();
			if(!attackColliderMap.ContainsKey(key))
				attackColliderMap.Add(key, limb);
		}
		foreach(ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
		{
			if(!system.name.StartsWith("Aura"))
				continue;
			// The parent's name is the joint; a system without a parent uses its own name. The
			// first system per joint wins, and its array holds it and every particle system below
			// it.
			string joint = system.transform.parent != null ? system.transform.parent.name : system.name;
			if(!jointsAuraMap.ContainsKey(joint))
			{
				jointsAuraMap.Add(joint, system.GetComponentsInChildren<ParticleSystem>(true));
				jointsAuraContainerMap.Add(joint, system.gameObject);
			}
		}
		if(hitEffectRenderer != null)
			defaultHitMaterials = hitEffectRenderer.materials;
		// Last, so every mapped limb starts with its collision off.
		DisableAllAttackCollision();
	}

	protected virtual void Start()
	{
		InitializeNavMesh();
		// The one-argument PlayState always plays, so Idle starts whatever the animator's default
		// state.
		PlayState("Idle");
	}

	protected virtual void InitializeNavMesh()
	{
		if(navMeshAgent != null)
		{
			// Facing is set by LookAt, so the agent must not turn the fighter; its speed matches
			// MOVE_SPEED.
			navMeshAgent.updateRotation = false;
			navMeshAgent.speed = MOVE_SPEED;
		}
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
		// Stops a straight-line move from carrying on when the object is enabled again.
		moveTo = false;
	}

	/// <summary>
	/// Handed over by CharacterListingData.InstantiateGameSceneCharacter, and by the battle for
	/// enemies.
	/// </summary>
	public void LoadStats(CharacterData cdata)
	{
		this.cdata = cdata;
		_level = cdata.level;
		// Only the moves unlocked by this fighter's level go into its attack queues.
		attackListingData.UpdateValues(_level);
		// Must follow UpdateValues so the copies take the catalogue just filtered for this level.
		ResetAttackTypeMap();
		// Multiplier 1 also refills health and stamina to full.
		ApplyStatsMultiplier(1f);
	}

	protected virtual float GetStatValue(CharacterData.StatType type)
	{
		return cdata.GetTotalComputedStatFromUserLevelWithGacha(type);
	}

	/// <summary>
	/// Sets the fighter's stats from cdata times the multiplier and refills health and stamina.
	/// </summary>
	public virtual void ApplyStatsMultiplier(float multiplier)
	{
		_attack = GetStatValue(CharacterData.StatType.Attack) * multiplier;
		_defence = GetStatValue(CharacterData.StatType.Defence) * multiplier;
		// Not scaled by the multiplier: OnHit reads it as a percent chance to crit, so 25 gives
		// 25%.
		_bravery = GetStatValue(CharacterData.StatType.Bravery);
		// A health stat of 100 at multiplier 0.5 gives 50; a stat of 0 still gives 1, keeping the
		// ratio properties from dividing by zero.
		_currentHealth = _maxHealth = Mathf.Max(1f, GetStatValue(CharacterData.StatType.Health) * multiplier);
		_currentStamina = _maxStamina = Mathf.Max(1f, GetStatValue(CharacterData.StatType.Stamina) * STAMINA_PER_POINT * multiplier);
	}

	public void AddStamina(float value)
	{
		// Negative values spend; the result stays between 0 and max.
		_currentStamina = Mathf.Clamp(_currentStamina + value, 0f, _maxStamina);
	}

	public void AddHealthRestingUpdate(float ratio)
	{
		if(isAlive)
			_currentHealth = Mathf.Min(_currentHealth + ratio * _maxHealth, _maxHealth);
	}

	public void AddStaminaRestingUpdate(float ratio)
	{
		AddStamina(ratio * _maxStamina);
	}

	public void AddSpecialAttackGauge(float value)
	{
		// Through the virtual property, so team members fill the battle manager's shared gauge and
		// CAIBase its own, which it keeps from going below 0.
		currentSpecialAttackGaugeValue += value;
	}

	public virtual void ResetAll()
	{
		// Stops every coroutine on this component, subclass ones included; their ending lines
		// never run, so the flags they would clear are cleared here by hand.
		StopAllCoroutines();
		_isAttacking = _onPreAttackFollow = moveTo = false;
		_onSpecialAttackPattern = _onSpecialAttackPatternCoroutine = false;
		_currentSpecialComboCount = 0;
		_currentSpecialMaxCombo = -1;
		hitRatio = -1f;
		_onBlock = _persistentBlock = false;
		DisableAllAttackCollision();
		// A lying fighter keeps groundedRatio and is not forced to Idle; it gets up through the
		// normal StandUp path.
		if(isAlive && !isGrounded)
			PlayState("Idle");
	}

	protected virtual void Update()
	{
		// A fallen fighter walks nowhere: a move asked of it, as when it is switched out, is done.
		if(!isAlive)
		{
			moveTo = false;
			return;
		}

		if(!_persistentBlock && _onBlock && !isBlockAvailable(true))
			_onBlock = false;
		if(!_onBlock && !_isAttacking)
			AddStamina(_maxStamina * 0.1f * Time.deltaTime);

		if(_onLookAtOneShot && targetCharacter != null)
			LookAt(targetCharacter.position);

		if(moveTo)
			UpdateMoveTo();
		else
			UpdateWalk();

		// After movement, so the state choice sees this frame's walk speed.
		UpdateAnimationState();
	}

	private void UpdateWalk()
	{
		// Eases by 4 a second, so 0 to 1 takes 0.25 s; speed still changes while lying or hit, but
		// the position does not.
		walkSpeed = Mathf.MoveTowards(walkSpeed, targetWalkSpeed, Time.deltaTime * 4f);
		if(walkSpeed <= 0f || isGrounded || hitRatio >= 0f)
			return;
		int state = currentAnimatorStateInfoNameHash;
		// Position moves only while the animator shows Move or Block; during an attack the speed
		// is kept but the fighter stays put.
		if(state == moveHash)
			transform.position += forward * walkSpeed * MOVE_SPEED * Time.deltaTime;
		else if(state == blockHash)
			transform.position += Quaternion.Euler(0f, direction * 360f, 0f) * -forward * walkSpeed * MOVE_SPEED * Time.deltaTime;
	}

	private void UpdateMoveTo()
	{
		Vector3 to = _moveToPoint - position;
		// Height is ignored, so the move is flat and keeps the fighter's y.
		to.y = 0f;
		// At speed ratio 1 and 60 frames a second, a step is 0.05 units.
		float step = _moveToSpeed * MOVE_SPEED * Time.deltaTime;
		// Arrival is within the stop distance or one step. With 0.04 left, stop distance 0.01 and
		// step 0.05, it moves the exact 0.04 so it never overshoots; with stop distance 0.1 it
		// just stops.
		if(to.magnitude <= Mathf.Max(_moveToStopDistance, step))
		{
			if(to.magnitude > _moveToStopDistance)
				position += to;
			moveTo = false;
			walkSpeed = 0f;
			return;
		}
		LookAt(_moveToPoint);
		walkSpeed = _moveToSpeed;
		position += to.normalized * step;
		PlayState("Move", moveHash);
	}

	/// <summary>
	/// The animator has no transitions of its own, so the states follow the fighter's flags here:
	/// attack, hit reaction, falling, standing up, block, walk and idle.
	/// </summary>
	private void UpdateAnimationState()
	{
		int state = currentAnimatorStateInfoNameHash;
		float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

		// An attack plays to its end even when the pattern that started it has stopped.
		if(_currentAttackData != null && state == _currentAttackHash)
		{
			// With hitMoment 0.1 the hit lands on the first frame at or past 10% of the attack
			// clip.
			if(!_didHitThisAttack && normalizedTime >= hitMoment)
			{
				_didHitThisAttack = true;
				LandAttack(_currentAttackData);
			}
			if(normalizedTime >= 1f)
			{
				_currentAttackData = null;
				DisableAllAttackCollision();
				PlayLocomotion();
			}
			return;
		}
		// Once the state differs from the attack's, the attack is forgotten; coming back to that
		// state later does not land it again.
		_currentAttackData = null;

		if(hitRatio >= 0f)
		{
			hitRatio = Mathf.Clamp01(normalizedTime);
			// The reaction ends when the Hit state is left, as by a new Play, or 40% through;
			// PostHitAnimationAction then gets the current target.
			if(state != hitHash || normalizedTime >= HIT_DURATION)
			{
				hitRatio = -1f;
				PostHitAnimationAction(targetCharacterBase);
				PlayLocomotion();
			}
			return;
		}

		if(isGrounded)
		{
			if(state == standUpHash)
			{
				if(normalizedTime >= 1f)
				{
					// Setting -1 fires OnGroundedRatioStandUp through the setter.
					groundedRatio = -1f;
					_willAutoStandUp = false;
					StartCoroutine("PostRagdollActionCoroutine");
					PlayLocomotion();
				}
				return;
			}
			// Grows by 0.4 a second: 0.5 after 1.25 s, 1 at 2.5 s, when StandUp is played.
			groundedRatio = Mathf.Min(1f, groundedRatio + Time.deltaTime / GROUNDED_DURATION);
			if(groundedRatio >= 1f || (_willAutoStandUp && currentStaminaRatio >= 0.5f))
				PlayState("StandUp", standUpHash);
			return;
		}

		// Also refreshes locomotion while the attack flag is set but the animator is still in
		// Idle, Move or Block, as before a swing starts.
		if(!_isAttacking || state == idleHash || state == moveHash || state == blockHash)
			PlayLocomotion();
	}

	protected void PlayLocomotion()
	{
		// Block beats walking, walking beats idle; speeds at or under 0.05 count as standing.
		if(onBlock)
			PlayState("Block", blockHash);
		else if(targetWalkSpeed > 0.05f || walkSpeed > 0.05f)
			PlayState("Move", moveHash);
		else
			PlayState("Idle", idleHash);
	}

	protected void PlayState(string stateName)
	{
		// Always plays, restarting a state already running.
		animator.Play(stateName, 0);
	}

	protected void PlayState(string stateName, int hash)
	{
		// Skips the call when already in the state, so calling every frame does not restart the
		// clip.
		if(currentAnimatorStateInfoNameHash != hash)
			animator.Play(stateName, 0);
	}

	// Attack machinery

	/// <summary>Gives this fighter its own copies of the catalogue's attack queues.</summary>
	public void ResetAttackTypeMap()
	{
		attackTypeMapC.Clear();
		foreach(KeyValuePair<string, AttackDataHandler> pair in attackListingData.attackTypeMap)
			attackTypeMapC.Add(pair.Key, new AttackDataHandler(pair.Value));
	}

	public void ResetAttackTypeMapQueue(params string[] attackTypes)
	{
		for(int a=0;a<attackTypes.Length;a++)
		{
			// Each type must be a key in attackTypeMapC; a missing one throws
			// KeyNotFoundException.
			AttackDataHandler handler = attackTypeMapC[attackTypes[a]];
			handler.ResetQueue();
			attackTypeMapC[attackTypes[a]] = handler;
		}
	}

	public void ResetAttackTypeMapQueue(AttackListingData.AttackNature nature, params string[] attackTypes)
	{
		for(int a=0;a<attackTypes.Length;a++)
		{
			AttackDataHandler handler = attackTypeMapC[attackTypes[a]];
			handler.ResetQueue(nature);
			attackTypeMapC[attackTypes[a]] = handler;
		}
	}

	/// <summary>
	/// Plays the attack and spends its stamina; returns the hash of its state.
	/// </summary>
	public int SetAttackIndex(AttackData ad)
	{
		// Only these five types record an index; other types are played without one.
		switch(ad.attackType)
		{
			case "Jab": jabIndex = ad.index; break;
			case "IdleJab": idleJabIndex = ad.index; break;
			case "Final": finalIndex = ad.index; break;
			case "IdleFinal": idleFinalIndex = ad.index; break;
			case "Ground": groundIndex = ad.index; break;
		}
		lastAttackData = ad;
		_currentAttackData = ad;
		_didHitThisAttack = false;
		// All limbs go off first and only this attack's limb comes on; a null or unknown
		// colliderKey leaves them all off.
		DisableAllAttackCollision();
		AttackLimb limb;
		if(ad.colliderKey != null && attackColliderMap.TryGetValue(ad.colliderKey, out limb))
			limb.Enable(true);
		// Spent even when stamina is short; AddStamina stops it at 0 and the attack still plays.
		AddStamina(-ad.staminaVal);
		// Start time 0 restarts the clip even when the same attack state is already playing.
		animator.Play(ad.animationName, 0, 0f);
		_currentAttackHash = _lastAnimationHash = Animator.StringToHash("Base Layer." + ad.animationName);
		_attackAnimationCount++;
		if(Time.time - _lastAttackStartTime < 1.5f)
			_comboAttackCount++;
		_lastAttackStartTime = Time.time;
		OnAnimationStart(ad.animationName);
		return _lastAnimationHash;
	}

	public void DisableAllAttackCollision()
	{
		foreach(AttackLimb limb in attackColliderMap.Values)
			if(limb != null)
				limb.Enable(false);
	}

	protected virtual void OnAnimationStart(string animationName)
	{
	}

	protected virtual void PlayFootSwoosh(string animationName)
	{
	}

	/// <summary>
	/// The moment of the hit: the target takes it when alive, within reach and in front.
	/// </summary>
	protected void LandAttack(AttackData ad)
	{
		// The swoosh plays whether or not the hit lands.
		PlayFootSwoosh(ad.animationName);
		CBaseCharacterController target = targetCharacterBase;
		if(target == null || !target.isAlive || !target.gameObject.activeInHierarchy)
			return;
		// A target 1.6 units away, or 70 degrees off forward, is missed.
		if(Vector3.Distance(position, target.position) > ATTACK_REACH || !IsInFront(target.position))
			return;
		AttackLimb limb;
		lastOnTriggerObjectHit = ad.colliderKey != null && attackColliderMap.TryGetValue(ad.colliderKey, out limb) ? limb.gameObject : gameObject;
		target.OnHit(this);
	}

	/// <summary>
	/// Attack stat times the attack's multiplier times DAMAGE_PER_ATTACK, less the defender's
	/// defence, at least 1; a block lets BLOCK_DAMAGE_RATIO of it through and a critical multiplies
	/// it by CRITICAL_MULTIPLIER.
	/// </summary>
	public static float ComputeDamage(float attack, float attackMultiplier, float defence, bool blocked, bool critical)
	{
		// Attack 10, multiplier 1.2, defence 20 gives 60 - 20 = 40; a critical makes 60, a block
		// 8. With defence 70 the result is 1.
		float damage = Mathf.Max(1f, attack * attackMultiplier * DAMAGE_PER_ATTACK - defence);
		if(critical)
			damage *= CRITICAL_MULTIPLIER;
		if(blocked)
			damage *= BLOCK_DAMAGE_RATIO;
		return damage;
	}

	protected virtual void OnHit(CBaseCharacterController cbase)
	{
		if(!acceptHit || ghostMode || !isAlive)
			return;

		AttackData ad = cbase.lastAttackData;
		float multiplier = ad != null ? ad.attackMultiplier : 1f;
		// The block counts only against an attacker within the front cone; a hit from behind goes
		// through.
		bool blocked = onBlock && IsInFront(cbase.position);
		// bravery is read as a percent; a blocked hit never crits.
		bool critical = !blocked && UnityEngine.Random.value * 100f < cbase.bravery;
		float damage = ComputeDamage(cbase.attack, multiplier, defence, blocked, critical);

		_currentHealth = Mathf.Max(0f, _currentHealth - damage);
		if(blocked)
			AddStamina(-damage);
		if(damageManager != null)
			damageManager.ShowDamamge(damage, position + Vector3.up * 1.5f, cbase is CAIEnemy ? Color.red : Color.yellow, critical);
		// Before the death check, so even a killing blow lets the fighter adopt its attacker as
		// target.
		OnHitByCharacter(cbase, damage);

		if(!isAlive)
		{
			Die(cbase);
			return;
		}
		if(blocked)
			return;

		// Before the grounded check, so a lying fighter's attack is still stopped.
		PreHitAnimationAction(cbase);
		bool isFinal = ad != null && (ad.attackType == "Final" || ad.attackType == "IdleFinal");
		// A lying fighter takes damage but no new reaction; its groundedRatio keeps running.
		if(isGrounded)
			return;
		if(isFinal && UnityEngine.Random.value < onHitKnockbackChance)
		{
			hitRatio = -1f;
			PlayState("OnGround");
			// Going from -1 to 0 fires OnGroundedRatioFallDown through the setter.
			groundedRatio = 0f;
		}
		else
		{
			// The one-argument PlayState restarts Hit even when already in it, so chained hits
			// restart the reaction.
			PlayState("Hit");
			hitRatio = 0f;
		}
	}

	protected virtual void OnHitByCharacter(CBaseCharacterController character, float damage)
	{
		// Only when there is no target; an existing target is kept.
		if(targetCharacter == null)
			targetCharacter = character.transform;
	}

	protected virtual void PreHitAnimationAction(CBaseCharacterController cbase)
	{
		_isAttacking = false;
		// Lets UpdateAnimationState leave its attack branch so the hit reaction or fall is
		// handled.
		_currentAttackData = null;
		DisableAllAttackCollision();
		// StopCoroutine with a name stops only coroutines started by that same name string.
		StopCoroutine("AttackCoroutine");
		StopCoroutine("PreAttackGoToTargetCoroutine");
		moveTo = false;
	}

	protected virtual void PostHitAnimationAction(CBaseCharacterController cbase)
	{
	}

	protected virtual void OnGroundedRatioFallDown(float previousValue)
	{
		// Every new fall clears the early stand-up request.
		_willAutoStandUp = false;
	}

	protected virtual void OnGroundedRatioStandUp(float previousValue)
	{
	}

	protected virtual IEnumerator PostRagdollActionCoroutine()
	{
		yield break;
	}

	protected virtual IEnumerator AttackCoroutine()
	{
		_isAttacking = true;
		AttackData ad = attackTypeMapC["Jab"].GetRandomAttack();
		expectedAnimationHash = SetAttackIndex(ad);
		// Waits until the animator leaves the jab's state, then lowers the attack flag.
		while(expectedAnimationHash == currentAnimatorStateInfoNameHash)
			yield return new WaitForEndOfFrame();
		_isAttacking = false;
	}

	/// <summary>
	/// Walks up to the target before the swing, for at most a second.
	/// </summary>
	protected IEnumerator PreAttackGoToTargetCoroutine(bool follow)
	{
		_onPreAttackFollow = follow;
		float t = 0f;
		// Ends when the follow flag is cleared from outside, the target is lost, a second has
		// passed or it is within 1.2 units. From 4 units away at 3 units a second it stops after a
		// second, 1 unit short.
		while(_onPreAttackFollow && targetCharacter != null && t < 1f && Vector3.Distance(position, targetCharacter.position) > ATTACK_REACH * 0.8f)
		{
			Vector3 to = targetCharacter.position - position;
			to.y = 0f;
			LookAt(targetCharacter.position);
			// The Min keeps the last step from passing the target.
			position += to.normalized * Mathf.Min(MOVE_SPEED * Time.deltaTime, to.magnitude);
			PlayState("Move", moveHash);
			t += Time.deltaTime;
			yield return null;
		}
		if(targetCharacter != null)
			LookAt(targetCharacter.position);
		_onPreAttackFollow = false;
	}

	public virtual void StopAttack()
	{
		StopCoroutine("AttackCoroutine");
		StopCoroutine("PreAttackGoToTargetCoroutine");
		// Cleared by hand since stopped coroutines never reach their own ending;
		// _currentAttackData is kept, so an attack already playing still lands.
		_isAttacking = _onPreAttackFollow = false;
		DisableAllAttackCollision();
	}

	public virtual void StopSpecialAttackPattern()
	{
		_onSpecialAttackPattern = _onSpecialAttackPatternCoroutine = onSpecialAttackSlowMotion = false;
		// -1 so the next pattern fixes its length afresh from the gauge.
		_currentSpecialMaxCombo = -1;
	}

	public virtual void StopMove()
	{
		// Only the target speed; walkSpeed eases down over up to 0.25 s.
		targetWalkSpeed = 0f;
	}

	public virtual void OnRollAction()
	{
		StopMove();
	}

	// Block

	/// <summary>Blocking needs stamina; lowering the guard is always allowed.</summary>
	public virtual bool isBlockAvailable(bool block)
	{
		return !block || (isAlive && !isGrounded && _currentStamina > 0f);
	}

	/// <summary>Sets or drops a block held whatever the stamina.</summary>
	public void SetPersistentBlockImmediately(bool block)
	{
		// Bypasses isBlockAvailable, so an exhausted or lying fighter can be set to block.
		_persistentBlock = block;
		_onBlock = block;
		if(isAlive && !isGrounded && !_isAttacking)
			PlayLocomotion();
	}

	// Dying

	protected void Die(CBaseCharacterController killer)
	{
		// Zeroed here so isAlive is false before OnDeath runs, even if health was still above 0.
		_currentHealth = 0f;
		StopAttack();
		StopMove();
		hitRatio = -1f;
		_onBlock = false;
		// From the next frame Update returns early for the dead, so UpdateAnimationState no longer
		// replaces the Die state.
		PlayState("Die");
		OnDeath(killer);
	}

	/// <summary>
	/// A fallen team member hands the field to the next living one.
	/// </summary>
	protected virtual void OnDeath(CBaseCharacterController killer)
	{
		CBattleManager manager = cbattleManager;
		if(manager == null)
			return;
		// Counts the loss, then hands the field to the first living CPController in field-member
		// order other than this one; with none left nothing else happens.
		manager.membersLost++;
		List<CBaseCharacterController> members = manager.GetFieldMembers();
		for(int a=0;a<members.Count;a++)
		{
			CPController next = members[a] as CPController;
			if(next != null && next != this && next.isAlive && teamMemberSwitchController != null)
			{
				teamMemberSwitchController.SwitchMemberPersistent(next);
				return;
			}
		}
	}

	// Targeting

	/// <summary>The living opponents on the field.</summary>
	protected virtual List<CBaseCharacterController> GetOpponents()
	{
		List<CBaseCharacterController> opponents = new List<CBaseCharacterController>();
		if(cbattleManager == null)
			return opponents;
		foreach(CBaseCharacterController c in cbattleManager.GetEnemies())
			if(c != null && c.isAlive && c.gameObject.activeInHierarchy)
				opponents.Add(c);
		return opponents;
	}

	protected bool IsInFront(Vector3 point)
	{
		Vector3 to = point - position;
		to.y = 0f;
		// A point on the fighter itself counts as in front, avoiding the angle of a zero vector.
		if(to.sqrMagnitude < 0.0001f)
			return true;
		Vector3 f = forward;
		f.y = 0f;
		return Vector3.Angle(f, to) <= FRONT_ANGLE;
	}

	private CBaseCharacterController Nearest(bool inFront)
	{
		CBaseCharacterController nearest = null;
		// Starting from sweepRadius limits the search to that range; with <=, the later of two
		// equally near opponents wins.
		float best = sweepRadius;
		foreach(CBaseCharacterController c in GetOpponents())
		{
			float d = Vector3.Distance(position, c.position);
			if(d <= best && (!inFront || IsInFront(c.position)))
			{
				best = d;
				nearest = c;
			}
		}
		return nearest;
	}

	/// <summary>Targets the nearest opponent within sweepRadius, or none.</summary>
	public virtual void SetTarget()
	{
		CBaseCharacterController nearest = Nearest(false);
		targetCharacter = nearest != null ? nearest.transform : null;
	}

	public void SetTargetInFront()
	{
		CBaseCharacterController nearest = Nearest(true);
		targetCharacter = nearest != null ? nearest.transform : null;
	}

	/// <summary>True when any opponent is within sweepRadius.</summary>
	public bool CheckTarget()
	{
		return Nearest(false) != null;
	}

	public bool CheckCurrentTarget()
	{
		// Also fails when the target is inactive or has moved beyond sweepRadius.
		return targetCharacterBase != null && targetCharacterBase.isAlive && targetCharacterBase.gameObject.activeInHierarchy && Vector3.Distance(position, targetCharacterBase.position) <= sweepRadius;
	}

	public bool CheckCurrentTargetInFront()
	{
		return CheckCurrentTarget() && IsInFront(targetCharacterBase.position);
	}

	public void LookAtTargetOneShot()
	{
		_onLookAtOneShot = true;
		if(targetCharacter != null)
			LookAt(targetCharacter.position);
	}

	public void StopLookAtOneShot()
	{
		_onLookAtOneShot = false;
	}

	public void LookAt(Vector3 point)
	{
		// Flattened so only the yaw changes; a point right on the fighter is skipped so the facing
		// is kept.
		point.y = position.y;
		if((point - position).sqrMagnitude > 0.0001f)
			transform.LookAt(point);
	}

	// Pursuers

	public void AddPursuers(params CAIBase[] pursuers)
	{
		for(int a=0;a<pursuers.Length;a++)
		{
			// No duplicates, but each pursuer is pointed at this fighter again on every call.
			if(!_pursuers.Contains(pursuers[a]))
				_pursuers.Add(pursuers[a]);
			pursuers[a].targetCharacter = transform;
		}
	}

	public void RemovePursuer(CAIBase pursuer)
	{
		// The pursuer's own target is left as it was.
		_pursuers.Remove(pursuer);
	}

	public void ClearPursuers()
	{
		_pursuers.Clear();
	}

	// Moving without the nav mesh

	public void DisableNavMesh()
	{
		if(navMeshAgent != null)
			navMeshAgent.enabled = false;
	}

	public void EnableNavMesh()
	{
		if(navMeshAgent != null)
			navMeshAgent.enabled = true;
	}

	/// <summary>
	/// Walks straight to point at speedRatio of the walk speed; moveTo stays true until within
	/// stopDistance.
	/// </summary>
	public void NonNavMeshMoveTo(Vector3 point, float speedRatio, float stopDistance)
	{
		_moveToPoint = point;
		_moveToSpeed = speedRatio;
		_moveToStopDistance = stopDistance;
		// Moves the transform directly; the nav mesh agent is not touched here.
		moveTo = true;
	}

	// Unlocked move previews

	public virtual void SetUnlockedAnimation(AttackData ad)
	{
		_onUnlockedAnimation = true;
		// Stopped first so only one preview loop runs.
		StopCoroutine("UnlockedAnimationCoroutine");
		StartCoroutine("UnlockedAnimationCoroutine", ad);
	}

	public virtual void StopUnlockedAnimation()
	{
		_onUnlockedAnimation = false;
		StopCoroutine("UnlockedAnimationCoroutine");
		StopCoroutine("SetUnlockedAnimationCoroutine");
		// Puts the animator's speed back to 1 along with Idle.
		animator.speed = 1f;
		PlayState("Idle");
	}

	/// <summary>Plays the move, then idles 2.5 s, over and over.</summary>
	private IEnumerator UnlockedAnimationCoroutine(AttackData ad)
	{
		while(true)
		{
			// Each round goes through SetAttackIndex, so previews spend stamina and raise the
			// attack counts.
			int hash = SetAttackIndex(ad);
			while(currentAnimatorStateInfoNameHash == hash)
				yield return new WaitForEndOfFrame();
			// Waits 2.5 s of frame time before playing the move again.
			for(float t = 0f; t < 2.5f; t += Time.deltaTime)
				yield return new WaitForEndOfFrame();
		}
	}

	public virtual void SetSpecialAttackElementsLayer(int layer)
	{
		// Only this object's layer changes; children keep their own.
		gameObject.layer = layer;
	}
}
