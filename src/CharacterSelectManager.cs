/*
 * Keeps the character-select screen in order. Start makes the first instance the shared singleton
 * and hides the outlines and details panels. GetInput turns a one-finger horizontal drag, or the Q
 * and E keys, into spinning every entry of characterList about the y axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelectManager : MonoBehaviour {

	public static CharacterSelectManager instance;

	public List<GameObject> characterIcons;
	public List<GameObject> characterDetails;

	public GameObject dummy;
	public Camera uiCamera;

	bool isSelected = false;
	
	// Use this for initialization
	void Start () {
	if (instance== null) {
		
			instance=this;
		
		}
		
	ClearUnselectedCharacters();
	Debug.Log (SystemInfo.deviceUniqueIdentifier);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	public void ClearUnselectedCharacters(){
		// characterDetails is read with the icon index, so it needs at least as many entries as
		// characterIcons.
		for (int i = 0; i < characterIcons.Count; i ++) {
			characterIcons[i].transform.FindChild("outline").gameObject.SetActive(false);
			characterDetails[i].gameObject.SetActive(false);
		}
	}
	
	public void ClearDefaultDisplay(){
		dummy.SetActive(false);
	}
	
	
	
	Vector2 currentPosition;
	
	Vector2 startPosition = Vector2.zero;
	Vector3 currVelocity;
	int direction = 0;
	Vector2 stationaryPosition;
	
	public GameObject[] characterList;
	
		public void GetInput(){
		if (Input.touchCount == 1) {
			
			Touch touch = Input.GetTouch(0);
				
			if (touch.phase == TouchPhase.Began) {
			
			startPosition = touch.position;
				stationaryPosition = touch.position;
				direction = 0;
			
			}
		
			if (touch.phase == TouchPhase.Moved)
				
			{	currVelocity = touch.position - startPosition;
				// Rotation starts only once the drag is more than 50 pixels from its start, and
				// the sign of the drag sets direction.
				if(Mathf.Abs(currVelocity.x) > 50){
					Rotate(currVelocity.x);
					if(currVelocity.x >= 0)
						direction = 1;
					else direction = -1;
				
				}
				
				// Moving 20 pixels back past the last resting point counts as a reversal, and the
				// drag restarts from that point.
				if ((direction == 1 && touch.position.x <  stationaryPosition.x - 20 ) || (direction == -1 && touch.position.x > stationaryPosition.x + 20))
				{ 	startPosition =  stationaryPosition;
					direction = 0;
				}
				
			}
			
		
			if(touch.phase == TouchPhase.Stationary)
			{		stationaryPosition = touch.position;
				if(Mathf.Abs(currVelocity.x) > 50 && direction != 0)
						Rotate(currVelocity.x);
			}
				
			if (touch.phase == TouchPhase.Ended){
			direction = 0;
			} 	 	
		}
		
		if(Input.GetKey(KeyCode.Q))
		{
			Rotate(-150);
		}
		
		if(Input.GetKey(KeyCode.E))
		{
			Rotate(150);
		}
		
	}
	
	void Rotate(float d){
		Debug.Log ("Rotate");
	for(int i = 0 ;i < characterList.Length; i ++){	
 	// For example, a 300-pixel drag clamps to 150; at 60 fps each character turns 2.5 degrees per
 	// frame, opposite in sign to d.
 	d = Mathf.Clamp(d, -150, 150);
		Vector3 temp = characterList[i].transform.rotation.eulerAngles;
		temp.y -= d*Time.deltaTime;
			characterList[i].transform.rotation = Quaternion.Euler(temp);
		}
 }
	
}
