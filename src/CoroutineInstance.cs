/*
 * Exposes the latest awoken instance statically, cleared again on destroy.
 */
using UnityEngine;

public class CoroutineInstance : MonoBehaviour {
    public static CoroutineInstance instance = null;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
