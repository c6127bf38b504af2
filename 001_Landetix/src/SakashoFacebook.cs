using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" entry points that tie the player to a Facebook login.
/// </summary>
public class SakashoFacebook : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoFacebookGetLinkageStatus")]
	private static extern int SakashoFacebookGetLinkageStatus(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFacebookLinkWithFacebook")]
	private static extern int SakashoFacebookLinkWithFacebook(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoFacebookCreatePlayerFromFacebookToken")]
	private static extern int SakashoFacebookCreatePlayerFromFacebookToken(int callbackId, string json);

	/// <summary>
	/// Links this player with the Facebook login of accessToken; force takes the login over from
	/// another player. A login linked with another player fails with that player's "player_id" in
	/// the error's detail.
	/// </summary>
	public static SakashoAPICallContext LinkWithFacebook(string accessToken, bool force, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["accessToken"] = accessToken;
		hashtable["force"] = force;
		return new SakashoAPICallContext(Call(SakashoFacebookLinkWithFacebook, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Logs this device in as the player linked with the Facebook login of accessToken.
	/// </summary>
	public static SakashoAPICallContext CreatePlayerFromFacebookToken(string accessToken, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["accessToken"] = accessToken;
		return new SakashoAPICallContext(Call(SakashoFacebookCreatePlayerFromFacebookToken, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Tells whether this player is linked with a Facebook login ("facebook_linkage").
	/// </summary>
	public static SakashoAPICallContext GetLinkageStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoFacebookGetLinkageStatus, string.Empty, onSuccess, onError));
	}
}
