/*
 * Info header above the shelf that shows how much of a product type the player holds. A private
 * provider for each supported type supplies the title sprite, label text, counts and limit text.
 * Rebuild picks one of three layouts from the provider: a "current/max" counter when Max is above
 * zero, a plain count with a limit notice when ShowLimitationText is true, and otherwise a plain
 * count alone. When nothing is left to buy, the limit label is moved up by half its distance to
 * the title label. The soldier provider has a maximum and a remaining purchase count; the war
 * field ticket provider has only a holding limit; the battle power item provider has neither.
 */
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Inventory;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;
using UnityEngine;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// ショップ商品インフォメーション
	/// </summary>
	public class ShopProductDisplayRackInfo : GameBehaviour
	{
		[SerializeField]
		private UISprite title;
		[SerializeField]
		private UILabel titleString;
		[SerializeField]
		private UINumber numerator;
		[SerializeField]
		private UILabel slash;
		[SerializeField]
		private UINumber denominator;
		[SerializeField]
		private UILabel limitation;
		[SerializeField]
		private UINumber number;

		public void Rebuild(ShopProductType productType)
		{
			// Only the three types in GetCapacityProvider are supported; any other type logs a
			// warning and leaves the display as it is.
			IShopProductCapacityProvider capacityProvider = this.GetCapacityProvider(productType);

			if (capacityProvider == null)
			{
				Debug.LogWarning(string.Format("Product Type {0} is not supported.", productType));
				return;
			}

			this.Rebuild(capacityProvider);
		}

		public void Rebuild(IShopProductCapacityProvider capacity)
		{
			// Every branch below sets the title sprite first.
			this.title.spriteName = capacity.Title;

			// Example: 3 soldiers held with a capacity of 5 shows "3/5".
			if (capacity.Max > 0) // 上限のある商品 例: 兵科「3/5」
			{
				NGUITools.SetActive(this.numerator.gameObject, true);
				NGUITools.SetActive(this.slash.gameObject, true);
				NGUITools.SetActive(this.denominator.gameObject, true);
				NGUITools.SetActive(this.titleString.gameObject, true);
				NGUITools.SetActive(this.number.gameObject, false);
				this.numerator.Number = capacity.Current;
				this.numerator.UpperLimitNumber = capacity.Max;
				// The count turns red only when holdings exceed the maximum; exactly at the
				// maximum it stays white.
				numerator.CountLabel.color = capacity.Current > capacity.Max ? GameLabelSetting.FontColor["red"].color : GameLabelSetting.FontColor["white"].color;
				this.denominator.Number = capacity.Max;
				this.limitation.gameObject.SetActive(capacity.ShowLimitationText);
				this.limitation.text = capacity.LimitationText;
				// Moves the limitation label up by half its vertical distance to the title label.
				// Example: limitation at y -40 and title at y 0 gives a y_diff of 20, so the
				// limitation ends at y -20.
				if (!capacity.HasAvailableProducts)
				{
					GameObject limitationObject = titleString.gameObject;
					GameObject titleObject = limitation.gameObject;
					float y_diff = Mathf.Abs((titleObject.transform.localPosition.y - limitationObject.transform.localPosition.y) / 2);

					titleObject.transform.localPosition = new Vector3(
						titleObject.transform.localPosition.x,
						(titleObject.transform.localPosition.y + y_diff),
						titleObject.transform.localPosition.z);
					
					// The anchors are shifted by the same amount, with the fraction dropped, and
					// then reapplied so they do not pull the label back.
					this.limitation.bottomAnchor.absolute += (int)y_diff;
					this.limitation.topAnchor.absolute += (int)y_diff;
					this.limitation.ResetAnchors();
					this.limitation.UpdateAnchors();
				}
				this.titleString.text = capacity.TitleText;
			}
			else if(capacity.ShowLimitationText) // 戦場チケットの所持制限 
			{
				NGUITools.SetActive(this.numerator.gameObject, false);
				NGUITools.SetActive(this.slash.gameObject, false);
				NGUITools.SetActive(this.denominator.gameObject, false);
				NGUITools.SetActive(this.titleString.gameObject, true);
				NGUITools.SetActive(this.number.gameObject, true);
				this.number.Number = capacity.Current;
				// int.MaxValue is used as the upper limit, so the plain count has no effective
				// cap.
				this.number.UpperLimitNumber = int.MaxValue;
				this.limitation.gameObject.SetActive(capacity.ShowLimitationText);
				this.limitation.text = capacity.LimitationText;
				if (!capacity.HasAvailableProducts)
				{
					GameObject limitationObject = titleString.gameObject;
					GameObject titleObject = limitation.gameObject;
					float y_diff = Mathf.Abs((titleObject.transform.localPosition.y - limitationObject.transform.localPosition.y) / 2);

					titleObject.transform.localPosition = new Vector3(
						titleObject.transform.localPosition.x,
						(titleObject.transform.localPosition.y + y_diff),
						titleObject.transform.localPosition.z);
					
					this.limitation.bottomAnchor.absolute += (int)y_diff;
					this.limitation.topAnchor.absolute += (int)y_diff;
					this.limitation.ResetAnchors();
					this.limitation.UpdateAnchors();
				}
				this.titleString.text = capacity.TitleText;
			}
			else // 通常商品
			{
				// In this branch the limitation label's visibility still follows
				// ShowLimitationText, but its text is not set.
				NGUITools.SetActive(this.numerator.gameObject, false);
				NGUITools.SetActive(this.slash.gameObject, false);
				NGUITools.SetActive(this.denominator.gameObject, false);
				NGUITools.SetActive(this.titleString.gameObject, true);
				NGUITools.SetActive(this.number.gameObject, true);
				this.number.Number = capacity.Current;
				this.number.UpperLimitNumber = int.MaxValue;
				
				this.limitation.gameObject.SetActive(capacity.ShowLimitationText);
				this.titleString.text = capacity.TitleText;
			}
		}

		/// <summary>
		/// Each call creates a new provider, and every getter queries the models again, so the
		/// values are always read fresh.
		/// </summary>
		private IShopProductCapacityProvider GetCapacityProvider(ShopProductType productType)
		{
			switch (productType)
			{
				case ShopProductType.SoldierCapacity:
					return new SoldierCapacityProvider();

				case ShopProductType.RecoverBattlePower:
					return new BattlePowerRecoverItemCapacityProvider();

				case ShopProductType.WarFieldTicket:
					return new WarFieldTicketCapacityProvider();
			}

			return null;
		}

		/// <summary>
		/// Counter layout: Current is the number of character items held, and Max is the soldier
		/// capacity.
		/// </summary>
		private class SoldierCapacityProvider : IShopProductCapacityProvider
		{
			public string Title
			{
				get { return "ttl_frame"; }
			}

			public string TitleText
			{
				get { return TeldaRel.Localize.Text.Get("shop.category_name_soldier_capacity"); }
			}

			public int Current
			{
				get { return (int)InventoryModel.Count(InventoryItemType.Character); }
			}

			public int Max
			{
				get { return (int)InventoryModel.SoldierCapacity().Count; }
			}

			public int Limitation
			{
				get
				{
					// Remaining purchases are the limit minus the number already bought; for
					// example, a limit of 10 with 4 bought gives 6.
					SoldierCapacityItemData data = InventoryDataModel.GetItemData(InventoryItemType.SoldierCapacity) as SoldierCapacityItemData;
					int limit = (int)data.Data.PurchaseCountLimit;
					int purchased = (int)ModelFacade.Get<UserModel>().PurchasedCharacterCapacityCount;
					var rest = limit - purchased;
					return rest;
				}
			}

			/// <summary>
			/// True when at least one soldier capacity product has not reached its purchase limit;
			/// an empty product list gives false.
			/// </summary>
			public bool HasAvailableProducts
			{
				get
				{
					bool flag = false;
					var list = ShopModel.GetProducts(ShopProductType.SoldierCapacity);
					for (int i = 0; i < list.Count; i++)
					{
						IShopProduct product = list[i];
						if (product.Availability != ShopProductAvailability.PurchasingCountLimit)
						{
							flag = true;
							break;
						}
					}
					return flag;
				}
			}

			public string LimitationText
			{
				get
				{
					var s = HasAvailableProducts ? TeldaRel.Localize.Text.Get("shop.purchase_count_limit_notice2", Limitation) : TeldaRel.Localize.Text.Get("shop.purchase_no_available_character_capacity_item");
					return s;
				}
			}

			/// <summary>
			/// A negative remaining count hides the limit text; zero still shows it.
			/// </summary>
			public bool ShowLimitationText
			{
				get { return Limitation >= 0; }
			}
		}

		/// <summary>
		/// Max 0 and ShowLimitationText false send this type to the plain-count layout.
		/// </summary>
		private class BattlePowerRecoverItemCapacityProvider : IShopProductCapacityProvider
		{

			public string Title
			{
				get { return "ttl_shiki"; }
			}

			public string TitleText
			{
				get { return TeldaRel.Localize.Text.Get("shop.category_recover_battle_power"); }
			}

			public int Current
			{
				get { return (int)InventoryModel.Count(InventoryItemType.BattlePowerRecoverItem3); }
			}

			public int Max
			{
				get { return 0; }
			}

			public int Limitation
			{
				get { return -1; }
			}

			public bool HasAvailableProducts
			{
				get { return true; }
			}

			public string LimitationText
			{
				get { return string.Empty; }
			}

			public bool ShowLimitationText
			{
				get { return false; }
			}
		}

		/// <summary>
		/// war field ticket capacity provider
		/// </summary>
		private class WarFieldTicketCapacityProvider : IShopProductCapacityProvider
		{

			/// <summary>
			/// Max 0 with ShowLimitationText always true sends this type to the plain-count layout
			/// with a limit notice.
			/// </summary>
			public string Title
			{
				get { return "ttl_shiki"; }
			}

			public string TitleText
			{
				get { return TeldaRel.Localize.Text.Get("shop.category_war_field_ticket"); }
			}

			public int Current
			{
				get { return (int)InventoryModel.Count(InventoryItemType.WarFieldTicket); }
			}

			public int Max
			{
				get { return 0; }
			}

			public int Limitation
			{
				get
				{
					// Unlike the soldier limit, this subtracts the number of tickets held, not the
					// number bought: a limit of 10 with 7 held gives 3.
					WarFieldTicketItemData data = InventoryDataModel.GetItemData(InventoryItemType.WarFieldTicket) as WarFieldTicketItemData;
					int limit = data.PurchaseLimit;
					int purchased = this.Current;
					var rest = limit - purchased;
					return rest;
				}
			}

			public bool HasAvailableProducts
			{
				get
				{
					bool flag = false;
					var list = ShopModel.GetProducts(ShopProductType.WarFieldTicket);
					for (int i = 0; i < list.Count; i++)
					{
						IShopProduct product = list[i];
						if (product.Availability != ShopProductAvailability.PurchasingCountLimit)
						{
							flag = true;
							break;
						}
					}
					return flag;
				}
			}

			public string LimitationText
			{
				get
				{
					var s = HasAvailableProducts ? TeldaRel.Localize.Text.Get("shop.purchase_count_limit_notice_for_war_field_ticket", Limitation) : TeldaRel.Localize.Text.Get("shop.purchase_no_available_war_field_ticket_item");
					return s;
				}
			}

			public bool ShowLimitationText
			{
				get { return true; }
			}
		}
	}
}
