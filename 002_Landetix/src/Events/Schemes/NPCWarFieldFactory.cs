/*
 * Creates an NPCWarField scheme for an event ID, registered under "NPCWarField".
 */
namespace Landetix.Events.Schemes {
	public class NPCWarFieldFactory : IEventSchemeFactory
	{
	    public NPCWarFieldFactory ()
	    {}
		
	    public IEventScheme Create (int eventId)
	    {
	        return new NPCWarField(eventId);
	    }
	}
}
