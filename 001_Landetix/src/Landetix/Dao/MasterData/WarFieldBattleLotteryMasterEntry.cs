/*
 * Reads one lottery row that ties a lot id to a loot id, with a Rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldBattleLotteryMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public WarFieldBattleLotteryMasterEntry() {}

		public WarFieldBattleLotteryMasterEntry(IDictionary dict) : base(dict) {}

		public uint LotID { get; private set; }

		public uint LootID { get; private set; }

		public uint Rate { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			LotID = Convert.ToUInt32(dict["lot_id"]);
			LootID = Convert.ToUInt32(dict["loot_id"]);
			// Rate is stored as read. Nothing here sums or normalises the rates of the rows that
			// share a LotID, and a negative rate throws OverflowException.
			Rate = Convert.ToUInt32(dict["rate"]);
		}
	}
}
