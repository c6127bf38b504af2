/*
 * Reads one nav comment row: a group, an optional rank bound, the comment text, and two optional
 * strings for eye and mouth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldNavCommentMasterEntry : TeldaRel.Transaction.DaoEntry, IChallengeWarFieldNavCommentData
	{
		public ChallengeWarFieldNavCommentMasterEntry() {}

		public ChallengeWarFieldNavCommentMasterEntry(IDictionary dict) : base(dict) {}

		public uint Group { get; private set; }

		/// <summary> The lowest rank the comment is for; null for every rank, and for no rank. </summary>
		public int? MaxRank { get; private set; }

		public string Content { get; private set; }

		public string Eye { get; private set; }

		public string Mouth { get; private set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Group = Convert.ToUInt32(dict["group"]);
			MaxRank = dict["max_rank"] == null ? (int?)null : Convert.ToInt32(dict["max_rank"]);
			Content = Convert.ToString(dict["content"]);
			// Eye and Mouth use as string instead of Convert.ToString, so a null or non-string
			// value is kept as null, while Content turns any value into text.
			Eye = dict["eye"] as string;
			Mouth = dict["mouth"] as string;
		}
	}
}
