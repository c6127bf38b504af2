/*
 * Holds the top-screen and battle background IDs for one rank match event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class RankMatchEventBgMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public RankMatchEventBgMasterEntry() {}

		public RankMatchEventBgMasterEntry(IDictionary dict) : base(dict) {}

		public int EventID { get; private set; }

		public uint BattleBgID { get; private set; }

		public int EventTopBgID { get; private set; }

		/// <summary>
		/// EventTopBgID is read as a signed int while BattleBgID is unsigned, so only a negative
		/// battle_bg_id throws OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleBgID = Convert.ToUInt32(dict["battle_bg_id"]);
			EventTopBgID = Convert.ToInt32(dict["event_top_bg_id"]);
			EventID = Convert.ToInt32(dict["event_id"]);
		}
	}
}
