/*
 * Wraps an ItemIcon for mail contents and adds an amount label whose wording depends on the item's
 * inventory type. Initialize, SetScale and SetName pass straight through to the inner icon.
 * SetAmount reads the item back from the inner icon, so it must come after Initialize to get the
 * type-specific format.
 */
using UnityEngine;
using Landetix.Model.Inventory;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// メールコンテンツ用の ItemIcon
	/// </summary>
	[ExecuteInEditMode]
	public class MailContentsItemIcon : Landetix.GameBehaviour
	{
		[SerializeField]
		private ItemIcon itemIcon;
		[SerializeField]
		private UILabel amountLabel;
		
		///////////////////////////////////////////////////////////////
		// public function
		///////////////////////////////////////////////////////////////
		public void Initialize(IItem itemModel, ItemIcon.ShowType showType = ItemIcon.ShowType.Hided)
		{
			itemIcon.Initialize(itemModel, showType);	
		}
		
		public void SetScale (ItemIcon.ScaleType type)
		{
			itemIcon.SetScale(type);
		}
		
		public void SetName(string name)
		{
			itemIcon.SetName(name);
		}
		
		public void SetAmount(uint amount)
		{
			var tmpItemModel = itemIcon.ItemModel;
			// Without an item, the amount is shown as a bare number.
			if (tmpItemModel != null)
			{
				// Each branch formats the amount with its own localized text key. Gold and gems
				// share one key, the listed gacha ticket types share another, characters have
				// their own, and all other types use a default.
				if( tmpItemModel.ItemType == InventoryItemType.Gold ||
				   tmpItemModel.ItemType == InventoryItemType.Gem)
				{
					amountLabel.text = Text.Get ("message_box.message_contents.vc_count", amount);
				}
				else if( tmpItemModel.ItemType == InventoryItemType.BoxGachaTicket ||
				        tmpItemModel.ItemType == InventoryItemType.BoxGachaTicket_2nd ||
				        tmpItemModel.ItemType == InventoryItemType.TimeLimitedGachaTicket ||
				        tmpItemModel.ItemType == InventoryItemType.GachaTicket3 ||
				        tmpItemModel.ItemType == InventoryItemType.GachaTicket4 ||
				        tmpItemModel.ItemType == InventoryItemType.GachaTicket5 ||
				        tmpItemModel.ItemType == InventoryItemType.GachaTicket6 ||
				        tmpItemModel.ItemType == InventoryItemType.GachaTicket7)
				{
					amountLabel.text = Text.Get ("number.with_paper", amount);
				}
				else if(tmpItemModel.ItemType ==  InventoryItemType.Character)
				{
					amountLabel.text = Text.Get ("message_box.message_contents.unit_count", amount);
				}
				else
				{
					amountLabel.text = Text.Get ("message_box.message_contents.default_count", amount);
				}
			}
			else
			{
				amountLabel.text = amount.ToString();
			}
			
		}
	}
}
