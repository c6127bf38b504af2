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

	[DllImport("sakasho", EntryPoint = "SakashoPlayerDataGetPlayerData")]
	private static extern int SakashoPlayerDataGetPlayerData(int callbackId, string json);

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
}
