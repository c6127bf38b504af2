/*
 * Holds the cut scene part rows and adds no lookups beyond the inherited ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Dao.MasterData
{
	public class CutScenePartMaster : TeldaRel.Transaction.ImmutableDaoBase<CutScenePartMasterEntry>
	{
		public CutScenePartMaster(IList list) : base(list) {}
		public CutScenePartMaster(IDictionary dict) : base(dict) {}

	}
}
