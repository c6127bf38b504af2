namespace Landetix.Model.Inventory
{
	/// <summary>
	/// One owned stack of one item kind, with its count capped at MaxCount.
	/// </summary>
	public interface IInventoryItem
	{
		/// <summary>
		/// アイテムマスター情報
		/// </summary>
		IItem ItemData { get; }

		/// <summary>
		/// プレイヤーごとのアイテムの識別ＩＤ
		/// </summary>
		uint InstanceID { get; }

		/// <summary>
		/// 所持個数
		/// </summary>
		uint Count { get; }

		/// <summary>
		/// 所持上限個数
		/// </summary>
		uint MaxCount { get; }

		/// <summary>最後に入手した時間</summary>
		long LastGotTime { get; }

		/// <summary>新しく入手したアイテムかどうか</summary>
		bool IsNew { get; }

		/// <summary>
		/// 所持個数を増やす
		/// </summary>
		/// <param name="num">増やす個数</param>
		bool Increase(uint num);

		/// <summary>
		/// 所持個数を減らす
		/// </summary>
		/// <param name="num">減らす個数</param>
		bool Decrease(uint num);
	}
}
