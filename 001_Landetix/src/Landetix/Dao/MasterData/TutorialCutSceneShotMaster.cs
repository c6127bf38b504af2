/*
 * Holds TutorialCutSceneShotMasterEntry rows in CutSceneShotMasterBase, passing an IList or an
 * IDictionary straight to its constructors and adding nothing else.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TutorialCutSceneShotMaster : CutSceneShotMasterBase<TutorialCutSceneShotMasterEntry>
	{
		public TutorialCutSceneShotMaster(IList list) : base(list) {}
		public TutorialCutSceneShotMaster(IDictionary dict) : base(dict) {}

	}
}
