/*
 * Label showing how many purchases of a limited item remain. Rebuild runs on Start, when Type
 * changes, and on every CharacterCapacityUpdated inventory event until the object is destroyed. It
 * shows the remaining count, or an unavailable message when the count is not above zero.
 */
using UnityEngine;

using Landetix.Model.Shop;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// ショップ商品購入制限数を示すバナー
	/// </summary>
	[RequireComponent(typeof(UIWidget))]
	public class ShopPurchaseLimitationBanner : GameBehaviour
	{
		/// <summary>
		/// バナーの種類
		/// </summary>
		public enum InfoType
		{
			/// <summary>
			/// This is the only kind, so GetRestNum handles just this case and returns 0 for any
			/// other value.
			/// </summary>
			CharacterCapacity,	// マイリスト拡張
		}
		[SerializeField]
		private UILabel labelString;
		[SerializeField]
		private InfoType type;

		public InfoType Type {
			get {
				return this.type;
			}
			set {
				// Rebuilds only when the value actually changes.
				if (this.type != value) {
					this.type = value;
					this.Rebuild ();
				}
			}
		}

		void Start()
		{
			Rebuild();
			// The same method is removed in OnDestroy, so a destroyed banner does not keep
			// receiving updates.
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.CharacterCapacityUpdated, Rebuild);
		}

		void OnDestroy()
		{
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.CharacterCapacityUpdated, Rebuild);
		}

		public void Rebuild()
		{
			if(this.labelString != null)
			{
				int num = GetRestNum();
				// A remaining count of 0 or less shows the unavailable message instead of a
				// number.
				if(num > 0)
				{
					labelString.text = TeldaRel.Localize.Text.Get("shop.purchase_count_limit_notice", num);
				}
				else
				{
					labelString.text = TeldaRel.Localize.Text.Get("shop.purchase_count_limit_unavailable");
				}
			}
		}

		private int GetRestNum()
		{
			int rest = 0;
			switch (this.type) {
			case InfoType.CharacterCapacity:
				{
					var user = ModelFacade.Get<UserModel>();
					uint purchased = user.PurchasedCharacterCapacityCount;
					SoldierCapacityItemData data = InventoryDataModel.GetItemData(InventoryItemType.SoldierCapacity) as SoldierCapacityItemData;
					// Example: a purchase limit of 5 with 2 bought leaves 3.
					rest = (int)(data.Data.PurchaseCountLimit - purchased);
					break;
				}
			}
			return rest;
		}
	}
}
