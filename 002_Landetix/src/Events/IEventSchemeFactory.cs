namespace Landetix.Events
{
	/// <summary>
	/// Makes the scheme of one kind of event for an event ID.
	/// </summary>
	public interface IEventSchemeFactory
	{
		IEventScheme Create(int eventId);
	}
}
