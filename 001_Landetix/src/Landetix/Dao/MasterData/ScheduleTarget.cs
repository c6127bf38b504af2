namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// WarFieldTicket is 2 implicitly; the default 0 names no member.
	/// </summary>
	public enum ScheduleTarget
	{
		/// <summary>
		/// 通常のスケジュール
		/// </summary>
		Normal = 1,

		/// <summary>
		/// 戦チケ専用のスケジュール
		/// </summary>
		WarFieldTicket
	}
}
