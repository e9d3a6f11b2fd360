// Stand-in for Final IK's IKSolver and its solver classes, written for this build from its callers: no Final IK here.
// The solvers keep their settings and move no bones.
using System;
using UnityEngine;

namespace RootMotion.FinalIK {
	[Serializable]
	public abstract class IKSolver {

		public float IKPositionWeight = 1f;

		public bool initiated { get; private set; }
		public Transform root { get; private set; }

		public void Initiate(Transform root) {
			this.root = root;
			initiated = true;
		}

		public void Update() { }

		public void FixTransforms() { }
	}

	[Serializable] public class IKSolverAim : IKSolver { }
	[Serializable] public class IKSolverCCD : IKSolver { }
	[Serializable] public class IKSolverFABRIK : IKSolver { }
	[Serializable] public class IKSolverLimb : IKSolver { }
	[Serializable] public class IKSolverLookAt : IKSolver { }
	[Serializable] public class IKSolverTrigonometric : IKSolver { }
}
