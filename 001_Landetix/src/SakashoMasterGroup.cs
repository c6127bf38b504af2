/*
 * Wraps two native master-group functions the same way: the arguments become a JSON string, the
 * native entry point and callbacks go to the inherited Call helper, and the result is wrapped in a
 * SakashoAPICallContext. Listing the groups sends no arguments.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class SakashoMasterGroup : SakashoAPIBase
{
    [DllImport("sakasho", EntryPoint = "SakashoMasterGroupGetMasterGroups")] private static extern int SakashoMasterGroupGetMasterGroups(
        Int32 callbackId, string json);
    [DllImport("sakasho", EntryPoint = "SakashoMasterGroupGetMasterGroupRecords")] private static extern int SakashoMasterGroupGetMasterGroupRecords(
        Int32 callbackId, string json);

    public static SakashoAPICallContext GetMasterGroups(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
    {
        return new SakashoAPICallContext(Call(SakashoMasterGroupGetMasterGroups, string.Empty, onSuccess, onError));
    }
    public static SakashoAPICallContext GetMasterGroupRecords(string[] masterGroupNames, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
    {
        Hashtable ht = new Hashtable();
        ArrayList masterGroupNamesArray = null;
        if (masterGroupNames != null)
        {
            masterGroupNamesArray = new ArrayList();
            var namesCount = masterGroupNames.Length;
            for (int i = 0; i < namesCount; i++)
            {
                // Null entries are dropped, so {"a", null, "b"} is sent as ["a","b"].
                if (masterGroupNames[i] == null)
                {
                    continue;
                }
                masterGroupNamesArray.Add(masterGroupNames[i]);
            }
        }
        // The key is always written. A null input array stores null under masterGroupNames instead
        // of leaving the key out, and an empty array gives an empty list.
        ht["masterGroupNames"] = masterGroupNamesArray;
        string jsonString = Sakasho.JSON.MiniJSON.jsonEncode(ht);

        return new SakashoAPICallContext(Call(SakashoMasterGroupGetMasterGroupRecords, jsonString, onSuccess, onError));
    }
}
