namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 報酬の表示種別
	/// </summary>
	public enum LootViewType
	{
		/// <summary>捕獲</summary>
		Capture = 1,

		/// <summary>ドロップ</summary>
		Drop = 2,

		/// <summary>クリア</summary>
		Clear = 3,

		/// <summary>評価</summary>
		Evaluation = 4,

		/// <summary>ラックボーナス</summary>
		LuckBonus = 5,
	}
}
