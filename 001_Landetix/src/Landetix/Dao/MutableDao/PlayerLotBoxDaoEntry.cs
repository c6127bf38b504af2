/*
 * Holds the player's state of one lot box: the box and segment master IDs, the product ID, and
 * RestCount, read from rest_count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class PlayerLotBoxDaoEntry : TeldaRel.Transaction.DaoEntry
	{
		public PlayerLotBoxDaoEntry() {}

		public PlayerLotBoxDaoEntry(IDictionary dict) : base(dict) {}

		public uint BoxMasterID { get; private set; }

		public int ProductID { get; private set; }

		public int RestCount { get; private set; }

		public uint SegmentMasterID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BoxMasterID = Convert.ToUInt32(dict["box_master_id"]);
			ProductID = Convert.ToInt32(dict["product_id"]);
			// RestCount is a signed int, so a negative value reads without an overflow.
			RestCount = Convert.ToInt32(dict["rest_count"]);
			SegmentMasterID = Convert.ToUInt32(dict["segment_master_id"]);
		}
	}
}
