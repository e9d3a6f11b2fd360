// Stand-in for Final IK's FullBodyBipedIK component, its solver and effectors, written for this build from its callers: no Final IK here.
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
	public class FullBodyBipedIK : IK {

		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

		public override IKSolver GetIKSolver() {
			return solver;
		}
	}

	// One effector per FullBodyBipedEffector value, in the enum's order.
	[Serializable]
	public class IKSolverFullBodyBiped : IKSolver {

		public IKEffector[] effectors = new IKEffector[Enum.GetValues(typeof(FullBodyBipedEffector)).Length];

		public IKSolverFullBodyBiped() {
			for (int i = 0; i < effectors.Length; i++) effectors[i] = new IKEffector();
		}

		public IKEffector GetEffector(FullBodyBipedEffector effector) {
			return effectors[(int)effector];
		}
	}

	[Serializable]
	public class IKEffector {
		public float positionWeight;
	}
}
