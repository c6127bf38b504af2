using System;
using System.Collections;

namespace Landetix.Dao.ImmutableDao
{
	/// <summary> Whether this player is linked with a Twitter login: one entry, as the server tells it. </summary>
	public class UserTwitterLinkageStatus : TeldaRel.Transaction.ImmutableDaoBase<UserTwitterLinkageStatusEntry>
	{
		public UserTwitterLinkageStatus(IList list) : base(list) {}
		public UserTwitterLinkageStatus(IDictionary dict) : base(dict) {}
	}

	public class UserTwitterLinkageStatusEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserTwitterLinkageStatusEntry() {}

		public UserTwitterLinkageStatusEntry(IDictionary dict) : base(dict) {}

		public bool TwitterLinkage { get; private set; }

		public override void Init(IDictionary dict)
		{
			TwitterLinkage = Convert.ToBoolean(dict["twitter_linkage"]);
		}
	}
}
