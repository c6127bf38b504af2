/*
 * Exposes one consumption master entry as war-field ticket item data, with a fixed type label,
 * rarity 1 and icon paths shared by every ticket.
 */
using System;
using System.IO;

using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Exceptions;
using static Landetix.Library.Resource.Path;
using Landetix.Model.Inventory;
using UnityEngine;
using Path = Landetix.Library.Resource.Path;

namespace Landetix.Model.Inventory {
	public class WarFieldTicketItemData : IItem {
        private ConsumptionItemMasterEntry data;
        public WarFieldTicketItemData(uint inElementID)
        {
		    data = InventoryModel.GetDaoEntry<ConsumptionItemMaster, ConsumptionItemMasterEntry>(inElementID);
            // A missing master entry only logs a warning; data stays null, and ElementID,
            // ItemName, Description and PurchaseLimit then throw NullReferenceException when read.
            if (data == null) {
			    Debug.LogWarning("consumption master data of ID "+inElementID+" isn't found.");
            }
            // ItemType is derived from the master table's type name and the element ID, so it is
            // set even when the entry is missing.
            ItemType = InventoryItemType.Convert(typeof(ConsumptionItemMaster).Name, inElementID);
		}

        public ConsumptionItemMasterEntry Data {
            get { return data; }
        }

        #region Implementation of WarFieldTicket

        public InventoryItemType ItemType { get; private set; }
        public string ItemTypeString { get { return "戦手形"; }}
        public uint ElementID { get { return data.ID; } }
        public string ItemName { get { return data.Name; } }
        public string Description { get { return data.Description; } }
        public uint Rarity { get { return 1; } }
        public string ThumbnailImagePath { get { return Path.Item.WarFieldTicketIconPath(Path.Item.IconType.Thumbnail); } }
        public string IconImagePath { get { return Path.Item.WarFieldTicketIconPath(Path.Item.IconType.Icon); } }
        /// <summary>
        /// The purchase limit is read from the entry's Value2 field.
        /// </summary>
        public int PurchaseLimit{ get { return data.Value2; } }

        #endregion
    }
}
