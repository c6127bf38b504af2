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

	[DllImport("sakasho", EntryPoint = "SakashoFriendGetSentRequests")]
	private static extern int SakashoFriendGetSentRequests(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendGetFriendsLimit")]
	private static extern int SakashoFriendGetFriendsLimit(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendSendFriendRequest")]
	private static extern int SakashoFriendSendFriendRequest(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendAcceptFriendRequest")]
	private static extern int SakashoFriendAcceptFriendRequest(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendRefuseFriendRequests")]
	private static extern int SakashoFriendRefuseFriendRequests(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendDeleteFriend")]
	private static extern int SakashoFriendDeleteFriend(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFriendDeleteFriendRequest")]
	private static extern int SakashoFriendDeleteFriendRequest(int callbackId, string json);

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

	/// <summary>
	/// Gets one page (from 1) of ipp of the friend requests this player has sent and that are not
	/// answered yet; the answer holds them, their "count" and the page numbers.
	/// </summary>
	public static SakashoAPICallContext GetSentRequests(int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoFriendGetSentRequests, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets how many friends this player may have ("friends_limit").
	/// </summary>
	public static SakashoAPICallContext GetFriendsLimit(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoFriendGetFriendsLimit, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Sends a friend request to the player; the answer holds the "count" of the requests this
	/// player has sent and that are not answered yet.
	/// </summary>
	public static SakashoAPICallContext SendFriendRequest(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerId"] = playerId;
		return new SakashoAPICallContext(Call(SakashoFriendSendFriendRequest, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Accepts the player's friend request; the answer holds this player's "friends_count" and the
	/// "friend_requests_count" of the requests it has received.
	/// </summary>
	public static SakashoAPICallContext AcceptFriendRequest(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerId"] = playerId;
		return new SakashoAPICallContext(Call(SakashoFriendAcceptFriendRequest, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Refuses the players' friend requests; the answer holds the "count" of the requests this
	/// player has still received.
	/// </summary>
	public static SakashoAPICallContext RefuseFriendRequests(int[] playerIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerIds"] = new ArrayList(playerIds);
		return new SakashoAPICallContext(Call(SakashoFriendRefuseFriendRequests, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Ends the friendship with the player; the answer holds this player's friends "count".
	/// </summary>
	public static SakashoAPICallContext DeleteFriend(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerId"] = playerId;
		return new SakashoAPICallContext(Call(SakashoFriendDeleteFriend, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Takes back the friend request this player sent to the player; the answer holds the "count"
	/// of the requests it has sent and that are not answered yet.
	/// </summary>
	public static SakashoAPICallContext DeleteFriendRequest(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerId"] = playerId;
		return new SakashoAPICallContext(Call(SakashoFriendDeleteFriendRequest, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
