/*
 * Holds the player's pre-drawn war-field event entries, built from a list or a dictionary through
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
	public class UserWarFieldEventPreLotData : TeldaRel.Transaction.MutableDaoBase<UserWarFieldEventPreLotDataEntry>
	{
		public UserWarFieldEventPreLotData(IList list) : base(list) {}
		public UserWarFieldEventPreLotData(IDictionary dict) : base(dict) {}

	

}
}
