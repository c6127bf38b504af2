/*
 * Holds the player's main unit records as a MutableDaoBase of UserMainUnitDataEntry, with just its
 * two constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserMainUnitData : TeldaRel.Transaction.MutableDaoBase<UserMainUnitDataEntry>
	{
		public UserMainUnitData(IList list) : base(list) {}
		public UserMainUnitData(IDictionary dict) : base(dict) {}

	}
}
