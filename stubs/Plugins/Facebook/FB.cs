// Stand-in for the Facebook SDK plug-in (FB, FBResult, Facebook.HttpMethod and its delegates).
// It is a sign-in service, so it is not rebuilt: nobody is ever logged in unless a test's own call
// sets IsLoggedIn, Login always answers with an error, and the Graph API, which has no server
// here, answers every call with an error.
using System.Collections.Generic;
using Facebook;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }
}

/// <summary>What a Facebook call answers: the response text or picture, or an error message.</summary>
public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Error { get; private set; }

    public string Text { get; private set; }

    public UnityEngine.Texture2D Texture { get; private set; }
}

public static class FB
{
    /// <summary>The application's id; this stand-in has none.</summary>
    public static string AppId { get; } = "";

    /// <summary>False unless a test sets it, with UserId and AccessToken.</summary>
    public static bool IsLoggedIn { get; set; }

    public static string UserId { get; set; } = "";

    public static string AccessToken { get; set; } = "";

    /// <summary>Initialising needs no server, so it completes at once.</summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    /// <summary>No sign-in service is reachable, so every login fails and nobody is logged in.</summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        if (callback != null)
        {
            callback(new FBResult(null, "Facebook login is not available"));
        }
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
        AccessToken = "";
    }

    /// <summary>No Graph API server is reachable: every call answers with an error.</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        if (callback != null)
        {
            callback(new FBResult(null, IsLoggedIn ? "The Graph API is not reachable" : "Not logged in"));
        }
    }
}
