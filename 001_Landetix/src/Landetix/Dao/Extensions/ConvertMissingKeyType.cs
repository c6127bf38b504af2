namespace Landetix.Dao.Extensions
{
	/// <summary>
	/// IDictionaryからvalueを抜き出す際にkeyがない場合の割り当て方法
	/// </summary>
	public enum ConvertMissingKeyType
	{
		/// <summary>
		/// valueの型毎の空の値
		/// </summary>
		Empty = 1,

		/// <summary>
		/// null
		/// </summary>
		Null
	}
}
