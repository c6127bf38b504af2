using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// The rank match camera's preset placements, one for each Rmc3DCameraAnimationIndex. The placements are
	/// art that the source does not hold: each stands as a blank placeholder, at the camera's own rest
	/// placement (origin, field of view 60).
	/// </summary>
	public static class Rmc3DCameraAnimationData
	{
		public static readonly Rmc3DCameraPoint[] dataArray =
		{
			new Rmc3DCameraPoint { index = (int)Rmc3DCameraAnimationIndex.Initial, position = Vector3.zero, fov = 60f },
			new Rmc3DCameraPoint { index = (int)Rmc3DCameraAnimationIndex.AppearUnit, position = Vector3.zero, fov = 60f },
			new Rmc3DCameraPoint { index = (int)Rmc3DCameraAnimationIndex.SelectUnit, position = Vector3.zero, fov = 60f },
			new Rmc3DCameraPoint { index = (int)Rmc3DCameraAnimationIndex.StartBattle_Left, position = Vector3.zero, fov = 60f },
			new Rmc3DCameraPoint { index = (int)Rmc3DCameraAnimationIndex.StartBattle_Right, position = Vector3.zero, fov = 60f },
		};
	}
}
