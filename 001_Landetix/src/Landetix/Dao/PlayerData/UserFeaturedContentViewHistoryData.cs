/*
 * Collection of UserFeaturedContentViewHistoryDataEntry records, the player's view history for
 * featured content, loaded by the base container from a list or a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.PlayerData
{
	public class UserFeaturedContentViewHistoryData : TeldaRel.Transaction.MutableDaoBase<UserFeaturedContentViewHistoryDataEntry>
	{
		public UserFeaturedContentViewHistoryData(IList list) : base(list) {}
		public UserFeaturedContentViewHistoryData(IDictionary dict) : base(dict) {}

	}
}
