/*
 * Reads one entry condition row: a description, an unsigned type and two values, a nullable match
 * type, and a list of nullable extra feature IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldEnterConditionMasterEntry : TeldaRel.Transaction.DaoEntry
	{
		public ChallengeWarFieldEnterConditionMasterEntry() {}

		public ChallengeWarFieldEnterConditionMasterEntry(IDictionary dict) : base(dict) {}

		public string Description { get; private set; }

		/// <summary> The extra features a character may match; an entry may be null. </summary>
		public IList<uint?> ExtraFeatureList { get; private set; }

		public int? MatchTypeID { get; private set; }

		public uint Type { get; private set; }

		public uint Value1 { get; private set; }

		public uint Value2 { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Description = Convert.ToString(dict["description"]);
			// A null value or anything that is not an IList yields an empty list. Each element
			// keeps null as null and is otherwise converted, so [3, null, "7"] becomes 3, null, 7.
			ExtraFeatureList = ((dict["extra_feature_list"] as IList) ?? new object[0]).Cast<object>().Select(id => id == null ? (uint?)null : Convert.ToUInt32(id)).ToList();
			// Null stays null here instead of becoming 0, so callers can tell an absent match type
			// from a match type of 0.
			MatchTypeID = dict["match_type_id"] == null ? (int?)null : Convert.ToInt32(dict["match_type_id"]);
			Type = Convert.ToUInt32(dict["type"]);
			Value1 = Convert.ToUInt32(dict["value1"]);
			Value2 = Convert.ToUInt32(dict["value2"]);
		}
	}
}
