using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// FABRIK IK Solver
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/FABRIK")]
	public class FABRIK: IK {
		
		// The solver
		public IKSolverFABRIK solver = new IKSolverFABRIK();
		
		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the field itself, so IK initiates and updates this FABRIK solver.
			return solver;
		}
	}
}
