/*
 * Fills up to three reward icons for the area currently held by the attacking unit of the current
 * battle. Initialize gets the area reward master from HeapManager by its type name and collects
 * every entry's gift ID. It turns those IDs into gift models with GiftBundleListModelBuilder and
 * passes the first three gifts to InitializeItem, which sets each icon's item, shows the icon and
 * writes its label.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCBattleAreaRewardController : GameBehaviour
	{
		[SerializeField] private ItemIcon firstReward;
		[SerializeField] private ItemIcon secondReward;
		[SerializeField] private ItemIcon thirdReward;
		
		public void Initialize(WarFieldController warFieldController)
		{
			NPCWarFieldAreaRewardMaster areaRewardMaster = (NPCWarFieldAreaRewardMaster)HeapManager.Get(typeof(NPCWarFieldAreaRewardMaster).ToString());
			List<NPCWarFieldAreaRewardMasterEntry> areaRewardList = areaRewardMaster.FindAllByAreaID(warFieldController.WarField.CurrentBattle.AttackingUnit.CurrentArea.ID);
			
			List<uint> giftIDs = new List<uint>();
			foreach (NPCWarFieldAreaRewardMasterEntry entry in areaRewardList)
			{
				giftIDs.Add(entry.GiftID);
			}
			
			GiftBundleListModelBuilder giftBuilder = new GiftBundleListModelBuilder();
			GiftBundleListModel giftBundleListModel = giftBuilder.BuildByGiftIDs(giftIDs);
			List<AbstractGiftModel> giftList = giftBundleListModel.GetGiftList();
			// Caps the count at the three icon slots. Icons beyond the gift count are left as they
			// are.
			int count = (giftList.Count >= 3) ? 3 : giftList.Count;
			
			List<ItemIcon> rewardIconList = new List<ItemIcon>{firstReward, secondReward, thirdReward};
			for (int itemIndex = 0; itemIndex < count; itemIndex++) 
			{
				AbstractGiftModel gift = giftList[itemIndex];
				ItemIcon itemIcon = rewardIconList[itemIndex];
				
				InitializeItem(itemIcon, gift);
			}
		}
		
		private void InitializeItem(ItemIcon itemIcon, AbstractGiftModel gift)
		{		
			itemIcon.Initialize(gift.ItemModel, ItemIcon.ShowType.Opend);
			
			itemIcon.gameObject.SetActive(true);
			
			if (gift.Amount > 1) {
				// Adds the amount on a second line. For example, an amount of 3 gives the item
				// name, a newline and "×3".
				itemIcon.SetName(gift.ItemModel.ItemName + "\n×" + gift.Amount);
			} else {
				itemIcon.SetName(gift.ItemModel.ItemName);
			}
		}
	}
}
