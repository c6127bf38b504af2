/*
 * Wraps the GachaTicketMaster entry for one box gacha ticket type as an IItem. The entry is
 * fetched lazily on the first access to Data, matching its ID against the item type's ElementID.
 * Every other property reads through Data. Image and mask paths are built from the entry's ImageID
 * with the thumbnail or normal icon type.
 */
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using System;

namespace Landetix.Model.Inventory
{
    public class BoxGachaTicketItemData : IItem
    {
        private GachaTicketMasterEntry data;

        public BoxGachaTicketItemData(InventoryItemType itemType)
        {
            ItemType = itemType;
        }

        public GachaTicketMasterEntry Data
        {
            get
            {
                // If no entry matches, data stays null and the lookup is repeated on the next
                // access. The properties that read Data then throw NullReferenceException.
                if (data == null)
                {
                    data = InventoryModel.GetDaoEntry<GachaTicketMaster, GachaTicketMasterEntry>(obj => { return obj.ID == ItemType.ElementID; });
                }
                return data;
            }
        }

        #region IItem properties
        public InventoryItemType ItemType
        {
            get;
            private set;
        }
        public uint ElementID { get { return Data.ID; } }
        public GachaTicketMasterEntry.Type Type { get { return Data.GachaTicketType; } }
        /// <summary>
        /// ItemTypeString and GroupName both return the entry's GroupName.
        /// </summary>
        public string ItemTypeString { get { return Data.GroupName; } }
        public uint GroupID { get { return Data.GroupID; } }
        public uint ImageID { get { return Data.ImageID; } }
        public uint Rarity { get { return Data.Rarity; } }

        /// <summary>
        /// ユーザー表示用のグループ名
        /// </summary>
        public string GroupName { get { return Data.GroupName; } }

        /// <summary>
        /// ユーザー表示用の名前
        /// </summary>
        public string ItemName { get { return Data.Name; } }

        /// <summary>
        /// ユーザー表示用の名前(短縮版)
        /// </summary>
        public string ShortName { get { return Data.ShortName; } }
        public string Description { get { return Data.Description; } }
        /// <summary>
        /// OpenedAt and ClosedAt pass the master entry's long values through unchanged.
        /// </summary>
        public long OpenedAt { get { return Data.OpenedAt; } }
        public long ClosedAt { get { return Data.ClosedAt; } }

        public string ThumbnailImagePath
        {
            get { return Path.Item.TimeLimitedGachaTicketIconPath(ImageID, Path.Item.IconType.ThumbNail); }
        }
        /// <summary>
        /// Each mask path pairs with the icon path of the same IconType; this one pairs with
        /// ThumbnailImagePath.
        /// </summary>
        public string ThumbnailImageMaskPath { get { return Path.Item.TimeLimitedGachaTicketIconMaskPath(ImageID, Path.Item.IconType.ThumbNail); } }
        public string IconImagePath
        {
            get { return Path.Item.TimeLimitedGachaTicketIconPath(ImageID, Path.Item.IconType.Normal); }
        }
        public string IconImageMaskPath { get { return Path.Item.TimeLimitedGachaTicketIconMaskPath(ImageID, Path.Item.IconType.Normal); } }
        #endregion

    }
}
