using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point of the rankings.
/// </summary>
public class SakashoRanking : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoRankingGetRanksAroundSelf")]
	private static extern int SakashoRankingGetRanksAroundSelf(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoRankingGetRankings")]
	private static extern int SakashoRankingGetRankings(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoRankingGetTopRanks")]
	private static extern int SakashoRankingGetTopRanks(int callbackId, string json);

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

	/// <summary>
	/// Gets one page ("page" from 1, "ipp" ranks a page) of the ranking's "ranks" from the top,
	/// among all players (type 0) or this player's friends.
	/// </summary>
	public static SakashoAPICallContext GetTopRanks(uint rankingId, int type, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["rankingId"] = rankingId;
		hashtable["type"] = type;
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoRankingGetTopRanks, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets the server's "rankings": each one's id and when it opens and closes.
	/// </summary>
	public static SakashoAPICallContext GetRankings(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoRankingGetRankings, string.Empty, onSuccess, onError));
	}
}
