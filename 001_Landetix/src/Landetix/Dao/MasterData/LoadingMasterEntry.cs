/*
 * Holds one loading row made of an ID and a description text, both of which Init reads from a raw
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
	public class LoadingMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LoadingMasterEntry() {}

		public LoadingMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
		}
	}
}
