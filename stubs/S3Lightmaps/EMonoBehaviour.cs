// Stand-in for the S3Lightmaps asset's Utilities.EMonoBehaviour base class, written for this build from its callers: no S3Lightmaps asset here.
using UnityEngine;

namespace Utilities {
	// The base of LightmapInfo; src uses nothing beyond MonoBehaviour from it.
	public class EMonoBehaviour : MonoBehaviour { }
}
