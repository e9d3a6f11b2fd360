/*
 * Pulses a sprite's width up by 64 and back again, each half taking 0.5 seconds plus a 0.1-second
 * pause, for as long as willAnimate stays true. The loop starts whenever the object is enabled,
 * and iTween sets the width through Scale, which it calls by name on each update.
 */
using UnityEngine;
using System.Collections;

public class GlowAnimation : MonoBehaviour
{
    public bool willAnimate = false;
    public UI2DSprite sprite;
    
    int width;

    void OnEnable()
    {
        Play();
    }

    public void Play()
    {
        willAnimate = true;
        StartCoroutine("Animate");
    }

    public void Stop()
    {
        willAnimate = false;
        StopCoroutine("Animate");
    }

    IEnumerator Animate()
    {
        width = sprite.width;

        while(willAnimate)
        {
            iTween.ValueTo(gameObject,iTween.Hash("from",width,"to",width+64,"time",0.5f, "easetype",iTween.EaseType.linear,"onupdate","Scale"));

            yield return new WaitForSeconds(0.5f + 0.1f);
            
            iTween.ValueTo(gameObject,iTween.Hash("from",width+64,"to",width,"time",0.5f, "easetype",iTween.EaseType.linear,"onupdate","Scale"));
            
            yield return new WaitForSeconds(0.5f + 0.1f);
        }
    }

    void Scale(float value)
    {
        sprite.width = (int)value;
    }
}
