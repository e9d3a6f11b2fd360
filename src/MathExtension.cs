/*
 * Static helper that tests whether a value's magnitude is strictly below a tolerance.
 */
using UnityEngine;

public class MathExtension {
    public static bool isBetweenTolerance(float v, float tolerance) {
        return Mathf.Abs(v) < tolerance;
    }
}
