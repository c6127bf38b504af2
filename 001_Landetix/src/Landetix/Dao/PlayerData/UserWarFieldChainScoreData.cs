/*
 * Holds the player's war-field chain score entries, built from a list or a dictionary through
 * MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldChainScoreData : TeldaRel.Transaction.MutableDaoBase<UserWarFieldChainScoreDataEntry>
	{
		public UserWarFieldChainScoreData(IList list) : base(list) {}
		public UserWarFieldChainScoreData(IDictionary dict) : base(dict) {}

	}
}
