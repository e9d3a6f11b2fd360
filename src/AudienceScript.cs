/*
 * Turns a spawned crowd member into a varied, animated spectator. Start gives it a random material
 * from Resources, a random scale, snaps it to the surface below and looks up "PlayerTransform" to
 * face. It then gathers every clip name on its Animation and starts PlayRandomAnimation. That
 * coroutine repeatedly crossfades to a random clip and returns to a looping "idle". Update
 * meanwhile turns it smoothly toward the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudienceScript : MonoBehaviour
{
    Animation ac;

    Material[] mats;

    /// <summary>
    /// Filled in Start with the name of every clip on the Animation, so a random pick can also land
    /// on "idle".
    /// </summary>
    List<string> animationClipName = new List<string>();
    IEnumerator PlayRandomAnimation()
    {
        yield return new WaitForSeconds(Random.Range(0f, 5f));
        while(true)
        {
            ac.wrapMode = WrapMode.Once;
            // Random.Range with ints excludes the upper bound, so every index from 0 to Count - 1
            // can be chosen.
            int rand = Random.Range(0, animationClipName.Count);
            string clip = animationClipName[rand];
            ac[animationClipName[rand]].speed = Random.Range(0.6f, 1f);
            ac.CrossFade(clip, 0.3f);
            // Leaves once the clip passes 80% of its length or stops playing, so the crossfade
            // back to idle overlaps the clip's end.
            while (ac.isPlaying)
            {
                yield return new WaitForEndOfFrame();
                if(ac[clip].normalizedTime > 0.8f)
                {
                    break;
                }
            }
            ac.wrapMode = WrapMode.Loop;
            ac.CrossFade("idle", 0.25f);
            yield return new WaitForSeconds(Random.Range(1f, 5f));

        }
    }

    void Start()
    {
        mats = Resources.LoadAll<Material>("Audience/Materials");
        if (mats.Length > 0)
        {
            GetComponentInChildren<Renderer>().material = mats[Random.Range(0, mats.Length)];
        }
        GetComponentInChildren<Renderer>().gameObject.layer = 28;
        GetComponentInChildren<Renderer>().receiveShadows = false;

        transform.localScale = Vector3.one * Random.Range(1f, 1.25f);


        if (GameObject.Find("PlayerTransform") != null)
        {
            target = GameObject.Find("PlayerTransform").transform;
        }

        RaycastHit hit;
        // Casts down from one unit above the pivot and moves the pivot to the first surface hit;
        // with no hit the position stays.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit))
        {
            transform.position = hit.point;
        }

        ac = GetComponent<Animation>();
        ac.Play("idle");

        int count = ac.GetClipCount();
        string[] clipName = new string[count];
        int length = 0;
        foreach (AnimationState state in ac)
        {
            clipName[length++] = state.name;
        }
        animationClipName = new List<string>();
        StaticUtilities.Add(animationClipName, clipName);

        StartCoroutine(PlayRandomAnimation());
    }

    Transform target = null;
	// Update is called once per frame
	void Update () {
        if (target != null)
        {
            Quaternion orig = transform.rotation;
            // Keeps its own height in the look point, so the figure only turns about the vertical
            // axis.
            transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
            Quaternion targ = transform.rotation;
            // Eases toward the facing: at 60 fps the factor is about 0.17, covering that share of
            // the remaining angle each frame.
            transform.rotation = Quaternion.Lerp(orig, targ, Time.deltaTime * 10);
        }
	}
}
