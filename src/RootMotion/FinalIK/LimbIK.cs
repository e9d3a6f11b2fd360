using UnityEngine;

namespace RootMotion.FinalIK {
	/// <summary>
	/// Biped Limb IK.
	/// </summary>
	[AddComponentMenu("Scripts/RootMotion/IK/Limb")]
	public class LimbIK : IK {
		
		// The solver
		public IKSolverLimb solver = new IKSolverLimb();
		
		/// <summary>
		/// Gets the IK solver.
		/// </summary>
		public override IKSolver GetIKSolver() {
			// Returns the field itself, so IK drives this limb solver.
			return solver;
		}
	}
}
