/*
 * Wraps one battle-power recovery item type, reporting how many the player owns and whether one
 * can be used. Consume restores battle power and spends one item. The inventory is created per
 * model from the item type. The battle power object is shared with the caller, so recovery changes
 * it directly. The onConsumed callback reports each use that fully succeeds.
 */
using System;
using Landetix.Model.Inventory;

namespace Landetix.Model.RankMatch
{
    public class RmcRecoverBattlePowerItemModel
    {
        private BattlePower battlePower;
        private Action<RmcRecoverBattlePowerItemModel> onConsumed;
        private BattlePowerRecoverItemInventory battlePowerRecoverItemInventory;

        public RmcRecoverBattlePowerItemModel(BattlePower battlePower, InventoryItemType itemType, int recoverAmount, Action<RmcRecoverBattlePowerItemModel> onConsumed)
        {
            this.battlePower = battlePower;
            battlePowerRecoverItemInventory = new BattlePowerRecoverItemInventory(itemType);
            RecoverAmount = recoverAmount;
            this.onConsumed = onConsumed;
        }

        public uint ItemAmount {
            get {
                // Reads only the first inventory entry, and returns 0 when there is none.
                return (battlePowerRecoverItemInventory.ItemCount > 0) ? battlePowerRecoverItemInventory.Items[0].Count : 0;
            }
        }

        /// <summary>
        /// Set by the constructor and used for display. Consume instead takes the amount from the
        /// item's own data.
        /// </summary>
        public int RecoverAmount {
            get;
            private set;
        }

        /// <summary>
        /// Repeats the pre-checks in Consume, so a true here means Consume passes those checks.
        /// Recover or Decrease can still fail.
        /// </summary>
        public bool CanConsume {
            get {
                // Usable only with a first entry whose count is non-zero and battle power below
                // BattlePower.MaxValue.
                if (battlePowerRecoverItemInventory.Items.Count == 0) {
                    return false;
                }
                
                IInventoryItem inventoryItem = battlePowerRecoverItemInventory.Items[0];
                
                if (inventoryItem.Count == 0) {
                    return false;
                }
                
                if (battlePower.Value >= BattlePower.MaxValue) {
                    return false;
                }
                
                return true;
            }
        }

        public bool Consume ()
        {
            Debug.Log ("Consuming battle power recover item. RecoverAmount:" + this.RecoverAmount + " OwnAmount:" + this.ItemAmount + " ItemType:" + battlePowerRecoverItemInventory.ItemType);
            
            if (battlePowerRecoverItemInventory.Items.Count == 0) {
                Debug.LogWarning ("BattlePowerRecoverItemInventory's Items is empty.");
                return false;
            }
            
            IInventoryItem inventoryItem = battlePowerRecoverItemInventory.Items[0];
            
            // The cast gives null for other item data, and reading RecoverAmount then throws.
            int recoverAmount = (inventoryItem.ItemData as BattlePowerRecoverItemData).RecoverAmount;
            
            if (inventoryItem.Count == 0) {
                Debug.LogWarning ("Lack of item amount.");
                return false;
            }
            
            if (battlePower.Value >= BattlePower.MaxValue) {
                Debug.LogWarning (System.String.Format ("BattlePower is already max. Current BattlePower: {0}", battlePower.Value));
                return false;
            }
            
            // Battle power is recovered before the count drops. A false return from Decrease
            // therefore comes after the recovery has already been applied.
            bool isRecoverSucceeded = battlePower.Recover (recoverAmount);
            if (!isRecoverSucceeded) {
                Debug.LogWarning ("Recover battle power failed.");
                return false;
            }
            
            bool isDecreaseSucceeded = inventoryItem.Decrease(1);
            if (!isDecreaseSucceeded) {
                Debug.LogWarning ("Decrease item failed.");
                return false;
            }
            
            // The callback runs only after both the recovery and the decrease succeed.
            if (onConsumed != null) {
                onConsumed (this);
            }
            return true;
        }

    }
}
