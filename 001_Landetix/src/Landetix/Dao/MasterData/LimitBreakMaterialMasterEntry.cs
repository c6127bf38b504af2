/*
 * Holds one material row: a clan ID, name, description, rarity, sales price and an optional image
 * ID. GetDisplayImageID picks the image to show from these values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LimitBreakMaterialMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LimitBreakMaterialMasterEntry() {}

		public LimitBreakMaterialMasterEntry(IDictionary dict) : base(dict) {}

		public uint ClanID { get; private set; }

		public string Description { get; private set; }

		public string Name { get; private set; }

		public uint Rarity { get; private set; }

		/// <summary>
		/// sales_price is unsigned, so a negative value in the data throws OverflowException.
		/// </summary>
		public uint SalesPrice { get; private set; }

		public uint GetDisplayImageID()
		{
			// A material without an image of its own shows the image of its ID.
			return ImageID != 0 ? ImageID : ID;
		}

		/// <summary>
		/// A null or zero image_id leaves 0 here, and GetDisplayImageID then returns ID. For
		/// example, ImageID 0 with ID 305 gives 305, while ImageID 12 gives 12.
		/// </summary>
		public uint ImageID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ImageID = Convert.ToUInt32(dict["image_id"]);
			ClanID = Convert.ToUInt32(dict["clan_id"]);
			Description = Convert.ToString(dict["description"]);
			Name = Convert.ToString(dict["name"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			SalesPrice = Convert.ToUInt32(dict["sales_price"]);
		}
	}
}
