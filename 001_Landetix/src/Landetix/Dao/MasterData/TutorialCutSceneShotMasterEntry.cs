/*
 * Adds no columns and no Init of its own, so a tutorial cut-scene shot row is read entirely by
 * CutSceneShotMasterEntryBase, whose constructor receives the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TutorialCutSceneShotMasterEntry : CutSceneShotMasterEntryBase
	{
		public TutorialCutSceneShotMasterEntry() {}

		public TutorialCutSceneShotMasterEntry(IDictionary dict) : base(dict) {}
	}
}
