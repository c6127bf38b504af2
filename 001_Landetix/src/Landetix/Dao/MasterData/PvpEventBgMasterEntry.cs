/*
 * Holds one PvP event background row: the event and range it belongs to, plus the background IDs
 * for the event top screen and for battle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class PvpEventBgMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public PvpEventBgMasterEntry() {}

		public PvpEventBgMasterEntry(IDictionary dict) : base(dict) {}

		public uint EventTopBgID { get; private set; }

		public int EventID { get; private set; }

		public int Range { get; private set; }

		public uint BattleBgID { get; private set; }

		/// <summary>
		/// Each column is read on its own, so the assignment order does not matter. A null numeric
		/// column becomes 0 through Convert. A negative value in an unsigned ID column makes
		/// Convert.ToUInt32 throw OverflowException.
		/// </summary>
		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			BattleBgID = Convert.ToUInt32(dict["battle_bg_id"]);
			Range = Convert.ToInt32(dict["range"]);
			EventID = Convert.ToInt32(dict["event_id"]);
			EventTopBgID = Convert.ToUInt32(dict["event_top_bg_id"]);
		}
	}
}
