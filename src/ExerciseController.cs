/*
 * Drives mouse interaction with a spawned exercise dummy, accepting input from one second after a
 * level load. A press outside the UI triggers an IK reaction and a hit on a random sensor. A held
 * press over an Item collects cash, and a held press over the ragdoll attaches a reusable
 * spring-joint dragger. Release hands the hold back to the dummy and blocks input for three
 * seconds, and once touchTimestamp passes 3 the dummy is told to return each frame.
 */
using UnityEngine;
using System.Collections;

public class ExerciseController : MonoBehaviour 
{
    /// <summary>
    /// Only the first instance to wake claims this, and later ones leave it unchanged.
    /// </summary>
    public static ExerciseController instance;

    private UnityEngine.Transform hitTransform;
    public UnityEngine.Vector3 contactPoint;

    private bool isHolding = false;

    public bool attachToCenterOfMass = false;

    private SpringJoint springJoint;    
    public float spring = 500f;
    public float damper = 5.0f;
    public float distance = 0.2f;

    public ParticleSystem touchParticle;

    public UnityEngine.Camera uiCam;

    private bool allowInput = true;
    /// <summary>
    /// Starts large so that, before any press, the drag check's age test already passes and the
    /// dummy is sent back each frame.
    /// </summary>
    private float touchTimestamp = 9999f;

    public Transform spawnPoint;

    bool canInteract = false;
	// Use this for initialization

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

        // Spawning in Awake sets hitTransform before Update runs, and the drag check needs it to
        // be non-null.
        InstantiateExerciseDummy();

        canInteract = false;
    }

    void OnLevelWasLoaded(int level)
    {
        Invoke("EnableInteraction", 1f);
    }

    void EnableInteraction()
    {
        canInteract = true;
    }

	// Update is called once per frame
	void Update () 
    {
        // Adds the fixed time step once per rendered frame, so the thresholds count frames: with a
        // 0.02 step, 1 is passed after about 50 frames.
        touchTimestamp += Time.fixedDeltaTime;

        if (Input.GetMouseButtonDown(0) && canInteract)
        {
            RaycastHit hit;
            // This block runs first so the blocks below see the allowInput it sets in the same
            // frame. A press that lands on the UI layer through uiCam disables them.
            int mask = 1 << LayerMask.NameToLayer("UI");

            if(Physics.Raycast(uiCam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask) == false)
            {
                allowInput = true;
                ExerciseDummyController.instance.IKReaction();
            }
            else
            {
                allowInput = false;
            }
        }

        if(Input.GetMouseButton(0) && allowInput)
        {
            RaycastHit hit;
            int mask = 1 << LayerMask.NameToLayer("PickupItem");

            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask))
            {
                if (hit.transform.CompareTag("Item"))
                {
                    // Objects on this layer tagged Item are collected while the button is held,
                    // and they need a CashSensor.
                    hit.transform.GetComponent<CashSensor>().PickUp();
                }
            }
        }

        if (Input.GetMouseButtonDown(0) && allowInput && canInteract)
        {
            //This is only for sensor attacking.
            touchTimestamp = 0f;
            ExerciseDummyController.instance.StartHitCoroutine(ExerciseDummyController.instance.GetRandomSensorName());
        }

        //To pull ragdoll.
        if (Input.GetMouseButton(0) && hitTransform != null && allowInput && touchTimestamp > 1f)
        {
            RaycastHit hit;
            int mask = 1 << LayerMask.NameToLayer("Ragdoll");

            // Starts a drag at most once per hold, and not while the dummy's IK animator reports
            // blocking.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, mask) && !isHolding
                && !ExerciseDummyController.instance.IKAnimator.GetBool("isBlocking"))
            {
                isHolding = true;

                // The dragger and its kinematic Rigidbody are created once and reused, so later
                // holds only move and reconfigure the joint.
                if (!springJoint)
                {
                    GameObject go = new GameObject("Rigidbody Dragger");
                    Rigidbody body = go.AddComponent<Rigidbody>();
                    body.isKinematic = true;
                    springJoint = go.AddComponent<SpringJoint>();
                }

                springJoint.transform.position = hit.point;

                if (attachToCenterOfMass)
                {
                    // Moves the hit body's local centre of mass into world space, then into the
                    // dragger's space, so the joint anchors there instead of at the hit point.
                    Vector3 anchor = hit.rigidbody.transform.TransformDirection(hit.rigidbody.centerOfMass) + hit.rigidbody.transform.position;
                    anchor = springJoint.transform.InverseTransformPoint(anchor);
                    springJoint.anchor = anchor;
                }
                else
                {
                    springJoint.anchor = Vector3.zero;
                }

                springJoint.spring = spring;
                springJoint.damper = damper;
                springJoint.maxDistance = distance;
                springJoint.connectedBody = hit.rigidbody;

                ExerciseDummyController.instance.LiftRagdoll(hit.distance);
            }
        }

        if (Input.GetMouseButtonUp(0) && isHolding && allowInput && canInteract)
        {

                StartCoroutine("MouseUpCoroutine");
                // Input stays off from release until MouseUpCoroutine restores it three seconds
                // later.
                allowInput = false;
        }

        if(touchTimestamp > 3f)
        {
            ExerciseDummyController.instance.ReturnToInitialPosition();
        }
	}

    public SpringJoint GetSpringJoint()
    {
        return springJoint;
    }

    IEnumerator MouseUpCoroutine()
    {
        isHolding = false;

        ExerciseDummyController.instance.ReleaseHold();

        yield return new WaitForSeconds(3f);
        allowInput = true;
    }

    void InstantiateExerciseDummy()
    {
        GameObject dummy = Instantiate(Resources.Load<GameObject>("Prefabs/IKCharacters/IK_" + PlayerDataController.instance.GetMainMember.modelName));

        dummy.GetComponentInChildren<SkinnedMeshRenderer>().gameObject.layer = (LayerMask.NameToLayer("IKCharacter"));
        dummy.transform.position = spawnPoint.position;
        hitTransform = dummy.transform;
    }
}
