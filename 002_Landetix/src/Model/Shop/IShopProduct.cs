using Landetix.TransactionObject;

namespace Landetix.Model.Shop
{
	/// <summary>
	/// ショップで販売される商品
	/// </summary>
	public interface IShopProduct
	{
		/// <summary>
		/// 商品ID(ショップマスタの商品ID)
		/// </summary>
		uint ProductID { get; }

		/// <summary>
		/// 商品名
		/// </summary>
		string ItemName { get; }

		/// <summary>
		/// 説明
		/// </summary>
		string Description { get; }

		/// <summary>
		/// アイテムの種類
		/// </summary>
		ShopProductType ItemType { get; }

		/// <summary>
		/// アイテムの種別名
		/// </summary>
		string ItemTypeName { get; }

		/// <summary>
		/// サムネイルパス
		/// </summary>
		string ThumbnailPath { get; }

		/// <summary>
		/// 小さいサムネイルパス
		/// </summary>
		string SmallThumbnailPath { get; }

		/// <summary>
		/// 残数
		/// </summary>
		uint Rest { get; }

		/// <summary>
		/// 値段
		/// </summary>
		uint Price { get; }

		/// <summary>
		/// 個数
		/// </summary>
		uint Count { get; }

		/// <summary>
		/// 通貨種類
		/// </summary>
		CurrencyID Currency { get; }

		/// <summary>
		/// 購入状況
		/// </summary>
		ShopProductAvailability Availability { get; }

		/// <summary>
		/// Completes the purchase.
		/// </summary>
		void OnCompletePurchase();
	}

	/// <summary>
	/// ショップマスタの ShopProductType にマッチさせる
	/// Landetix.Model.Inventory.InventoryItemType とは紛らわしいが, 使い分けが必要
	/// </summary>
	public enum ShopProductType
	{
		/// <summary>
		/// Values must match the shop master; they are grouped by range and not contiguous.
		/// </summary>
		Gem = 0, // 魂
		SoldierCapacity = 1,
		EquipmentItemCapacity = 2,
		StaminaRecovery = 3,
		/// <summary>
		/// The 401 to 405 range holds Takumi products, each for one stat or for all of them.
		/// </summary>
		Takumi_01 = 401, // 【弓値】
		Takumi_02 = 402, // 【刀値】
		Takumi_03 = 403, // 【命値】
		Takumi_04 = 404, // 【槍値】
		Takumi_05 = 405, // 【全種値】
		CompleteConstruction = 5,
		RecoverEmptyLife = 6,
		ExtendRound = 7,
		RecoverBattlePower = 8,
		WarFieldTicket = 9,
		EnterChallengeWarField = 10,
		/// <summary>
		/// The 903 to 907 range holds gacha tickets.
		/// </summary>
		GachaTicket3 = 903,
		GachaTicket4 = 904,
		GachaTicket5 = 905,
		GachaTicket6 = 906,
		GachaTicket7 = 907,
		/// <summary>
		/// The 2001 range holds composite products.
		/// </summary>
		CompositeProduct1 = 2001,
		CompositeProduct2 = 2002,
		CompositeProduct3 = 2003,
	}

	/// <summary>
	/// 割引の種別
	/// </summary>
	public enum ShopDiscountType
	{
		/// <summary>
		/// Zero means no discount.
		/// </summary>
		NoDiscount = 0,
		LimitedPeriod = 1, // 期間限定
		LimitedBeginner = 2, // ビギナー限定
	}

	/// <summary>
	/// 購入可否
	/// </summary>
	public enum ShopProductAvailability : uint
	{
		/// <summary>購入可能</summary>
		Available = 0,

		/// <summary>魂が足りない</summary>
		NotEnoughGem,

		/// <summary>ゴールドが足りない</summary>
		NotEnoughGold,

		/// <summary>
		/// Purchase is blocked while running in the editor.
		/// </summary>
		LimitedInEditor,

		/// <summary>購入回数制限</summary>
		PurchasingCountLimit,

		/// <summary>期間外</summary>
		OutOfPeriod,
	}
}
