/*
 * Creates a Pvp scheme for an event ID when requested.
 */
namespace Landetix.Events.Schemes {
	public class PvpFactory : IEventSchemeFactory
	{
	    public PvpFactory ()
	    {}
		
	    public IEventScheme Create (int eventId)
	    {
	        return new Pvp(eventId);
	    }
	}
}
