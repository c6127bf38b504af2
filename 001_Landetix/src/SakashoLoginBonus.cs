using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" login bonus entry points: the bonuses on offer, how far the
/// player is in each, and counting today's login towards them.
/// </summary>
public class SakashoLoginBonus : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoLoginBonusGetLoginBonuses")]
	private static extern int SakashoLoginBonusGetLoginBonuses(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoLoginBonusGetLoginBonusStatuses")]
	private static extern int SakashoLoginBonusGetLoginBonusStatuses(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoLoginBonusGetLoginBonusRecord")]
	private static extern int SakashoLoginBonusGetLoginBonusRecord(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoLoginBonusIncrementLoginCount")]
	private static extern int SakashoLoginBonusIncrementLoginCount(int callbackId, string json);

	/// <summary>
	/// Gets one page (from 1) of ipp of the login bonuses open now; the answer holds
	/// "login_bonuses" and "next_page" (0: none).
	/// </summary>
	public static SakashoAPICallContext GetLoginBonuses(int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoLoginBonusGetLoginBonuses, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets the player's "statuses" in the given login bonuses.
	/// </summary>
	public static SakashoAPICallContext GetLoginBonusStatuses(int[] loginBonusIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoLoginBonusGetLoginBonusStatuses, LoginBonusIds(loginBonusIds), onSuccess, onError));
	}

	/// <summary>
	/// Counts today's login in each of the given login bonuses (once a day); the answer holds the
	/// new "statuses" and the "items" given for the days reached.
	/// </summary>
	public static SakashoAPICallContext IncrementLoginCount(int[] loginBonusIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoLoginBonusIncrementLoginCount, LoginBonusIds(loginBonusIds), onSuccess, onError));
	}

	/// <summary>
	/// Gets the login bonus of the id as "login_bonus", with one page (from 1) of ipp of its
	/// "prizes" when withPrizes, else none.
	/// </summary>
	public static SakashoAPICallContext GetLoginBonusRecord(int loginBonusId, bool withPrizes, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["loginBonusId"] = loginBonusId;
		hashtable["withPrizes"] = withPrizes;
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoLoginBonusGetLoginBonusRecord, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	private static string LoginBonusIds(int[] loginBonusIds)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["loginBonusIds"] = loginBonusIds == null ? null : new ArrayList(loginBonusIds);
		return MiniJSON.jsonEncode(hashtable);
	}
}
