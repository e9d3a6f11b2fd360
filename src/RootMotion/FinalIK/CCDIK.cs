using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// CCD IK solver
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/CCD")]
	public class CCDIK : IK {
		
		// The solver
		public IKSolverCCD solver = new IKSolverCCD();
		
		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the field itself, so IK drives this component's CCD solver.
			return solver;
		}
	}
}
