/*
 * Turns a rendered object into a button: each frame it casts a ray from the mouse, or from a touch
 * that began this frame, shows hiliteMaterial while this object is the first hit, and on a click
 * or tap sends messageName to target.
 */
using UnityEngine;

public class ClickableQuadButton : MonoBehaviour {
	
	public Camera cam;
	public string messageName;
	public Transform target;
	public Material hiliteMaterial;
	
	private Material orgMaterial;

	// Use this for initialization
	void Start () {
		orgMaterial = GetComponent<Renderer>().material;
		if(cam == null){
			cam = Camera.main;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Restored every frame, so the highlight lasts only while the pointer is on the object.
		GetComponent<Renderer>().material = orgMaterial;
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		bool isTapped = Input.GetMouseButtonDown (0);
		if(Input.touchCount > 0){
			Touch firstTouch = Input.GetTouch (0);
			if(firstTouch.phase == TouchPhase.Began){
				ray = cam.ScreenPointToRay(new Vector3(firstTouch.position.x,firstTouch.position.y,0));
				isTapped = true;
			}
		}
		
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit)){
			ClickableQuadButton hitButton = hit.collider.GetComponent<ClickableQuadButton>();
			if(hitButton && hitButton == this){
				GetComponent<Renderer>().material = hiliteMaterial;
				if(isTapped){
					target.SendMessage(this.messageName);
					
				}
			}
		}
	}
}
