using System.Collections.Generic;
using Landetix.Model.Curve;

namespace Landetix.Model.Level
{
	/// <summary>
	/// Table of levels from minLevel to maxLevel with the total exp needed to reach each one.
	/// minLevel needs 0, and the exp from one level to the next grows along the curve from
	/// minExpDelta to maxExpDelta.
	/// </summary>
	public class LevelExpModel
	{
		public enum LevelExpMapKey
		{
			LEVEL,
			EXP,
		}

		public LevelExpModel(CurveBase curve, uint minExpDelta, uint maxExpDelta, uint minLevel, uint maxLevel)
		{
			LevelExpMap = new List<Dictionary<LevelExpMapKey, uint>>();
			uint exp = 0;
			for (uint level = minLevel; level <= maxLevel; level++)
			{
				if (level > minLevel)
				{
					exp += (uint)curve.GetValue(minExpDelta, maxExpDelta, minLevel, maxLevel - 1, level - 1);
				}
				LevelExpMap.Add(new Dictionary<LevelExpMapKey, uint> { { LevelExpMapKey.LEVEL, level }, { LevelExpMapKey.EXP, exp } });
			}
		}

		public List<Dictionary<LevelExpMapKey, uint>> LevelExpMap { get; private set; }

		/// <summary>
		/// The highest row whose value under key does not pass the given value, e.g. the level
		/// reached with an amount of exp; the first row when none does.
		/// </summary>
		public Dictionary<LevelExpMapKey, uint> GetMinimumPairOf(LevelExpMapKey key, uint value)
		{
			Dictionary<LevelExpMapKey, uint> result = LevelExpMap[0];
			foreach (Dictionary<LevelExpMapKey, uint> pair in LevelExpMap)
			{
				if (pair[key] > value) { break; }
				result = pair;
			}
			return result;
		}
	}
}
