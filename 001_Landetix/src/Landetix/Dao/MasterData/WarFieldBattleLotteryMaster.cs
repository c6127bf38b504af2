/*
 * Holds WarFieldBattleLotteryMasterEntry rows and gives back every row of one lot, matched by
 * LotID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldBattleLotteryMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldBattleLotteryMasterEntry>
	{
		public WarFieldBattleLotteryMaster(IList list) : base(list) {}
		public WarFieldBattleLotteryMaster(IDictionary dict) : base(dict) {}

		public List<WarFieldBattleLotteryMasterEntry> FindAllByLotID(uint lotID)
		{
			// Compares LotID, not LootID. The two names differ by one letter but are read from
			// different columns.
			return GetAllMatchedEntry<WarFieldBattleLotteryMasterEntry>(e => e.LotID == lotID);
		}
	}
}
