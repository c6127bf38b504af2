/*
 * Declares one query, IsOpen, that event types implement.
 */
namespace Landetix.Events
{
	public interface IEvent
	{
		bool IsOpen();
	}
}
