/*
 * Defines the Pvp event scheme. Initialize adds a battle power notification strategy for the user.
 * EventName finds the scenario title through the PvpEventMaster and ScenarioMaster tables in
 * HeapManager and caches the entry once it is found.
 */
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Ranking;
using TeldaRel.Transaction;
using Landetix.PushStrategy;
using Landetix.GameComponent.Common;
using Landetix.Events.Common;
using System.Runtime.CompilerServices;

namespace Landetix.Events.Schemes {
public class Pvp : EventSchemeBase
{
	private const EventSchemeType type = EventSchemeType.Pvp;

	public Pvp (int eventID): base(eventID)
	{}

	public override EventSchemeType Type { 
		get { return Pvp.type; }
	}

	public override void Initialize ()
	{
		var userModel = ModelFacade.Get<UserModel>();
		var strategy = new BattlePowerLocalNotificationStrategy(userModel);
		Singleton<LocalNotificationManager>.Instance.AddStrategy(strategy);
	}

    private ScenarioMasterEntry scenarioMaster = null;
    public override string EventName()
    {
        if (this.scenarioMaster != null)
        {
            return this.scenarioMaster.Title;
        }

        var pvpEventMaster = (PvpEventMaster)HeapManager.Get(typeof(PvpEventMaster).ToString());
        // Unlike the other schemes, this master is searched with the signed event ID.
        var pvpEventMasterEntry = pvpEventMaster.FindByEventID(this.EventID);

        if (pvpEventMasterEntry == null) {
            Debug.LogWarning("no pvp event master for EventID: " + this.EventID);
            return string.Empty;
        }

        // The entry's ScenarioID is nullable; an event without one logs a warning and gets an
        // empty name, and the lookup is retried on the next call.
        if (!pvpEventMasterEntry.ScenarioID.HasValue) {
            Debug.LogWarning("no scenario id for EventID: " + this.EventID);
            return string.Empty;
        }

        // This local is the table, distinct from the cached entry field of the same name.
        var scenarioMaster = (ScenarioMaster)HeapManager.Get(typeof(ScenarioMaster).ToString());
        this.scenarioMaster = scenarioMaster.GetByScenarioID(pvpEventMasterEntry.ScenarioID.Value);

        if (this.scenarioMaster == null) {
            Debug.LogWarning("no scenario for:" + pvpEventMasterEntry.ScenarioID);
            return string.Empty;
        }

        return this.scenarioMaster.Title;        
    }
}
}
