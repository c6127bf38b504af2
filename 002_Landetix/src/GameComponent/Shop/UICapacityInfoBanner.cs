/*
 * Shows an inventory count and its capacity for one item type, chosen in the inspector, through
 * two UINumber displays. Rebuild writes both numbers and turns the current count red when it
 * exceeds the capacity. It runs at Start unless isInitializeAtStart is false, and again on each
 * capacity-updated inventory event. The handlers added in Start are removed in OnDestroy, so both
 * lists must stay in step.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Shop
{
    [RequireComponent(typeof(UIWidget))]
    public class UICapacityInfoBanner : GameBehaviour
    {
        [SerializeField]
        private UINumber currentNumber;
        [SerializeField]
        private UINumber maxNumber;
        private IInventoryItem capacityItem;

        #region IEditor Field.
        
        [SerializeField]
        private Type capacityType;
        
        /// <summary>
        /// 定石的な初期化フローを踏みたい場合、これがfalseになる
        /// </summary>
        [SerializeField]
        private bool isInitializeAtStart = true;

        private enum Type
        {
            Soldier,
            Stamina,
            BattlePowerRecoverItem, // 勇気ドリンク
            WarFieldTicket, // 戦場の羅針盤
        }
        
        #endregion
        
        /// <summary>
        /// Counts the items of the inventory type mapped from capacityType, recomputed on every
        /// read.
        /// </summary>
        public int Current
        {
            get
            {
                int count = 0;
                switch (this.capacityType)
                {
                case Type.Soldier:
                    count = (int)InventoryModel.Count(InventoryItemType.Character);
                    break;
                case Type.Stamina:
                    count = (int)InventoryModel.Count(InventoryItemType.Stamina);
                    break;
                case Type.BattlePowerRecoverItem:
                    // BattlePowerRecoverItem counts InventoryItemType.BattlePowerRecoverItem3.
                    count = (int)InventoryModel.Count(InventoryItemType.BattlePowerRecoverItem3);
                    break;
                case Type.WarFieldTicket:
                    count = (int)InventoryModel.Count(InventoryItemType.WarFieldTicket);
                    break;
                }
                return count;
            }
        }
        
        /// <summary>
        /// Only Soldier and Stamina have a capacity item; it is fetched once and cached, and its
        /// Count is read on each call.
        /// </summary>
        public int Capacity
        {
            get
            {
                if (this.capacityItem == null)
                {
                    switch (this.capacityType)
                    {
                    case Type.Soldier:
                        this.capacityItem = InventoryModel.SoldierCapacity();
                        break;
                    case Type.Stamina:
                        this.capacityItem = InventoryModel.StaminaCapacity();
                        break;
                    }
                }
                // Without a capacity item the result is 0, so for BattlePowerRecoverItem and
                // WarFieldTicket any count above 0 shows in red.
                return (int)((this.capacityItem != null) ? this.capacityItem.Count : 0);
            }
        }
        
        void Start()
        {
            if (this.isInitializeAtStart)
            {
                this.Rebuild();
            }
            
            // Registered after the optional first Rebuild, so with isInitializeAtStart false the
            // banner stays unset until a capacity event or an outside Rebuild call.
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.CharacterCapacityUpdated, this.Rebuild);
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.EquipmentItemCapacityUpdated, this.Rebuild);
            InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.StaminaCapacityUpdated, this.Rebuild);
        }
        
        void OnDestroy()
        {
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.CharacterCapacityUpdated, this.Rebuild);
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.EquipmentItemCapacityUpdated, this.Rebuild);
            InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.StaminaCapacityUpdated, this.Rebuild);
        }
        
        public void Rebuild()
        {
            if (this.currentNumber != null)
            {
                this.currentNumber.Number = this.Current;
                    
                Debug.Log("------ capacity: " + this.Current);
                // A count equal to the capacity stays white; only a count strictly above it turns
                // red, e.g. 101 of 100.
                if (this.Current > this.Capacity)
                {
                    this.currentNumber.CountLabel.color = GameLabelSetting.FontColor["red"].color;
                }
                else
                {
                    this.currentNumber.CountLabel.color = GameLabelSetting.FontColor["white"].color;
                }
            }
            if (this.maxNumber != null)
            {
                this.maxNumber.Number = this.Capacity;
            }
        }
    }
}
