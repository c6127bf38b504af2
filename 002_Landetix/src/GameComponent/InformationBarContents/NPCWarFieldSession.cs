/*
 * Information-bar entry shown when the player's first non-expired NPC war field session has a
 * battle status above None and belongs to an event whose schedule is closed. The lookup runs from
 * session to war field master, event war field master and event schedule, and any missing link
 * hides the entry. Execute switches to the NPC war field scene.
 */
using System;
using System.Collections;
using Landetix.Model;

namespace Landetix.GameComponent.InformationBarContents
{
	public class NPCWarFieldSession : IInformationBarContent
	{
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		
		public NPCWarFieldSession()
		{
		}
		
		public string BannerText
		{
			get
			{
				return TeldaRel.Localize.Text.Get("information_bar.npc_war_field.active_session_exists");
			}
		}
		
		public bool IsActive()
		{
			var session = FindActiveUserNPCWarFieldSession();
			
			// A status at or below None counts as no battle, so the entry stays hidden.
			if (session == null || session.BattleStatus <= Dao.PlayerData.UserNPCWarFieldSessionDataEntry.BattleStatusType.None)
			{
				return false;
			}
			
			var npcWarFieldEntry = FindNPCWarFieldMasterEntry(session.WarFieldID);
			if (npcWarFieldEntry == null)
			{
				return false;
			}

			var eventNpcWarFieldEntry = FindEventNPCWarFieldMasterEntry(npcWarFieldEntry.ScenarioID);
			if (eventNpcWarFieldEntry == null)
			{
				return false;
			}
			
			var schedule = new Events.EventScheduleBuilder().BuildByEventID(eventNpcWarFieldEntry.EventID);
			if (schedule == null)
			{
				return false;
			}

			// True only for a closed event, so a session in a still-running event does not show
			// this entry.
			return schedule.IsClosed();
		}
		
		private Dao.PlayerData.UserNPCWarFieldSessionDataEntry FindActiveUserNPCWarFieldSession()
		{
			var dao = TeldaRel.Transaction.Dao.GetInstance<Dao.PlayerData.UserNPCWarFieldSessionData>();
			// Only the first matching entry is returned, so with several non-expired sessions the
			// others are never checked.
			return dao.GetFirstMatchedEntry((Dao.PlayerData.UserNPCWarFieldSessionDataEntry e) => { return e.IsExpired == false; });
		}
		
		private Dao.MasterData.NPCWarFieldMasterEntry FindNPCWarFieldMasterEntry(uint warFieldID)
		{
			var master = TeldaRel.Transaction.Dao.GetInstance<Dao.MasterData.NPCWarFieldMaster>();
			
			return master.FindByWarFieldID(warFieldID);
		}
		
		private Dao.MasterData.EventNPCWarFieldMasterEntry FindEventNPCWarFieldMasterEntry(uint scenarioID)
		{
			var master = TeldaRel.Transaction.Dao.GetInstance<Dao.MasterData.EventNPCWarFieldMaster>();
			
			return master.FindByScenarioID(scenarioID);
		}

		public IEnumerator Execute()
		{
			Common.SceneSwitcher.SwitchScene(Common.Scenes.NpcWarField);
		    yield break;
		}
		
		public void Update()
		{
		}
	}
}
