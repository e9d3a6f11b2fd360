/*
 * Moves this object through three random local positions, each aimed at a target world point and
 * held for 0.5 s of real time. It then eases back to the local pose stored in OnEnable over one
 * second. Timing uses realtimeSinceStartup, so it runs the same under any timeScale. isPlaying is
 * true only during the three shots.
 */
using UnityEngine;
using System.Collections;

public class SnapshotEffect : MonoBehaviour {
    public const float displacementFactor = 1f;
    public const int numberOfShots = 3;
    public const float delayPerShot = 0.5f;

    private Transform _transform;
    /// <summary>
    /// Hides the inherited transform with a lookup cached on first use.
    /// </summary>
    public Transform transform
    {
        get
        {
            _transform = _transform == null ? GetComponent<Transform>() : _transform;
            return _transform;
        }
    }

    public bool isPlaying = false;
    public Vector3 target;

    private Vector3 ranPoint;
    private Vector3 origLocalPos;
    private Vector3 origLocalEuler;

    void OnEnable()
    {
        // The return pose is whatever the object had when last enabled.
        origLocalPos = transform.localPosition;
        origLocalEuler = transform.localEulerAngles;
    }

    public void Snapshot(Vector3 target)
    {
        Debug.LogError("Snapshot activate");
        this.target = target;
        // A second call while running starts another coroutine alongside the first.
        StartCoroutine(StartShotCoroutine());
    }

    IEnumerator StartShotCoroutine()
    {
        isPlaying = true;
        for (int i = 0; i < numberOfShots; i++)
        {
            // Offsets are -1..1 sideways, -1..1/3 vertically and -3..-2 in depth.
            float ranX = Random.Range(-1f, 1f);
            float ranY = Random.Range(-1f, 1f/3);
            float ranZ = Random.Range(-3f, -2f);
            ranPoint = new Vector3(ranX, ranY, ranZ);

            float start = Time.realtimeSinceStartup;

            transform.localPosition = ranPoint;
            // LookRotation uses only the direction of the up vector, so scaling it by 100 changes
            // nothing.
            transform.rotation = Quaternion.LookRotation(target - transform.position, Vector3.up * 100);

            while(Time.realtimeSinceStartup < start + delayPerShot)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        isPlaying = false;
        
        float t = 0;
        float dur = 1f;

        float tstart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < tstart + dur)
        {
            // Lerps from the current pose rather than the start of the return, with t growing from
            // 0 toward 1. Each frame therefore covers a growing share of what is left.
            transform.localPosition = Vector3.Lerp(transform.localPosition, origLocalPos, t);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(origLocalEuler), t);

            t = Time.realtimeSinceStartup - tstart;
            yield return new WaitForEndOfFrame();
        }
    }
}
