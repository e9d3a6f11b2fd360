using UnityEngine;
using System.Collections.Generic;

public class CameraTransparentController : MonoBehaviour {

	public Shader defaultDiffuse;
	public Shader transparentDiffuse;

	//	we save the renderers that are currently within the camera in their given frame
	public List<Renderer> rendersWithin = new List<Renderer>();
	//	and just to be sure we dont miss some exit even, we keep track on all renderers within the camera view
	//	so that we can reset objects that are currently transparent but should not be anymore
	List<Renderer> stillWithin = new List<Renderer>();
	//	the colour each tracked renderer had before it turned see-through, given back when it leaves
	Dictionary<Renderer, Color> originalColours = new Dictionary<Renderer, Color>();
	
	void Start () {
		
	}
	
	void FixedUpdate () {
		
		//	reset the renderers for this frame
		stillWithin.Clear();
	
		bool foundNewObject = false;
		//	collect all objects within camera view
		Collider[] cs = Physics.OverlapSphere(transform.position, 10, 1 << 11);

		for( int x = 0;x<cs.Length;x++)
		{	
		//	save current frames renderers
			if(cs[x].GetComponent <Renderer>() != null)
				stillWithin.Add(cs[x].GetComponent <Renderer>());
			if(cs[x].GetComponent <Renderer>() != null &&  !rendersWithin.Contains(cs[x].GetComponent <Renderer>()))
			{
				//	apply changes
				originalColours[cs[x].GetComponent <Renderer>()] = cs[x].GetComponent <Renderer>().material.color;
				rendersWithin.Add(cs[x].GetComponent <Renderer>());
				foundNewObject = true;
			}
		}
		// Any newcomer re-applies the see-through shader and a grey 20% alpha colour to every
		// tracked renderer, not just the new one.
		if(foundNewObject)
			for( int x = 0;x<rendersWithin.Count;x++)
			{
				// A tracked renderer destroyed since the last step (a killed unit, a removed prop) leaves below.
				if(rendersWithin[x] == null)
					continue;
				// Reading .material gives each renderer its own material instance.
				rendersWithin[x].GetComponent <Renderer>().material.shader = transparentDiffuse;
				rendersWithin[x].GetComponent <Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
			}
		for( int x = 0;x<rendersWithin.Count;x++)
			if(!stillWithin.Contains(rendersWithin[x]))
			{
				if(rendersWithin[x] != null)
				{
					rendersWithin[x].GetComponent <Renderer>().material.shader = defaultDiffuse;
					rendersWithin[x].GetComponent <Renderer>().material.color = originalColours[rendersWithin[x]];
				}
				originalColours.Remove(rendersWithin[x]);
				// Stepping x back keeps the element that shifted into slot x from being skipped.
				rendersWithin.RemoveAt(x);
				x--;
			}
	}
}
