/*
 * Spawns copies of agentPrefab at randomly chosen child transforms of this object and parents each
 * new agent under this object. Start collects the children as spawn points and starts the spawning
 * coroutine only when at least one child exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AgentSpawner : MonoBehaviour 
{
	public GameObject	agentPrefab;
	public float		spawnInterval = 5f;
	public float		destroyDelay = 10f;	
	
	private float timeAtLastSpawn;	
	private List<Transform> spawnPoints = new List<Transform>();
	
	void Start () 
	{
		foreach(Transform child in transform)
		{
			spawnPoints.Add(child);
		}
	
		timeAtLastSpawn = Time.time;
		
		if(spawnPoints.Count > 0)
		{
			StartCoroutine("SpawnNewAgents");
		}
	}
	
	IEnumerator SpawnNewAgents()
	{
		while(true)
		{
			// The check runs once a second and the gap must exceed spawnInterval, so the default
			// of 5 gives spawns roughly 6 seconds apart.
			if(Time.time - timeAtLastSpawn > spawnInterval)
			{
				Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];
				
				// A destroyed spawn point tests false, so this pass is skipped and the timer is
				// not reset; the next check picks again.
				if(spawnPoint)
				{
					Quaternion spawnRotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up);
					GameObject newAgent = Instantiate(agentPrefab, spawnPoint.position, spawnRotation);
					newAgent.transform.parent = transform;	
					timeAtLastSpawn = Time.time;
				}
			}
			yield return new WaitForSeconds(1);
		
		}
	}

}
