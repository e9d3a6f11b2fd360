// Stand-in for MKGlow's glow image effect (namespace MKGlowSystem), written for this build from its callers: no MKGlow here.
using UnityEngine;

namespace MKGlowSystem {
	// src only `using`s this namespace; the glow effect is a camera component that draws nothing here.
	public class MKGlow : MonoBehaviour { }
}
