using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point that reads players' saved data.
/// </summary>
public class SakashoPlayerData : SakashoAPIBase
{
	/// <summary>
	/// The orders a player search can list its results in.
	/// </summary>
	public enum SearchOrder
	{
		rnd,
		ActivityDesc,
		MAINUNIT_STRENGTH_DESC,
	}

	[DllImport("sakasho", EntryPoint = "SakashoPlayerDataSavePlayerData")]
	private static extern int SakashoPlayerDataSavePlayerData(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerDataGetPlayerData")]
	private static extern int SakashoPlayerDataGetPlayerData(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerDataSearchForPlayer")]
	private static extern int SakashoPlayerDataSearchForPlayer(int callbackId, string json);

	/// <summary>
	/// Gets the data saved under each of names for each of playerIds.
	/// </summary>
	public static SakashoAPICallContext GetPlayerData(int[] playerIds, string[] names, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["playerIds"] = playerIds == null ? null : new ArrayList(playerIds);
		hashtable["names"] = names == null ? null : new ArrayList(names);
		return new SakashoAPICallContext(Call(SakashoPlayerDataGetPlayerData, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Keeps playerSaveData (a JSON object by name) under names. In the same request the inventory
	/// entries inventoryIds are marked received, and withCleanup drops the received entries from
	/// the inventory. The token of the last save (null: none) must come back; the answer carries
	/// the next "token".
	/// </summary>
	public static SakashoAPICallContext SavePlayerData(string[] names, string playerSaveData, int[] inventoryIds, bool withCleanup, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["names"] = new ArrayList(names);
		hashtable["playerSaveData"] = playerSaveData;
		hashtable["inventoryIds"] = inventoryIds == null ? new ArrayList() : new ArrayList(inventoryIds);
		hashtable["withCleanup"] = withCleanup;
		if (token != null) {
			hashtable["token"] = token;
		}
		return new SakashoAPICallContext(Call(SakashoPlayerDataSavePlayerData, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Searches the other players whose data criteria names lies in its bounds, and gets one page
	/// (from 1) of ipp of them in the given order, with the data they saved under names; the
	/// answer holds the "players" and the page numbers.
	/// </summary>
	public static SakashoAPICallContext SearchForPlayer(SakashoPlayerCriteria criteria, string[] names, SearchOrder order, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		if (criteria != null) {
			Hashtable condition = new Hashtable();
			condition["name"] = criteria.Name;
			condition["from"] = criteria.From;
			condition["to"] = criteria.To;
			hashtable["criteria"] = condition;
		}
		hashtable["names"] = names == null ? null : new ArrayList(names);
		hashtable["order"] = order.ToString();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoPlayerDataSearchForPlayer, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
