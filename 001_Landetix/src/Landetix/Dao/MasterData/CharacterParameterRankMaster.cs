/*
 * Holds the parameter rank rows and adds no lookup, so readers use the queries inherited from
 * ImmutableDaoBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class CharacterParameterRankMaster : TeldaRel.Transaction.ImmutableDaoBase<CharacterParameterRankMasterEntry>
	{
		public CharacterParameterRankMaster(IList list) : base(list) {}
		public CharacterParameterRankMaster(IDictionary dict) : base(dict) {}

	}
}
