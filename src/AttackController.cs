/*
 * Drives an on-screen attack button from raw touches. Each frame every touch is converted through
 * the NGUI camera and tested against this object's box collider. While any touch is inside,
 * AttackPress goes to the joystick controller every frame. The first pressed frame also enlarges
 * the icon and sends AttackDown, and the first frame with no touch inside restores the icon and
 * sends AttackUp. onExitOnce links the two so each press yields one down and one up.
 */
using UnityEngine;

public class AttackController : MonoBehaviour {

    JoyStickController _joystickController;
    protected JoyStickController joystickController {
        get {
            return _joystickController ??( _joystickController = JoyStickController.instance);
        }
    }

    bool isPressed;
    /// <summary>
    /// True from the first pressed frame until release; stops AttackDown and AttackUp from
    /// repeating every frame.
    /// </summary>
    bool onExitOnce;
    BoxCollider boxCollider;
    Camera nguiCam;

    void Start() {
        

        boxCollider = GetComponent<BoxCollider>();
        nguiCam = GameObject.Find("NGUICamera").GetComponent<Camera>();
    }

    void Update()   {

        // Cleared each frame so only current touches count; several touches inside still make one
        // press.
        isPressed = false;

        if (Input.touchCount > 0) {
            for (int i = 0; i < Input.touchCount; i++) {
                if (CheckIfTouchInsideCollider(Input.touches[i].position)) {
                    isPressed = true;
                }
            }
        }

        if (isPressed) {
            joystickController.AttackPress();

            if (!onExitOnce) {
                OnAtkBtnEnter();
                onExitOnce = true;
            }
        } else {
			OnAtkBtnExit();
        }
    }

    void OnAtkBtnEnter() {
        iconTrans.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        joystickController.AttackDown();
    }

    void OnAtkBtnExit() {
        if (onExitOnce) {
            iconTrans.localScale = Vector3.one;
            onExitOnce = false;
            joystickController.AttackUp();
        }
    }

    bool CheckIfTouchInsideCollider(Vector3 touchPoint) {
        // Moves the screen-space touch into world space so it can be compared with the collider's
        // world-space bounds.
        Vector3 worldPoint = nguiCam.ScreenToWorldPoint(touchPoint);

        return boxCollider.bounds.Contains(worldPoint);
    }

    public Transform iconTrans;
}
