/*
 * Holds guard while any touch lies inside this object's box collider, checked each frame in the
 * NGUI camera's world space.
 */
using UnityEngine;

public class GuardController : MonoBehaviour
{
    JoyStickController _joystickController;
    protected JoyStickController joystickController { get { return _joystickController ?? (_joystickController = JoyStickController.instance); } }

    bool isPressed = false;

    BoxCollider boxCollider;
    Camera nguiCam;

    public Transform iconTrans;

    void Start()
    {
        boxCollider = GetComponent<BoxCollider>();
        nguiCam = GameObject.Find("NGUICamera").GetComponent<Camera>();
    }

    void Update()
    {
        // Recomputed every frame, so guard ends on the first frame with no touch inside the
        // collider.
        isPressed = false;

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (CheckIfTouchInsideCollider(Input.touches[i].position))
                {
                    isPressed = true;
                }
            }
        }
        
        if(isPressed)
        {
            // The button grows to 1.25 only when the guard state actually changed, and it stays
            // that size while the guard holds.
            bool didChange = joystickController.SetGuard(true);
            if (didChange)
            {
                transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            }
        }
        else
        {
            // Sent every frame when there is no touch; it returns false when nothing changes.
            joystickController.SetGuard(false);
            if (transform.localScale != Vector3.one)
            {
                transform.localScale = Vector3.one;
            }
        }
    }

    bool CheckIfTouchInsideCollider(Vector3 touchPoint)
    {
        Vector3 touchWorldPos = nguiCam.ScreenToWorldPoint(touchPoint);

        if (boxCollider.bounds.Contains(touchWorldPos))
        {
            return true;
        }

        return false;
    }
}
