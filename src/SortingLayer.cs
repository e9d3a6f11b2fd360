/*
 * On Start, copies the configured sorting layer name and order onto this object's Renderer.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour {
	public string sortingLayer;
	public int sortingIndex;

	void Start () {

		GetComponent<Renderer>().sortingLayerName = sortingLayer;
		GetComponent<Renderer>().sortingOrder = sortingIndex;

	
	}


}
