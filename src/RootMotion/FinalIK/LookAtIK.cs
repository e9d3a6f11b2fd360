using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// LookAt IK.
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/LookAt")]
	public class LookAtIK : IK {
		
		// The solver
		public IKSolverLookAt solver = new IKSolverLookAt();
		
		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the field itself, so IK drives this look-at solver.
			return solver;
		}
	}
}
