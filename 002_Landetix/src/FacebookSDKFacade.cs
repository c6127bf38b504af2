/*
 * Wraps the Facebook Unity SDK behind static calls, each of which first runs a shared
 * initialization step and then forwards to a private method on one hidden component instance.
 * Initialization is skipped once the static flag says the SDK is ready, and fails at once when the
 * device has no network. Graph API results come back through SDK callbacks, are checked for an
 * error string, parsed with MiniJSON and handed to caller delegates as a bool or a
 * FacebookResponseState. Granted permissions are kept in an instance set that login fills,
 * permission queries may reuse, and logout clears. Login is staged: a basic login first, then a
 * login with the requested scope only if the granted set lacks it, driven by a coroutine on the
 * hidden component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

/// <summary>
/// FacebookのSDK機能を組み合わせたFacade
/// </summary>
public class FacebookSDKFacade : MonoBehaviour
{
    //= FacebookSDKFacade Setting =====================================================================
    private static FacebookSDKFacade instance;
    /// <summary>
    /// Static so it outlives any one component; it is set true only in SetInit after FB.Init
    /// reports back, and nothing here sets it back, so later calls skip FB.Init for the rest of the
    /// run.
    /// </summary>
    private static bool initialized = false;
    private FacebookSDKFacade(){}

    #region Singleton Object
    /// <summary>
    /// シングルトンオブジェクト.
    /// </summary>
    public static FacebookSDKFacade Instance
    {
        get
        {
            // The component is created lazily on first access; HideAndDontSave keeps its
            // GameObject out of the hierarchy and alive across scene loads, and this MonoBehaviour
            // is what hosts LoginCoroutine through StartCoroutine.
            if(instance == null)
            {
                var facadeObject = new GameObject("_FacebookSDKFacade");
                instance = facadeObject.AddComponent<FacebookSDKFacade>();
                facadeObject.hideFlags = HideFlags.HideAndDontSave;

            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Public entry that only reports whether the SDK is ready; every other public call runs the
    /// same step itself, so calling this first is not required.
    /// </summary>
    public static void Initialize(OnInitializedDelegate callback)
    {
        Instance.FacebookInitialize(callback);
    }
    private void FacebookInitialize(OnInitializedDelegate callback)
    {
        // When already ready, the callback runs synchronously before this method returns, so
        // caller code after the call runs after the callback.
        if (initialized)
        {
            callback(true);
            return;
        }

        // With no network the SDK is not touched and the flag stays false, so a later call tries
        // FB.Init again once the device is reachable.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(false);
            return;
        }

        initialized = false;
        // FB.Init finishes asynchronously; the caller's callback only runs from SetInit, and
        // OnHideUnity is passed as the SDK's hide-Unity handler.
        FB.Init(() => {
            SetInit(callback);
        }, OnHideUnity);
    }
    private void SetInit(OnInitializedDelegate callback)
    {
        Trace("FacebookSDKFacade: SetInit");
        initialized = true;
        // An existing session is only traced here; the callback reports true whether or not the
        // user is logged in.
        if(FB.IsLoggedIn)
        {
            Trace("FacebookSDKFacade: Already logged in");
        }
        callback(true);
    }
    private void OnHideUnity(bool isGameShown)
    {
        Trace("FacebookSDKFacade: OnHideUnity");
    }

    /// <summary>
    /// Runs initialization, then InternalLogin, which may finish without any login dialog when the
    /// session already holds every name in scope.
    /// </summary>
    public static void Login(string scope = "email,publish_actions", OnLoginCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalLogin(scope, callback);
            }
            else
            {
                callback(FacebookResponseState.Failed);
            }
        });
    }

    /// <summary>
    /// Reports true only when initialization succeeds, the user is logged in, and every
    /// comma-separated name in scope is in the granted set; it goes through the cache, so a set
    /// fetched earlier is reused without a new request.
    /// </summary>
    public static void HasPermissions(string scope, OnHasPermissionsCompleteDelegate callback)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if (!succeeded)
            {
                callback(false);
                return;
            }
            if (IsLoggedIn() == false)
            {
                callback(false);
                return;
            }
            
			// The subset result from the cached check is passed through; the permission set itself
			// is dropped.
			Instance.InternalContainsPermissionsWithCache(scope, (bool _succeeded, HashSet<string> permissions) =>{
                callback(_succeeded);
            });
        });
    }

    /// <summary>
    /// If initialization fails nothing happens and no result is reported.
    /// </summary>
    public static void Logout()
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalLogout();
            }
        });
    }
    /// <summary>
    /// Hands the caller the cached granted set when one exists, otherwise fetches /me/permissions
    /// and fills the cache first.
    /// </summary>
    public static void GetPermissions(OnGetPermissionsCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalGetPermissionsWithCache(callback);
            }
            else if (callback != null)
            {
                callback(false, null);
            }
        });
    }

    /// <summary>
    /// These three read SDK state directly and do not run the initialization step.
    /// </summary>
    public static bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public static string UserId()
    {
        return FB.UserId;
    }
    public static string AccessToken()
    {
        return FB.AccessToken;
    }

    public static void GetName(string facebookID, OnGetNameComplete callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalGetName(facebookID, callback);
            }
            else
            {
                callback(FacebookResponseState.Failed);
            }
        });
    }
    public static void PostScore(int score, OnPostScoreCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalPostScore(score, callback);
            }
            else
            {
                callback(false);
            }
        });
    }
    public static void FriendScores(OnLoadScores callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalFriendScores(callback);
            }
            else
            {
                callback(false);
            }
        });
    }
    public static void PlayerScore(string facebookID, OnGetPlayerScoreCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalPlayerScore(facebookID, callback);
            }
            else
            {
                callback(FacebookResponseState.Failed);
            }
        });
    }
    public static void DeletePlayerScore(string facebookID, OnDeletePlayerScoreCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalDeletePlayerScore(facebookID, callback);
            }
            else
            {
                callback(false);
            }
        });
    }
    public static void GetPictureTexture(string facebookID, int? width = null, int? height = null, string type = null, OnGetPictureTextureCompleteDelegate callback = null)
    {
        Instance.FacebookInitialize((bool succeeded) =>{
            if(succeeded)
            {
                Instance.InternalGetPictureTexture(facebookID, width, height, type, callback);
            }
            else
            {
                callback(false);
            }
        });
    }

    /// <summary>
    /// Builds a relative Graph path; for example id "12345", width 100, no height, type "square"
    /// gives "/12345/picture?g&amp;width=100&amp;type=square", while no options give just
    /// "/12345/picture".
    /// </summary>
    private static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        string url = string.Format("/{0}/picture", facebookID);
        string arguments = (width != null) ? "&width=" + width.ToString() : string.Empty;
        arguments += (height != null) ? "&height=" + height.ToString() : string.Empty;
        // An empty but non-null type still adds "&type=" with no value, which makes arguments
        // non-empty.
        arguments += (type != null) ? "&type=" + type : string.Empty;

        if(arguments != string.Empty)
        {
            url = url + "?g" + arguments;
        }
        return url;
    }

    private void Trace(string message)
    {
        // Log output is limited to debug builds, so release builds log nothing through this
        // method.
        if (Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Two paths: an existing session is checked against scope with a fresh server query, while a
    /// new session starts with a basic_info login and asks for scope only afterwards.
    /// </summary>
    private void InternalLogin(string scope = "email,publish_actions", OnLoginCompleteDelegate callback = null)
    {
        Trace("FacebookSDKFacade: InternalLogin");

        if (FB.IsLoggedIn)
        {
            // If every scope name is already granted, the cache is refreshed and success is
            // reported without showing any login UI; otherwise a login for the full scope is
            // requested.
            InternalContainsPermissions(scope, (bool succeeded,HashSet<string> permissions) => {
                if(succeeded)
                {
                    RewritePermissionsCache(permissions);
                    if(callback!=null)
                    {
                        callback(FacebookResponseState.Succeeded, FB.UserId);
                    }
                }
                else
                {
                    FB.Login(scope, result =>
                    {
                        InternalOnLoginComplete(result, scope, callback);
                    });
                }
            });
        }
        else
        {
            // The requested scope rides along to the completion handler, which decides whether a
            // second login is needed.
            FB.Login("basic_info", result =>
            {
                InternalOnLoginCompleteBasicInfo(result, scope, callback);
            });
        }
    }
    /// <summary>
    /// Always queries the server, never the cache; on a failed query the callback gets false with a
    /// null set.
    /// </summary>
    private void InternalContainsPermissions(string scope = "email,publish_actions", OnContainsPermissionsCompleteDelegate callback = null)
    {
        Trace("FacebookSDKFacade: InternalContainsPermissions");
        var targetScopes = createHashSet(scope);
        
        InternalGetPermissions((bool succeeded, HashSet<string> permissions) => {
            if (!succeeded)
            {
                callback(false);
                return;
            }
            
            // For example scope "email,publish_actions" against a granted set {email,
            // public_profile} is false, because publish_actions is missing.
            bool check = targetScopes.IsSubsetOf(permissions);
            callback(check, permissions);
        });
    }
    /// <summary>
    /// Same check as InternalContainsPermissions, but the granted set comes from the cache when it
    /// is present.
    /// </summary>
    private void InternalContainsPermissionsWithCache(string scope = "email,publish_actions", OnContainsPermissionsCompleteDelegate callback = null)
    {
        Trace("FacebookSDKFacade: InternalContainsPermissionsWithCache");
        var targetScopes = createHashSet(scope);
        
        InternalGetPermissionsWithCache((bool succeeded, HashSet<string> permissions) => {
            if (!succeeded)
            {
                callback(false);
                return;
            }
            
            bool check = targetScopes.IsSubsetOf(permissions);
            callback(check, permissions);
        });
    }
    /// <summary>
    /// Splits on commas and strips every space, so "email, publish_actions" becomes {email,
    /// publish_actions}; an empty scope yields a set holding one empty string, and repeated names
    /// collapse to one entry.
    /// </summary>
    private HashSet<string> createHashSet(string scope)
    {
        string[] scopes = scope.Split(',');
        var targetScopes = new HashSet<string>();
        foreach (var tmp in scopes)
        {
            targetScopes.Add(tmp.Replace(" ", string.Empty));
        }
        return targetScopes;
    }

    private void InternalLogout()
    {
        Trace("FacebookSDKFacade: InternalLogout");
        // The cache is cleared before logging out so the next permission check fetches a fresh
        // set.
        DeletePermissionCache();
        FB.Logout();
    }
    /// <summary>
    /// Any non-empty Error counts as failure; on success the JSON body is reduced to the set of
    /// granted permission names.
    /// </summary>
    private void InternalGetPermissions(OnGetPermissionsCompleteDelegate callback = null)
    {
        FB.API("/me/permissions", HttpMethod.GET,
        result =>
        {
            if (result.Error != null && result.Error.Length > 0)
            {
                Trace("FacebookSDKFacade: OnInternalGetPermissions(ERROR)" + result.Error);
                
                if (callback != null)
                {
                    callback(false, null);
                }
                return;
            }
            else
            {
                Trace("FacebookSDKFacade: " + result.Text);
                HashSet<string> grantedPermissions = DeserializePermissions(result.Text);
                callback(true, grantedPermissions);
            }
        }
        );
    }
    /// <summary>
    /// A null cache means no set has been fetched yet; the first call fills it, and later calls
    /// answer synchronously from it.
    /// </summary>
    private void InternalGetPermissionsWithCache(OnGetPermissionsCompleteDelegate callback = null)
    {
        if (activePermissions == null)
        {
            InternalGetPermissions((bool succeeded, HashSet<string> permissions) => {
                if (!succeeded)
                {
                    if (callback != null)
                        callback(false);
                    return;
                }
                RewritePermissionsCache(permissions);
                if (callback != null)
                    callback(true, activePermissions);
            });
        }
        else if (callback != null)
        {
            callback(true, activePermissions);
        }
    }

    /// <summary>
    /// Null until the first permission fetch or login, and set back to null by logout.
    /// </summary>
    private HashSet<string> activePermissions;
    /// <summary>
    /// Contents are copied into the existing set instead of replacing it, so references already
    /// handed out stay current.
    /// </summary>
    private void RewritePermissionsCache(HashSet<string> permissions)
    {
        if (activePermissions == null)
        {
            activePermissions = new HashSet<string>();
        }
        
        activePermissions.Clear();
        foreach (var tmp in permissions)
        {
            activePermissions.Add(tmp);
        }
    }
    private void DeletePermissionCache()
    {
        activePermissions = null;
    }
    private void InternalGetName(string facebookID, OnGetNameComplete callback = null)
    {
        Trace("FacebookSDKFacade: InternalGetName");
        FB.API("/" + facebookID, HttpMethod.GET, result =>
        {
            InternalOnGetName(result, callback);
        }
        );
    }
    private void InternalPostScore(int score, OnPostScoreCompleteDelegate callback = null)
    {
        // The score travels as a string form field on the POST to /me/scores.
        var scoreData = new Dictionary<string, string>();
        scoreData["score"] = score.ToString();
        FB.API("/me/scores", HttpMethod.POST, result =>
        {
            InternalOnPostScoreCompleted(result, callback);
        },
        scoreData);
    }
    private void InternalFriendScores(OnLoadScores callback = null)
    {
        // Reads scores under the application's own id, so the result lists the app's scores rather
        // than one user's.
        FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, result =>
        {
            InternalOnLoadScores(result, callback);
        }
        );
    }
    private void InternalPlayerScore(string facebookID, OnGetPlayerScoreCompleteDelegate callback = null)
    {
        FB.API("/" + facebookID + "/scores", HttpMethod.GET, result =>
        {
            InternalOnGetPlayerScore(result, callback);
        }
        );
    }
    private void InternalDeletePlayerScore(string facebookID, OnDeletePlayerScoreCompleteDelegate callback = null)
    {
        FB.API("/" + facebookID + "/scores", HttpMethod.DELETE, result =>
        {
            InternalOnDeletePlayerScore(result, callback);
        }
        );
    }
    private void InternalGetPictureTexture(string facebookID, int? width = null, int? height = null, string type = null, OnGetPictureTextureCompleteDelegate callback = null)
    {
        FB.API(GetPictureURL(facebookID, width, height, type), HttpMethod.GET, result =>
        {
            InternalOnGetPictureTexture(result, callback);
        }
        );
    }
    /// <summary>
    /// Succeeds only when the response object has a "name" key; an error string or a missing key
    /// both report Failed.
    /// </summary>
    private void InternalOnGetName(FBResult result, OnGetNameComplete callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnGetName(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(FacebookResponseState.Failed);
            }
            return;
        }

        var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
        object ruleName;
        if (responseObject.TryGetValue("name", out ruleName))
        {
            if (callback != null)
            {
                callback(FacebookResponseState.Succeeded, (string)ruleName);
            }
            return;
        }
        if (callback != null)
        {
            callback(FacebookResponseState.Failed);
        }
    }

    private void InternalOnLoadScores(FBResult result, OnLoadScores callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnLoadScores(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        // A response without a "data" key still counts as success, with an empty list.
        List<object> scores = DeserializeScores(result.Text);
        if (callback != null)
        {
            callback(true, scores);
        }
    }

    private void InternalOnGetPlayerScore(FBResult result, OnGetPlayerScoreCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnGetPlayerScore(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(FacebookResponseState.Failed);
            }
            return;
        }
        // Only the first entry is used; its score goes through ToString and int.Parse, so a JSON
        // number 1200 becomes 1200.
        List<object> scores = DeserializeScores(result.Text);
        if (scores.Count > 0)
        {
            Dictionary<string, object> entry = (Dictionary<string, object>)scores[0];
            if (callback != null)
            {
                callback(FacebookResponseState.Succeeded, int.Parse(entry["score"].ToString()));
            }
        }
        else
        {
            // An empty data list gives NoScore, which keeps "no score yet" apart from a failed
            // request.
            if (callback != null)
            {
                callback(FacebookResponseState.NoScore);
            }
        }
    }

    private void InternalOnDeletePlayerScore(FBResult result, OnDeletePlayerScoreCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnDeletePlayerScore(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        Trace("FacebookSDKFacade: delete score succeeded");
        if (callback != null)
        {
            callback(true);
        }
    }
    /// <summary>
    /// The default scope here contains a space, which createHashSet strips before comparing.
    /// </summary>
    private void InternalOnLoginCompleteBasicInfo(FBResult result, string scope = "email, publish_actions", OnLoginCompleteDelegate callback = null)
    {
        Trace("FacebookSDKFacade: InternalOnLoginCompleteBasicInfo");
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnLoginCompleteBasicInfo(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(FacebookResponseState.Failed);
            }
            return;
        }
        // No error but still not logged in means the user left the dialog, which is reported as
        // Cancelled, not Failed.
        if (FB.IsLoggedIn == false)
        {
            if (callback != null)
            {
                callback(FacebookResponseState.Cancelled);
            }
            return;
        }
        StartCoroutine(LoginCoroutine(result, scope, callback));
    }

    /// <summary>
    /// Checks the requested scope against the cached set after the basic login; if it is covered
    /// the login completes, otherwise a second FB.Login asks for the full scope.
    /// </summary>
    private IEnumerator LoginCoroutine(FBResult result, string scope, OnLoginCompleteDelegate callback)
    {
        bool isDone = false;
        bool loginCompleted = false;
        InternalContainsPermissionsWithCache(scope, (bool succeeded, HashSet<string> permissions) => {
            // These lines use Debug.Log directly, so the granted names are logged in every build,
            // not only debug builds.
            if (permissions != null)
            {
                foreach(var p in permissions)
                {
                    Debug.Log(p);
                }
            }
            if(succeeded)
            {
                InternalOnLoginComplete(result, scope, callback);
                isDone = true;
                loginCompleted = true;
            }
            else
            {
                isDone = true;
            }
        });
        // Polls once per frame until the permission check reports back; when the cache answered
        // synchronously the loop is skipped.
        while (!isDone)
        {
            yield return null;
        }
        if(loginCompleted)
        {
            yield break;
        }
        // One more frame passes before the second login request is sent.
        yield return 0;
        FB.Login(scope, (_result) =>
        {
            InternalOnLoginComplete(_result, scope, callback);
        });
    }

    /// <summary>
    /// After any login, permissions are fetched again without the cache; if any scope name is
    /// missing the result is Cancelled, so declining a permission reads as a cancel.
    /// </summary>
    private void InternalOnLoginComplete(FBResult result, string scope, OnLoginCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnLoginComplete(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(FacebookResponseState.Failed);
            }
            return;
        }
        InternalContainsPermissions(scope, (bool succeeded, HashSet<string> permissions) =>{
            if (!succeeded)
            {
                if (callback != null)
                {
                    callback(FacebookResponseState.Cancelled);
                }
                return;
            }
            RewritePermissionsCache(permissions);
            
            if (callback != null)
            {
                callback(FacebookResponseState.Succeeded, FB.UserId);
            }
        });
    }
    /// <summary>
    /// A response whose "cancelled" value is true reports Cancelled; otherwise the request id and
    /// recipient ids are parsed and reported, each defaulting to 0 or an empty list when absent.
    /// </summary>
    private void InternalOnInviteFriendsComplete(FBResult result, OnOpenInviteFriendsCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: InternalOnInviteFriendsComplete(ERROR)" + result.Error);
            
            if (callback != null)
            {
                callback(FacebookResponseState.Failed, 0, null);
            }
            return;
        }
        
        var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
        
        object resultRequest;
        
        if (responseObject.TryGetValue("cancelled", out resultRequest))
        {
            if ((bool)resultRequest)
            {
                if (callback != null)
                {
                    callback(FacebookResponseState.Cancelled, 0, null);
                }
                return;
            }
        }
        
        long request = 0;
        List<long> toIds = new List<long>();
        parseInviteFriendRequest(responseObject, ref request, ref toIds);

        if (callback != null)
        {
            callback(FacebookResponseState.Succeeded, request, toIds);
        }
        return;
    }
    /// <summary>
    /// Fills the ref arguments in place; for example {"request":"77","to":["10","11"]} sets request
    /// to 77 and adds 10 and 11 to the list.
    /// </summary>
    private void parseInviteFriendRequest(Dictionary<string, object> responseObject, ref long request, ref List<long> castLongTo)
    {

        object resultRequest;
        object resultTo;
        if (responseObject.TryGetValue("request", out resultRequest))
        {
            request = long.Parse((string)resultRequest);
        }
        
        List<object> to = new List<object>();
        if (responseObject.TryGetValue("to", out resultTo))
        {
            to = (List<object>)resultTo;
            // Each element of "to" is cast to string before long.Parse, so the ids must arrive as
            // JSON strings.
            foreach(string toStr in to)
            {
                castLongTo.Add(long.Parse(toStr));
            }
        }
    }


    private void InternalOnPostScoreCompleted(FBResult result, OnPostScoreCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnPostScoreComplete(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        Trace("FacebookSDKFacade: post score succeeded");
        if (callback != null)
        {
            callback(true);
        }
    }
    /// <summary>
    /// Mirrors the invite handler: a true "cancelled" value reports Cancelled, otherwise the post
    /// id is reported, or an empty string when the response has no "id".
    /// </summary>
    private void InternalOnPostOnFeedComplete(FBResult result, OnPostFeedCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: PostOnFeedComplete(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(FacebookResponseState.Failed);
            }
            return;
        }
        Trace(result.Text);

        var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
        object resultObject;
        if (responseObject.TryGetValue("cancelled", out resultObject))
        {
            if ((bool)resultObject)
            {
                if (callback != null)
                {
                    callback(FacebookResponseState.Cancelled);
                }
                return;
            }
        }
        object idObject;
        string resultID = string.Empty;
        if(responseObject.TryGetValue ("id", out idObject))
        {
           resultID = (string)idObject;
        }

        Trace("FacebookSDKFacade: post on feed succeeded");
        if (callback != null)
        {
            callback(FacebookResponseState.Succeeded, resultID);
        }
    }
    /// <summary>
    /// The picture request is read as an image, and the texture comes straight from the result.
    /// </summary>
    private void InternalOnGetPictureTexture(FBResult result, OnGetPictureTextureCompleteDelegate callback = null)
    {
        if (result.Error != null && result.Error.Length > 0)
        {
            Trace("FacebookSDKFacade: OnGetPictureTextureComplete(ERROR)" + result.Error);
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        Trace("FacebookSDKFacade: OnGetPictureTextureComplete succeeded");
        if (callback != null)
        {
            callback(true, result.Texture);
        }
    }


    /// <summary>
    /// Returns the "data" list of the response object, or an empty list when the key is missing.
    /// </summary>
    private static List<object> DeserializeScores(string response)
    {
        var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
        object result;
        List<object> scoresList = new List<object>();
        if (responseObject.TryGetValue("data", out result))
        {
            scoresList = (List<object>)result;
        }
        return scoresList;
    }
    /// <summary>
    /// For data [{permission:email,status:granted},{permission:user_likes,status:declined}] the
    /// result is {email}; any status other than "granted" is left out.
    /// </summary>
    private static HashSet<string> DeserializePermissions(string response)
    {
        HashSet<string> grantedPermissions = new HashSet<string>();
        
        var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
        object result;
        List<object> scoresList = new List<object>();
        if (responseObject.TryGetValue("data", out result))
        {
            scoresList = (List<object>)result;
        }
        foreach (var scoreData in scoresList)
        {
            var entry = (Dictionary<string, object>)scoreData;
            string permission = string.Empty;
            bool hasGranted = false;
            // Keys are matched by name in any order, so an entry's status may come before or after
            // its permission.
            foreach (KeyValuePair<string, object> pair in entry)
            {
                if (pair.Key.ToString() == "permission")
                {
                    permission = pair.Value.ToString();
                }
                if (pair.Key.ToString() == "status" &&
                    pair.Value.ToString() == "granted")
                {
                    hasGranted = true;
                }
            }
            // A granted entry with no "permission" key adds an empty string to the set.
            if (hasGranted)
            {
                grantedPermissions.Add(permission);
            }
        }
        return grantedPermissions;
    }

    /// <summary>
    /// NoScore is reported only by the single-player score lookup; Cancelled covers abandoned
    /// logins, declined permissions and cancelled dialogs.
    /// </summary>
    public enum FacebookResponseState
    {
        Cancelled = 0,
        Succeeded = 1,
        Failed    = 2,
        NoScore   = 3,

    };

    /**
     * Delegates
     */
    public delegate void OnInitializedDelegate(bool succeeded);
    /// <summary>
    /// The user id is filled only on Succeeded; other states leave the default empty string.
    /// </summary>
    public delegate void OnLoginCompleteDelegate(FacebookResponseState state, string userId = "");
    public delegate void OnHasPermissionsCompleteDelegate(bool succeeded);
    private delegate void OnContainsPermissionsCompleteDelegate(bool succeeded, HashSet<string> permissions = null);
    public delegate void OnGetPermissionsCompleteDelegate(bool succeeded, HashSet<string> permissions = null);
    public delegate void OnGetNameComplete(FacebookResponseState state, string name = "");
    /// <summary>
    /// The request id and recipient list are filled only on Succeeded, with 0 and null otherwise.
    /// </summary>
    public delegate void OnOpenInviteFriendsCompleteDelegate(FacebookResponseState state, long fromId = 0, List<long> toIds = null);
    public delegate void OnPostScoreCompleteDelegate(bool succeeded);
    public delegate void OnPostFeedCompleteDelegate(FacebookResponseState state, string id = "");
    public delegate void OnLoadScores(bool succeeded, List<object> scores = null);
    public delegate void OnGetPlayerScoreCompleteDelegate(FacebookResponseState state, int score = 0);
    public delegate void OnDeletePlayerScoreCompleteDelegate(bool succeeded);
    public delegate void OnGetPictureTextureCompleteDelegate(bool succeeded, Texture2D texture = null);

}
