using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" entry points of this device's player: the native side keeps
/// the login they make (SakashoLoginSetting.PlayerId).
/// </summary>
public class SakashoPlayer : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoPlayerCreatePlayer")]
	private static extern int SakashoPlayerCreatePlayer(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerGetPlayerStatus")]
	private static extern int SakashoPlayerGetPlayerStatus(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPlayerCreatePlayerByPassphrase")]
	private static extern int SakashoPlayerCreatePlayerByPassphrase(int callbackId, string json);

	/// <summary>
	/// Creates a new player and logs this device in as it; the answer holds its "player_id".
	/// </summary>
	public static SakashoAPICallContext CreatePlayer(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPlayerCreatePlayer, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Asks the server about this device's login; the answer holds the "player_id" (-1: none,
	/// -2: the player moved to another device), which SakashoLoginSetting.PlayerId then gives.
	/// </summary>
	public static SakashoAPICallContext GetPlayerStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPlayerGetPlayerStatus, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Logs this device in as the player who was given the passphrase (moving that player here);
	/// the answer holds its "player_id".
	/// </summary>
	public static SakashoAPICallContext CreatePlayerByPassphrase(string passphrase, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable["passphrase"] = passphrase;
		return new SakashoAPICallContext(Call(SakashoPlayerCreatePlayerByPassphrase, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
