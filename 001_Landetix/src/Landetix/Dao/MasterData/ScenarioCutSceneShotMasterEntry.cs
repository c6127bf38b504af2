/*
 * Declares the scenario cut-scene shot row. It adds no fields or Init of its own and only passes
 * its constructors through to CutSceneShotMasterEntryBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ScenarioCutSceneShotMasterEntry : CutSceneShotMasterEntryBase
	{
		public ScenarioCutSceneShotMasterEntry() {}

		public ScenarioCutSceneShotMasterEntry(IDictionary dict) : base(dict) {}
	}
}
