namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// The two units of a rank match deck by their unit IDs: the front unit is the first, the back unit the second.
	/// </summary>
	public enum RmcPositionType : byte
	{
		Front = 1,
		Back = 2,
	}
}
