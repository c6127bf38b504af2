/*
 * Holds a static table from inventory item type to the manager that builds item data for it, and
 * routes every item lookup and iterator request through that table. The table is filled lazily on
 * the first call that needs it. Lookups take either an explicit element ID or the element ID
 * carried by the type. Typed overloads cast the result, logging a warning and returning null on a
 * null type, an unspecified element, a missing item or a wrong type.
 */
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
    public class InventoryDataModel
    {
        #region member data

        /// <summary>
        /// Each registered type gets its own manager instance; ticket and recovery types sharing a
        /// manager class get separate instances built with their own type.
        /// </summary>
        private static Dictionary<InventoryItemType, IItemDataManager> itemDataManager =
            new Dictionary<InventoryItemType, IItemDataManager>();
        private static bool isInitialized = false;

        /** 初期化処理 */
        private static void CheckInitialize()
        {
            if (isInitialized == false)
            {
                // The flag is set before the table is filled, so the registration runs only once.
                isInitialized = true;
                itemDataManager[InventoryItemType.Gold] = new GoldItemDataManager();
                itemDataManager[InventoryItemType.EvolutionMaterial] = new EvolutionMaterialItemDataManager();
                itemDataManager[InventoryItemType.LimitBreakMaterial] = new LimitBreakMaterialItemDataManager();
                itemDataManager[InventoryItemType.Material] = new MaterialItemDataManager();
                itemDataManager[InventoryItemType.Money] = new MoneyItemDataManager();
                itemDataManager[InventoryItemType.Gem] = new GemItemDataManager();
                itemDataManager[InventoryItemType.Character] = new CharacterItemDataManager();
                itemDataManager[InventoryItemType.SoldierCapacity] = new SoldierCapacityItemDataManager();
                itemDataManager[InventoryItemType.ItemCapacity] = new ItemCapacityDataManager();
                itemDataManager[InventoryItemType.StaminaCapacity] = new StaminaCapacityItemDataManager();
                itemDataManager[InventoryItemType.Stamina] = new StaminaItemDataManager();
                itemDataManager[InventoryItemType.BattlePower] = new BattlePowerItemDataManager();
                itemDataManager[InventoryItemType.BattlePowerRecoverItem1]
                    = new BattlePowerRecoverItemDataManager(InventoryItemType.BattlePowerRecoverItem1);
                itemDataManager[InventoryItemType.BattlePowerRecoverItem3]
                    = new BattlePowerRecoverItemDataManager(InventoryItemType.BattlePowerRecoverItem3);
                itemDataManager[InventoryItemType.Trophy] = new TrophyItemDataManager();
                itemDataManager[InventoryItemType.WarFieldTicket] = new WarFieldTicketItemDataManager();
                itemDataManager[InventoryItemType.GachaTicket3]
                    = new GachaTicketItemDataManager(InventoryItemType.GachaTicket3);
                itemDataManager[InventoryItemType.GachaTicket4]
                    = new GachaTicketItemDataManager(InventoryItemType.GachaTicket4);
                itemDataManager[InventoryItemType.GachaTicket5]
                    = new GachaTicketItemDataManager(InventoryItemType.GachaTicket5);
                itemDataManager[InventoryItemType.GachaTicket6]
                    = new GachaTicketItemDataManager(InventoryItemType.GachaTicket6);
                itemDataManager[InventoryItemType.GachaTicket7]
                    = new GachaTicketItemDataManager(InventoryItemType.GachaTicket7);
                itemDataManager[InventoryItemType.TimeLimitedGachaTicket] = new TimeLimitedGachaTicketItemDataManager();
                itemDataManager[InventoryItemType.ConsumptionItem] = new ConsumptionItemDataManager();
                itemDataManager[InventoryItemType.TraitBook] = new TraitBookItemDataManager();
                itemDataManager[InventoryItemType.BoxGachaTicket]
                    = new BoxGachaTicketItemDataManager(InventoryItemType.BoxGachaTicket);
                itemDataManager[InventoryItemType.BoxGachaTicket_2nd]
                    = new BoxGachaTicketItemDataManager(InventoryItemType.BoxGachaTicket_2nd);
            }
        }

        #endregion

        #region public method

        public static IItem GetItemData(InventoryItemType inType, uint inElementID)
        {
            if (inType == null)
            {
                global::Debug.LogWarning("inventory item type is null");
                return null;
            }

            // uint.MaxValue is the marker for no specific element, so a type carrying it can only
            // be read here with an explicit element ID.
            if (inElementID == uint.MaxValue)
            {
                global::Debug.LogWarning("you must specify element ID to get item data. ItemType: " + inType.ToString());
                return null;
            }

            CheckInitialize();
            // The dictionary indexer throws KeyNotFoundException for a type not registered in
            // CheckInitialize.
            return itemDataManager[inType].GetItemDataInstance(inElementID);
        }

        public static IItem GetItemData(InventoryItemType inType)
        {
            if (inType == null)
            {
                global::Debug.LogWarning("inventory item type is null");
                return null;
            }
            // Uses the element ID stored on the type; if that is uint.MaxValue the call above
            // returns null with a warning.
            return GetItemData(inType, inType.ElementID);
        }

        public static T GetItemData<T>(InventoryItemType inType, uint inElementID)
            where T : class, IItem
        {
            // For a uint.MaxValue element the untyped overload has already warned, so this adds a
            // second warning naming T.
            var itemData = GetItemData(inType, inElementID);
            if (itemData == null)
            {
                global::Debug.LogWarning(
                    "failed to get the item data. "
                    + "type: " + inType.MasterDataName
                    + " ID: " + inElementID
                    + " Name: " + typeof(T).Name);
                return null;
            }

            // A null here means the manager produced an item of a class other than T.
            var castedData = itemData as T;
            if (castedData == null)
            {
                global::Debug.LogWarning(
                    "the item data named " + itemData.ItemName + " isn't instance of the type " +
                    typeof (T).Name);
                return null;
            }

            return castedData;
        }

        public static T GetItemData<T>(InventoryItemType inType)
            where T : class, IItem
        {
            // Checked here because the ElementID read on the next line needs a non-null type.
            if (inType == null)
            {
                global::Debug.LogWarning("inventory item type is null");
                return null;
            }
            return GetItemData<T>(inType, inType.ElementID);
        }

        public static IItemDataIterator GetIterator(InventoryItemType inType)
        {
            CheckInitialize();
            // Unlike GetItemData, no null check is done before the lookup.
            return itemDataManager[inType].GetItemDataIterator();
        }

        public static IItemDataManager GetItemDataManager(InventoryItemType inType)
        {
            CheckInitialize();
            // The same manager instance is returned on each call for a given type.
            return itemDataManager[inType];
        }

        #endregion

    }
}
