namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// バトル結果
	/// </summary>
	public enum RmcBattleResult : int 
	{
		/// <summary>
		/// The order of values fixes their integer codes, so new members must be added at the end.
		/// </summary>
		Win,
		Lose,
		Retreat
	}
}
