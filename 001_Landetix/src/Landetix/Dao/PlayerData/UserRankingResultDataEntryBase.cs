using System;
using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary>
	/// The player's result in one ranking (by its key): the rank, how sure it is, and whether its
	/// reward was claimed.
	/// </summary>
	public abstract class UserRankingResultDataEntryBase : TeldaRel.Transaction.DaoEntry, IUserRankingRankClaim
	{
		protected UserRankingResultDataEntryBase() {}

		protected UserRankingResultDataEntryBase(IDictionary dict) : base(dict) {}

		public string Key { get; set; }

		public int Rank { get; set; }

		public UserRankingRankStatusType? Status { get; set; }

		public bool IsClaimed { get; set; }

		/// <summary> The results are kept one a ranking. </summary>
		public override string DictionaryKey
		{
			get { return Key ?? ID.ToString(); }
		}

		/// <summary>
		/// A rank with no status yet reads as zero through the interface.
		/// </summary>
		UserRankingRankStatusType IUserRankingRank.Status
		{
			get { return Status.GetValueOrDefault(); }
			set { Status = value; }
		}

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Key = dict["key"].ToString();
			IsClaimed = Convert.ToBoolean(dict["is_claimed"]);
			Rank = Convert.ToInt32(dict["rank"]);
			Status = dict["status"] == null ? (UserRankingRankStatusType?)null : (UserRankingRankStatusType)Convert.ToInt32(dict["status"]);
		}

		public override string ToString()
		{
			return string.Format("{0}(key: {1}, rank: {2}, status: {3}, claimed: {4})", GetType().Name, Key, Rank, Status, IsClaimed);
		}
	}
}
