using System;
using UnityEngine;
using RootMotion;

namespace RootMotion.FinalIK {
	/// <summary>
	/// Serializable, so concrete subclasses can be stored as fields of Unity components.
	/// </summary>
	[Serializable]
	public abstract class Constraint {

		// The transform to constrain
		public Transform transform;
		// Weight of the constraint
		public float weight;

		public abstract void UpdateConstraint();

		// Is this constraint valid? (Not if transform is null)
		public bool isValid { get { return transform != null; }}
	}

	// Constraint for position is Vector3.Lerp(transform.position, position, weight)
	[Serializable]
	public class ConstraintPosition: Constraint {

		public Vector3 position; // Position of the target

		public ConstraintPosition() { }
		public ConstraintPosition(Transform transform) { this.transform = transform; }

		public override void UpdateConstraint() {
			// Zero or negative weight leaves the transform untouched.
			if (weight <= 0f) return;
			if (!isValid) return;

			// Vector3.Lerp clamps weight to 0..1. A weight of 0.5 moves halfway to position, and
			// anything at or above 1 snaps onto it.
			transform.position = Vector3.Lerp(transform.position, position, weight);
		}
	}

	// Constraint for rotation is Quaternion.Slerp(transform.rotation, rotation, weight)
	[Serializable]
	public class ConstraintRotation: Constraint {

		public Quaternion rotation; // Rotation of the target

		public ConstraintRotation() { }
		public ConstraintRotation(Transform transform) : base() { this.transform = transform; }

		public override void UpdateConstraint() {
			if (weight <= 0f) return;
			if (!isValid) return;

			// Quaternion.Slerp also clamps weight to 0..1, so a weight of 1 or more snaps to
			// rotation.
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, weight);
		}
	}
}
