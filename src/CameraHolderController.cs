using UnityEngine;

/// <summary>
/// Rotates this holder around Y from single-finger horizontal drags.
/// </summary>
public class CameraHolderController : MonoBehaviour {

	public static CameraHolderController instance;
	
	public bool canRotateHolder = false;
	
	Vector2 currentPosition;
	
	Vector2 startPosition = Vector2.zero;
	Vector3 currVelocity;
	int direction = 0;
	Vector2 stationaryPosition;
	
	// Use this for initialization
	void Start () {
		if (instance== null) {
		
			instance=this;
		
		}
	}
	
	// Update is called once per frame
	public void  Update () {
		
	}
	
	
	
	
	/// <summary>
	/// Must be called each frame from outside; Update is empty.
	/// </summary>
	public void GetInput(){
		
		
		if (Input.touchCount == 1) {
			
			Touch touch = Input.GetTouch(0);
				
			if (touch.phase == TouchPhase.Began) {
			
				startPosition = touch.position;
				// Until the finger rests, a reversal is measured from where the drag began.
				stationaryPosition = touch.position;
				direction = 0;
			
			}
		
		if (touch.phase == TouchPhase.Moved)
				
			{	currVelocity = touch.position - startPosition;
				// Drags under 50 pixels from the start point are ignored as a dead zone.
				if(Mathf.Abs(currVelocity.x) > 50){
					Rotate(currVelocity.x);
					if(currVelocity.x >= 0)
						direction = 1;
					else direction = -1;
				
				}
				
				// Reversing more than 20 pixels past the last resting point re-anchors the drag
				// there, so the turn direction flips without lifting the finger.
				if ((direction == 1 && touch.position.x <  stationaryPosition.x - 20 ) || (direction == -1 && touch.position.x > stationaryPosition.x + 20))
				{ 	startPosition =  stationaryPosition;
					direction = 0;
				}
				
			}
			
		
		if(touch.phase == TouchPhase.Stationary)
			{		stationaryPosition = touch.position;
				// A held finger keeps rotating at the last drag speed.
				if(Mathf.Abs(currVelocity.x) > 50 && direction != 0)
						Rotate(currVelocity.x);
			}
				
		if (touch.phase == TouchPhase.Ended){
			direction = 0;
			} 	 	
		}
		
	}

void Rotate(float d){
 	
 	// Speed is capped at 150 degrees per second, scaled by the frame time.
 	d = Mathf.Clamp(d, -150, 150);
		Vector3 temp = this.transform.rotation.eulerAngles;
		temp.y += d*Time.deltaTime;
		this.transform.rotation = Quaternion.Euler(temp);
 }
	

}
