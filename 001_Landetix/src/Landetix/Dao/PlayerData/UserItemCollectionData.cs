using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserItemCollectionData : TeldaRel.Transaction.MutableDaoBase<UserItemCollectionDataEntry>
	{
		public UserItemCollectionData(IList list) : base(list) {}
		public UserItemCollectionData(IDictionary dict) : base(dict) {}

		public void FindAllRecords()
		{
			throw new NotImplementedException();
		}

		public void FindRecord(string arg0, uint arg1, bool arg2)
		{
			throw new NotImplementedException();
		}

		public void FindRecordsOfType(string arg0)
		{
			throw new NotImplementedException();
		}

	}
}
