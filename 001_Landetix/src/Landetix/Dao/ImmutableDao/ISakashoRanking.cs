namespace Landetix.Dao.ImmutableDao
{
	/// <summary>
	/// ID is unsigned, so it is never negative; both times are Unix time.
	/// </summary>
	public interface ISakashoRanking
	{
		/// <summary>
		/// ランキングの管理ID
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// ランキングの開催開始時刻(Unix time)
		/// </summary>
		long OpenedAt { get; }

		/// <summary>
		/// ランキングの開催終了時刻(Unix time)
		/// </summary>
		long CompetitionClosedAt { get; }
	}
}
