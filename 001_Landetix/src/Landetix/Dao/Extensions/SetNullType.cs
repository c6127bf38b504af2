namespace Landetix.Dao.Extensions
{
	/// <summary>
	/// プロパティを入力(IDictionary)へ変換するnullの場合の処理方法
	/// </summary>
	public enum SetNullType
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
