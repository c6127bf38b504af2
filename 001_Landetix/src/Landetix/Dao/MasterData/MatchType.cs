namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// Any is 0, so an unset MatchType means match any.
	/// </summary>
	public enum MatchType
	{
		/// <summary>
		/// 傾向値のいずれか一個以上に該当するか判定
		/// </summary>
		Any,

		/// <summary>
		/// 傾向値に全て該当するか判定
		/// </summary>
		And
	}
}
