/*
 * Holds the cut scene action rows, typed as CutSceneActionMasterEntry, with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	public class CutSceneActionMaster : TeldaRel.Transaction.ImmutableDaoBase<CutSceneActionMasterEntry>
	{
		public CutSceneActionMaster(IList list) : base(list) {}
		public CutSceneActionMaster(IDictionary dict) : base(dict) {}

	}
}
