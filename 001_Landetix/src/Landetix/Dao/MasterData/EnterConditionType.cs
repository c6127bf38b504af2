namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Explicit values 1 to 7 under uint; zero matches no member, so an unset value is no
	/// condition.
	/// </summary>
	public enum EnterConditionType : uint
	{
		/// <summary>
		/// パーティーコスト制限
		/// </summary>
		CostLimit = 1,

		/// <summary>
		/// レアリティ制限
		/// </summary>
		RarityLimit = 2,

		/// <summary>
		/// 属性禁止
		/// </summary>
		AttributeIDForbiddance = 3,

		/// <summary>
		/// 所属禁止
		/// </summary>
		BelongingToForbiddance = 4,

		/// <summary>
		/// 所属制限
		/// </summary>
		BelongingToLimit = 5,

		/// <summary>
		/// 特殊性制限
		/// </summary>
		ExtraFeatureToLimit = 6,

		/// <summary>
		/// レアリティ総数制限
		/// </summary>
		RarityTotalLimit = 7
	}
}
