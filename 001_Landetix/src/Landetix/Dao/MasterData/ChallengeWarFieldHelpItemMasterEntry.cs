/*
 * Reads one help item row: opening and closing times as long, an unsigned type, a resource and an
 * effect value, plus a nested HelpItemType enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldHelpItemMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ChallengeWarFieldHelpItemMasterEntry() {}

		public ChallengeWarFieldHelpItemMasterEntry(IDictionary dict) : base(dict) {}

		public uint EffectValue { get; private set; }

		public uint Resource { get; private set; }

		public uint Type { get; private set; }

		public long ClosedAt { get; private set; }

		public long OpenedAt { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			ClosedAt = Convert.ToInt64(dict["closed_at"]);
			OpenedAt = Convert.ToInt64(dict["opened_at"]);
			EffectValue = Convert.ToUInt32(dict["effect_value"]);
			Resource = Convert.ToUInt32(dict["resource"]);
			Type = Convert.ToUInt32(dict["type"]);
		}
	
		/// <summary>
		/// Score is the only member and so has the value 0. Type is kept as a plain uint, so
		/// comparing it with this enum needs a cast.
		/// </summary>
		public enum HelpItemType
		{
			Score
		}
	}
}
