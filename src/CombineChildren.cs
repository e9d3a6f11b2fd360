using UnityEngine;
using System.Collections;

/// Attach this script as a parent to some game objects. The script will then combine the meshes at startup.
/// This is useful as a performance optimization since it reduces the number of objects that need to be rendered.

[AddComponentMenu ("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	
	/// This option has a far longer preprocessing time at startup but leads to better runtime performance.
	public bool generateTriangleStrips = true;
	
	/// <summary>
	/// Runs once at startup, so children added or moved afterwards are not merged.
	/// GetComponentsInChildren also returns this object's own MeshFilter.
	/// </summary>
	void  Start (){
		// Get a list of all filters
		Component[] filters = GetComponentsInChildren (typeof(MeshFilter));
	
		// Each child's world matrix times this inverse gives vertices in this object's local
		// space, so the combined mesh renders in place under this transform.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();
	
		// For every mesh file, 
		// find all it's sub meshes with the same material
		// put them all in an arraylist w/t their position
		// store as hash table w/ materials as keys
		for (int i=0;i<filters.Length;i++)
		{
			// Combine only if it's a mesh filter
			MeshFilter filter = (MeshFilter)filters[i];
	 		Renderer curRenderer = filters[i].GetComponent<Renderer>();
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
	
			// Combine all materials
			if (curRenderer!=null && curRenderer.enabled && instance.mesh!=null) 
			{
						
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++)
				{
					// A renderer with more materials than submeshes maps every extra material onto
					// the last submesh.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
	
					// see if we have a Mesh Collection for the current material
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects!=null)
					{
						objects.Add(instance);
					}
					else
					{
						// make a new Mesh Collection if we didnt have one for the material, and initialize it w/ the mesh
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m],objects);
					}
				}

			    // The source renderer is hidden so its geometry is not drawn a second time inside
			    // the combined mesh.
			    curRenderer.enabled = false;
			}
		}
		
		foreach (DictionaryEntry de in materialToMesh)
		{
			// cycle though each individual mesh collection
			// combine all meshes into a combined mesh for full group of meshes
			// make a gameobject to match each material collection
			// make mesh renderer and filter to match each material collection
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] combines = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent<MeshRenderer>();
				
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
				GetComponent<Renderer>().material = (Material)de.Key;
				GetComponent<Renderer>().enabled = true;
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else 
			{
				// Identity local transform is required because the combined vertices are already
				// expressed in this object's local space.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent<MeshRenderer>();
				go.GetComponent<Renderer>().material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
			}
		}
	}
}
