using UnityEngine;

/// <summary>
/// A path of cubic Bezier segments in local space: points 0-3 are the first segment, 3-6 the
/// second, and so on (3n + 1 points).
/// </summary>
public class BezierSpline : MonoBehaviour
{
	private const int Steps = 16;

	public Vector3[] points;

	private Vector3[] measured;
	// Path length up to each sample, Steps samples per segment.
	private float[] lengths;

	/// <summary>
	/// The world point at the given fraction (0..1, clamped) of the path's length.
	/// </summary>
	public Vector3 GetPointByDistance(float distance)
	{
		if (measured != points)
		{
			Measure();
		}
		float target = Mathf.Clamp01(distance) * lengths[lengths.Length - 1];
		int i = 1;
		while (i < lengths.Length - 1 && lengths[i] < target)
		{
			i++;
		}
		float span = lengths[i] - lengths[i - 1];
		float u = (i - 1 + ((span > 0f) ? (target - lengths[i - 1]) / span : 0f)) / Steps;
		return transform.TransformPoint(GetLocalPoint(u));
	}

	// u runs from 0 to the segment count.
	private Vector3 GetLocalPoint(float u)
	{
		int segment = Mathf.Min((int)u, (points.Length - 1) / 3 - 1);
		int p = segment * 3;
		return Bezier.GetPoint(points[p], points[p + 1], points[p + 2], points[p + 3], u - segment);
	}

	private void Measure()
	{
		measured = points;
		int samples = (points.Length - 1) / 3 * Steps;
		lengths = new float[samples + 1];
		Vector3 last = points[0];
		for (int i = 1; i <= samples; i++)
		{
			Vector3 point = GetLocalPoint((float)i / Steps);
			lengths[i] = lengths[i - 1] + Vector3.Distance(last, point);
			last = point;
		}
	}
}
