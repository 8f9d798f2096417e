/*
 * Wraps a cubic Bezier whose four control points are stored in this object's local space, and
 * returns its points and tangents in world space.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
	public Vector3[]points;
	public Vector3 GetPoint (float t)
	{
		return this.transform.TransformPoint (Bezier.GetPoint (points [0], points [1], points [2], points [3], t));
	}
	public Vector3 GetVelocity (float t)
	{
		// TransformPoint adds the object's position, so subtracting it leaves only rotation and
		// scale applied to the derivative.
		return this.transform.TransformPoint (Bezier.GetFirstDerivative (points [0], points [1], points [2], points [3], t)) - this.transform.position;
	}
	public Vector3 GetDirection (float t)
	{
		return GetVelocity (t).normalized;
	}
	public void Reset ()
	{
		points =new Vector3[] {
			new Vector3 (1f, 0f, 0f),
			new Vector3 (2f, 0f, 0f),
			new Vector3 (3f, 0f, 0f),
			new Vector3 (4f, 0f, 0f)
		};
	}
}
