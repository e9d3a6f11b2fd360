/*
 * Passes a hit on this body part to the ExerciseDummyController on its root object, using its name
 * field as the sensor key.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class HitReactionSensor : MonoBehaviour 
{
	/// <summary>
	/// Hides Object.name; it must match a key in the controller's hit map.
	/// </summary>
	public string name;
	public FullBodyBipedEffector effector;

	private ExerciseDummyController dummyController;

	void Awake()
	{
		dummyController = transform.root.GetComponent<ExerciseDummyController>();
	}

	void Update()
	{
	
	}

	void ReactToHit()
	{
		dummyController.StartHitCoroutine(name);
	}
}
