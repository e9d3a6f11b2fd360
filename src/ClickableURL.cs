/*
 * Turns a DynamicText into a link: each frame it resets the text color and casts a ray from the
 * mouse, or from a touch that began this frame, uses hiliteColor while this object is the first
 * hit, and on a click or tap opens url.
 */
using UnityEngine;

[RequireComponent(typeof(DynamicText))]
public class ClickableURL : MonoBehaviour {
	
	public string url;
	public Camera cam;
	public Color hiliteColor = Color.white;

	private DynamicText dynText;
	private Color orgColor;
	
	// Use this for initialization
	void Start () {
		dynText = GetComponent<DynamicText>();
		orgColor = dynText.color;
		// An empty url falls back to the text currently shown.
		if(url.Equals(string.Empty)){
			url = GetComponent<DynamicText>().GetText();
		}
		if(cam == null){
			cam = Camera.main;
		}
	}
	
	// Update is called once per frame
	void Update () {
		dynText.color = orgColor;
		
		Ray ray = cam.ScreenPointToRay( Input.mousePosition);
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
			ClickableURL hitLink = hit.collider.GetComponent<ClickableURL>();
			if(hitLink && hitLink == this){
				dynText.color = hiliteColor;
				if(isTapped){
					Application.OpenURL(hitLink.url);
				}
			}
		}
	}
}
