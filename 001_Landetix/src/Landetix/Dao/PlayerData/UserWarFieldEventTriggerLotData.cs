/*
 * Holds the player's trigger-drawn war-field event entries, built from a list or a dictionary
 * through MutableDaoBase, and adds no members of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserWarFieldEventTriggerLotData : TeldaRel.Transaction.MutableDaoBase<UserWarFieldEventTriggerLotDataEntry>
	{
		public UserWarFieldEventTriggerLotData(IList list) : base(list) {}
		public UserWarFieldEventTriggerLotData(IDictionary dict) : base(dict) {}

	}
}
