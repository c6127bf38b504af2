using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point of the rankings.
/// </summary>
public class SakashoRanking : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoRankingGetRanksAroundSelf")]
	private static extern int SakashoRankingGetRanksAroundSelf(int callbackId, string json);

	/// <summary>
	/// Gets the "ranks" of the ranking around this player: from players before it to "to" after it,
	/// among all players (type 0) or its friends.
	/// </summary>
	public static SakashoAPICallContext GetRanksAroundSelf(uint rankingId, int type, int from, int to, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["rankingId"] = rankingId;
		hashtable["type"] = type;
		hashtable["from"] = from;
		hashtable["to"] = to;
		return new SakashoAPICallContext(Call(SakashoRankingGetRanksAroundSelf, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
