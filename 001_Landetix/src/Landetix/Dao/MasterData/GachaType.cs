namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Starts at 1; later members follow as 2 to 6.
	/// </summary>
	public enum GachaType
	{
		/// <summary>
		/// 金で采配
		/// </summary>
		Gold = 1,

		/// <summary>
		/// 単発歯車
		/// </summary>
		GemOne,

		/// <summary>
		/// 10連例
		/// </summary>
		GemTen,

		/// <summary>
		/// チケット
		/// </summary>
		Ticket,

		SingleDiscount,

		ThreefoldDiscount
	}
}
