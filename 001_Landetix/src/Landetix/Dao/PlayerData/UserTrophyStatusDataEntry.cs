/*
 * A trophy status record with a single flag. Init reads id and is_initialized, and
 * Convert.ToBoolean reads a null is_initialized column as false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserTrophyStatusDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserTrophyStatusDataEntry() {}

		public UserTrophyStatusDataEntry(IDictionary dict) : base(dict) {}

		public bool IsInitialized { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			IsInitialized = Convert.ToBoolean(dict["is_initialized"]);
		}
	}
}
