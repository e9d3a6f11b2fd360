/*
 * Handles the on-screen character switch button. A click sends SwitchDown to the shared
 * JoyStickController, and the press ends with a single SwitchUp. The button hides itself at start
 * when the player data marks stage 0.
 */
using UnityEngine;

public class SwitchController : MonoBehaviour {
	
	private JoyStickController _joystickController;
	protected JoyStickController joystickController {
		get {
			return _joystickController ?? (_joystickController = JoyStickController.instance);
		}
	}
	
	private bool isPressed;
	private bool onExitOnce;
	private BoxCollider boxCollider;
	private Camera nguiCam;
	
	public Transform iconTrans;
	
	
	void Start () {
		boxCollider = this.GetComponent<BoxCollider>();
		nguiCam = GameObject.Find("NGUICamera").GetComponent<Camera>();
		
		gameObject.SetActive(!PlayerDataController.instance.isStage0);
	}
	
	void Update () {		
		// Mouse press and release only scale the icon and send no events.
		if(Input.GetMouseButtonDown(0) && CheckIfTouchInsideCollider(Input.mousePosition)){
			iconTrans.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		}
		else if(Input.GetMouseButtonUp(0)) {
			iconTrans.localScale = Vector3.one;
		}
		
		
		
		isPressed = false;
		//control if any touch is within the button
		if(Input.touchCount > 0){
			for(int i = 0; i < Input.touchCount; i++){
				if(CheckIfTouchInsideCollider(Input.touches[i].position))
					isPressed = true;
			}
		}
		
		
		// With no touch over the button the press ends here, so a click is followed by SwitchUp on
		// a later Update.
		if(!isPressed){
			OnSwitchBtnExit();
		}
		
		
	}
	
	void OnClick(){
		// The click message starts the press, and onExitOnce makes the matching SwitchUp fire only
		// once.
		OnSwitchBtnEnter();
		onExitOnce = true;
	}
	
	void OnMouseUp() {
		
		OnSwitchBtnExit();
	}

	private void OnSwitchBtnEnter(){
		iconTrans.localScale = new Vector3(1.25f, 1.25f, 1.25f);

		joystickController.SwitchDown();
	}
	private void OnSwitchBtnExit(){
		if(onExitOnce){
			iconTrans.localScale = Vector3.one;
			
			onExitOnce = false;

			joystickController.SwitchUp();
		}
	}
	
	private bool CheckIfTouchInsideCollider(Vector3 touchPoint){
		// Converts the screen position through the UI camera and tests it against the box
		// collider's world bounds.
		Vector3 point = nguiCam.ScreenToWorldPoint(touchPoint);
		return boxCollider.bounds.Contains(point);
	}
}
