namespace Landetix.Model.WarField
{
	/// <summary>
	/// 陣地の種類
	/// </summary>
	public enum AreaType
	{
		/// <summary>
		/// Zero is a plain area, with no castle or fort.
		/// </summary>
		Plain = 0, // 普通
		UserCastle, // 本陣
		EnemyCastle, // 敵陣
		Fort, // 陣営
	}
	
	/// <summary>
	/// A war field scenario; its Year is a string, not a number.
	/// </summary>
	public interface IWarFieldScenario
	{
		uint ID { get; }
		string Title { get; }
		string Year { get; }
		
		/// <summary>
		/// True when the scenario has a time limit.
		/// </summary>
		bool HasTimeLimitation();
	}
	
	/// <summary>
	/// 特殊地域の種類
	/// </summary>
	public enum SpecialAreaType : uint
	{
		/// <summary>通常</summary>
		Normal = 0,

		/// <summary>
		/// Values other than 0 mark special areas with different effect rules.
		/// </summary>
		PositiveForUser = 1,

		PositiveOrNegative = 2,

		Positive = 3,

		PositiveAtLeastAnyOne = 4,
	}
}
