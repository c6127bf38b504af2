/*
 * Wraps two native invite-code functions. Each public method packs its arguments into a JSON
 * string, passes the native entry point and both callbacks to the inherited Call helper, and wraps
 * the value it returns in a SakashoAPICallContext. Fetching a code sends an empty string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class SakashoInviteCode : SakashoAPIBase
{
    [DllImport("sakasho", EntryPoint = "SakashoInviteCodeGetInviteCode")] private static extern int SakashoInviteCodeGetInviteCode(
        Int32 callbackId, string json);
    [DllImport("sakasho", EntryPoint = "SakashoInviteCodeUseInviteCode")] private static extern int SakashoInviteCodeUseInviteCode(
        Int32 callbackId, string json);

    public static SakashoAPICallContext GetInviteCode(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
    {
        return new SakashoAPICallContext(Call(SakashoInviteCodeGetInviteCode, string.Empty, onSuccess, onError));
    }
    public static SakashoAPICallContext UseInviteCode(string inviteCode, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
    {
        Hashtable ht = new Hashtable();
        // A null code leaves the key out, so the native side gets a JSON object with no inviteCode
        // entry rather than a null value.
        if (inviteCode != null){ ht["inviteCode"] = inviteCode; }
        string jsonString = Sakasho.JSON.MiniJSON.jsonEncode(ht);

        return new SakashoAPICallContext(Call(SakashoInviteCodeUseInviteCode, jsonString, onSuccess, onError));
    }
}
