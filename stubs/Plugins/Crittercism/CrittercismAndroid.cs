// Stand-in for the Crittercism crash-report plug-in (CrittercismAndroid). Its reporting service is
// not reached from here: a handled exception is written to the standard error stream, and the log
// lines the game forwards are not kept.
using System;
using UnityEngine;

public static class CrittercismAndroid
{
    private static string appId;

    private static string username;

    public static void Init(string appID)
    {
        appId = appID;
    }

    public static void SetUsername(string name)
    {
        username = name;
    }

    public static void LogHandledException(Exception e)
    {
        Console.Error.WriteLine("[Crittercism " + appId + " " + username + "] handled exception: " + e);
    }

    public static void CallOnDebugLogCallbackHandler(string logString, string stackTrace, LogType type)
    {
    }
}
