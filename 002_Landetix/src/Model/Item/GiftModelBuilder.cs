/*
 * Turns gift master data into the matching AbstractGiftModel subclass, chosen by the inventory
 * item type converted from the entry's ItemTypeID and ItemID. BuildByGiftID looks up the gift
 * entry in the GiftMaster held by HeapManager and then follows the same path as BuildByGiftMaster.
 */
using System;

using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Model.Inventory;

namespace Landetix.Model.Item {
    public class GiftModelBuilder {
        public GiftModelBuilder() {
        }

        public AbstractGiftModel BuildByGiftID(uint giftID) {
            // GiftMaster is fetched by its type's full name, and the entry by the gift ID's
            // decimal string.
            GiftMaster giftMaster = (GiftMaster)HeapManager.Get(typeof(GiftMaster).ToString());
            GiftMasterEntry giftEntry = (GiftMasterEntry)giftMaster.GetEntry(giftID.ToString());
            return BuildByGiftMaster(giftEntry);
        }

        public AbstractGiftModel BuildByGiftMaster(GiftMasterEntry giftMasterEntry) {
            InventoryItemType itemType = InventoryItemType.Convert(
                giftMasterEntry.ItemTypeID, giftMasterEntry.ItemID);
            // Checks run in order and the first match wins; several types share one model, so Gem,
            // Gold, Money, Stamina and Material all become CurrencyGiftModel, and GachaTicket3
            // through GachaTicket7 all become GachaTicketGiftModel.
            if (itemType == InventoryItemType.Character) {
                return new CharacterGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.EvolutionMaterial) {
                return new EvolutionMaterialGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.LimitBreakMaterial) {
                return new LimitBreakMaterialGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.Gem ||
                       itemType == InventoryItemType.Gold ||
                       itemType == InventoryItemType.Money ||
                       itemType == InventoryItemType.Stamina ||
                       itemType == InventoryItemType.Material) {
                return new CurrencyGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.BattlePowerRecoverItem1 || itemType == InventoryItemType.BattlePowerRecoverItem3) {
                return new BattlePowerRecoverItemGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.Trophy) {
                return new TrophyGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.WarFieldTicket) {
                return new WarFieldTicketGiftModel(giftMasterEntry);
            } else if (itemType == InventoryItemType.GachaTicket3
                    || itemType == InventoryItemType.GachaTicket4
                    || itemType == InventoryItemType.GachaTicket5
                    || itemType == InventoryItemType.GachaTicket6
                    || itemType == InventoryItemType.GachaTicket7
            )
            {
                return new GachaTicketGiftModel(giftMasterEntry);
            }
            else if (itemType == InventoryItemType.TraitBook)
            {
                return new TraitBookGiftModel(giftMasterEntry);
            }
            // Quest時間限定ガチャチケットGift
            else if (itemType == InventoryItemType.TimeLimitedGachaTicket)
            {
                return new TimeLimitedGachaTicketGiftModel(giftMasterEntry);
            }
            // Quest BOXガチャチケットGift
            else if (itemType == InventoryItemType.BoxGachaTicket || 
                     itemType == InventoryItemType.BoxGachaTicket_2nd)
            {
                return new BoxGachaTicketGiftModel(giftMasterEntry);
            }
            else {
                // Any type without a branch throws, so a new gift item type needs a branch here
                // before its gifts can be built.
                throw new Exception("itemType is not defined:" + itemType);
            }
        }

        public AbstractGiftModel BuildByChracterID(uint characterID) {
            // Builds a character gift directly from the ID, without gift master data.
            return new CharacterGiftModel(characterID, 1, 1);
        }
    }
}
