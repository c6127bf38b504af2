namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// Values start at 1, and each one marks a distinct first-achievement reward.
	/// </summary>
	public enum FirstTimeRewardType : uint
	{
		// WarFieldClear    : 初クリア報酬
		// ScenarioClear    : 続編初クリア報酬
		// WorldClear       : 国初クリア報酬
		// SEvaluation      : S評価初達成報酬
		WarFieldClear = 1,
		/// <summary>
		/// Reward for clearing a sequel for the first time.
		/// </summary>
		ScenarioClear = 2,
		WorldClear = 3,
		SEvaluation = 4,
	}
}
