/*
 * Holds the gacha feature character rows from a list or a dictionary and adds no query beyond its
 * base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaFeatureCharacterMaster : TeldaRel.Transaction.ImmutableDaoBase<GachaFeatureCharacterMasterEntry>
	{
		public GachaFeatureCharacterMaster(IList list) : base(list) {}
		public GachaFeatureCharacterMaster(IDictionary dict) : base(dict) {}

	}
}
