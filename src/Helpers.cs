/*
 * Turns every direct child of a transform on or off, leaving the parent itself unchanged.
 */
using UnityEngine;

public static class Helpers
{
	public static void SetActiveChilds ( Transform t, bool v)
	{
        foreach (Transform child in t)
        {
            if (child == t)
                continue;
            child.gameObject.SetActive(v);
        }
	}
}
