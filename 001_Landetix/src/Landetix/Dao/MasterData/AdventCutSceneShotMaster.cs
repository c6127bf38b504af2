/*
 * Cut scene shot table for advent entries. All its behaviour comes from CutSceneShotMasterBase,
 * and both constructors only forward their argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AdventCutSceneShotMaster : CutSceneShotMasterBase<AdventCutSceneShotMasterEntry>
	{
		public AdventCutSceneShotMaster(IList list) : base(list) {}
		public AdventCutSceneShotMaster(IDictionary dict) : base(dict) {}

	}
}
