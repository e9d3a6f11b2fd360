/*
 * Player-side fighter controller that turns tap and joystick input into combo attacks, movement,
 * blocking, special attacks and team-member handovers. A tap calls AttackPattern, which starts
 * AttackPatternCoroutine; that loop picks a target and yields to AttackCoroutine or
 * SpecialAttackCoroutine once per hit while isNextAttackQueued is set. NextAttackData and
 * NextSpecialAttackData choose which attack type plays. StopAttackPattern resets the shared combo
 * counters, animation indices and flags, and is called from grounding, hits, rolls and moves.
 * Setting the special gauge refreshes the aura through UpdateAura, and the switch coroutines walk
 * members in and out while handing over pursuers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using MKGlowSystem;

[AddComponentMenu("Camelot/Controllers/CPController")]
public class CPController : CBaseCharacterController
{
    public Transform _targetMarker;
	/// <summary>
	/// A marker assigned in the inspector is kept; otherwise the battle manager's marker is used.
	/// </summary>
	protected Transform targetMarker{get{return _targetMarker??(_targetMarker=cbattleManager.tMarker.transform);}}

    private Transform _playerTransformLink;
    public Transform playerTransformLink{get{return _playerTransformLink??(_playerTransformLink=cbattleManager.playerTransformLink);}}

	private AutoCam _autoCam;
	/// <summary>
	/// The AutoCam component is taken from the root object of the main camera's hierarchy.
	/// </summary>
	protected AutoCam autoCam{get{return _autoCam??(_autoCam=Camera.main.transform.root.GetComponent<AutoCam>());}}

    private bool _isRotatingTowardsEnemy;
	
	private Transform _mainCamTrans;
	protected Transform mainCamTrans{get{return _mainCamTrans??(_mainCamTrans=Camera.main.transform);}}

	protected bool _onAttackPattern;
	public bool onAttackPattern{get{ return _onAttackPattern; }}

	protected bool _onAttackPatternCoroutine;
	public bool onAttackPatternCoroutine{get{ return _onAttackPatternCoroutine; }}

	private bool _isAttemptingToMove;
	public bool isAttemptingToMove{get{ return _isAttemptingToMove; }}

	private bool _isJoystickAttacking;
	public bool isJoystickAttacking{get{ return _isJoystickAttacking; }}

	private bool _isAutoAttacking;
	public bool isAutoAttacking{get{ return _isAutoAttacking; }}

	private bool _isJumpingOver;
	public bool isJumpingOver{get{ return _isJumpingOver; }}

    private bool canPlayAura = true; //to stop playing the aura indefinitely

    /// <summary>
    /// Every assignment to the gauge, including += and -- elsewhere in this class, passes through
    /// UpdateAura so the aura always matches the gauge.
    /// </summary>
    public override float currentSpecialAttackGaugeValue
    {
        get
        {
            return base.currentSpecialAttackGaugeValue;
        }
        set
        {
            base.currentSpecialAttackGaugeValue = value;
            UpdateAura();
        }
    }
    //refreshes the aura when the gauge changes,called through OnHitByCharacter,and SpecialAttackCoroutine
    protected void UpdateAura()
    {
        // Gauge levels map to colors: gauge 2.4 floors to 2, so currentIndex is 1 and
        // gaugeColors[1] is used; below 1 the aura stops emitting and yellow is used, so an index
        // of -1 is never looked up.
        bool updateAura = currentSpecialAttackGaugeValue >= 1f; //bool if aura should be updated
        bool playParticle = updateAura; //bool if parricle should be played
        int currentIndex = Mathf.FloorToInt(currentSpecialAttackGaugeValue) - 1;
        Color targetColor = updateAura ? cbattleManager.specialController.gaugeColors[currentIndex] : Color.yellow;
        foreach(ParticleSystem[] systems in jointsAuraMap.Values)
        {
            foreach(ParticleSystem system in systems)
            {
                system.enableEmission = updateAura; //only emit if gauge is above 1(gold)

                // Systems already showing the target color are skipped, so the whirl below can
                // only fire when the color actually changes.
                if(system.startColor == targetColor)
                    continue;
                system.startColor = targetColor;

                // A whirl plays on at most one system per call, and only when the level rose above
                // the last one seen; gauge 1.2 to 2.1 moves the index from 0 to 1 and plays it
                // once.
                if(canPlayAura && playParticle && cachedIndex < currentIndex)
                {
                    damageManager.PlayParticle("whirl",system.transform);
                    playParticle = false; //will only play one
                }
            }
        }
        cachedIndex = currentIndex;
        // At 3 or more the whirl is suppressed until the gauge drops back under 3 and this method
        // runs again.
        canPlayAura = currentSpecialAttackGaugeValue < 3f; //update the state of aura ability
    }
    /// <summary>
    /// Level index from the previous UpdateAura call; starting at 0 means reaching the first level
    /// (index 0) plays no whirl, only reaching the second does.
    /// </summary>
    int cachedIndex = 0; //to stop playing particles


	private float _preAttackMoveToCooldown = 1f;
	public float preAttackMoveToCooldown{get{return _preAttackMoveToCooldown;}}

	private float _preAttackMoveToCurrentTime = 1f;
	/// <summary>
	/// True once the timer has refilled to the cooldown; AttackPatternCoroutine sets the timer to 0
	/// after a pre-attack move and Update refills it, so with a 1 second cooldown one move per
	/// second is allowed.
	/// </summary>
	public bool canPreAttackMoveTo{get{return (_preAttackMoveToCurrentTime/preAttackMoveToCooldown)>=1f;}}

    private List<Transform> _enemyIndicators;
	public List<Transform> enemyIndicators{get{return _enemyIndicators ?? (_enemyIndicators=cbattleManager.enemyIndicators);}}

	protected override float onHitKnockbackChance
	{
		get
		{
			// Fixed 30% chance for this character instead of the base value.
			return 0.3f;
		}
	}

	protected override float walkSpeed
	{
		get
		{
			return base.walkSpeed;
		}
		set
		{
			base.walkSpeed = value;
		}
	}

	protected override float groundedRatio
	{
		get
		{
			return base.groundedRatio;
		}
		set
		{
			// Any non-negative value cancels the current combo (keeping the target) and movement.
			base.groundedRatio=value;
			if(value >= 0f)
			{
				StopAttackPattern();
				StopMove();
			}
		}
	}

	protected override void OnGroundedRatioFallDown(float previousValue)
	{
		base.OnGroundedRatioFallDown(previousValue);
		// The stand-up prompt is shown while the character is down and hidden again on stand-up.
		tapToStandUp.SetActive(true);
	}

	protected override void OnGroundedRatioStandUp(float previousValue)
	{
		base.OnGroundedRatioStandUp(previousValue);
		tapToStandUp.SetActive(false);
	}

    public override bool isBlockAvailable(bool block)
    {
        // Blocking requires the joystick controller to be enabled, so it is unavailable while
        // SetControllersEnabled(false) is in effect during a switch.
        return cjoystickController.enabled && base.isBlockAvailable(block);
    }

	public override bool onBlock
    {
        get
        {
            return base.onBlock;
        }
        set
        {
            base.onBlock = value;
        }
    }

	private float _noEnemyBattleIdleDelay = 2f;
	public float noEnemyBattleIdleDelay{get{return _noEnemyBattleIdleDelay; }}

	private float _noEnemyBattleIdleTime;
	public float noEnemyBattleIdleTime{get{return _noEnemyBattleIdleTime;}}

	/// <summary>
	/// Battle idle needs a valid target and no spawn event in progress.
	/// </summary>
	protected bool willBattleIdle{get{return CheckTarget() && !SpawnManager.isSomethingHappening;}}

    private TapToStandUp _tapToStandUp;
    public TapToStandUp tapToStandUp{get{return _tapToStandUp ?? (_tapToStandUp=cbattleManager.tapToStandUp);}}

    GameObject AuraGameObject;
    ParticlePlayground.PlaygroundParticlesC particleAura;

    private float specialAttackGaugeTest;

	public override void OnDisable()
	{
		base.OnDisable();
		// Stopping here ends combo and switch coroutines before their closing resets run.
		StopAllCoroutines();
	}

	public override void ResetAll()
	{
		base.ResetAll();
		StopAttackPattern(false);
		StopMove();
	}

	public override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void Awake()
	{
		base.Awake();
		// Reading the property forces the lazy lookup during Awake.
		Transform marker = targetMarker;
		tapToStandUp.SetActive(false);
	}

	protected override void Start()
	{
		// The camera is told about this controller before base.Start; the touch and joystick
		// managers are told after it.
		MyCamera.instance.playerController = this;
		base.Start();
        UpdateAura();
		TouchManager.instance.playerController = this;
		JoyStickController.instance.SetPlayerController(this);
		AIBaseSensor sensor=flinchAISensor;
		// Fixed sweep radius for this controller.
		sweepRadius=10f;

        StaticUtilities.SetGameObjectActive(specialAttackBackground , false);
	}

	public override void SetTarget()
	{
		base.SetTarget();
		// The marker is visible only while there is a target and is parented to it at a small
		// height so it follows the target.
		targetMarker.gameObject.SetActive(targetCharacter != null);
		if(targetCharacter != null)
		{
			targetMarker.parent = targetCharacter;
			targetMarker.localPosition = new Vector3(0f,0.05f,0f);
		}
	}

	public void DoAction(BIND_TOUCH action)
	{
	}

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(forward * 0f + position , 2.5f);
    }
    

    /// <summary>
    /// Hits dealt in the current normal combo; NextAttackData increments it and compares it with
    /// currentMaxCombo.
    /// </summary>
    private int _currentComboCount;
    protected int currentComboCount
	{
		get
		{
			return _currentComboCount;
		}
		set
		{
			_currentComboCount=value;
		}
	}

    private int _currentMaxCombo;
    protected int currentMaxCombo
	{
		get
		{
			return _currentMaxCombo;
		}
		set
		{
			_currentMaxCombo=value;
		}
	}

	private bool _willFinalAttack;
    protected bool willFinalAttack
	{
		get
		{
			return _willFinalAttack;
		}
		set
		{
			_willFinalAttack=value;
		}
	}

	private bool _isFinalAttacking;
    protected bool isFinalAttacking
	{
		get
		{
			return _isFinalAttacking;
		}
	}

	private bool _isJabAttacking;
    protected bool isJabAttacking
	{
		get
		{
			return _isJabAttacking;
		}
	}

	/// <summary>
	/// Starts true so the first AttackPatternCoroutine iteration runs; taps set it and each attack
	/// clears it.
	/// </summary>
	private bool _isNextAttackQueued = true;
	public bool isNextAttackQueued
	{
		get
		{
			return _isNextAttackQueued;
		}
		set
		{
			_isNextAttackQueued=value;
		}
	}

	/// <summary>
	/// Called on every mouse or touch press from Update; while down it adds 20% of max stamina per
	/// press and arms the automatic stand-up.
	/// </summary>
	public void ButtonDown()
	{
		if(isLegitlyGrounded)
		{
			AddStamina(_maxStamina * 0.2f);
			if(!_willAutoStandUp)
				_willAutoStandUp = true;
		}
	}

    protected virtual void Update()
    {
		base.Update();
        
        if (Input.GetMouseButtonDown(0))
        {
            ButtonDown();
        }

		// With a target and nothing spawning, battle stance is held and the idle timer reset;
		// otherwise the stance drops only after noEnemyBattleIdleDelay (2 seconds) without one.
		if(willBattleIdle)
		{
			targetBattleRatio=1f;
			_noEnemyBattleIdleTime = 0f;
		}
		else if(!willBattleIdle && targetBattleRatio != 0f)
		{
			if((_noEnemyBattleIdleTime+=Time.deltaTime) > noEnemyBattleIdleDelay)
				targetBattleRatio=0f;
		}
    
		if(Input.GetKeyDown(KeyCode.PageDown))
		{
			teamMemberSwitchController.SwitchMember();
		}
        
		// Refills the pre-attack move timer, clamped so it never passes the cooldown.
		if(_preAttackMoveToCurrentTime < preAttackMoveToCooldown)
		{
			_preAttackMoveToCurrentTime = Mathf.Min(_preAttackMoveToCurrentTime+Time.deltaTime,preAttackMoveToCooldown);
		}

        // The shared link transform follows this character every frame.
        playerTransformLink.position = transform.position;

        if(Input.GetKeyDown(KeyCode.End))
            ghostMode = !ghostMode;
    }

	public bool LookAtForwardCameraUpdate()
	{
		return false;
    }

	/// <summary>
	/// No combo can start while blocking, down, in a hit reaction (hitRatio 0 or above), entering
	/// or playing the stand-up animation, or while joystick input is disabled.
	/// </summary>
	public bool canStartAttackPattern
	{
		get
		{
			return
				!(onBlock||isLegitlyGrounded||hitRatio >= 0f||(currentAnimatorStateInfoNameHash == onGroundHash && expectedAnimationHash == standUpHash)||currentAnimatorStateInfoNameHash == standUpHash||!cjoystickController.enabled);
		}
	}

	/// <summary>
	/// Called per tap: the first tap resets state and starts the pattern coroutine, and later taps
	/// during a running combo queue one more hit while the count is below the maximum. Taps are
	/// ignored during a special pattern.
	/// </summary>
	public void AttackPattern()
	{
		if(!canStartAttackPattern||onSpecialAttackPattern)
			return;

		if(!onAttackPattern)
		{
			StopAttackPattern();
			_onAttackPattern = true;
			StartCoroutine("AttackPatternCoroutine");
		}
		if(!isNextAttackQueued && currentComboCount < currentMaxCombo){
            isNextAttackQueued = true;
        }
        
    }

	public void StopAttackPattern()
	{
		StopAttackPattern(true);
	}

	/// <summary>
	/// Full reset of combo state; the parameterless overload keeps the target, while ResetAll and
	/// moving during a pre-attack follow pass false and clear it.
	/// </summary>
	public void StopAttackPattern(bool keepTarget)
	{
		StopCoroutine("AttackPatternCoroutine");
		StopCoroutine("AttackCoroutine");
		StopCoroutine("PreAttackGoToTargetCoroutine");
		currentSpecialComboCount = 0;
		// Walk speed is zeroed only when no movement input is active, so stopping a combo does not
		// halt a player who is steering.
		if(!_isAttemptingToMove)
			walkSpeed=targetWalkSpeed = 0f;
		// -1 clears every attack animation index so no further attack state is requested.
		jabIndex = idleJabIndex = idleFinalIndex = finalIndex = groundIndex = -1;
		isNextAttackQueued = false;
		currentComboCount = 0;
		_onAttackPattern = _onAttackPatternCoroutine = _isAttacking = _onPreAttackFollow=_isJoystickAttacking=_isAutoAttacking=false;
		DisableAllAttackCollision();
		ResetAttackTypeMapQueue("Jab","IdleJab");
		currentMaxCombo = 0;
		_isFinalAttacking = _isJabAttacking=false;
		expectedAnimationHash=_lastAnimationHash=-1;
        if(!keepTarget)
			targetCharacter = null;
	}

	/// <summary>
	/// Runs one hit per loop pass while a follow-up is queued, then resets everything through
	/// StopAttackPattern when the queue stays empty.
	/// </summary>
	protected IEnumerator AttackPatternCoroutine()
    {
		isNextAttackQueued = true;
		currentComboCount = 0;

		if(!onSpecialAttackPattern)
		{
		    _onAttackPatternCoroutine = true;
		    // Combo length is 3, plus a 30% chance of a 4th and, only if that succeeded, a 25%
		    // chance of a 5th; rolls 0.2 then 0.6 give 4, and 5 happens 7.5% of the time.
		    currentMaxCombo = 3;
		    float[] cChances = new float[]{0.3f , 0.25f};
		    for(int a=0;a<cChances.Length;a++)
		    	if(UnityEngine.Random.value >= cChances[a])
		    		break;
		    	else
		    		currentMaxCombo++;

		    float finalAttackChance = 0.4f;
		    // 40% of combos end with a final attack; NextAttackData uses this to pick the last
		    // hit.
		    willFinalAttack = UnityEngine.Random.value < finalAttackChance;
		}

		while(isNextAttackQueued)
		{
			// With joystick input the target must be in front; a target that is not is dropped and
			// no hit is made this pass.
			if(isAttemptingToMove)
			{
				if(targetCharacter == null)
					SetTargetInFront();

				//joystick attack
				if(CheckCurrentTargetInFront())
				{
					_isAttacking=_isJoystickAttacking=true;
                    
					yield return StartCoroutine(!_onSpecialAttackPatternCoroutine ? "AttackCoroutine" : "SpecialAttackCoroutine");
				}
				else
					targetCharacter=null;
			}
			else
			{
				if(targetCharacter == null)
					SetTarget();

				//normal attack
				if(CheckCurrentTarget()) //needed since atker might already be sent a flinch or others
				{
					_isAttacking=_isAutoAttacking=true;
					// When the cooldown allows, the character first moves toward the target, and
					// the timer restarts after that move finishes.
					if(canPreAttackMoveTo)
					{
						yield return StartCoroutine("PreAttackGoToTargetCoroutine", true);
						_preAttackMoveToCurrentTime = 0f;
					}

					yield return StartCoroutine(!_onSpecialAttackPatternCoroutine ? "AttackCoroutine" : "SpecialAttackCoroutine");
				}
				else
				{
					targetCharacter = null;
				}
			}

			// Reached only when no hit was made this pass: with no target anywhere it swings
			// anyway, but if targets exist yet none was picked the combo is ended by maxing the
			// count and clearing the queue.
			if(targetCharacter == null && !isAutoAttacking && !isJoystickAttacking)
			{//if no target but untouched by joystick or autoattack
				bool hasTarget = CheckTarget();
				if(!hasTarget)
				{
					_isAttacking = true;
					yield return StartCoroutine(!_onSpecialAttackPatternCoroutine ? "AttackCoroutine" : "SpecialAttackCoroutine");
				}
				else
				{
					currentComboCount=currentMaxCombo;
					isNextAttackQueued=false;
				}
			}

			_isAutoAttacking=_isJoystickAttacking=false;

			// Flags are cleared each pass so the check above reflects only the current pass.
			yield return new WaitForEndOfFrame();
		}
        
		StopAttackPattern();
	}

	/// <summary>
	/// Plays one normal hit: waits until the animator is in the requested state, then either lets
	/// the combo finish or opens a window for the next queued tap.
	/// </summary>
	protected override IEnumerator AttackCoroutine()
	{
		_isAttacking = true;
		AttackData ad = NextAttackData();
		// Final and IdleFinal count as finishers; every other type counts as a jab, which
		// SpecialAttackPatternCoroutine waits on.
		_isFinalAttacking = ad.attackType == "Final"||ad.attackType == "IdleFinal";
		_isJabAttacking = !_isFinalAttacking;

		expectedAnimationHash = SetAttackIndex(ad);
		while(expectedAnimationHash!=currentAnimatorStateInfoNameHash)
		{
			yield return new WaitForEndOfFrame();
		}

		if(targetWalkSpeed > 0f)
			targetWalkSpeed = 0f;
		// Clearing the queue here means only taps made during this hit's animation can queue the
		// next one.
		isNextAttackQueued = false;
		bool isTargetGrounded = (targetCharacterAI != null && targetCharacterAI.isLegitlyGrounded);
		// On the last hit or a downed target the indices are cleared and the coroutine waits for
		// the attack state to end before returning.
		if(currentComboCount >= currentMaxCombo || isTargetGrounded)
		{
			jabIndex = idleJabIndex = idleFinalIndex = finalIndex = groundIndex = -1;
			while(expectedAnimationHash==currentAnimatorStateInfoNameHash)
			{
				yield return new WaitForEndOfFrame();
			}
			if(!willFinalAttack)
			{
				float t = 0f , dur = 0.0325f;
				while((t+=Time.deltaTime) < dur)//add a small delay before resuming
					yield return new WaitForEndOfFrame();
				_isJabAttacking = false;
			}
			else
			{
				_isFinalAttacking = false;
			}
		}
		else
		{
			// Waits up to 0.35s for another tap; if one arrives, a further 0.135s gap passes
			// before the next hit starts.
			float t = 0f , dur = 0.35f;
			while((t+=Time.deltaTime) < dur&&!isNextAttackQueued)//add a small delay before resuming
				yield return new WaitForEndOfFrame();
			_isJabAttacking = false;

			if(isNextAttackQueued)
			{
				t = 0f;
                dur = 0.135f;
				while((t+=Time.deltaTime) < dur)//add a small delay before resuming
					yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Chooses the next normal attack and advances currentComboCount.
	/// </summary>
	protected AttackData NextAttackData()
	{
		bool isTargetGrounded = (targetCharacterAI != null && targetCharacterAI.isLegitlyGrounded);
		string attackType = "Final";
        if(!isTargetGrounded)
        {
            float normalChance = 0.8f;
            // Post-increment: the first hit resets the jab queues and draws the finisher queue's
            // nature, 80% Normal and 20% Ground.
            if(currentComboCount++ == 0)
            {
                ResetAttackTypeMapQueue("Jab","IdleJab");
                ResetAttackTypeMapQueue((UnityEngine.Random.value < normalChance ? AttackListingData.AttackNature.Normal : AttackListingData.AttackNature.Ground),"Final","IdleFinal");
            }
            // With max 4 and a finisher planned, counts 1 to 3 jab and count 4 is a finisher;
            // without one, every hit is a jab.
            bool willJabAttack = (currentComboCount <= currentMaxCombo-1) || !willFinalAttack;

            float distance = 1f;
            bool willIdleAttack;

            if(targetCharacter!=null)
            {
                float d = Vector3.Distance(position , targetCharacter.position);
                // Within 1 unit of the target the Idle variant is chosen; with no target it is a
                // coin flip.
                willIdleAttack= (d <= distance);
            }
            else
            {
                willIdleAttack=UnityEngine.Random.value < 0.5f;
            }

            if(willJabAttack && willIdleAttack)
                attackType = "IdleJab";
            else if(willJabAttack && !willIdleAttack)
                attackType = "Jab";
            else if(!willJabAttack && willIdleAttack)
            {
                // IdleFinal is used only when its queue has natures; otherwise the type stays
                // Final.
                if(attackTypeMapC["IdleFinal"].queueAttackNatures != null)
                    attackType = "IdleFinal";
            }
        }
		else
		{
			// A downed target gets a single ground attack and the combo is treated as complete.
			currentComboCount = currentMaxCombo;
            attackType="Ground";
		}
        AttackDataHandler handler = attackTypeMapC[attackType];
        AttackData ad = handler.GetRandomAttack();
        // Storing the handler back keeps any change GetRandomAttack made to it in case
        // AttackDataHandler is a value type.
        attackTypeMapC[attackType] = handler;
		return ad;
	}


    protected override IEnumerator PostRagdollActionCoroutine()
    {
        yield break;
    }








    /// <summary>
    /// Handles joystick input and returns whether the resulting ratio is at least 0.05; input while
    /// down or in a special pattern is zeroed, and input during a pre-attack move cancels the whole
    /// combo and its target. While attacking nothing moves, but the ratio is still reported.
    /// </summary>
    public bool Move(Vector3 delta,float ratio)
	{
		_isAttemptingToMove = true;
		float minMovement = 0.05f;
		if(isLegitlyGrounded || onSpecialAttackPattern)
			ratio = 0f;
		else if(onPreAttackFollow)
		{
			StopAttackPattern(false);
			ratio = 0f;
		}
		else if(!isAttacking)
		{
			if(!onBlock)
			{
				if(direction!=0f)
					direction = 0f;


				// Turning happens only in the move state, easing 12 times per second toward the
				// stick direction relative to camera yaw.
				if(currentAnimatorStateInfoNameHash == moveHash)
				{
					float rotationSpeed = 12f;
					float angle = Mathf.Atan2(delta.y , -delta.x);
					
					Quaternion cur = transform.rotation;
					// 57.29578 is degrees per radian; stick up (0,1) gives atan2 90°, minus 90 is
					// 0, so the character faces the camera's yaw, while stick right (1,0) gives
					// 180° and faces 90° to its right.
					Quaternion next = Quaternion.Euler(0f , angle * (57.29578f) - 90f + mainCamTrans.rotation.eulerAngles.y ,0f);
					transform.rotation = Quaternion.Slerp(cur , next , Time.deltaTime * rotationSpeed);
				}

				targetWalkSpeed = Mathf.Clamp01(ratio);
			}
			else
			{
				// While blocking, direction is the angle between facing and the reversed stick as
				// a fraction of a full turn, mirrored to 360 minus angle on the other side; 90°
				// gives 0.25, and the strafe runs at half speed.
				float angle = Vector2.Angle(new Vector2(forward.x,forward.z), (Vector2)(-delta.normalized));
				if(Vector3.Cross(new Vector2(forward.x,forward.z),-delta.normalized).z < 0f)
					angle = 360-angle;
				direction = angle / 360f;
				targetWalkSpeed=ratio*0.5f;
			}
		}

        return (ratio) >= minMovement;
	}

    /// <summary>
    /// Ends whichever pattern is active.
    /// </summary>
    public override void StopAttack()
    {
		if(!onSpecialAttackPattern)
            StopAttackPattern();
        else
		    StopSpecialAttackPattern();
    }

    public override void StopSpecialAttackPattern()
    {
        base.StopSpecialAttackPattern();
		// The special hits run inside AttackPatternCoroutine, so the pattern is stopped and reset too.
		StopAttackPattern();
		StopCoroutine("SpecialAttackPatternCoroutine");
		StopCoroutine("SpecialAttackCoroutine");
		StopCoroutine("PreAttackGoToTargetCoroutine");
		DisableAllAttackCollision();
	}

    /// <summary>
    /// idleRatio is random within 0 to 0.5; values above 0.5 are clamped, so about half the time it
    /// is exactly 0.5, and it stays unchanged when battle idle applies.
    /// </summary>
    public override void StopMove()
    {
    	_isAttemptingToMove = false;
    	if(!willBattleIdle)
    		idleRatio = Mathf.Clamp(UnityEngine.Random.value,0f,0.5f);
    	targetWalkSpeed = 0f;
    }

    protected List<CBaseCharacterController> companions = new List<CBaseCharacterController>();
    /// <summary>
    /// Duplicate companions are ignored.
    /// </summary>
    public void AddCompanion(CAICompanion cai)
    {
    	if(!companions.Contains(cai))
    		companions.Add(cai);
    }

    public void RemoveCompanion(CAICompanion cai)
    {
    	if(companions.Contains(cai))
    		companions.Remove(cai);
    }

    public void SetAllPositionAround(SpawnPoint spawnPoint)
    {
    	position = spawnPoint.position;

    	// One spawn point per companion, assigned in list order.
    	Vector3[] points = spawnPoint.GetRandomPoints(companions.Count);
    	for(int a=0;a<points.Length;a++)
    		companions[a].position = points[a];
    }

    public void SetAllPositionAround(Vector3 position , float radius)
    {
    	this.position = position;
    	for(int a=0;a<companions.Count;a++)
    		companions[a].position = position + Vector3.Scale(UnityEngine.Random.insideUnitSphere, new Vector3(radius,0f,radius));
    }

    public void SetCompanionsActive(bool active)
    {
    	for(int a=0;a<companions.Count;a++)
			StaticUtilities.SetGameObjectActive( companions[a] , active);
    }

    public void EnableCompanions(bool enable)
    {
    	for(int a=0;a<companions.Count;a++)
			companions[a].enabled = enable;
    }

    public void SetControllersEnabled(bool enable)
    {
		cjoystickController.enabled = enable;
    }

    public void SetCompanionsDelayedKinematic()
    {
    	for(int a=0;a<companions.Count;a++)
    		StartCoroutine(((CAIBase)companions[a]).CleanCoroutine());
    }

    protected override void OnHit(CBaseCharacterController cbase)
    {
        // Hits are ignored entirely during a special pattern.
        if(!onSpecialAttackPattern)
        {
            base.OnHit(cbase);
            GameObject atker = cbase.lastOnTriggerObjectHit;
            // In the tutorial or stage 0, outside GDAP mode, health is refilled to full whenever
            // it falls below half.
            if((pdataController.isTutorial||pdataController.isStage0) && currentHealthRatio < 0.5f && !pdataController.isGDAPMode)
            {
                _currentHealth=_maxHealth;
                LifeDisplay.instance.UpdatePlayerHealth(currentHealthRatio);
            }

            // When hit by someone other than a downed current target, the combo stops but the
            // target is kept.
            if(targetCharacter != null && targetCharacter != atker.transform.root && targetCharacterBase.isLegitlyGrounded)
                StopAttackPattern();
        }
	}

    public void SwitchMember()
    {
        teamMemberSwitchController.SwitchMember();
    }

    /// <summary>
    /// Like StopAttackPattern but keeps the target, animation indices and special combo count; the
    /// indices are cleared in PostHitAnimationAction instead.
    /// </summary>
    protected override void PreHitAnimationAction(CBaseCharacterController cbase)
    {
        if(onAttackPattern)
        {
            StopCoroutine("AttackPatternCoroutine");
            StopCoroutine("AttackCoroutine");
            StopCoroutine("PreAttackGoToTargetCoroutine");
            isNextAttackQueued = false;
            currentComboCount = 0;
            _isAttacking=_onPreAttackFollow=_isJoystickAttacking = _isAutoAttacking = false;
            DisableAllAttackCollision();
            ResetAttackTypeMapQueue("Jab","IdleJab");
            currentMaxCombo = 0;
            expectedAnimationHash=_lastAnimationHash=-1;
            _onAttackPattern=_isFinalAttacking=_isJabAttacking = false;
        }
        _isAttemptingToMove=false;
        targetWalkSpeed=0f;
        base.PreHitAnimationAction(cbase);
    }

    protected override void PostHitAnimationAction(CBaseCharacterController cbase)
    {
        base.PostHitAnimationAction(cbase);
        jabIndex = idleJabIndex = idleFinalIndex = finalIndex = groundIndex = -1;
    }

    protected override void PlayFootSwoosh(string animationName)
    {
        base.PlayFootSwoosh(animationName);

        // Camera shake strength follows the current attack's multiplier.
        fixCameraFollow.StartCameraShake(attackListingData.GetAttackMultiplier());
    }

    protected override void OnAnimationStart(string animationName)
    {
		if(onUnlockedAnimation)
			return;

        base.OnAnimationStart(animationName);
		LookAtTargetOneShot();
        attackListingData.currentAnimation = animationName;
		// Each attack animation start adds 0.01 to the gauge plus specialAttackGaugeTest,
		// refreshing the aura through the setter.
		AddSpecialAttackGauge(0.01f+specialAttackGaugeTest);
    }

    private bool _isSwitchingOut;
    public bool isSwitchingOut{get{return _isSwitchingOut;}}

    private bool _isSwitchingIn;
    public bool isSwitchingIn{get{return _isSwitchingIn;}}

    public void SwitchCharacter(CPController toCharacter)
    {
        // Restarting the coroutine ensures only one switch-out runs at a time.
        ResetAll();
		StopCoroutine("SwitchCharacterCoroutine");
		StartCoroutine("SwitchCharacterCoroutine",toCharacter);
    }

    /// <summary>
    /// Walks the outgoing member toward the camera with input, navmesh and camera follow off;
    /// ToSwitchCharacterCoroutine on the incoming member re-enables camera follow and its own
    /// input.
    /// </summary>
    private IEnumerator SwitchCharacterCoroutine(CPController toCharacter)
    {
        SetPersistentBlockImmediately(false);
		StopAttack();
		StopMove();
		SetControllersEnabled(false);
		StopLookAtOneShot();

        for(int a=0;a<_pursuers.Count;a++)
        {
            _pursuers[a].OnPursuerSwitchStart();
            // Pursuers within 2 units have bumpIndex reset to 0.
            if(Vector3.Distance(_pursuers[a].position , position) < 2f)
                 _pursuers[a].bumpIndex=0;
        }

        // ToArray copies the list, so the incoming member keeps the pursuers after this list is
        // cleared.
        toCharacter.AddPursuers(_pursuers.ToArray());
        ClearPursuers();

        _isSwitchingOut = true;
        
        Vector3 cameraPos = fixCameraFollow.cameraTransform.position;
        // Flattening to this character's height keeps the walk horizontal.
        cameraPos.y= position.y;
        LookAt(cameraPos);
        
        
        
        fixCameraFollow.enabled = false;
        ghostMode = true;

        DisableNavMesh();
		NonNavMeshMoveTo(cameraPos , 1f , 0.65f);

        // Waits until the non-navmesh move reports it is done.
        while(moveTo)
		{
			yield return new WaitForEndOfFrame();
		}
        EnableNavMesh();
        ghostMode =false;
        _isSwitchingOut = false;
    }

    public void ToSwitchCharacter(Vector3 switchPoint)
    {
        // Coroutines cannot start on an inactive GameObject, so it is activated first.
        gameObject.SetActive(true);
		StopCoroutine("ToSwitchCharacterCoroutine");
        StartCoroutine("ToSwitchCharacterCoroutine",switchPoint);
    }

    /// <summary>
    /// Resets the incoming member, walks it to the switch point in ghost mode, then tells its
    /// pursuers, restores navmesh, camera follow and input.
    /// </summary>
    public IEnumerator ToSwitchCharacterCoroutine(Vector3 switchPoint)
    {
        ResetValuesOnSwitch();
        UpdateAura();

        _isSwitchingIn = true;

        DisableNavMesh();
        ghostMode = true;
        NonNavMeshMoveTo(switchPoint , 1f , 0.65f);

        while(moveTo)
        {
            yield return new WaitForEndOfFrame();
        }

        for(int a=0;a<_pursuers.Count;a++)
            _pursuers[a].OnPursuerSwitchFinished();

        EnableNavMesh();

        fixCameraFollow.enabled = true;

        SetControllersEnabled(true);

        ghostMode=false;

        _isSwitchingIn = false;
    }

    public void CopyPlayer(CPController player)
    {
        targetCharacter=player.targetCharacter;
        position = player.position;
    }

	public void ResetValuesOnSwitch()
	{
        targetCharacter = null;

		idleJabIndex = jabIndex = idleFinalIndex = finalIndex = -1;
		walkSpeed =0f;
		direction = 0f;

        battleIdleRatio = 0f;
        tauntIndex = -1;
        onBlock = false;
		
        hitEffectRenderer.materials = defaultHitMaterials;
		acceptHit = true;

        if(navMeshAgent != null)
        {
            if(navMeshAgent.hasPath)
                navMeshAgent.ResetPath();
            navMeshAgent.velocity = Vector3.zero;
        }
	}

    /// <summary>
    /// Indicator i points horizontally at enemy i while that enemy is at least 2.5 units away;
    /// closer enemies and unused slots hide their indicator, and enemies beyond the indicator count
    /// are ignored.
    /// </summary>
    public void UpdateEnemyIndicators(params CAIEnemy[] characters)
    {
        for(int a=0;a<enemyIndicators.Count;a++)
        {
            if(a < characters.Length && Vector3.Distance(position , characters[a].position) >= 2.5f)
            {
                // Active state is changed only when it differs.
                if(!enemyIndicators[a].gameObject.activeSelf)
                    StaticUtilities.SetGameObjectActive(enemyIndicators[a] , true);

				Vector3 enemyPosition = characters[a].position;
                enemyPosition.y = position.y;
				enemyIndicators[a].LookAt(enemyPosition);
            }
            else
            {
                if(enemyIndicators[a].gameObject.activeSelf)
                    StaticUtilities.SetGameObjectActive(enemyIndicators[a] , false);
            }
        }
    }

	public void UpdateEnemyIndicators(List<CAIEnemy> characters)
	{
		UpdateEnemyIndicators(characters.ToArray());
	}

    public void HideEnemyIndicators()
    {
        for(int a=0;a<enemyIndicators.Count;a++)
            StaticUtilities.SetGameObjectActive(enemyIndicators[a] , false);
    }

	public override void ApplyStatsMultiplier(float multiplier)
	{
		// Bonuses multiply: 1.2 with bonuses 1.1 and 1.0 passes 1.32 to the base.
		base.ApplyStatsMultiplier(multiplier * pdataController.statBonusMultipler * pdataController.adsStatBonusMultiplier);
	}

	public override void OnRollAction()
	{
		base.OnRollAction();
		if(onAttackPattern)
			StopAttackPattern();
	}

    protected override void OnHitByCharacter(CBaseCharacterController character , float damage)
	{
		base.OnHitByCharacter(character,damage);
		// The gauge rises by damage as a fraction of max health: 25 damage at 100 max adds 0.25.
		currentSpecialAttackGaugeValue += (damage / maxHealth);
		int a = Mathf.FloorToInt(currentSpecialAttackGaugeValue)-1;
	}







    /// <summary>
    /// The first call with gauge available starts the special pattern; later calls queue the next
    /// special hit, but only when no normal pattern is running.
    /// </summary>
    public void SpecialAttackPattern()
	{
		if(!canStartAttackPattern)
			return;

		if(!onSpecialAttackPattern && canSpecialAttack)
		{
			_onSpecialAttackPattern = true;
			StopCoroutine("SpecialAttackPatternCoroutine");
			StartCoroutine("SpecialAttackPatternCoroutine");
		}
		else if(!isNextAttackQueued && currentSpecialComboCount < currentSpecialMaxCombo && !onAttackPattern){
			isNextAttackQueued = true;
		}
	}

	/// <summary>
	/// Lets any running jab finish plus 0.2s, clears the normal combo, then runs
	/// AttackPatternCoroutine with the special flag set so each pass dispatches
	/// SpecialAttackCoroutine.
	/// </summary>
	private IEnumerator SpecialAttackPatternCoroutine()
	{
		_onSpecialAttackPattern = true;
		currentSpecialComboCount = 0;
		_currentSpecialMaxCombo = -1;
		if(isJabAttacking)
		{
			while(isJabAttacking)
			{
				yield return new WaitForEndOfFrame();
			}
			float t = 0f , dur = 0.2f;
			while((t+=Time.deltaTime) < dur) //small delay after jab prior to special attack
				yield return new WaitForEndOfFrame();
		}
		StopAttackPattern();
		_onSpecialAttackPatternCoroutine = true;
		yield return StartCoroutine("AttackPatternCoroutine");
		_onSpecialAttackPatternCoroutine = false;
		_onSpecialAttackPattern = false;
	}

	/// <summary>
	/// Plays one special hit with a timed slow-motion effect, spends one gauge unit, then handles
	/// the follow-up window like AttackCoroutine.
	/// </summary>
	protected virtual IEnumerator SpecialAttackCoroutine()
	{
		_isAttacking = true;
		
        AttackData ad = NextSpecialAttackData();

        expectedAnimationHash = SetAttackIndex(ad);
        while(expectedAnimationHash!=currentAnimatorStateInfoNameHash)
        {
            yield return new WaitForEndOfFrame();
        }

        if(targetWalkSpeed > 0f)
            targetWalkSpeed = 0f;
		
        onSpecialAttackSlowMotion = true;
		ParticleSystem whirlySystem = damageManager.GetParticle("Special");
		damageManager.PlayParticle("Special",attackColliderMap[lastAttackData.colliderKey].transform);
		// Each further hit lasts longer: with a combo count of 2 the effect runs 0.5 + 0.6 = 1.1s;
		// unscaled time keeps that length under any time scale, and it pauses with the game.
		float t = 0f , dur = 0.5f + currentSpecialComboCount * 0.3f;
		UI2DSprite radialBlurAlt = fixCameraFollow.radialBlurAlt.gameObject.activeSelf ? fixCameraFollow.radialBlurAlt : null;
		while(t < dur)
		{
			if(!PauseManager.isGamePaused)
                t+=Time.unscaledDeltaTime;
			// The particle is simulated by hand from its start to a tenth of elapsed time.
			whirlySystem.Simulate(t*0.1f,true,true);
			if(radialBlurAlt != null)
			{
				// Blur shrinks from 1.65 to normal size while fading in from half to full alpha.
				radialBlurAlt.transform.localScale = Vector3.Lerp(new Vector3(1.65f,1.65f,1.65f),Vector3.one,t/dur);
				radialBlurAlt.alpha = 0.5f + 0.5f*(t/dur);
			}
			yield return new WaitForEndOfFrame();
		}
		if(radialBlurAlt != null)
		{
			radialBlurAlt.transform.localScale = Vector3.one;
			radialBlurAlt.alpha = 1f;
		}

		// Spending one unit also lowers the aura level through the gauge setter.
		currentSpecialAttackGaugeValue--;
		onSpecialAttackSlowMotion = false;
		cbattleManager.timeScale = 1f;

		isNextAttackQueued = false;
    	bool isTargetGrounded = (targetCharacterBase != null && targetCharacterBase.isGrounded);
		// Last hit or downed target: finisher and ground indices are cleared, then the attack
		// state is waited out.
		if(currentSpecialComboCount >= currentSpecialMaxCombo || isTargetGrounded)
		{
			finalIndex = idleFinalIndex = groundIndex = -1;
			while(expectedAnimationHash==currentAnimatorStateInfoNameHash)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			// Waits up to 0.5s for another tap, then 0.4s more before the next special hit.
			t = 0f;
			dur = 0.5f;
			while((t+=Time.deltaTime) < dur && !isNextAttackQueued)//add a small delay before resuming
				yield return new WaitForEndOfFrame();
			_isJabAttacking = false;

			if(isNextAttackQueued)
			{
				t = 0f;
				dur = 0.4f;
				while((t+=Time.deltaTime) < dur)//add a small delay before resuming
					yield return new WaitForEndOfFrame();
			}
		}
    }

	protected AttackData NextSpecialAttackData()
	{
		// Post-increment: the first special hit resets the finisher queues.
		if(currentSpecialComboCount++ == 0)
			ResetAttackTypeMapQueue("Final","IdleFinal");

		bool isTargetGrounded = (targetCharacterBase != null && targetCharacterBase.isGrounded);
		String attackType;
		if(!isTargetGrounded)
			attackType = (UnityEngine.Random.value < 0.5f) ? "Final" : "IdleFinal";
		else
		{
			// A downed target gets a ground attack that ends the special combo.
			currentSpecialComboCount=currentSpecialMaxCombo;
			attackType = "Ground";
		}

		AttackData ad;
		ad = attackTypeMapC[attackType].GetRandomAttack();
		if(lastAttackData != null)
		{
			// Up to five redraws try to avoid repeating the previous attack's name; after that a
			// repeat is accepted.
			int amount = 5;
			while(lastAttackData.name == ad.name)
			{
				ad = attackTypeMapC[attackType].GetRandomAttack();
				if(--amount < 1) //avoid infinite loop
					break;
           	}
		}
		return ad;
	}

	public override void SetSpecialAttackElementsLayer(int layer)
    {
        base.SetSpecialAttackElementsLayer(layer);
        // Aura containers move to the same layer as the other special attack elements.
        foreach(GameObject go in jointsAuraContainerMap.Values)
            go.layer = layer;
    }
}
