// Stand-in for Final IK's SolverManager (the base of the IK components), written for this build from its callers: no Final IK here.
using UnityEngine;

namespace RootMotion.FinalIK {
	// Starts the solver, then runs it after animation each frame, as the IK components expect.
	public abstract class SolverManager : MonoBehaviour {

		public bool fixTransforms = true;

		protected virtual void UpdateSolver() { }
		protected virtual void InitiateSolver() { }
		protected virtual void FixTransforms() { }

		void Start() {
			InitiateSolver();
		}

		void Update() {
			if (fixTransforms) FixTransforms();
		}

		void LateUpdate() {
			UpdateSolver();
		}
	}
}
