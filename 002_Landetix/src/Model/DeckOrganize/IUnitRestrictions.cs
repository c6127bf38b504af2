namespace Landetix.Model.DeckOrganize
{
	/// <summary>
	/// 部隊ユニットの編成制限情報のコレクション
	/// </summary>
	public interface IUnitRestrictions
	{
		/// <summary>
		/// IUnitRestriction 部隊ユニットの編成制限情報を取得
		/// </summary>
		IUnitRestriction GetRestriction(byte deckID, byte unitID);

		/// <summary>
		/// 指定の部隊の IUnitRestriction を取得
		/// </summary>
		/// <param name="deckID">部隊ID</param>
		/// <returns>IUnitRestriction</returns>
		IUnitRestriction GetRestriction(byte deckID);
	}
}
