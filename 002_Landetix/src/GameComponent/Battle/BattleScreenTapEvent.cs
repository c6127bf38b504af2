namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// What BattleScreenTapDetection saw on the screen: a press, a held press, or a release.
	/// </summary>
	public enum BattleScreenTapEvent
	{
		TAP,
		TAP_CONTINUOUS,
		RELEASE,
	}
}
