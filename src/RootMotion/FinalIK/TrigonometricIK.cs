using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// Trigonometric IK solver for legs
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/Trigonometric")]
	public class TrigonometricIK : IK {
		
		// The solver
		public IKSolverTrigonometric solver = new IKSolverTrigonometric();
		
		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the field itself, so IK initiates and updates this trigonometric solver.
			return solver;
		}
	}
}
