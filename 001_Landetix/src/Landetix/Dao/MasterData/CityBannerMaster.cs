/*
 * Holds the city banner rows with no lookups of its own; each entry carries its own display window
 * through TimeConstraint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CityBannerMaster : TeldaRel.Transaction.ImmutableDaoBase<CityBannerMasterEntry>
	{
		public CityBannerMaster(IList list) : base(list) {}
		public CityBannerMaster(IDictionary dict) : base(dict) {}

	}
}
