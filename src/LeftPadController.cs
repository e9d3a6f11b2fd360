/*
 * Runs a virtual touch pad from TouchManager's touch bindings: a NAVI touch places the pad and
 * steers the player through three nested ring colliders, and an ACTION binding triggers attacks. A
 * caller runs SelfUpdate each frame, which resets the visuals, then moves, then attacks. The reset
 * must come first because it dims every ring and hides the marker, which the movement step then
 * lights again.
 */
using UnityEngine;

public class LeftPadController : MonoBehaviour {
	Transform marker;
	Camera cameraUI;
	/// <summary>
	/// Filled inner to outer in Start. The index order decides which ring wins, and the last entry
	/// also takes touches that fall outside every ring.
	/// </summary>
	CircleCollider2D[] controllerPads = new CircleCollider2D[3];
	public static LeftPadController instance=null;
	public JPlayerController jplayerController;


	void Awake()
	{

		instance = this;
		
		Input.multiTouchEnabled = true;
	}

	// Use this for initialization
	void Start () {

		cameraUI = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		controllerPads[0] = transform.FindChild("controller_inner").GetComponent<CircleCollider2D>();
		controllerPads[1] = transform.FindChild("controller_center").GetComponent<CircleCollider2D>();
		controllerPads[2] = transform.FindChild("controller_outer").GetComponent<CircleCollider2D>();
		marker = transform.Find("marker").transform;
		Helpers.SetActiveChilds(transform,false);
	}

	void UIUpdateVisuals()
	{



		if(TouchManager.instance.touchBindingDictionary.ContainsKey(BIND_TOUCH.NAVI))
		{
			if(TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].isNew)
			{
				Vector3 p = new Vector3(TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].touch.position.x,TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].touch.position.y,0f);
				// The depth is the negated camera z, so the touch lands on the z = 0 plane for a
				// camera facing along +z.
				Vector3 c = cameraUI.ScreenToWorldPoint(new Vector3(p.x,p.y,-cameraUI.transform.position.z));
				transform.position = c;
				Helpers.SetActiveChilds(transform,true);
			}
		}

		if(!TouchManager.instance.touchBindingDictionary.ContainsKey(BIND_TOUCH.NAVI))
		{
			Helpers.SetActiveChilds(transform,false);
		}

		marker.gameObject.SetActive(false);

		for(int i = 0; i < controllerPads.Length;i++)
		{
			controllerPads[i].GetComponent<SpriteRenderer>().color =
				new Color(
					controllerPads[i].GetComponent<SpriteRenderer>().color.r,
					controllerPads[i].GetComponent<SpriteRenderer>().color.g,
					controllerPads[i].GetComponent<SpriteRenderer>().color.b,
					0.2f);
		}
	}

	void UpdatePlayerMovement()
	{
		// This is the fallback when there is no steering touch, when the touch has had no update
		// since Clean, when it has just begun (that frame only places the pad), or when its
		// binding is no longer NAVI.
		if(!TouchManager.instance.touchBindingDictionary.ContainsKey(BIND_TOUCH.NAVI)
		   || !TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].isDirty
		   || TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].isNew
		   || TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].touchBinding!=BIND_TOUCH.NAVI)
		{
			jplayerController.Move(-Time.deltaTime*3f,1f,0f);
			return;
		}
		
		Vector3 externalPoint = new Vector3(TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].touch.position.x,
		                                    TouchManager.instance.touchBindingDictionary[BIND_TOUCH.NAVI].touch.position.y,0f);
		Vector3 c = cameraUI.ScreenToWorldPoint(new Vector3(externalPoint.x,externalPoint.y,-cameraUI.transform.position.z));
		
		for(int i = 0; i < controllerPads.Length;i++)
		{
			if(controllerPads[i].OverlapPoint(c)
			   || i==controllerPads.Length-1)
			{
			   controllerPads[i].GetComponent<SpriteRenderer>().color =
				new Color(
					controllerPads[i].GetComponent<SpriteRenderer>().color.r,
					controllerPads[i].GetComponent<SpriteRenderer>().color.g,
					controllerPads[i].GetComponent<SpriteRenderer>().color.b,
					0.9f);

				if(i==controllerPads.Length-1
				   && controllerPads[i].OverlapPoint(c)==false)
				{
					// Pulls an outside point back to 1.5 units from the pad centre in the same
					// direction; for example, a point 4 units right becomes 1.5 units right.
					c = ((c-transform.position).normalized*(1.5f)) + transform.position;

				}


				marker.gameObject.SetActive(true);
				marker.position = c;
				// A normalized local y above 0.2 gives 1; anything lower gives -100, which makes
				// the forward argument strongly negative.
				float yDirection = (marker.localPosition.normalized.y > 0.2f)?1:-100;

				// Horizontal offsets within 0.2 are passed as 0. Outside the inner ring, a marker
				// pointing mostly down (y below -0.85) rolls; otherwise speed scales with the ring
				// index, e.g. deltaTime 0.02 pointing upward gives 0.1 on the middle ring and 0.2
				// on the outer.
				if(i==0)
				{
					//SLOW
					jplayerController.SlowMovement(
					                               yDirection,
					                              (Mathf.Abs(marker.localPosition.x)>0.2f)? marker.localPosition.x:0f);

				}
				else
				if(marker.localPosition.normalized.y < -0.85f)
				{
					//Roll
					jplayerController.Move(-1f,-1f,(Mathf.Abs(marker.localPosition.x)>0.2f)? marker.localPosition.x:0f);
				}else
				{
					//Normal
	                jplayerController.Move(Time.deltaTime*5f*(i)*yDirection,1,
					                       (Mathf.Abs(marker.localPosition.x)>0.2f)? marker.localPosition.x:0f);
				}



				break;
			}
		}

	}

	void UpdatePlayerAttack()
	{
		if(TouchManager.instance.touchBindingDictionary.ContainsKey(BIND_TOUCH.ACTION))
		{
			jplayerController.Attack();
		}
	}

	public void SelfUpdate () {
		UIUpdateVisuals();
		UpdatePlayerMovement();
		UpdatePlayerAttack();
	}
}
