using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point that links the player to the game's own server.
/// </summary>
public class SakashoGameServerLinkage : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoGameServerLinkageGetLinkagePlayerToken")]
	private static extern int SakashoGameServerLinkageGetLinkagePlayerToken(int callbackId, string json);

	/// <summary>
	/// Gets a short-lived token the game's server accepts as this player's login; the answer holds
	/// "sakasho_player_game_linkage_token" and "expired_at".
	/// </summary>
	public static SakashoAPICallContext GetLinkagePlayerToken(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoGameServerLinkageGetLinkagePlayerToken, string.Empty, onSuccess, onError));
	}
}
