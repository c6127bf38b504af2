/*
 * Holds the facility build-limit rows; it has no query of its own, so callers search them through
 * the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class FacilityBuildMaxMaster : TeldaRel.Transaction.ImmutableDaoBase<FacilityBuildMaxMasterEntry>
	{
		public FacilityBuildMaxMaster(IList list) : base(list) {}
		public FacilityBuildMaxMaster(IDictionary dict) : base(dict) {}

	}
}
