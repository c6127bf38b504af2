/*
 * Describes a time-limited gacha ticket from its GachaTicketMaster entry, and throws when the
 * entry is missing. Besides the common IItem members, it passes through the entry's short name,
 * ticket type, group ID and image ID, plus the OpenedAt and ClosedAt values. Both image paths are
 * built from ImageID.
 */
using System;
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;

namespace Landetix.Model.Inventory
{
    public class TimeLimitedGachaTicketItemData : IItem
    {
        private GachaTicketMasterEntry data;

        public TimeLimitedGachaTicketItemData(uint elementID)
        {
            data = InventoryModel.GetDaoEntry<GachaTicketMaster, GachaTicketMasterEntry>(elementID);
            if (data == null)
                throw (new System.Exception("Gacha Ticket Master entry of ID: "+elementID+" wasn't found."));
        }

        // Interface
        public GachaTicketMasterEntry Data { get { return this.data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.TimeLimitedGachaTicket; } }
        public string ItemTypeString { get { return "ガチャ券（期限付き）"; } }
        public uint ElementID { get { return this.data.ID; } }
        public GachaTicketMasterEntry.Type GachTicketType { get { return this.data.GachaTicketType; } }
        public string ItemName { get { return data.Name; } }
        public string ItemShortName { get { return data.ShortName; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return data.Rarity; } }
        public string ThumbnailImagePath
        {
            // The thumbnail path uses IconType.Thumb100, while the icon path below uses
            // IconType.Thumbnail, both for the same ImageID.
            get { return Path.Item.TimeLimitedGachaTicketIconPath(this.ImageID, Path.Item.IconType.Thumb100); }
        }
        public string IconImagePath
        {
            get { return Path.Item.TimeLimitedGachaTicketIconPath(this.ImageID, Path.Item.IconType.Thumbnail); }
        }


        // special members of this class.
        public uint GroupID { get { return data.GroupID; } }
        public uint ImageID { get { return data.ImageID; } }
        /// <summary>
        /// OpenedAt and ClosedAt are passed through as raw long values from the master entry, and
        /// this class does no time check on them.
        /// </summary>
        public long OpenedAt { get { return data.OpenedAt; } }
        public long ClosedAt { get { return data.ClosedAt; } }
    }
}
