/*
 * Creates a RankMatch scheme for an event ID, registered under "RankMatch".
 */
namespace Landetix.Events.Schemes {
	public class RankMatchFactory : IEventSchemeFactory
	{
	    public RankMatchFactory ()
	    {}
		
	    public IEventScheme Create (int eventId)
	    {
	        return new RankMatch(eventId);
	    }
	}
}
