namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Starts at 1, so the default value 0 names no member.
	/// </summary>
	public enum ProductType
	{
		/// <summary>
		/// 箱
		/// </summary>
		Box = 1,

		/// <summary>
		/// 通常
		/// </summary>
		Normal = 2,

		/// <summary>
		/// ピックアップガチャ
		/// </summary>
		TimeLimitedGacha = 3
	}
}
