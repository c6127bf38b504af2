using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Dao.MutableDao;

namespace Landetix.Dao.MasterData
{
	public class ChallengeWarFieldNavCommentMaster : TeldaRel.Transaction.ImmutableDaoBase<ChallengeWarFieldNavCommentMasterEntry>
	{
		public ChallengeWarFieldNavCommentMaster(IList list) : base(list) {}
		public ChallengeWarFieldNavCommentMaster(IDictionary dict) : base(dict) {}

	}
}
