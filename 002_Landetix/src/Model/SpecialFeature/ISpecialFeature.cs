namespace Landetix.Model.SpecialFeature
{
	/// <summary>
	/// 特別特性
	/// </summary>
	public interface ISpecialFeature
	{
		/// <summary>
		/// 特別特性 ID
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// タイプID
		/// </summary>
		uint TypeID { get; }

		/// <summary>
		/// 名称
		/// </summary>
		string Name { get; }
	}
}
