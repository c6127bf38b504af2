/*
 * Holds the player's NPC war field battle sessions as a MutableDaoBase of
 * UserNPCWarFieldSessionDataEntry, with no extra methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserNPCWarFieldSessionData : TeldaRel.Transaction.MutableDaoBase<UserNPCWarFieldSessionDataEntry>
	{
		public UserNPCWarFieldSessionData(IList list) : base(list) {}
		public UserNPCWarFieldSessionData(IDictionary dict) : base(dict) {}

	}
}
