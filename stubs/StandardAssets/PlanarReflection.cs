// Stand-in for Unity Standard Assets' water PlanarReflection component, written for this build from its callers: no Standard Assets here.
using UnityEngine;

// Renders no reflection; a water tile only reports that it is being drawn.
public class PlanarReflection : MonoBehaviour {

	public void WaterTileBeingRendered(Transform tr, Camera currentCam) { }
}
