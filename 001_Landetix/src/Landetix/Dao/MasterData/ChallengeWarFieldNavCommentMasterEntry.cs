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
			Eye = dict["eye"] == null ? null : Convert.ToString(dict["eye"]);
			Mouth = dict["mouth"] == null ? null : Convert.ToString(dict["mouth"]);
		}
	}
}
