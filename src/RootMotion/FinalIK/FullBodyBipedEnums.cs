/*
 * Names a full-body biped's four limb chains and nine effectors, with Body first at zero.
 */
namespace RootMotion.FinalIK
{
	[System.Serializable]
	public enum FullBodyBipedChain
	{
		LeftArm = 0,
		RightArm,
		LeftLeg,
		RightLeg,
	}

	[System.Serializable]
	public enum FullBodyBipedEffector
	{
		Body = 0,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot,
	}
}
