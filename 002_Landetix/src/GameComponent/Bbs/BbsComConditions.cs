// The states of BbsComManager's requests, one enum a request.
namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// The first four values come in the same order in every enum here, so Initialized through
	/// Error are 0 to 3 in each; any extra outcomes start at 4.
	/// </summary>
	public enum CreateThreadCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		/// <summary>
		/// Existed is 4, the only extra outcome for creating a thread.
		/// </summary>
		Existed,
	}

	public enum GetThreadsCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		NotExist,
	}

	public enum DeleteThreadCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		NotExist,
	}

	public enum UpdateThreadCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum CreateThreadCommentCondition
	{
		/// <summary>
		/// This enum has the most extra outcomes, five of them, numbered 4 to 8 in the order they
		/// are written.
		/// </summary>
		Initialized,
		Waiting,
		Success,
		Error,
		InvalidCommentWords,
		NgWordIncluded,
		MaxComments,
		ThreadNotFound,
		ThreadReadNotAllowed,
	}

	public enum GetThreadCommentsCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		ThreadReadNotAllowed,
	}

	public enum DeleteThreadCommentCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		ThreadNotFound,
		CommentNotFound,
		ThreadReadNotAllowed,
	}

	public enum AddToBlacklistCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
		LimitExceeded,
	}

	public enum GetBlacklistCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum RemoveFromBlacklistCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum IsBlacklistedCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum IsOnBlacklistOfCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum GetPlayerDataCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum GetFriendsCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}

	public enum GetPlayerDataForBLCondition
	{
		Initialized,
		Waiting,
		Success,
		Error,
	}
}
