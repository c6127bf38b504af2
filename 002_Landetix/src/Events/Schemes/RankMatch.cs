/*
 * Defines the RankMatch event scheme, set up like the others. Initialize adds a battle power
 * notification strategy for the current user, and EventName reads the title of the scenario that
 * RankMatchEventMaster links to the event.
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
	public class RankMatch : EventSchemeBase
	{
		private const EventSchemeType type = EventSchemeType.RankMatch;

		public RankMatch (int eventID): base(eventID)
		{}

		public override EventSchemeType Type { 
			get { return RankMatch.type; }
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
			// Only a successful lookup is cached; empty results from missing entries are
			// recomputed on each call.
			if (this.scenarioMaster != null)
			{
				return this.scenarioMaster.Title;
			}
			
			// RankMatchEventMaster and ScenarioMaster must already be in HeapManager under their
			// type names, or the cast gives null and the lookup fails.
			var eventRankMatchMaster = (RankMatchEventMaster)HeapManager.Get(typeof(RankMatchEventMaster).ToString());
			var rankMatchEventMasterEntry = eventRankMatchMaster.FindByEventID((uint)this.EventID);
			
			if (rankMatchEventMasterEntry == null) {
				Debug.LogWarning("no rank match event master entry for EventID: " + this.EventID);
				return string.Empty;
			}
			
			var scenarioMaster = (ScenarioMaster)HeapManager.Get(typeof(ScenarioMaster).ToString());
			this.scenarioMaster = scenarioMaster.GetByScenarioID(rankMatchEventMasterEntry.ScenarioID);
			
			if (this.scenarioMaster == null) {
				Debug.LogWarning("no scenario for:" + rankMatchEventMasterEntry.ScenarioID);
				return string.Empty;
			}
			
			return this.scenarioMaster.Title;
		}
	}
}
