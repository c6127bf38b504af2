/*
 * Wraps the CurrencyMaster entry for the battle-power item as an IItem so the inventory can show
 * its name and description. The item type, type label, rarity 0 and empty image paths are fixed
 * values. If the lookup finds no entry, the constructor builds one itself, so Data is never null
 * after construction.
 */
using Landetix.Dao.MasterData;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using System.Collections.Generic;

namespace Landetix.Model.Inventory
{
    public class BattlePowerItemData : IItem
    {
        private CurrencyMasterEntry data = null;

        public BattlePowerItemData(uint elementID)
        {
            // 指定のIDが存在しない場合に備えて、ここで新規のマスターデータを作成しておく
            data = InventoryModel.GetDaoEntry<CurrencyMaster, CurrencyMasterEntry>(elementID);
            // Without this fallback, data would stay null and ElementID, ItemName and Description
            // would throw. The built entry and a warning keep the item usable.
            if (data == null)
            {
                this.data = new CurrencyMasterEntry(new Dictionary<string, object>
                {
                    { "ID", 8 },
                    { "Name", "士気" },
                    { "Description", "士気。無くなると回復するまで戦闘できません" },
                });
                Debug.LogWarning("TODO: the stamina item dao entry isn't found. insert master entry.");
            }
        }

        public CurrencyMasterEntry Data
        {
            get { return data; }
        }

        #region IItem properties
        public InventoryItemType ItemType
        {
            get { return InventoryItemType.BattlePower; }
        }
        public string ItemTypeString
        {
            get { return "士気"; }
        }
        public uint ElementID { get { return data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 0; } }

        public string ThumbnailImagePath { get { return string.Empty; } }
        public string IconImagePath { get { return string.Empty; } }
        #endregion

    }
}
