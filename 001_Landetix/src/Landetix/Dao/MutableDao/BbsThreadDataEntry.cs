using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BbsThreadDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public BbsThreadDataEntry() {}

		public BbsThreadDataEntry(IDictionary dict) : base(dict) {}

		public uint ThreadID { get; private set; }

		public uint ThreadOwnerID { get; private set; }

		public int CommentsCount { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			CommentsCount = Convert.ToInt32(dict["comments_count"]);
			ThreadID = Convert.ToUInt32(dict["thread_id"]);
			ThreadOwnerID = Convert.ToUInt32(dict["thread_owner_id"]);
		}
	}
}
