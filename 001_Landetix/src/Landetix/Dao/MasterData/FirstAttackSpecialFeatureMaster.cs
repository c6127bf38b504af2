/*
 * Holds the first-attack special feature rows, each only an ID and a probability, and adds no
 * query beyond its base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FirstAttackSpecialFeatureMaster : TeldaRel.Transaction.ImmutableDaoBase<FirstAttackSpecialFeatureMasterEntry>
	{
		public FirstAttackSpecialFeatureMaster(IList list) : base(list) {}
		public FirstAttackSpecialFeatureMaster(IDictionary dict) : base(dict) {}

	}
}
