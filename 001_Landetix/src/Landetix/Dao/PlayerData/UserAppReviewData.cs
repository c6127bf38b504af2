/*
 * Typed collection of UserAppReviewDataEntry records, built by the base class from a list or a
 * dictionary.
 */
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	public class UserAppReviewData : TeldaRel.Transaction.MutableDaoBase<UserAppReviewDataEntry>
	{
		public UserAppReviewData(IList list) : base(list) {}
		public UserAppReviewData(IDictionary dict) : base(dict) {}
	}
}
