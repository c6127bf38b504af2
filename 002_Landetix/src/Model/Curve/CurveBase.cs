namespace Landetix.Model.Curve
{
	/// <summary>
	/// A growth curve: the value between min (at minLevel) and max (at maxLevel) for a level.
	/// </summary>
	public abstract class CurveBase
	{
		/// <summary>
		/// Levels outside minLevel..maxLevel give min or max.
		/// </summary>
		public float GetValue(float min, float max, uint minLevel, uint maxLevel, uint level)
		{
			if (level <= minLevel) { return min; }
			if (level >= maxLevel) { return max; }
			float rate = (float)(level - minLevel) / (maxLevel - minLevel);
			return min + (max - min) * GetRate(rate);
		}

		/// <summary>
		/// Maps the share of the level range passed (0 to 1) to the share of the value gained.
		/// </summary>
		protected abstract float GetRate(float rate);
	}
}
