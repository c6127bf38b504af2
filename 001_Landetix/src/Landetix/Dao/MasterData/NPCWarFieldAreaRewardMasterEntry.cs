/*
 * Holds one reward row that links an area ID with a gift ID. Init reads both from a raw
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class NPCWarFieldAreaRewardMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public NPCWarFieldAreaRewardMasterEntry() {}

		public NPCWarFieldAreaRewardMasterEntry(IDictionary dict) : base(dict) {}

		public uint GiftID { get; private set; }

		public uint AreaID { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// AreaID is the field that NPCWarFieldAreaRewardMaster.FindAllByAreaID filters on.
			AreaID = Convert.ToUInt32(dict["area_id"]);
			GiftID = Convert.ToUInt32(dict["gift_id"]);
		}
	}
}
