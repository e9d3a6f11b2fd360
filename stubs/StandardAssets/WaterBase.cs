// Stand-in for Unity Standard Assets' WaterBase component, written for this build from its callers: no Standard Assets here.
// The WaterQuality enum it goes with is declared in src/GameTypes.cs.
using UnityEngine;

// Sets up no water material; a water tile only reports that it is being drawn.
public class WaterBase : MonoBehaviour {

	public void WaterTileBeingRendered(Transform tr, Camera currentCam) { }
}
