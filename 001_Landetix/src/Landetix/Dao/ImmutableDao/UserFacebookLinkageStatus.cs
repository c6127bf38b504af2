using System;
using System.Collections;

namespace Landetix.Dao.ImmutableDao
{
	/// <summary> Whether this player is linked with a Facebook login: one entry, as the server tells it. </summary>
	public class UserFacebookLinkageStatus : TeldaRel.Transaction.ImmutableDaoBase<UserFacebookLinkageStatusEntry>
	{
		public UserFacebookLinkageStatus(IList list) : base(list) {}
		public UserFacebookLinkageStatus(IDictionary dict) : base(dict) {}
	}

	public class UserFacebookLinkageStatusEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserFacebookLinkageStatusEntry() {}

		public UserFacebookLinkageStatusEntry(IDictionary dict) : base(dict) {}

		public bool FacebookLinkage { get; private set; }

		public override void Init(IDictionary dict)
		{
			FacebookLinkage = Convert.ToBoolean(dict["facebook_linkage"]);
		}
	}
}
