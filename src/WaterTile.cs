/*
 * Links a water tile to the PlanarReflection and WaterBase that drive it, and tells both whenever
 * a camera is about to render the tile.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterTile : MonoBehaviour
{
	public PlanarReflection reflection;
	public WaterBase waterBase;

	public void Start()
	{
		AcquireComponents();
	}


	void AcquireComponents()
	{
		// Inspector assignments win; otherwise it looks on the parent, falling back to this object
		// only when there is no parent.
		if (!reflection)
		{
			if (transform.parent)
			{
				reflection = transform.parent.GetComponent<PlanarReflection>();
			}
			else
			{
				reflection = transform.GetComponent<PlanarReflection>();
			}
		}

		if (!waterBase)
		{
			if (transform.parent)
			{
				waterBase = transform.parent.GetComponent<WaterBase>();
			}
			else
			{
				waterBase = transform.GetComponent<WaterBase>();
			}
		}
	}


	// This method is called when visible from some camera (or from the scene in editor)
	public void OnWillRenderObject()
	{
		if (reflection)
			reflection.WaterTileBeingRendered(transform, Camera.current);

		if (waterBase)
			waterBase.WaterTileBeingRendered(transform, Camera.current);
	}
}
