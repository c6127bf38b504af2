namespace Landetix.GameComponent.Pvp.Model
{
	/// <summary>
	/// The label a message queue entry is sent and fetched under: PvP battle logs sent to the opponent have a
	/// label of their own, apart from the friends' help messages.
	/// </summary>
	public enum MessagePackTypes
	{
		Pvp = 2,
	}
}
