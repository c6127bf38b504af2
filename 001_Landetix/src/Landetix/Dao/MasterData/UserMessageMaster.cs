/*
 * Holds UserMessageMasterEntry rows in an ImmutableDaoBase, built from an IList or an IDictionary,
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
	public class UserMessageMaster : TeldaRel.Transaction.ImmutableDaoBase<UserMessageMasterEntry>
	{
		public UserMessageMaster(IList list) : base(list) {}
		public UserMessageMaster(IDictionary dict) : base(dict) {}

	}
}
