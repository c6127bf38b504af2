/*
 * Wraps the player's stored consumption-item entry for one war-field ticket kind as an inventory
 * item and pairs it with the ticket's master data. The constructor makes sure a stored entry
 * exists, creating a zero-count one when none is passed, so the count accessors never see a null
 * entry. Increase and Decrease write the stored count directly and raise a WarFieldTicketUpdated
 * inventory event only when they succeed.
 */
using TeldaRel.Transaction;
using UnityEngine;
using Landetix.Model.Inventory;
using Landetix.Model;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Inventory {
	public class InventoryItemWarFieldTicket : IInventoryItem	{
        private const uint INVALID_NUM = uint.MaxValue;

		private UserConsumptionItemInventoryDataEntry userHeld = null;
		private WarFieldTicketItemData itemData = null;
		
		public InventoryItemWarFieldTicket(InventoryItemType itemType, UserConsumptionItemInventoryDataEntry inUserHeld) {
			userHeld = inUserHeld;

            // No stored entry yet: create one with count 0 and insert it, so later Count and
            // InstanceID reads have stored data behind them.
            if (userHeld==null) {
                var dao = TeldaRel.Transaction.Dao.GetInstance<UserConsumptionItemInventoryData>();
                userHeld = new UserConsumptionItemInventoryDataEntry(itemType.ElementID, 0);
                dao.InsertEntry(userHeld);
                Debug.Log(string.Format("WarFieldTicketItem has inserted. [ID={0}, ElementID={1}]", userHeld.ID, itemType.ElementID));
            }

		    itemData = InventoryDataModel.GetItemData<WarFieldTicketItemData>(itemType, itemType.ElementID);
		}
		
		public IItem ItemData {
			get { return itemData; }
		}

		public uint InstanceID {
			get { return userHeld.ID; }
		}

		public uint Count {
			get { return userHeld.Count; }
		}

        public uint MaxCount {
            get { return INVALID_NUM; }
        }

        public long LastGotTime {
            get { return DateUtil.UnixTime(); }
        }
	
		public bool IsNew {
			get { return false; }
		}

		public bool Increase(uint num) {
            uint newCount = Count + num;

            if (newCount > MaxCount) {
                return false;
            }

            userHeld.Count = newCount;

            // notify player data changed
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.WarFieldTicketUpdated);

			return true;
		}

		public bool Decrease(uint num) {
            // A decrease larger than the holding is rejected and the count is left alone; for
            // example, Count 3 with num 5 returns false, while num equal to Count leaves zero.
            if (Count < num) {
                return false;
            }

            uint newCount = Count - num;
            userHeld.Count = newCount;

            // notify player data changed
            InventoryModifiedEvent.Cause(InventoryModifiedEvent.EventType.WarFieldTicketUpdated);

			return true;
		}

	}
}
