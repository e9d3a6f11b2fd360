/*
 * Drives a fighter's animator from its distance to an opponent and runs an approach-and-kick loop.
 * Each physics step writes the distance to the animator float "distance" and, once closer than
 * 1.5, moves the state from MOVING to PREPARE_STANCE. MoveAppropriateDistance turns toward the
 * opponent, walks until 1.4–1.5 apart, then hands off to DoAndWaitAction, which plays a kick and
 * restarts the approach. The opponent must be assigned before Start caches its transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MA_PlayerController : MonoBehaviour
{
    Animator _animator;

    public MA_PlayerController _opponent;

    Transform _opponentTransform, _selfTransfrom;

    /// <summary>
    /// Assigned in Awake, so it refers to the controller that woke last.
    /// </summary>
    public static MA_PlayerController instance = null;

    AvatarState _currentState;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();

        _opponentTransform = _opponent.transform;

        _selfTransfrom = transform;
    }

    void Update()
    {
    }

    private void FixedUpdate()
    {
        float mag = (_selfTransfrom.position - _opponentTransform.position).magnitude;

        // Within 1.3–1.5 neither branch below runs, so the animator keeps this raw distance.
        _animator.SetFloat("distance", mag);

        float dir;
        if (mag > 1.5f)
        {
            dir = mag;
            _animator.SetFloat("distance", dir);
        }
        else if (mag < 1.3f)
        {
            // Close range is shifted negative: distance 1.0 gives -0.5, while 1.6 passes through
            // as 1.6.
            dir = mag - 1.5f;
            _animator.SetFloat("distance", dir);
        }

        if (mag > 1.3f && mag < 1.5f)
        {
            dir = 0;
        }

        // Only leaves MOVING, the state it starts in; any other state is left as is.
        if (mag < 1.5f && _currentState == AvatarState.MOVING)
        {
            _currentState = AvatarState.PREPARE_STANCE;
        }
    }

    /// <summary>
    /// Assume the battle stance once the users are close enough before battle.
    /// </summary>
    IEnumerator ToBattleStance()
    {
        while (true)
        {
            _animator.SetFloat("distance", 0);
            yield return new WaitForFixedUpdate();
        }

    }

    IEnumerator MoveAppropriateDistance()
    {
        float mag = (_selfTransfrom.position - _opponentTransform.position).magnitude;
        float currentSecs = .5f;

        while (currentSecs > 0)
        {
            // LookAt only computes the facing rotation; the old one is restored so the turn is
            // eased in by the Lerp over half a second.
            Quaternion rot = _selfTransfrom.rotation;
            _selfTransfrom.LookAt(_opponentTransform);
            Quaternion toRot = _selfTransfrom.rotation;
            _selfTransfrom.rotation = rot;

            _selfTransfrom.rotation = Quaternion.Lerp(_selfTransfrom.rotation, toRot, Time.deltaTime * 10);

            currentSecs -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        // Moves at one unit per second along its facing until the distance is within 1.4–1.5; the
        // first test uses the distance measured before turning.
        while ((mag) < 1.4f || (mag) > 1.5f)
        {
            mag = (_selfTransfrom.position - _opponentTransform.position).magnitude;
            
            if(mag > 1.5f)
            {
                _selfTransfrom.position += _selfTransfrom.forward * Time.deltaTime;
            }
            else
            {
                _selfTransfrom.position -= _selfTransfrom.forward * Time.deltaTime;
            }


            float dir;
            if (mag > 1.5f)
            {
                dir = mag;
            }
            else if(mag < 1.3f)
            {
                dir = mag - 1.5f;
            }
            else
            {
                dir = 0;
            }
            _animator.SetFloat("distance", dir);
            yield return new WaitForFixedUpdate();
        }

        StartCoroutine(DoAndWaitAction("SpinningHeelKick"));
    }

    IEnumerator DoAndWaitAction(string activeAnimation)
    {
        _animator.SetTrigger(activeAnimation);

        // Gives the trigger time to move the animator into the named state before polling it.
        yield return new WaitForSeconds(0.5f);

        while (_animator.GetCurrentAnimatorStateInfo(0).IsName(activeAnimation))
        {
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(MoveAppropriateDistance());

        Debug.Log("Animation ENDED");
    }
}
