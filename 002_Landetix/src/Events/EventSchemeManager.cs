/*
 * Maps scheme names from master data to factories and creates event schemes through them. The
 * static constructor fills the registry once with three names, so supporting a new scheme means
 * adding its factory there.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Landetix.Events.Schemes;

namespace Landetix.Events {
public class EventSchemeManager
{
    private static Dictionary<string, IEventSchemeFactory> eventSchemeFactories;
    
    static EventSchemeManager ()
	{
        eventSchemeFactories = new Dictionary<string, IEventSchemeFactory>(){
            {"NPCWarField", new NPCWarFieldFactory()},
            {"Pvp", new PvpFactory()},
            {"RankMatch", new RankMatchFactory()},
        };
	}

	public EventSchemeManager ()
	{}
	
    public static IEventSchemeFactory GetEventSchemeFactory(string schemeName)
    {
        // Lookup is by exact, case-sensitive name; a null name makes ContainsKey throw
        // ArgumentNullException.
        if (!eventSchemeFactories.ContainsKey(schemeName)) {
            Debug.LogWarning(string.Format("The specified scheme \"{0}\" is not found.", schemeName));
            return null;
        }
        return eventSchemeFactories[schemeName];
    }

    public static IEventScheme CreateEventScheme(string schemeName, int eventId)
    {
        // The null from an unknown name becomes an exception carrying both the name and the event
        // ID.
        var factory = GetEventSchemeFactory(schemeName);
        if (factory == null) {
            throw new System.Exception(string.Format(
                "Can't create EventScheme. [name={0}, id={1}]",
                schemeName,
                eventId
            ));
        }
        return factory.Create(eventId);
    }

}
}
