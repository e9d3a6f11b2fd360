// Stand-in for the ragdoll sample's StairDismount component, written for this build from its callers: no ragdoll sample here.
using UnityEngine;

// Holds the score the ragdoll parts add up and the popup text they clone.
public class StairDismount : MonoBehaviour {
	public int score;
	public GameObject scoreTextTemplate;
}
