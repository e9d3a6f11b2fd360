/*
 * Coroutine waiting a span of real time, ignoring Time.timeScale, rechecked at each frame's end.
 */
using UnityEngine;
using System.Collections;

public static class CoroutineUtil {

    public static IEnumerator WaitForRealSeconds(float time) {
        float start = Time.realtimeSinceStartup;
        float end = start + time;
        while (Time.realtimeSinceStartup < end)
            yield return new WaitForEndOfFrame();
    }
}
