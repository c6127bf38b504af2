namespace Landetix.Model.DeckOrganize
{
	/// <summary>
	/// ある部隊のある部隊ユニットの編成制限
	/// </summary>
	public interface IUnitRestriction
	{
		/// <summary>
		/// 部隊ID
		/// </summary>
		byte DeckID { get; }

		/// <summary>
		/// 部隊ユニットID
		/// </summary>
		byte UnitID { get; }

		/// <summary>
		/// 制限メッセージ
		/// </summary>
		string Message { get; }
	}
}
