/*
 * Floats the text upward at one unit per second while its white color fades linearly. Alpha runs
 * from 1 to 0 over fadeTime seconds, so with fadeTime 1 it is 0.5 after half a second. Once it
 * reaches zero, the object is destroyed.
 */
using UnityEngine;

public class ScoreTextScript : MonoBehaviour
{
    float startTime;
    public float fadeTime = 1;
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, Time.deltaTime * 1, 0);
        float newAlpha = 1 - ((Time.time - startTime) / fadeTime);
        GetComponent<TextMesh>().color = new Color(1, 1, 1, newAlpha);
        if (newAlpha <= 0)
        {
            Destroy(gameObject);
        }
    }
}
