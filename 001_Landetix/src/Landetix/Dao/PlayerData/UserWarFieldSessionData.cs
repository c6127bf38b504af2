/*
 * Holds the player's war-field session entries, built from a list or a dictionary through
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
	public class UserWarFieldSessionData : TeldaRel.Transaction.MutableDaoBase<UserWarFieldSessionDataEntry>
	{
		public UserWarFieldSessionData(IList list) : base(list) {}
		public UserWarFieldSessionData(IDictionary dict) : base(dict) {}

	

}
}
