/*
 * Maps one clan row to an ID and a Name. Convert.ToString turns a null name into an empty string,
 * so Name is never null after Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ClanMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ClanMasterEntry() {}

		public ClanMasterEntry(IDictionary dict) : base(dict) {}

		public string Name { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Name = Convert.ToString(dict["name"]);
		}
	}
}
