using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point of the player's achievements.
/// </summary>
public class SakashoAchievement : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoAchievementGetAchievements")]
	private static extern int SakashoAchievementGetAchievements(int callbackId, string json);

	/// <summary>
	/// Gets the "achievements" open now, each with whether the player has received its prize.
	/// </summary>
	public static SakashoAPICallContext GetAchievements(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoAchievementGetAchievements, string.Empty, onSuccess, onError));
	}
}
