/*
 * Each frame points this object's NavMeshAgent at _target's current position, so the agent keeps
 * following it.
 */
using UnityEngine;

public class NavAIWalker : MonoBehaviour {
	public Transform _target;
	NavMeshAgent _navAgent;

	void Start () {
		_navAgent = GetComponent<NavMeshAgent>();
	}
	
	void Update () {

		_navAgent.destination = _target.position;

	
	}
}
