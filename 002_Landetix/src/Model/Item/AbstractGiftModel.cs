/*
 * Holds one reward (item type, element ID, amount and gift ID) together with its item data, built
 * either from a gift master entry or from explicit values, and adds it to the player's inventory
 * through Give. The new-item flag is captured when the gift is built and again just before Give
 * adds the item, so it reflects whether the item was new before this grant.
 */
using System;
using System.Collections.Generic;

using Landetix.Library;
using Landetix.Dao;
using TeldaRel.Transaction;

using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using Landetix.Model;

namespace Landetix.Model.Item {
    public abstract class AbstractGiftModel {
		protected IItem itemModel;
        protected InventoryItemType itemType;
        protected uint itemID;
        protected uint amount;
        protected bool isNew;

	    public AbstractGiftModel() {
        }

        public AbstractGiftModel(GiftMasterEntry gift) {
            // Gift settings must carry an Amount; without it, construction throws
            // KeyNotFoundException.
            if (!gift.GiftSettings.ContainsKey("Amount")) {
                throw new KeyNotFoundException("key not found for amount");
            }

            GiftID = gift.ID;
            itemType = InventoryItemType.Convert(gift.ItemTypeID, gift.ItemID);
            itemModel = InventoryDataModel.GetItemData(itemType, gift.ItemID);
            itemID = gift.ItemID;
            // Amount is parsed from the setting's text, so a setting of 3 gives amount 3; a
            // negative or non-numeric value throws from uint.Parse.
            amount = uint.Parse(gift.GiftSettings["Amount"].ToString());
            isNew = UserItemCollectionModelUtility.IsNew(itemModel.ItemType, itemModel.ElementID);
        }

        public AbstractGiftModel(string itemType, uint itemID, uint amount, uint giftID) {
            this.amount = amount;
            this.itemID = itemID;
            this.itemType = InventoryItemType.Convert(itemType, itemID);
            this.itemModel = InventoryDataModel.GetItemData(this.itemType, itemID);
            this.isNew = UserItemCollectionModelUtility.IsNew(this.itemModel.ItemType, this.itemModel.ElementID);
            GiftID = giftID;
        }

		public IItem ItemModel {
			get { return itemModel; }
		}

		public InventoryItemType ItemType {
			get { return itemType; }
		}

		public uint ElementID {
			get { return itemID; }
		}

		public uint Amount {
			get { return amount; }
		}
		
        public virtual string RewardName {
            get { return itemModel.ItemName; }
        }

        public uint GiftID { get; protected set; }

        /// <summary>
        /// give this gift to player
        /// </summary>
        public virtual void Give() {
            // Taken before AddEntry so that the flag describes the state before the grant.
            isNew = UserItemCollectionModelUtility.IsNew(itemModel.ItemType, itemModel.ElementID);
            InventoryModel.AddEntry(ItemType, ElementID, Amount);
        }

        public bool IsNew() {
            // Money and material gifts never report as new.
            if (itemModel is MoneyItemData || itemModel is MaterialItemData) {
                return false;
            }

            return isNew;
        }

        public override string ToString() {
            return string.Format("[GiftModel: ItemModel={0}, ItemType={1}, ElementID={2}, Amount={3}, GiftID={4}]",
                ItemModel, ItemType, ElementID, Amount, GiftID);
        }
    }
}
