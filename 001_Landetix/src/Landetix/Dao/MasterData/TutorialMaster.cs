/*
 * Holds TutorialMasterEntry rows in an ImmutableDaoBase, built from an IList or an IDictionary,
 * with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TutorialMaster : TeldaRel.Transaction.ImmutableDaoBase<TutorialMasterEntry>
	{
		public TutorialMaster(IList list) : base(list) {}
		public TutorialMaster(IDictionary dict) : base(dict) {}

	}
}
