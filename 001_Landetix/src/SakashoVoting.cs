/*
 * Exposes voting operations of the native sakasho library to Unity code. Each public method packs
 * its arguments into a Hashtable, encodes it as JSON with MiniJSON, and hands the matching native
 * entry point, the JSON and the success and error callbacks to SakashoAPIBase.Call. The integer
 * that Call returns is wrapped in a SakashoAPICallContext for the caller. Null string arguments
 * are left out of the JSON, while integer arguments are always written.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SakashoVoting : SakashoAPIBase
{
	/// <summary>
	/// Every native entry point takes a callback id and a JSON string; callers never pass the id
	/// themselves, because the function is given to SakashoAPIBase.Call, which makes the actual
	/// call.
	/// </summary>
	[DllImport("sakasho")]
    private static extern int SakashoVotingGetActiveSchedules(int callbackId, string json);

    [DllImport ("sakasho")]
    private static extern int SakashoVotingGetActiveSchedulesByKeys(int callbackId, string json);

    [DllImport("sakasho")]
    private static extern int SakashoVotingGetVoteCounts(int callbackId, string json);

    [DllImport ("sakasho")]
    private static extern int SakashoVotingVote(int callbackId, string json);

    [DllImport ("sakasho")]
    private static extern int SakashoVotingGetMyVoteCounts(int callbackId, string json);

	/// <summary>
	/// This request has no parameters, so it sends string.Empty rather than an encoded empty
	/// object.
	/// </summary>
	public static SakashoAPICallContext GetActiveSchedules(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError) {
		return new SakashoAPICallContext (SakashoAPIBase.Call (SakashoVotingGetActiveSchedules, string.Empty, onSuccess, onError));
	}

    public static SakashoAPICallContext GetActiveSchedulesByKeys(string[] uniqueKeys, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError) {
        System.Collections.Hashtable hash = new System.Collections.Hashtable ();
        System.Collections.ArrayList arrlist = null;
        // A null array still produces a uniqueKeys entry, with a null value; only a non-null array
        // is copied into an ArrayList.
        if (uniqueKeys != null) {
            arrlist = new System.Collections.ArrayList ();
            int len_uk = uniqueKeys.Length;
            for (int i_uk = 0; i_uk < len_uk; i_uk++) {
                // Null elements are dropped, so {"a", null, "b"} is sent as ["a","b"].
                if (uniqueKeys [i_uk] != null) {
                    arrlist.Add (uniqueKeys [i_uk]);
                }
            }
        }
        hash ["uniqueKeys"] = arrlist;
        string json = Sakasho.JSON.MiniJSON.jsonEncode(hash);
        return new SakashoAPICallContext (SakashoAPIBase.Call (SakashoVotingGetActiveSchedulesByKeys, json, onSuccess, onError));
    }

	public static SakashoAPICallContext GetVoteCounts(string uniqueKey, int fromDatetimeUnixtime, int toDatetimeUnixtime, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError) {
		System.Collections.Hashtable hash = new System.Collections.Hashtable ();
		// A null key is left out of the JSON, while both time bounds are always written, even when
		// they are zero.
		if (uniqueKey != null) { hash ["uniqueKey"] = uniqueKey; }
		hash ["fromDatetimeUnixtime"] = fromDatetimeUnixtime;
		hash ["toDatetimeUnixtime"] = toDatetimeUnixtime;
		string json = Sakasho.JSON.MiniJSON.jsonEncode(hash);
		return new SakashoAPICallContext (SakashoAPIBase.Call (SakashoVotingGetVoteCounts, json, onSuccess, onError));
	}

    /// <summary>
    /// uniqueKey and boxKey are each written only when non-null; currencyId and numOfVotes are
    /// always written.
    /// </summary>
    public static SakashoAPICallContext Vote(string uniqueKey, string boxKey, int currencyId, int numOfVotes, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError) {
		System.Collections.Hashtable hash = new System.Collections.Hashtable ();
		if (uniqueKey != null) { hash ["uniqueKey"] = uniqueKey; }
		if (boxKey != null) { hash ["boxKey"] = boxKey; }
		hash ["currencyId"] = currencyId;
		hash ["numOfVotes"] = numOfVotes;
		string json = Sakasho.JSON.MiniJSON.jsonEncode(hash);
		return new SakashoAPICallContext (SakashoAPIBase.Call (SakashoVotingVote, json, onSuccess, onError));
	}
    
    /// <summary>
    /// With a null key the JSON is an empty object.
    /// </summary>
    public static SakashoAPICallContext GetMyVoteCounts(string uniqueKey, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError) {
		System.Collections.Hashtable hash = new System.Collections.Hashtable ();
		if (uniqueKey != null) { hash ["uniqueKey"] = uniqueKey; }
		string json = Sakasho.JSON.MiniJSON.jsonEncode(hash);
		return new SakashoAPICallContext (SakashoAPIBase.Call (SakashoVotingGetMyVoteCounts, json, onSuccess, onError));
	}
}
