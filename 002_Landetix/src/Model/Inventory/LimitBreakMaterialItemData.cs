/*
 * Describes one limit break material for display, reading name, description, rarity, clan and
 * image from the LimitBreakMaterialMaster entry looked up by element ID. A missing entry only logs
 * a warning. That leaves data null, so every later property read except ItemType and
 * ItemTypeString would throw.
 */
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using TeldaRel.Transaction;

namespace Landetix.Model.Inventory
{
    public class LimitBreakMaterialItemData : IItem
    {
        private LimitBreakMaterialMasterEntry data;

        public LimitBreakMaterialItemData(uint inElementID)
        {
            data =
                InventoryModel.GetDaoEntry<LimitBreakMaterialMaster, LimitBreakMaterialMasterEntry>(
                inElementID);
            if (data == null) {
                UnityEngine.Debug.LogWarning("limit break material master entry of ID: " +
                    inElementID + " isn't found.");
            }
        }

        // Interface member.
        #region 
        public LimitBreakMaterialMasterEntry Data { get { return data; } }
        public InventoryItemType ItemType { get { return InventoryItemType.LimitBreakMaterial; } }
        public string ItemTypeString { get { return "限界突破素材"; } }
        /// <summary>
        /// The ID is read through the DaoEntry base type rather than from the entry class itself.
        /// </summary>
        public uint ElementID { get { return ((DaoEntry)data).ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return data.Rarity; } }
        public uint ClanID { get { return data.ClanID; } }
        public string ThumbnailImagePath
        {
            // Thumbnail and icon resolve to the same path, built by
            // LimitBreakMaterial.ThumbnailPath from the entry's display image ID.
            get { return LimitBreakMaterial.ThumbnailPath(this.data.GetDisplayImageID()); }
        }
        public string IconImagePath
        {
            get {
                return LimitBreakMaterial.ThumbnailPath(this.data.GetDisplayImageID());
            }
        }
        #endregion

    }   //  class LimitBreakMaterialItemData : IItem
}
