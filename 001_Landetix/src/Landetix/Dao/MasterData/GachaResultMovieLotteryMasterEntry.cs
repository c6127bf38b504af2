/*
 * Holds one row that pairs a currency type and a rarity with an optional movie style and a rate.
 * Init fills the row from a raw dictionary whose keys are snake_case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class GachaResultMovieLotteryMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public GachaResultMovieLotteryMasterEntry() {}

		public GachaResultMovieLotteryMasterEntry(IDictionary dict) : base(dict) {}

		public Landetix.Dao.MasterData.CurrencyType CurrencyType { get; private set; }

		public uint? MovieStyle { get; private set; }

		public uint Rarity { get; private set; }

		public uint Rate { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			// currency_type is read as a 64-bit integer and then cast to the enum, so a number
			// that matches no named member is kept as it is rather than rejected.
			CurrencyType = (Landetix.Dao.MasterData.CurrencyType)Convert.ToInt64(dict["currency_type"]);
			// movie_style is tested for null first so that a missing style stays null.
			// Convert.ToUInt32 on its own would turn null into 0 and make "no style" look like
			// style 0.
			MovieStyle = dict["movie_style"] == null ? (uint?)null : Convert.ToUInt32(dict["movie_style"]);
			Rarity = Convert.ToUInt32(dict["rarity"]);
			Rate = Convert.ToUInt32(dict["rate"]);
		}
	}
}
