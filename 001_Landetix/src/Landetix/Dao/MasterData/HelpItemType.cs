namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Values 1 to 4 under uint; zero matches no member.
	/// </summary>
	public enum HelpItemType : uint
	{
		/// <summary>
		/// ポイント加算効果
		/// </summary>
		PointBoost = 1,

		/// <summary>
		/// 陣地耐久値加算効果
		/// </summary>
		LifeBoost = 2,

		/// <summary>
		/// ターン加算効果、敵ターンを減少
		/// </summary>
		TurnBoost = 3,

		/// <summary>
		/// ドロップ加算効果
		/// </summary>
		DropBoost = 4
	}
}
