/*
 * Holds one loading tip: its text plus an unsigned month and day that Init reads from a raw
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class LoadingTipsMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public LoadingTipsMasterEntry() {}

		public LoadingTipsMasterEntry(IDictionary dict) : base(dict) {}

		public string Text { get; private set; }

		/// <summary>
		/// Month 0 together with Day 0 marks a tip that LoadingTipsMaster.FindGeneralText returns.
		/// A null month or day also converts to 0.
		/// </summary>
		public uint Month { get; private set; }

		public uint Day { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Day = Convert.ToUInt32(dict["day"]);
			Month = Convert.ToUInt32(dict["month"]);
			Text = Convert.ToString(dict["text"]);
		}
	}
}
