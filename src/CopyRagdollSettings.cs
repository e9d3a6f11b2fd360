/*
 * Edit-mode tool that copies a ragdoll's physics setup from a source hierarchy onto this object's
 * hierarchy, matching bones by transform name. Ticking ApplyCopy in the inspector triggers one
 * pass in Update, which clears the flag. Following the copyCollider, copyRigid and copyJoint
 * toggles, it adds any missing sphere, box or capsule collider, Rigidbody or CharacterJoint to
 * each matching target and copies its main settings. Joints are connected to the nearest Rigidbody
 * above the target in its own hierarchy, not to the source joint's connected body.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyRagdollSettings : MonoBehaviour
{
	public Transform ragdollToCopy;
	public bool ApplyCopy;

	public bool copyJoint, copyCollider, copyRigid;

	// Update is called once per frame
	void Update ()
	{
		if (ApplyCopy)
		{
			// Cleared first so each tick of the flag runs exactly one pass, even though Update
			// keeps running in edit mode.
			ApplyCopy = false;
			// Includes ragdollToCopy itself; only a transform with no parent, such as a source at
			// the scene root, is skipped.
			Transform[] transforms = ragdollToCopy.GetComponentsInChildren<Transform>();
			foreach (Transform go in transforms)
			{
				if (go.transform.parent == null)
					continue;

				string name = go.transform.name;
				// Searches this object's hierarchy depth-first, so with duplicate bone names the
				// first match wins; a source bone with no namesake is logged and skipped.
				Transform myTarget = findRecursiveTransform(name, transform);
				if (myTarget == null)
				{
					Debug.Log("ERROR "+name);
					continue;
				}


				if(copyCollider)
				{
					//copy bones colliders
					if (go.GetComponent<SphereCollider>() != null)
					{
						SphereCollider myCollider = go.gameObject.GetComponent<SphereCollider>();
						if (myTarget.gameObject.GetComponent<SphereCollider>() == null)
							myTarget.gameObject.AddComponent<SphereCollider>();
						SphereCollider myConpCollider = myTarget.gameObject.GetComponent<SphereCollider>();
						myConpCollider.center = myCollider.center;
						myConpCollider.radius = myCollider.radius;

						// A collider on a bone that already has a CharacterJoint is disabled.
						// Joints are copied later in the same pass, so a joint added there
						// disables the collider only on the next apply.
						if(myConpCollider.gameObject.GetComponent<CharacterJoint>() != null)
							myConpCollider.enabled = false;
					}
					if (go.GetComponent<BoxCollider>() != null)
					{
						BoxCollider myCollider = go.gameObject.GetComponent<BoxCollider>();
						if (myTarget.gameObject.GetComponent<BoxCollider>() == null)
							myTarget.gameObject.AddComponent<BoxCollider>();
						BoxCollider myConpCollider = myTarget.gameObject.GetComponent<BoxCollider>();
						myConpCollider.center = myCollider.center;
						myConpCollider.size = myCollider.size;

						if (myConpCollider.gameObject.GetComponent<CharacterJoint>() != null)
							myConpCollider.enabled = false;
					}
					if (go.GetComponent<CapsuleCollider>() != null)
					{
						CapsuleCollider myCollider = go.gameObject.GetComponent<CapsuleCollider>();
						if (myTarget.gameObject.GetComponent<CapsuleCollider>() == null)
							myTarget.gameObject.AddComponent<CapsuleCollider>();
						CapsuleCollider myConpCollider = myTarget.gameObject.GetComponent<CapsuleCollider>();
						myConpCollider.center = myCollider.center;
						myConpCollider.radius = myCollider.radius;
						myConpCollider.height = myCollider.height;
						myConpCollider.direction = myCollider.direction;

						if (myConpCollider.gameObject.GetComponent<CharacterJoint>() != null)
							myConpCollider.enabled = false;
					}
				}

				//copy rigidbody setting
				if(copyRigid && go.GetComponent<Rigidbody>() != null)
				{
					Rigidbody myRigidbody = go.gameObject.GetComponent<Rigidbody>();
					if (myTarget.gameObject.GetComponent<Rigidbody>() == null)
						myTarget.gameObject.AddComponent<Rigidbody>();
					Rigidbody myCompRigid = myTarget.gameObject.GetComponent<Rigidbody>();
					// Only mass, drag and angular drag are copied; other Rigidbody settings keep
					// the target's values.
					myCompRigid.mass = myRigidbody.mass;
					myCompRigid.drag = myRigidbody.drag;
					myCompRigid.angularDrag = myRigidbody.angularDrag;
				}

				//copy joint setting
				if(copyJoint && go.GetComponent<CharacterJoint>() != null)
				{
					CharacterJoint myJoint = go.gameObject.GetComponent<CharacterJoint>();
					if (myTarget.gameObject.GetComponent<CharacterJoint>() == null)
						myTarget.gameObject.AddComponent<CharacterJoint>();
					CharacterJoint compJoint = myTarget.gameObject.GetComponent<CharacterJoint>();
					compJoint.anchor = myJoint.anchor;
					compJoint.axis = myJoint.axis;
					compJoint.swingAxis = myJoint.swingAxis;
					compJoint.lowTwistLimit = myJoint.lowTwistLimit;
					compJoint.highTwistLimit = myJoint.highTwistLimit;
					compJoint.swing1Limit = myJoint.swing1Limit;
					compJoint.swing2Limit = myJoint.swing2Limit;
			
					// Walks up from the target's parent to the nearest ancestor with a Rigidbody;
					// with no rigidbody anywhere above, the joint is left connected to nothing.
					Transform parentBody = FindParentRigidbodyTransform(myTarget.parent);
					compJoint.connectedBody = parentBody != null ? parentBody.GetComponent<Rigidbody>() : null;
					compJoint.gameObject.layer = 22;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first transform named targetTransformName in a pre-order walk that starts at
	/// trans itself, or null.
	/// </summary>
	Transform findRecursiveTransform(string targetTransformName, Transform trans)
	{
		if ((trans.name) == targetTransformName)
		{
			return trans;
		}
		foreach (Transform childTransform in trans)
		{
			if (childTransform == trans)
				continue;
			Transform target = findRecursiveTransform(targetTransformName, childTransform);
			if (target != null)
				return target;
		}
		return null;
	}

	/// <summary>
	/// Returns null once the recursion passes the top of the hierarchy without a Rigidbody.
	/// </summary>
	Transform FindParentRigidbodyTransform(Transform trans)
	{
		if (trans == null)
			return null;
		if (trans.GetComponent<Rigidbody>() != null)
			return trans;
		Transform t = FindParentRigidbodyTransform(trans.parent);
		if (t != null)
			return t;
		return null;
	}
}
