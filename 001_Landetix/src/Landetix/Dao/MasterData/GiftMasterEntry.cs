/*
 * Holds one gift row: the item ID, the item type ID and a dictionary of extra settings. Init fills
 * the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GiftMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GiftMasterEntry() {}

		public GiftMasterEntry(IDictionary dict) : base(dict) {}

		public Dictionary<string, object> GiftSettings { get; private set; }

		public uint ItemID { get; private set; }

		public string ItemTypeID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// gift_settings may arrive already parsed as a Dictionary<string, object>, or as JSON
			// text that MiniJSON parses here. Text that does not parse to a JSON object leaves
			// GiftSettings null.
			GiftSettings = dict["gift_settings"] as Dictionary<string, object> ?? MiniJSON.Json.Deserialize(Convert.ToString(dict["gift_settings"])) as Dictionary<string, object>;
			ItemID = Convert.ToUInt32(dict["item_id"]);
			ItemTypeID = Convert.ToString(dict["item_type_id"]);
		}
	}
}
