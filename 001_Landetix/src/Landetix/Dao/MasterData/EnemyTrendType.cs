using System;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Starts at 1; zero names no member even though the type is uint.
	/// </summary>
	public enum EnemyTrendType : uint
	{
		/// <summary>
		/// 対象武器属性
		/// </summary>
		Attribute = 1,

		/// <summary>
		/// 対象所属
		/// </summary>
		BelongingToAtOddField = 2,

		/// <summary>
		/// 対象異常状態
		/// </summary>
		AbnormalState = 3
	}
}
