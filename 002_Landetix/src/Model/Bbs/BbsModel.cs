using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using TeldaRel.Transaction;

namespace Landetix.Model.Bbs
{
	using Dao = TeldaRel.Transaction.Dao;

	/// <summary>
	/// 掲示板: the message boards fetched from the server, kept in the heap as DAOs (threads,
	/// comments and the player's blacklist), and the player's own reading state: when they last
	/// opened their board and whether new comments wait there.
	/// </summary>
	public class BbsModel
	{
		/// <summary>
		/// How many players one may blacklist.
		/// </summary>
		public const int BlacklistMax = 100;

		/// <summary>
		/// Set when a comment newer than the last opening is found on the player's own board;
		/// cleared when they open it.
		/// </summary>
		public bool IsNewCommentMarked { get; set; }

		/// <summary>
		/// The server's count of blacklisted players, which may exceed the page cached.
		/// </summary>
		public int PlayerBlacklistCount { get; private set; }

		public int AbleToRegisterToBlacklistNum
		{
			get { return System.Math.Max(0, BlacklistMax - PlayerBlacklistCount); }
		}

		public bool IsBlacklistLimitExceeded
		{
			get { return PlayerBlacklistCount >= BlacklistMax; }
		}

		public bool IsSelfThreadExisted
		{
			get { return GetThreadByOwnerID(SakashoLoginSetting.PlayerId) != null; }
		}

		/// <summary>
		/// Throws when the player has no board; callers check IsSelfThreadExisted first.
		/// </summary>
		public int SelfThreadID
		{
			get { return GetThreadByOwnerID(SakashoLoginSetting.PlayerId).ThreadID; }
		}

		/// <summary>
		/// Server time at which the player last opened their own board; 0 before the first time.
		/// </summary>
		public long LastOpenedBbsTime
		{
			get { return UserSetting.UserSetting.GetOrCreateUserSettingDaoEntry().LastOpenedBbsTime; }
		}

		/// <summary>
		/// Whether the player once chose not to see the warning before their board again.
		/// </summary>
		public bool IsSkipShowingBbsWarningDialog
		{
			get { return UserSetting.UserSetting.GetOrCreateUserSettingDaoEntry().SkipShowingBbsWarningDialogUpdatedAt != 0; }
		}

		public void UpdateLastOpenedBbsTime()
		{
			UserSetting.UserSetting.GetOrCreateUserSettingDaoEntry().LastOpenedBbsTime = ServerTime.Timestamp;
			IsNewCommentMarked = false;
		}

		/// <summary>
		/// A comment must hold more than blanks; the server checks the words themselves.
		/// </summary>
		public bool IsValidCommentWords(string content)
		{
			return !string.IsNullOrEmpty(content) && content.Trim().Length > 0;
		}

		/// <summary>
		/// Whether a comment on the player's own board, written by someone else, is newer than
		/// their last opening.
		/// </summary>
		public bool IsNewCommentAvailable()
		{
			BbsThreadDataEntry thread = GetThreadByOwnerID(SakashoLoginSetting.PlayerId);
			if (thread == null) { return false; }
			long lastOpened = LastOpenedBbsTime;
			return GetAllComments(thread.ThreadID).Any(comment => !comment.IsSelf && comment.WrittenAt > lastOpened);
		}

		/// <summary>
		/// Whether the player is among the friends fetched for the board.
		/// </summary>
		public bool IsFriend(uint playerID)
		{
			List<uint> friendIDs = HeapManager.Get("FriendIdsCache") as List<uint>;
			return friendIDs != null && friendIDs.Contains(playerID);
		}

		/// <summary>
		/// Replaces the cached board of the owner with the threads in the list; an empty list
		/// only forgets it.
		/// </summary>
		public void CacheBbsThreadData(IList threads, long threadOwnerID)
		{
			BbsThreadData dao = Dao.GetInstance<BbsThreadData>();
			if (dao == null)
			{
				dao = new BbsThreadData(threads);
				HeapManager.Add(dao.DictionaryKey, dao);
				return;
			}
			foreach (BbsThreadDataEntry old in dao.Entries<BbsThreadDataEntry>().Where(entry => entry.ThreadOwnerID == threadOwnerID).ToList())
			{
				dao.DeleteEntry(old);
			}
			foreach (IDictionary thread in threads)
			{
				dao.AddEntry(new BbsThreadDataEntry(thread));
			}
		}

		/// <summary>
		/// Adds the comments, each replacing a cached one of the same thread and index.
		/// </summary>
		public void CacheBbsCommentData(IList comments)
		{
			BbsCommentData dao = Dao.GetInstance<BbsCommentData>();
			if (dao == null)
			{
				dao = new BbsCommentData(comments);
				HeapManager.Add(dao.DictionaryKey, dao);
				return;
			}
			foreach (IDictionary comment in comments)
			{
				BbsCommentDataEntry entry = new BbsCommentDataEntry(comment);
				BbsCommentDataEntry old = GetComment(entry.ThreadID, entry.Index);
				if (old != null) { dao.DeleteEntry(old); }
				dao.AddEntry(entry);
			}
		}

		/// <summary>
		/// Replaces the cached page of the blacklist.
		/// </summary>
		public void CacheBlacklistData(IList blacklist)
		{
			BlacklistData dao = new BlacklistData(blacklist);
			HeapManager.Remove(dao.DictionaryKey);
			HeapManager.Add(dao.DictionaryKey, dao);
		}

		public void UpdateBlacklistCount(int count)
		{
			PlayerBlacklistCount = count;
		}

		/// <summary>
		/// Null before a page of the blacklist has been fetched.
		/// </summary>
		public List<BlacklistDataEntry> GetBlacklist()
		{
			BlacklistData dao = Dao.GetInstance<BlacklistData>();
			return dao == null ? null : dao.Entries<BlacklistDataEntry>();
		}

		public BbsThreadDataEntry GetThreadByOwnerID(long threadOwnerID)
		{
			return Threads.FirstOrDefault(thread => thread.ThreadOwnerID == threadOwnerID);
		}

		public BbsThreadDataEntry GetThread(long threadID)
		{
			return Threads.FirstOrDefault(thread => thread.ThreadID == threadID);
		}

		/// <summary>
		/// Counts a comment the player just wrote, without fetching the board again.
		/// </summary>
		public void IncrementCommentsCount(long threadID)
		{
			BbsThreadDataEntry thread = GetThread(threadID);
			if (thread != null) { thread.CommentsCount++; }
		}

		/// <summary>
		/// The cached comments of the thread, newest first.
		/// </summary>
		public List<BbsCommentDataEntry> GetAllComments(long threadID)
		{
			return Comments.Where(comment => comment.ThreadID == threadID).OrderByDescending(comment => comment.Index).ToList();
		}

		public BbsCommentDataEntry GetComment(long threadID, int commentIndex)
		{
			return Comments.FirstOrDefault(comment => comment.ThreadID == threadID && comment.Index == commentIndex);
		}

		public bool IsCommentExist(long threadID)
		{
			return Comments.Any(comment => comment.ThreadID == threadID);
		}

		/// <summary>
		/// Each writer of the thread's cached comments once.
		/// </summary>
		public int[] GetPlayerIDsInAllComments(long threadID)
		{
			return GetAllComments(threadID).Select(comment => (int)comment.WriterID).Distinct().ToArray();
		}

		private IEnumerable<BbsThreadDataEntry> Threads
		{
			get
			{
				BbsThreadData dao = Dao.GetInstance<BbsThreadData>();
				return dao == null ? Enumerable.Empty<BbsThreadDataEntry>() : dao.Entries<BbsThreadDataEntry>();
			}
		}

		private IEnumerable<BbsCommentDataEntry> Comments
		{
			get
			{
				BbsCommentData dao = Dao.GetInstance<BbsCommentData>();
				return dao == null ? Enumerable.Empty<BbsCommentDataEntry>() : dao.Entries<BbsCommentDataEntry>();
			}
		}
	}
}
