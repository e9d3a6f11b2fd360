/*
 * On Awake, places target at the local position of a random target point, and places each match at
 * a different random match point with its rotation reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PagePointManager : MonoBehaviour 
{
	public string districtName;
	public string districtDescription;
	public Sprite districtImage;

	public GameObject target;
	public List<Transform> targetPoints = new List<Transform>();
	public List<UI2DSprite> targetGlows = new List<UI2DSprite>();

	public List<GameObject> matches = new List<GameObject>();
	public List<Transform> matchPoints = new List<Transform>();


	// Use this for initialization
	void Awake () 
	{
		int rand = Random.Range(0, targetPoints.Count);

		target.transform.localPosition = targetPoints[rand].localPosition;

		for(int i = 0; i < matches.Count; i++)
		{
			rand = Random.Range(0, matchPoints.Count);
			matches[i].transform.localPosition = matchPoints[rand].localPosition;
			// Used points are removed, so no two matches share one, and there must be at least as
			// many points as matches.
			matchPoints.Remove(matchPoints[rand]);

			matches[i].transform.localRotation = Quaternion.identity;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
