namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Normal is 0, so an unset GradeCategory reads as Normal.
	/// </summary>
	public enum GradeCategory : uint
	{
		/// <summary>
		/// 一般
		/// </summary>
		Normal = 0,

		/// <summary>
		/// 中級
		/// </summary>
		Middle = 1,

		/// <summary>
		/// 上級
		/// </summary>
		High = 2
	}
}
