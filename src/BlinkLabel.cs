/*
 * Repeatedly pulses a sprite's alpha: every 1.5 seconds a coroutine fades it down slowly, brings
 * it back up quickly, then snaps it fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkLabel : MonoBehaviour
{
    public UI2DSprite sprite;

	// Use this for initialization
	void Start ()
    {
        InvokeRepeating("BlinkCoroutine", 0, 1.5f);
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void BlinkCoroutine()
    {
        StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
        // Drops at 0.5 per second, so from alpha 1 it takes about 1.8 seconds to pass 0.1.
        while (sprite.alpha > 0.1f)
        {
            sprite.alpha -= Time.deltaTime * 0.5f;
            yield return new WaitForEndOfFrame();
        }

        while (sprite.alpha < 0.7f)
        {
            sprite.alpha += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }

        if (sprite.alpha >= 0.7f)
        {
            sprite.alpha = 1.0f;
        }
    }
}
