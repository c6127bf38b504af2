using System.ComponentModel;

namespace Landetix.Dao.MasterData
{
	/// <summary>
	/// No explicit values, so members are 0 to 5 by order; inserting one shifts later values.
	/// </summary>
	public enum CityBannerPopup
	{
		/// <summary>
		/// ポップアップなし
		/// </summary>
		None,

		/// <summary>
		/// 歯車ショップ
		/// </summary>
		GemShop,

		/// <summary>
		/// お知らせ
		/// </summary>
		[Description( "お知らせ" )]
		Notification,

		/// <summary>
		/// 招待コード
		/// </summary>
		[Description( "招待コード" )]
		InviteCode,

		/// <summary>
		/// アイテムショップ
		/// </summary>
		ItemShop,

		/// <summary>
		/// ヘルプ（Wiki）
		/// </summary>
		HelpWiki,
	}
}
