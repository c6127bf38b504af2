/*
 * Holds war field cut scene shot rows. All behaviour comes from CutSceneShotMasterBase, given the
 * list or dictionary the master is built from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class WarFieldCutSceneShotMaster : CutSceneShotMasterBase<WarFieldCutSceneShotMasterEntry>
	{
		public WarFieldCutSceneShotMaster(IList list) : base(list) {}
		public WarFieldCutSceneShotMaster(IDictionary dict) : base(dict) {}

	}
}
