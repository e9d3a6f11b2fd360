using UnityEngine;
using System.Collections;

/// <summary>
/// Spectator script.
/// </summary>
public class SpectatorScript : MonoBehaviour {

    private Animator anim;
    private bool isAnimating = false;

	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
        if(!isAnimating)
            StartCoroutine(ChangeAnimationIndex());
	}

    IEnumerator ChangeAnimationIndex()
    {
        isAnimating = true;
        // Set before the first yield so Update starts no second coroutine meanwhile. Integer Range
        // excludes the max, so the index is 1 to 8.
        anim.SetInteger("AnimationIndex", Random.Range(1, 9));

        yield return new WaitForEndOfFrame();
        anim.SetInteger("AnimationIndex", 0);

        // Pause is 5 to 9 whole seconds.
        yield return new WaitForSeconds(Random.Range(5, 10));
        isAnimating = false;

    }
}
