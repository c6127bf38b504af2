namespace Landetix.Dao.Extensions
{
	/// <summary>
	///  プロパティを入力(IDictionary)へ変換する空値の場合の処理方法
	/// </summary>
	public enum SetEmptyType
	{
		/// <summary>
		/// Null
		/// </summary>
		Null = 1,

		/// <summary>
		/// 空値
		/// </summary>
		Empty,

		/// <summary>
		/// 入力へ設定すらしない
		/// </summary>
		Skip
	}
}
