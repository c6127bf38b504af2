/*
 * Rank match battle progress states; NotInRound is 0, the enum's default.
 */
namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// ランクマッチのバトルの状態
	/// </summary>
	public enum RmcBattleState
	{
		NotInRound = 0,
		GoToNextBattle,
		PrepareForNextBattle,
	}
}
