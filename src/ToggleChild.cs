/*
 * On click, hides every object in otherItems, then flips item between shown and hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleChild : MonoBehaviour {
	public GameObject item;
	public List<GameObject> otherItems;
	void Start () {
	
	}
	

	void Update () {
	
	}

	void OnClick()
	{
		for(int i = 0; i < otherItems.Count; i++)
		{
			otherItems[i].SetActive(false);
		}
		if(item != null)
		{
			// Checks activeSelf, the object's own flag, not whether its parents are active.
			if(item.gameObject.activeSelf)
			{
				item.SetActive(false);
			}
			else
			{
				item.SetActive(true);
			}
		}
	}
}
