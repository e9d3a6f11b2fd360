/*
 * Places this effect on the ground under its parent. It casts down from two units above the parent
 * on each of the first few frames after enabling, and moves to every hit, so the last frame that
 * hits decides the final spot.
 */
using UnityEngine;
using System.Collections;
using ParticleMan;

public class ParticleGroundLocator : MonoBehaviour
{
    /// <summary>
    /// Number of frames the downward cast is repeated.
    /// </summary>
    const int searchAccuracy = 5; //how durable the script is at finding the ground 

    Vector3 targetPos;
    RaycastHit hit = new RaycastHit();

    void OnEnable()
    {
        StartCoroutine(LookForGroundCoroutine(searchAccuracy));
    }

    IEnumerator LookForGroundCoroutine(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return new WaitForEndOfFrame();
            if (Physics.Raycast(transform.parent.position + Vector3.up * 2, Vector3.down * 20, out hit, 268435456f))
            {
                transform.position = hit.point;
            }
        }
    }
}
