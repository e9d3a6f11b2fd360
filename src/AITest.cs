/*
 * Each left click clones the target object at x = 10 and adds it to a list. Every frame, each
 * clone moves toward its own slot on a radius-2 circle around the target, keeping its own height.
 * Clones farther from the target than the radius use Lerp and nearer ones use Slerp, each by a
 * deltaTime fraction.
 */
using UnityEngine;
using System.Collections.Generic;

public class AITest : MonoBehaviour {

	public Transform target;
	List<GameObject> surround = new List<GameObject>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetMouseButtonDown(0))
		{
			GameObject go = Instantiate(target.gameObject);
			go.transform.position = new Vector3(10f,0,0);
			surround.Add(go);
		}

		int radiusFromTarget = 2;

		for(int i = 0; i < surround.Count;i++)
		{

			// This equals 2πi/count, which spaces the slots evenly: four clones sit at 0°, 90°,
			// 180° and 270°.
			float angle = (i*Mathf.PI)/(surround.Count/2f);

			Vector3 thePoint = new Vector3(radiusFromTarget * Mathf.Cos(angle),surround[i].transform.position.y,radiusFromTarget * Mathf.Sin(angle));
			thePoint+=target.position;

			if(i== 1)
				Debug.Log((thePoint-surround[i].transform.position).magnitude);


			if((target.position - surround[i].transform.position).magnitude > radiusFromTarget)
			{
				surround[i].transform.position = Vector3.Lerp(surround[i].transform.position,thePoint,Time.deltaTime);
			}else
			{
                 surround[i].transform.position = Vector3.Slerp(surround[i].transform.position,thePoint,Time.deltaTime);
			}

	}

	}
}
