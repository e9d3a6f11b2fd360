// Stand-in for Final IK's HitReaction demo component, written for this build from its callers: no Final IK here.
// No bones move; the last flinch is kept so a test can see it.
using UnityEngine;

namespace RootMotion.FinalIK.Demos {
	public class HitReaction : MonoBehaviour {

		public float weight = 1f;

		public string lastFlinch { get; private set; }
		public int flinchCount { get; private set; }

		public void Flinch(string hitPointName) {
			lastFlinch = hitPointName;
			flinchCount++;
		}
	}
}
