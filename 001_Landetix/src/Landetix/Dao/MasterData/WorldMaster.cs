using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WorldMaster : TeldaRel.Transaction.ImmutableDaoBase<WorldMasterEntry>
	{
		public WorldMaster(IList list) : base(list) {}
		public WorldMaster(IDictionary dict) : base(dict) {}

		public List<uint> GetAllWorldIDs()
		{
			return Entries<WorldMasterEntry>().ConvertAll(e => e.ID);
		}

	

		/// <summary>The ID the master data gives the Oda mode world, which is left out of world checks.</summary>
		public const uint OdaWorldID = 99;
}
}
