/*
 * Switches a character between animation and ragdoll physics. Initialize collects child bodies and
 * colliders on the named ragdoll layer and every CharacterJoint. It also finds the root collider
 * and its body, adding one if missing, and ends in the animated state. Setting ragdolled true
 * disables the Animator and makes the root collider a trigger with a kinematic body. It also turns
 * limb colliders solid and limb bodies dynamic; false reverses each. SetImpact enables the ragdoll
 * and pushes one limb, either once or on every physics step for impactDuration.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollManager : MonoBehaviour {
  [SerializeField] private Collider _collider;
  [SerializeField] private Rigidbody _rigidbody;
  [SerializeField] private List<Collider> _colliders;
  [SerializeField] private List<Rigidbody> _rigids;
  [SerializeField] private List<CharacterJoint> _characterJoints;
  [SerializeField] private Animator _animator;
  [SerializeField] private string _ragdollLayerName = "RagdollLayer";

  public new Collider collider
  {
    get
    {
      return _collider ?? (_collider = GetComponent<Collider>());
    }
  }

  public new Rigidbody rigidbody
  {
    get
    {
      return _rigidbody ?? (_rigidbody = collider.attachedRigidbody);
    }
  }
  public List<Collider> colliders
  {
    get
    {
      return _colliders;
    }
  }
  public List<Rigidbody> rigids
  {
    get
    {
      return _rigids;
    }
  }
  public List<CharacterJoint> characterJoints
  {
    get
    {
      return _characterJoints;
    }
  }
  public Animator animator
  {
    get
    {
      return _animator;
    }
  }
  public float impactDuration = 0f;
  private float _impactCurrentTime = 0f;
  public float impactCurrentTime
  {
    get
    {
      return _impactCurrentTime;
    }
  }
  private Rigidbody _impactRigidbody;
  protected Rigidbody impactRigidbody
  {
    get
    {
      return _impactRigidbody;
    }
  }
  private Vector3 _impactDirection = new Vector3();
  public Vector3 impactDirection
  {
    get
    {
      return _impactDirection;
    }
  }



  private bool _isInitialized = false;
  private bool _ragdolled = false;
  private bool _onImpact = false;

  public float impactStrength = 10f;
  public float maxDepenetrationVelocity = 5f;

  /// <summary>
  /// Resolved from the name on every access.
  /// </summary>
  public int ragdollLayer
  {
    get
    {
      return LayerMask.NameToLayer(_ragdollLayerName);
    }
  }

  void Start() {
    Initialize();
  }

  public virtual void Initialize() {
    if (!_isInitialized) {
      _animator = GetComponentInChildren<Animator>();
      _rigids = new List<Rigidbody>();

      // The true argument includes inactive children, so hidden limbs are collected too.
      Rigidbody[] childBodies = GetComponentsInChildren<Rigidbody>(true);
      for (int i = 0; i < childBodies.Length; i++) {
        if (childBodies[i].gameObject.layer == ragdollLayer) {
          Rigidbody r = childBodies[i];
          r.maxDepenetrationVelocity = maxDepenetrationVelocity;
          _rigids.Add(r);
        }
      }
      _colliders = new List<Collider>();
      Collider[] childColliders = GetComponentsInChildren<Collider>(true);
      for (int j = 0; j < childColliders.Length; j++) {
        if (childColliders[j].gameObject.layer == ragdollLayer) {
          // Ragdoll-layer colliders are always left enabled; the ragdolled setter only toggles
          // their trigger flag.
          if (!childColliders[j].enabled) {
            childColliders[j].enabled = true;
          }
          _colliders.Add(childColliders[j]);
        }
      }

      _characterJoints = new List<CharacterJoint>();
      CharacterJoint[] joints = GetComponentsInChildren<CharacterJoint>(true);
      // Joints are taken from every child regardless of layer, with projection on and
      // preprocessing off.
      foreach (CharacterJoint j in joints) {
        j.enablePreprocessing = false;
        j.enableProjection = true;
        _characterJoints.Add(j);
      }

      _collider = GetComponent<Collider>();
      _rigidbody = collider.attachedRigidbody;
      if (_rigidbody == null) {
        _rigidbody = this.gameObject.AddComponent<Rigidbody>();
      }


      // Runs after the lists are filled, because the setter walks them and the root collider and
      // body.
      ragdolled = false;

      _isInitialized = true;
    }
  }

  public bool ragdolled
  {
    get
    {
    return _ragdolled;
    }
    set
    {
      // Uses animator, collider, rigidbody and the lists, which come from Initialize or from
      // serialized values.
      _ragdolled = value;
      animator.enabled = !value;
      collider.isTrigger = value;
      rigidbody.isKinematic = value;


      for (int i = 0; i < colliders.Count; i++) {
        colliders[i].isTrigger = !value;
      }
      for (int i = 0; i < rigids.Count; i++) {
        rigids[i].isKinematic = !value;
      }
    }
  }

  void Update() {
    if (Input.GetKeyDown(KeyCode.R)) {
    }

    if (Input.GetMouseButtonDown(0)) {
      Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
      RaycastHit rh;
      // The mask 1 << ragdollLayer limits the click to colliders on the ragdoll layer.
      if (Physics.Raycast(r, out rh, float.PositiveInfinity, 1 << ragdollLayer)) {
        SetImpact(r, rh);
      }
    }
  }

  void FixedUpdate() {
    if (onImpact) {
      // Time is added before the check, so with impactDuration 0.1 and a 0.02 s step the push
      // lands on about four steps. Each push adds impactStrength to velocity along the normalized
      // direction.
      if ((_impactCurrentTime += Time.fixedDeltaTime) < impactDuration) {
        impactRigidbody.AddForce(impactDirection.normalized * impactStrength, ForceMode.VelocityChange);
      }
      else {
        _impactDirection = new Vector3();
        _impactRigidbody = null;
        _onImpact = false;
      }
    }
  }
  
  public bool onImpact
  {
    get
    {
      return _onImpact;
    }
  }
  public void SetImpact(Ray r, RaycastHit rh) {
    // Pushes the body attached to the collider that was hit, along the ray.
    SetImpact(rh.collider, r.direction);
  }
  public void SetImpact(Collider c, Vector3 direction) {
    SetImpact(c.attachedRigidbody, direction);
  }
  /// <summary>
  /// Picks the collected limb body nearest to origin and pushes it.
  /// </summary>
  public void SetImpact(Vector3 origin, Vector3 direction) {
    ragdolled = true;
    float minDistance = float.PositiveInfinity;
    Rigidbody closest = null;
    for (int i = 0; i < rigids.Count; i++) {
      float d = Vector3.Distance(rigids[i].position, origin);
      if (d < minDistance) {
        closest = rigids[i];
        minDistance = d;
      }
    }
    SetImpact(closest, direction);
  }
  public void SetImpact(Rigidbody rb, Vector3 direction) {
    ragdolled = true;
    if (impactDuration <= 0) {
      // Here direction is used as given, so its length scales the push.
      rb.AddForce(direction * impactStrength, ForceMode.VelocityChange);
    }
    else {
      _impactRigidbody = rb;
      _impactDirection = direction;
      _impactCurrentTime = 0f;
      _onImpact = true;
    }
  }

  private bool _kinematicAndTriggered = false;
  public bool kinematicAndTriggered
  {
    get
    {
      return _kinematicAndTriggered;
    }
    // Sets trigger and kinematic on limbs and root together and clears the ragdolled flag without
    // touching the Animator.
    set
    {
      _kinematicAndTriggered = value;
      _ragdolled = false;

      for (int i = 0; i < colliders.Count; i++) {
        colliders[i].isTrigger = value;
      }
      for (int i = 0; i < rigids.Count; i++) {
        rigids[i].isKinematic = value;
      }

      collider.isTrigger = value;
      rigidbody.isKinematic = value;
    }
  }
}
