/*
 * Session checkpoints in ascending order: Entrance at 0, then Battle, Result, Finalize.
 */
namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// セッションのチェックポイント
	/// </summary>
	public enum RmcSessionCheckPoint
	{
		Entrance = 0,
		Battle,
		Result,
		Finalize
	}
}
