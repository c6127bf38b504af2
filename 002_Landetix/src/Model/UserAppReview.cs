using Landetix.Dao.PlayerData;

namespace Landetix.Model
{
	/// <summary> The player's answer to the app review prompt, kept in UserAppReviewData. </summary>
	public class UserAppReview
	{
		private readonly UserAppReviewData dao;
		private readonly UserAppReviewDataEntry entry;

		public UserAppReview(UserAppReviewData dao, UserAppReviewDataEntry entry)
		{
			this.dao = dao;
			this.entry = entry;
		}

		public bool IsInDoneStatus
		{
			get { return entry.Status == AppReviewStatus.Done; }
		}

		public void ToPostponeStatus()
		{
			SetStatus(AppReviewStatus.Postponed);
		}

		public void ToDoneStatus()
		{
			SetStatus(AppReviewStatus.Done);
		}

		// Inserted again, so that the Dao is dirty and the next save sends the status.
		private void SetStatus(AppReviewStatus status)
		{
			entry.Status = status;
			dao.InsertEntry(entry);
		}
	}

	public class UserAppReviewBuilder
	{
		/// <summary> The player's record; a player who never answered is in the Attempt status. </summary>
		public UserAppReview Build()
		{
			UserAppReviewData dao = TeldaRel.Transaction.Dao.GetInstance<UserAppReviewData>();
			UserAppReviewDataEntry entry = dao.GetFirstEntry<UserAppReviewDataEntry>() ?? new UserAppReviewDataEntry();
			return new UserAppReview(dao, entry);
		}
	}

	public static class AppReview
	{
		/// <summary> The prompt is shown until the player has reviewed; a postponed prompt comes again. </summary>
		public static bool ShouldPromptForRating(UserAppReview review)
		{
			return !review.IsInDoneStatus;
		}
	}
}
