// Stand-in for the ragdoll sample's RagdollHelper component, written for this build from its callers: no ragdoll sample here.
using UnityEngine;

// Keeps the ragdolled flag set on it; no physics takes over the bones.
public class RagdollHelper : MonoBehaviour {
	public bool ragdolled;
}
