/*
 * Exposes one trait book's master entry, looked up by element ID, as inventory item data,
 * including its TraitID and Rarity. Construction throws when the master has no entry for the ID,
 * so every property can read data without a null check.
 */
using Landetix.Dao.MasterData;
using System;
using Resource = Landetix.Library.Resource;

namespace Landetix.Model.Inventory
{
	public class TraitBookItemData : IItem
	{
		private TraitBookMasterEntry data = null;
		
		public TraitBookItemData(uint elementID)
		{
			data = InventoryModel.GetDaoEntry<TraitBookMaster, TraitBookMasterEntry>(elementID);
			if(null == data)
				throw new System.Exception("trait book master entry of ID: " + elementID + " wasn't found.");
		}

		public TraitBookMasterEntry Data
		{
			get{ return data; }
		}
		
		public InventoryItemType ItemType
		{ 
			get { return InventoryItemType.TraitBook; }
		}

		public string ItemTypeString
		{ 
			// A fixed literal, not a localized text lookup.
			get { return "伝書"; }
		}

		public uint ElementID
		{ 
			get { return data.ID; }
		}

		public string ItemName
		{ 
			get { return data.Name; }
		}

		public string Description
		{ 
			get { return data.Description; }
		}

		public uint TraitID
		{
			get{ return data.TraitID; }
		}

		public uint Rarity
		{
			get { return data.Rarity; }
		}

		public string ThumbnailImagePath
		{ 
			get { return Resource.Path.TraitBook.ThumbnailPath( ElementID ); }
		}

		public string IconImagePath
		{ 
			// Returns the same thumbnail path as ThumbnailImagePath, keyed by ElementID.
			get { return Resource.Path.TraitBook.ThumbnailPath( ElementID ); }
		}
	};
}
