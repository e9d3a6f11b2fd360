/*
 * Makes this object trail _target, keeping the offset it had at Start and closing the remaining
 * gap smoothly every frame.
 */
using UnityEngine;

public class CCameraFollow : MonoBehaviour {

    public Transform _target = null;

    private Transform _selfTransform = null;

    private Vector3 _offsetOrginal = Vector3.zero;

    void Start () {

        _selfTransform = transform;
        _offsetOrginal = _selfTransform.position - _target.position;
    }

    void Update () {

        Vector3 desPos = _target.position + _offsetOrginal;
        // At 60 fps, each frame covers about a sixth of the remaining distance.
        _selfTransform.position = Vector3.Lerp( _selfTransform.position, desPos,Time.deltaTime*10f );

    }
}
