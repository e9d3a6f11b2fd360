using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// Base class for IK components wrapping IKSolver.
	/// </summary>
	public abstract class IK : SolverManager {

		// Gets the reference to the solver, needs to be overridden in all implementations of IK.
		public abstract IKSolver GetIKSolver();

		/// <summary>
		/// Updates the IK solver to the latest settings
		/// </summary>
		protected override void UpdateSolver() {
			// Initiation is lazy and is retried on every update until the solver reports
			// initiated. Until then the update is skipped.
			if (!GetIKSolver().initiated) InitiateSolver();
			if (!GetIKSolver().initiated) return;

			GetIKSolver().Update();
		}

		/// <summary>
		/// Initiates the IK solver
		/// </summary>
		protected override void InitiateSolver() {
			if (GetIKSolver().initiated) return;
			// This component's own transform is passed in as the root.
			GetIKSolver().Initiate(transform);
		}

		/// <summary>
		/// Fixes all the IK solver's transforms to their default local positions/rotations relative to the Transform they are supposedly animated by
		/// </summary>
		protected override void FixTransforms() {
			// There is nothing to restore before the solver has been initiated.
			if (!GetIKSolver().initiated) return;
			GetIKSolver().FixTransforms();
		}
	}
}
