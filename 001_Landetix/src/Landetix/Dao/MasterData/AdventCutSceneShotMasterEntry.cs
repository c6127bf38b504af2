/*
 * Advent cut scene shot row with no fields or Init of its own. Its values are those of
 * CutSceneShotMasterEntryBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class AdventCutSceneShotMasterEntry : CutSceneShotMasterEntryBase
	{
		public AdventCutSceneShotMasterEntry() {}

		public AdventCutSceneShotMasterEntry(IDictionary dict) : base(dict) {}
	}
}
