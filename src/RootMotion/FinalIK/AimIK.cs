using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// CCD IK solver for aiming at things
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/Aim")]
	public class AimIK : IK {
		
		// The solver
		public IKSolverAim solver = new IKSolverAim();

		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the same serialized solver every call, which the IK base initiates and
			// updates.
			return solver;
		}
	}
}
