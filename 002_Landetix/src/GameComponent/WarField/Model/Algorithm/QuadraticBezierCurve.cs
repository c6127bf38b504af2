using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Algorithm
{
	/// <summary>
	/// The curve from start to end bent toward one control point, cut into segmentCount equal steps
	/// of its parameter: point i is the curve at i / segmentCount.
	/// </summary>
	public class QuadraticBezierCurve
	{
		private Vector3 start;
		private Vector3 end;
		private Vector3 control;
		private int segmentCount;

		public QuadraticBezierCurve(Vector3 start, Vector3 end, Vector3 control, int segmentCount)
		{
			this.start = start;
			this.end = end;
			this.control = control;
			this.segmentCount = segmentCount;
		}

		public Vector3 GetPoint(float t)
		{
			float u = 1.0f - t;
			return u * u * start + 2.0f * u * t * control + t * t * end;
		}

		public Vector3 GetPointOfIndex(int index)
		{
			return GetPoint((float)index / segmentCount);
		}

		/// <summary>
		/// The length along chords taken every step of the parameter: a step of 0.25 sums four
		/// chords.
		/// </summary>
		public float GetLength(float step)
		{
			float length = 0.0f;
			Vector3 previous = start;
			for (float t = step; t < 1.0f; t += step)
			{
				Vector3 point = GetPoint(t);
				length += Vector3.Distance(previous, point);
				previous = point;
			}
			return length + Vector3.Distance(previous, end);
		}
	}
}
