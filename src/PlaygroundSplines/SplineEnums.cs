/*
 * Declares control-point modes, and whether spline points are given as Vector3 values or
 * Transforms.
 */
namespace PlaygroundSplines
{
	public enum BezierControlPointMode {Aligned = 0, Mirrored, Free}

	public enum SplineMode {Vector3 = 0, Transform}
}
