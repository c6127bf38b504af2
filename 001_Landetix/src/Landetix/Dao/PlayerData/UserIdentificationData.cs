/*
 * Holds the player's identification records as a MutableDaoBase of UserIdentificationDataEntry,
 * with only its two constructors and no queries of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserIdentificationData : TeldaRel.Transaction.MutableDaoBase<UserIdentificationDataEntry>
	{
		public UserIdentificationData(IList list) : base(list) {}
		public UserIdentificationData(IDictionary dict) : base(dict) {}

	}
}
