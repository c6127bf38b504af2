/*
 * Builds a JSON request for each message board operation and passes it, with the matching native
 * entry point and the caller's success and error callbacks, to the inherited Call, wrapping what
 * comes back in a SakashoAPICallContext. Each public method fills a Hashtable whose keys are the
 * request field names, encodes it with MiniJSON.jsonEncode and makes one native call; nothing is
 * kept between calls. CreateThread and UpdateThread share ThreadInfo for the thread settings, and
 * UpdateThread adds the thread id on top. Optional criteria objects add their keys only when they
 * are given, so a null criteria sends only the sort and paging keys.
 */
using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" message board entry points: threads, and the comments
/// written in them.
/// </summary>
public class SakashoBbs : SakashoAPIBase
{
	/// <summary>
	/// Every native entry point takes the same pair, a callback id and a JSON string, so any of
	/// them can be handed to Call in the same way.
	/// </summary>
	[DllImport("sakasho", EntryPoint = "SakashoBbsCreateThread")]
	private static extern int SakashoBbsCreateThread(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsUpdateThread")]
	private static extern int SakashoBbsUpdateThread(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsDeleteThread")]
	private static extern int SakashoBbsDeleteThread(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsGetThreads")]
	private static extern int SakashoBbsGetThreads(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsCreateThreadComment")]
	private static extern int SakashoBbsCreateThreadComment(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsDeleteThreadComment")]
	private static extern int SakashoBbsDeleteThreadComment(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoBbsGetThreadComments")]
	private static extern int SakashoBbsGetThreadComments(int callbackId, string json);

	/// <summary>
	/// Creates a thread owned by this player; the answer holds its "thread_id".
	/// </summary>
	public static SakashoAPICallContext CreateThread(SakashoBbsThreadInfo threadInfo, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// A null threadInfo still makes the call, because ThreadInfo then returns an empty table,
		// which is encoded and sent as the body.
		return new SakashoAPICallContext(Call(SakashoBbsCreateThread, MiniJSON.jsonEncode(ThreadInfo(threadInfo)), onSuccess, onError));
	}

	public static SakashoAPICallContext UpdateThread(int threadId, SakashoBbsThreadInfo threadInfo, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = ThreadInfo(threadInfo);
		// Added after ThreadInfo has filled the settings; ThreadInfo never writes threadId, so no
		// setting is overwritten.
		hashtable["threadId"] = threadId;
		return new SakashoAPICallContext(Call(SakashoBbsUpdateThread, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	public static SakashoAPICallContext DeleteThread(int threadId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["threadId"] = threadId;
		return new SakashoAPICallContext(Call(SakashoBbsDeleteThread, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets one page (from 1) of ipp of the threads matching criteria, ordered by sortKey in
	/// sortOrder.
	/// </summary>
	public static SakashoAPICallContext GetThreads(SakashoBbsThreadCriteria criteria, int sortKey, int sortOrder, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		if (criteria != null) {
			// op is always sent when criteria is given, but threadOwnerId and threadGroup are left
			// out when unset, so the request has no key for them rather than a null.
			hashtable["op"] = criteria.Op;
			if (criteria.ThreadOwnerId.HasValue) {
				hashtable["threadOwnerId"] = criteria.ThreadOwnerId.Value;
			}
			if (criteria.ThreadGroup != null) {
				hashtable["threadGroup"] = criteria.ThreadGroup;
			}
			// Unlike the two optional keys above, this flag is always written when criteria is
			// given.
			hashtable["excludeBlockedThreads"] = criteria.ExcludeBlockedThreads;
		}
		// Sort and paging keys are sent whether or not there is criteria; with page 2 and ipp 20
		// the request asks for items 21 to 40.
		hashtable["sortKey"] = sortKey;
		hashtable["sortOrder"] = sortOrder;
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoBbsGetThreads, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	public static SakashoAPICallContext CreateThreadComment(int threadId, SakashoBbsCommentInfo commentInfo, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["threadId"] = threadId;
		// A null commentInfo still sends the content key, with a null value, rather than leaving
		// the key out.
		hashtable["content"] = commentInfo == null ? null : commentInfo.Content;
		return new SakashoAPICallContext(Call(SakashoBbsCreateThreadComment, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	public static SakashoAPICallContext DeleteThreadComment(int threadId, int commentIndex, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["threadId"] = threadId;
		// The comment is named by its index together with threadId, so both are needed to find it.
		hashtable["commentIndex"] = commentIndex;
		return new SakashoAPICallContext(Call(SakashoBbsDeleteThreadComment, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets one page (from 1) of ipp of the thread's comments matching criteria, in sortOrder.
	/// </summary>
	public static SakashoAPICallContext GetThreadComments(int threadId, SakashoBbsCommentCriteria criteria, int sortOrder, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		// threadId is written whatever the criteria, so every comment listing is scoped to one
		// thread.
		hashtable["threadId"] = threadId;
		if (criteria != null) {
			// Both criteria fields are written as they stand, with no check for an unset value as
			// GetThreads makes for threadOwnerId.
			hashtable["writerId"] = criteria.WriterId;
			hashtable["excludeDeleted"] = criteria.ExcludeDeleted;
		}
		hashtable["sortOrder"] = sortOrder;
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoBbsGetThreadComments, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Maps a SakashoBbsThreadInfo onto the request keys shared by CreateThread and UpdateThread; a
	/// null argument gives an empty table that the caller can still add keys to.
	/// </summary>
	private static Hashtable ThreadInfo(SakashoBbsThreadInfo threadInfo)
	{
		Hashtable hashtable = new Hashtable();
		if (threadInfo == null) {
			return hashtable;
		}
		hashtable["title"] = threadInfo.Title;
		hashtable["detail"] = threadInfo.Detail;
		hashtable["threadGroup"] = threadInfo.ThreadGroup;
		hashtable["minCommentBytes"] = threadInfo.MinCommentBytes;
		hashtable["maxCommentBytes"] = threadInfo.MaxCommentBytes;
		hashtable["maxComments"] = threadInfo.MaxComments;
		hashtable["expireDays"] = threadInfo.ExpireDays;
		hashtable["threadScore"] = threadInfo.ThreadScore;
		// The player id lists are copied into new ArrayList instances before encoding; a null list
		// is sent as a null value, not as an empty array.
		hashtable["readPlayerIds"] = threadInfo.ReadPlayerIds == null ? null : new ArrayList(threadInfo.ReadPlayerIds);
		hashtable["writePlayerIds"] = threadInfo.WritePlayerIds == null ? null : new ArrayList(threadInfo.WritePlayerIds);
		hashtable["updatePlayerIds"] = threadInfo.UpdatePlayerIds == null ? null : new ArrayList(threadInfo.UpdatePlayerIds);
		hashtable["applyOwnerBlacklist"] = threadInfo.ApplyOwnerBlacklist;
		return hashtable;
	}
}
