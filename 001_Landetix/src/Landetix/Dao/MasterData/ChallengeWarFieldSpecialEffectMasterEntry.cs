/*
 * Reads one special effect row: a description, an unsigned type and first value, and two optional
 * signed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldSpecialEffectMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ChallengeWarFieldSpecialEffectMasterEntry() {}

		public ChallengeWarFieldSpecialEffectMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		public uint Type { get; private set; }

		public uint Value1 { get; private set; }

		/// <summary>
		/// Value2 and Value3 keep null as null, so an absent value is distinct from 0; Value1 has
		/// no such case and turns null into 0.
		/// </summary>
		public int? Value2 { get; private set; }

		public int? Value3 { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			Type = Convert.ToUInt32(dict["type"]);
			Value1 = Convert.ToUInt32(dict["value1"]);
			Value2 = dict["value2"] == null ? (int?)null : Convert.ToInt32(dict["value2"]);
			Value3 = dict["value3"] == null ? (int?)null : Convert.ToInt32(dict["value3"]);
		}
	}
}
