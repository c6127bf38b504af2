using System;
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary> The player's one record of the app review prompt, kept under the ID 1. </summary>
	public class UserAppReviewDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public UserAppReviewDataEntry() { ID = 1; }

		public UserAppReviewDataEntry(IDictionary dict) : base(dict) {}

		public AppReviewStatus Status { get; set; }

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Status = (AppReviewStatus)Convert.ToInt32(dict["status"]);
		}
	}
}
