/*
 * Keeps a status bar sprite one unit above the parent's hips bone and facing the camera, with the
 * HP bar drawn just in front of it.
 */
using UnityEngine;

public class StatusBarDisplay : MonoBehaviour {

	Transform target;
	SpriteRenderer statusBar;

	public SpriteRenderer hpBar;
	SpriteRenderer cover;

	void Start ()
	{
		statusBar = GetComponent<SpriteRenderer> ();
		target = transform.parent.Find ("mixamorig:Hips").transform;
	}

	void Update ()
	{
		// Depth becomes the draw order, so z = 2.3 gives -23 and larger z draws behind smaller z.
		statusBar.sortingOrder = -Mathf.RoundToInt (target.position.z *10);
		hpBar.sortingOrder = statusBar.sortingOrder + 1;
	}

	public void LateUpdate ()
	{
		transform.position = new Vector3(target.position.x,target.position.y+1,transform.position.z);
		transform.rotation = (Camera.main.transform.rotation);
	}
}
