using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" entry points that tie the player to a Twitter login; the
/// native side signs in to Twitter itself.
/// </summary>
public class SakashoTwitter : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoTwitterGetLinkageStatus")]
	private static extern int SakashoTwitterGetLinkageStatus(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoTwitterLinkWithTwitter")]
	private static extern int SakashoTwitterLinkWithTwitter(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoTwitterCreatePlayerFromTwitter")]
	private static extern int SakashoTwitterCreatePlayerFromTwitter(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoTwitterUnlinkTwitter")]
	private static extern int SakashoTwitterUnlinkTwitter(int callbackId, string json);

	/// <summary>
	/// Links this player with the device's Twitter login; force takes the login over from another
	/// player. A login linked with another player fails with that player's "player_id" in the
	/// error's detail.
	/// </summary>
	public static SakashoAPICallContext LinkWithTwitter(bool force, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["force"] = force;
		return new SakashoAPICallContext(Call(SakashoTwitterLinkWithTwitter, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary> Logs this device in as the player linked with the device's Twitter login. </summary>
	public static SakashoAPICallContext CreatePlayerFromTwitter(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoTwitterCreatePlayerFromTwitter, string.Empty, onSuccess, onError));
	}

	/// <summary> Unties this player from its Twitter login. </summary>
	public static SakashoAPICallContext UnlinkTwitter(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoTwitterUnlinkTwitter, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Tells whether this player is linked with a Twitter login ("twitter_linkage").
	/// </summary>
	public static SakashoAPICallContext GetLinkageStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoTwitterGetLinkageStatus, string.Empty, onSuccess, onError));
	}
}
