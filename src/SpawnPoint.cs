using UnityEngine;

/// <summary>
/// A place where fighters enter the stage; the points around it lie within radius.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
	public float radius = 2f;

	public Vector3 position{get{return transform.position;}}

	/// <summary>count points evenly round the spawn point, at a random turn.</summary>
	public Vector3[] GetRandomPoints(int count)
	{
		Vector3[] points = new Vector3[count];
		float start = Random.value * 360f;
		for(int a=0;a<count;a++)
		{
			float angle = (start + a * 360f / count) * Mathf.Deg2Rad;
			points[a] = position + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
		}
		return points;
	}
}
