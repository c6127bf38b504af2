namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Implicit values 0 to 3; Normal is 0 and the default.
	/// </summary>
	public enum Identification : uint
	{
		/// <summary>
		/// 通常
		/// </summary>
		Normal,

		/// <summary>
		/// 家康ガチャ
		/// </summary>
		Beginner,

		/// <summary>
		/// 義弘ガチャ
		/// </summary>
		Returner,

		/// <summary>
		/// 期間を表示せず、Messageを表示する
		/// </summary>
		NoDisplay
	}
}
