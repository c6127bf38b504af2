using System.Runtime.InteropServices;

/// <summary>
/// The login the native library keeps for this device.
/// </summary>
public class SakashoLoginSetting
{
	[DllImport("sakasho", EntryPoint = "SakashoLoginSettingGetPlayerId")]
	private static extern int SakashoLoginSettingGetPlayerId();

	/// <summary>
	/// The logged-in player's id; -1 when no player is logged in, -2 when the player's login
	/// moved to another device.
	/// </summary>
	public static int PlayerId
	{
		get { return SakashoLoginSettingGetPlayerId(); }
	}
}
