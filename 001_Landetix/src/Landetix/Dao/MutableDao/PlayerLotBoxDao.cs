/*
 * Holds the player's lot box rows as PlayerLotBoxDaoEntry items, with no lookups beyond its base
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class PlayerLotBoxDao : TeldaRel.Transaction.ImmutableDaoBase<PlayerLotBoxDaoEntry>
	{
		public PlayerLotBoxDao(IList list) : base(list) {}
		public PlayerLotBoxDao(IDictionary dict) : base(dict) {}


	}
}
