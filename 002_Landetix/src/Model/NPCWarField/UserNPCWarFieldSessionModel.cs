/*
 * Wraps the player's current NPC war field battle session, which may be null. It decides whether
 * the session can be thrown away. An event that has ended always allows removal. Otherwise the
 * session must have expired with no battle in progress. The event check looks up the session's war
 * field master, that scenario's event and the event's schedule in that order. Any missing link in
 * the chain counts as an ended event.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;

namespace Landetix.Model.NPCWarField
{
  public class UserNPCWarFieldSessionModel
  {
    UserNPCWarFieldSessionDataEntry session;

    public UserNPCWarFieldSessionModel(UserNPCWarFieldSessionDataEntry session)
    {
      this.session = session;
    }

    public UserNPCWarFieldSessionDataEntry SessionData
    {
      get { return this.session; }
    }

    public bool HasSession
    {
      get { return (this.session != null); }
    }

    public bool IsExpired
    {
      // Requires HasSession: on a null session this property throws NullReferenceException.
      get { return this.session.IsExpired; }
    }

    public byte BattleDeckID
    {
      get { return this.session.BattleDeckID; }
    }

    public UserNPCWarFieldSessionDataEntry.BattleStatusType BattleStatus
    {
      get { return this.session.BattleStatus; }
    }

    /**
     * セッションを破棄できるか
     * null -> false
     * イベントが終了している -> true
     * 時間切れかつバトル状態がNONE -> true
     * 上記以外 -> false
     */
    public bool ShouldRemoveSession()
    {
      // Must come first, because IsEventExpired reads session.WarFieldID.
      if (!this.HasSession)
      {
        return false;
      }

      if (this.IsEventExpired())
      {
        return true;
      }

      return (this.IsExpired && this.SessionData.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.NONE);
    }

    private bool IsEventExpired()
    {
      // A war field no longer in the master data is treated as expired, so a stale session can be
      // removed.
      NPCWarFieldMaster npcWarFieldMaster = TeldaRel.Transaction.Dao.GetInstance<NPCWarFieldMaster>();
      NPCWarFieldMasterEntry npcWarFieldMasterEntry = npcWarFieldMaster.FindByWarFieldID(this.session.WarFieldID);
      if (npcWarFieldMasterEntry == null)
      {
        return true;
      }

      EventNPCWarFieldMaster eventNPCWarFieldMaster = TeldaRel.Transaction.Dao.GetInstance<EventNPCWarFieldMaster>();
      EventNPCWarFieldMasterEntry eventNPCWarFieldMasterEntry =
        eventNPCWarFieldMaster.FindByScenarioID(npcWarFieldMasterEntry.ScenarioID);
      if (eventNPCWarFieldMasterEntry == null)
      {
        return true;
      }

      // No schedule for the event also counts as expired.
      EventSchedule schedule = new EventScheduleBuilder().BuildByEventID(eventNPCWarFieldMasterEntry.EventID, false);
      if (schedule == null)
      {
        return true;
      }

      return schedule.IsExpired();
    }
  }
}
