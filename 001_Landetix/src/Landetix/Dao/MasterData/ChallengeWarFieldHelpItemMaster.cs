/*
 * Holds the help item rows for the challenge war field as ChallengeWarFieldHelpItemMasterEntry
 * items, with no lookups beyond the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldHelpItemMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldHelpItemMasterEntry>
	{
		public ChallengeWarFieldHelpItemMaster(IList list) : base(list) {}
		public ChallengeWarFieldHelpItemMaster(IDictionary dict) : base(dict) {}

	}
}
