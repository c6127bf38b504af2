/*
 * Holds one player rank: its number, the honor required for it, a friends limit, a reward gift ID
 * and an unlock flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public RankMasterEntry() {}

		public RankMasterEntry(IDictionary dict) : base(dict) {}

		public int FriendsLimit { get; private set; }

		public bool IsUnlock { get; private set; }

		public int Rank { get; private set; }

		public int RequiredHonor { get; private set; }

		public uint RewardGiftID { get; private set; }

		/// <summary>
		/// IsUnlock goes through Convert.ToBoolean, so a numeric column is true when nonzero and a
		/// string must read True or False. A null rank or required_honor becomes 0.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			RewardGiftID = Convert.ToUInt32(dict["reward_gift_id"]);
			FriendsLimit = Convert.ToInt32(dict["friends_limit"]);
			IsUnlock = Convert.ToBoolean(dict["is_unlock"]);
			Rank = Convert.ToInt32(dict["rank"]);
			RequiredHonor = Convert.ToInt32(dict["required_honor"]);
		}
	}
}
