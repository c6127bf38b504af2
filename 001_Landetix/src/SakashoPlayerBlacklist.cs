/*
 * Sends the black list requests through the inherited Call, one native entry point each, and wraps
 * every result in a SakashoAPICallContext. Adding and removing share PlayerIds, which puts the ids
 * under one playerIds key. The two yes-or-no checks share PlayerId, which sends a single playerId,
 * and GetBlacklist sends only the paging values. Every body is a Hashtable encoded with MiniJSON,
 * and nothing is kept between calls.
 */
using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" black list entry points: the players this player blocks.
/// </summary>
public class SakashoPlayerBlacklist : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoPlayerBlacklistAddToBlacklist")]
	private static extern int SakashoPlayerBlacklistAddToBlacklist(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerBlacklistRemoveFromBlacklist")]
	private static extern int SakashoPlayerBlacklistRemoveFromBlacklist(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerBlacklistGetBlacklist")]
	private static extern int SakashoPlayerBlacklistGetBlacklist(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerBlacklistIsBlacklisted")]
	private static extern int SakashoPlayerBlacklistIsBlacklisted(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerBlacklistIsOnBlacklistOf")]
	private static extern int SakashoPlayerBlacklistIsOnBlacklistOf(int callbackId, string json);

	public static SakashoAPICallContext AddToBlacklist(int[] playerIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Any number of players can be added in one request; RemoveFromBlacklist takes the same
		// shape, so the same array can undo it.
		return new SakashoAPICallContext(Call(SakashoPlayerBlacklistAddToBlacklist, PlayerIds(playerIds), onSuccess, onError));
	}

	public static SakashoAPICallContext RemoveFromBlacklist(int[] playerIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPlayerBlacklistRemoveFromBlacklist, PlayerIds(playerIds), onSuccess, onError));
	}

	/// <summary>
	/// Gets one page (from 1) of ipp of the players this player blocks.
	/// </summary>
	public static SakashoAPICallContext GetBlacklist(int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		// With page 1 and ipp 10 the request asks for the first ten blocked players.
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoPlayerBlacklistGetBlacklist, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Whether this player blocks playerId; the answer holds "blacklisted".
	/// </summary>
	public static SakashoAPICallContext IsBlacklisted(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// IsBlacklisted and IsOnBlacklistOf send the same body and differ only in the entry point,
		// which decides the direction of the check.
		return new SakashoAPICallContext(Call(SakashoPlayerBlacklistIsBlacklisted, PlayerId(playerId), onSuccess, onError));
	}

	/// <summary>
	/// Whether playerId blocks this player; the answer holds "blacklisted".
	/// </summary>
	public static SakashoAPICallContext IsOnBlacklistOf(int playerId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPlayerBlacklistIsOnBlacklistOf, PlayerId(playerId), onSuccess, onError));
	}

	/// <summary>
	/// A null array is sent as a null playerIds value rather than skipped; otherwise the ids are
	/// copied into an ArrayList before encoding.
	/// </summary>
	private static string PlayerIds(int[] playerIds)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerIds"] = playerIds == null ? null : new ArrayList(playerIds);
		return MiniJSON.jsonEncode(hashtable);
	}

	/// <summary>
	/// Wraps one id under the playerId key for the two yes-or-no checks.
	/// </summary>
	private static string PlayerId(int playerId)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerId"] = playerId;
		return MiniJSON.jsonEncode(hashtable);
	}
}
