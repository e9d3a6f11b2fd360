using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode too. The turn is panSpeed degrees per Update call, not per second, so speed
/// follows the frame rate.
/// </summary>
[ExecuteInEditMode]
public class RotateCameraInEdit : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] private float panSpeed = 1.0f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0f, panSpeed, 0);
    }
}
