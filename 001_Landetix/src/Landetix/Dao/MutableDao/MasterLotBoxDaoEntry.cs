/*
 * Holds one master lot box row: the box and segment master IDs it belongs to, the product ID, and
 * the character it holds with that character's rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class MasterLotBoxDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public MasterLotBoxDaoEntry() {}

		public MasterLotBoxDaoEntry(IDictionary dict) : base(dict) {}

		public uint BoxMasterID { get; private set; }

		public uint CharacterID { get; private set; }

		/// <summary>
		/// CharacterRarity alone has a public setter, so callers may overwrite the value Init read.
		/// </summary>
		public uint CharacterRarity { get; set; }

		public int ProductID { get; private set; }

		public uint SegmentMasterID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BoxMasterID = Convert.ToUInt32(dict["box_master_id"]);
			CharacterID = Convert.ToUInt32(dict["character_id"]);
			CharacterRarity = Convert.ToUInt32(dict["character_rarity"]);
			ProductID = Convert.ToInt32(dict["product_id"]);
			SegmentMasterID = Convert.ToUInt32(dict["segment_master_id"]);
		}
	}
}
