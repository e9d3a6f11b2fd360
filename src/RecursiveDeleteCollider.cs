/*
 * On Start, in edit mode too, removes at once every Collider on active objects in this hierarchy;
 * DestroyImmediate is needed because Destroy is not allowed outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RecursiveDeleteCollider : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Collider[] childColliders = GetComponentsInChildren<Collider>();
		for(int i = 0; i < childColliders.Length;i++)
		{

			DestroyImmediate(childColliders[i]);
		}
	}

	void Recursive(Transform t)
	{
		if(t.GetComponent<Collider>())
			DestroyImmediate(t.GetComponent<Collider>());

		foreach(Transform ty in t){
			if(ty!=t)
			Recursive(ty);
			
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
