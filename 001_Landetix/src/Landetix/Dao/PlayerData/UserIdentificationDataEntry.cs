/*
 * Holds one identification the player has, together with the time it was formed; Init reads both
 * from a server dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserIdentificationDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserIdentificationDataEntry() {}

		public UserIdentificationDataEntry(IDictionary dict) : base(dict) {}

		public long FormedTime { get; set; }

		public Landetix.Dao.MasterData.Identification Identification { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			FormedTime = Convert.ToInt64(dict["formed_time"]);
			// The number is cast straight to the enum, so a value without a named Identification
			// member loads without error as an unnamed value.
			Identification = (Landetix.Dao.MasterData.Identification)Convert.ToUInt32(dict["identification"]);
		}
	}
}
