/*
 * Defines the shared base for event schemes and the NPCWarField scheme. The base keeps the event
 * ID, resolves a localized name from the scheme type and creates a ranking mapper on first access.
 * Subclasses supply the type and may override Initialize and EventName. NPCWarField adds a
 * notification strategy on Initialize and finds its event name through two master tables in
 * HeapManager, caching the scenario entry it finds.
 */
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Ranking;
using TeldaRel.Transaction;
using Landetix.PushStrategy;
using Landetix.GameComponent.Common;
using Landetix.Events.Common;
using System.Runtime.CompilerServices;

namespace Landetix.Events.Schemes {
public abstract class EventSchemeBase : IEventScheme
{
	public EventSchemeBase(int eventID)
	{
		this.EventID = eventID;
	}

    protected int EventID { get; set; }

    public virtual string Name {
		// The key uses the type's numeric value, so a Type of 2 asks for "event_scheme.name.2".
		get { return Text.Get(string.Format("event_scheme.name.{0}", (uint)this.Type)); }
	}

	public abstract EventSchemeType Type { get; }

    public virtual void Initialize ()
    {
    }

	private ISakashoRankingMapper primarySakashoRankingMapper;
	public ISakashoRankingMapper PrimarySakashoRankingMapper {
		get {
			// The mapper is created once per scheme instance and reused, bound to the EventID
			// given at construction.
			if (primarySakashoRankingMapper == null) {
				primarySakashoRankingMapper =  new SakashoEventRankingMapper(EventID);
			}
			return primarySakashoRankingMapper;
		}
	}
	
	public override string ToString ()
	{
		return string.Format ("[EventScheme: Type={0}, Name={1}]", Type, Name);
	}

	/// <summary>
	/// イベント名を返します
	/// </summary>
	public virtual string EventName()
	{
		return string.Empty;
	}
}

public class NPCWarField : EventSchemeBase
{
	private const EventSchemeType type = EventSchemeType.NPCWarField;

	public NPCWarField (int eventID): base(eventID)
	{}

	public override EventSchemeType Type { 
		get { return NPCWarField.type; }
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

        // Both master tables must already be in HeapManager under their type's full name;
        // otherwise the cast gives null and the lookup below fails.
        var eventNPCWarFieldMaster = (EventNPCWarFieldMaster)HeapManager.Get(typeof(EventNPCWarFieldMaster).ToString());
        var eventNPCWarFieldMasterEntry = eventNPCWarFieldMaster.FindByEventID((uint)this.EventID);
        
        // Failures are not cached, so a later call tries the lookup again.
        if (eventNPCWarFieldMasterEntry == null) {
            Debug.LogWarning("no event npc warfield master for EventID: " + this.EventID);
            return string.Empty;
        }
        
        // This local is the ScenarioMaster table, while the field of the same name holds the found
        // entry.
        var scenarioMaster = (ScenarioMaster)HeapManager.Get(typeof(ScenarioMaster).ToString());
        this.scenarioMaster = scenarioMaster.GetByScenarioID(eventNPCWarFieldMasterEntry.ScenarioID);
        
        if (this.scenarioMaster == null) {
            Debug.LogWarning("no scenario for:" + eventNPCWarFieldMasterEntry.ScenarioID);
            return string.Empty;
        }
        
        return this.scenarioMaster.Title;
    }
}
}
