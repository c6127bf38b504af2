/*
 * Holds TimeLimitedCharacterMasterEntry rows in an ImmutableDaoBase, built from an IList or an
 * IDictionary, with no lookups of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class TimeLimitedCharacterMaster : TeldaRel.Transaction.ImmutableDaoBase<TimeLimitedCharacterMasterEntry>
	{
		public TimeLimitedCharacterMaster(IList list) : base(list) {}
		public TimeLimitedCharacterMaster(IDictionary dict) : base(dict) {}

	}
}
