using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldEventMaster : TeldaRel.Transaction.ImmutableDaoBase<WarFieldEventMasterEntry>
	{
		public WarFieldEventMaster(IList list) : base(list) {}
		public WarFieldEventMaster(IDictionary dict) : base(dict) {}

		public List<WarFieldEventMasterEntry> FindByWarFieldID(uint warFieldID)
		{
			return GetAllMatchedEntry<WarFieldEventMasterEntry>(e => e.WarFieldID == warFieldID);
		}

	


		public enum WarFieldEventType
		{
			GetLoot
		}
	}
}
