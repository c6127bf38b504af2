using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" friend list entry point.
/// </summary>
public class SakashoFriend : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoFriendGetFriends")]
	private static extern int SakashoFriendGetFriends(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendSetFriendsLimit")]
	private static extern int SakashoFriendSetFriendsLimit(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendGetReceivedRequests")]
	private static extern int SakashoFriendGetReceivedRequests(int callbackId, string json);

	/// <summary>
	/// Gets one page (from 1) of ipp of this player's friends.
	/// </summary>
	public static SakashoAPICallContext GetFriends(int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoFriendGetFriends, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets one page (from 1) of ipp of the friend requests this player has received; the answer
	/// holds them, their "count" and the page numbers.
	/// </summary>
	public static SakashoAPICallContext GetReceivedRequests(int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoFriendGetReceivedRequests, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Sets how many friends this player may have; the answer holds the "friends_limit" and when
	/// it was set ("updated_at").
	/// </summary>
	public static SakashoAPICallContext SetFriendsLimit(int friendsLimit, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["friendsLimit"] = friendsLimit;
		return new SakashoAPICallContext(Call(SakashoFriendSetFriendsLimit, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
