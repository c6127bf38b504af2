namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// 看板報酬の演出種別
	/// </summary>
	public enum FeaturedGachaContentFxType : uint
	{
		/// <summary>
		/// 看板
		/// </summary>
		Common = 0,

		/// <summary>
		/// 看板「炎」
		/// </summary>
		Fire = 1,

		/// <summary>
		/// 看板「雹」
		/// </summary>
		Thunder = 2,

		/// <summary>
		/// 看板「風」
		/// </summary>
		Wind = 3,

		/// <summary>
		/// 看板「邪」
		/// </summary>
		Evil = 4,

		/// <summary>
		/// 看板「桜」
		/// </summary>
		Flower = 5
	}
}
