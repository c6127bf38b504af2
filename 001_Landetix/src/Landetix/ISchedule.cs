namespace Landetix
{
	/// <summary>
	/// All four times are plain long values; this interface fixes no order among them.
	/// </summary>
	public interface ISchedule
	{
		/// <summary>
		/// 開始告知日時
		/// </summary>
		long AnnouncedAt { get; }

		/// <summary>
		/// 開催開始日時
		/// </summary>
		long OpenedAt { get; }

		/// <summary>
		/// 開催終了日時
		/// </summary>
		long ClosedAt { get; }

		/// <summary>
		/// データの有効期限
		/// </summary>
		long ExpiredAt { get; }
	}
}
