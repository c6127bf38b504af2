/*
 * Describes the building-complete notification for one facility. It uses the fire time passed in,
 * a body naming the facility and the level after its current one, and a key built from the
 * facility entry ID. The mute flag comes from the player's building notification setting.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model.City;
using TeldaRel.Localize;
using Landetix.Dao;

namespace Landetix.PushStrategy
{
	using Dao = TeldaRel.Transaction.Dao;
	public class BuildingCompleteLocalNotificationStrategy : AbstractLocalNotificationStrategy
	{
	    private long fireDateUnixTime;
	    private string facilityName;
	    private UserFacilityDataEntry facilityEntry;
	
	    public BuildingCompleteLocalNotificationStrategy(UserFacilityDataEntry entry, string name, long unixtime)
	    {
	        this.facilityEntry = entry;
	        this.fireDateUnixTime = unixtime;
	        this.facilityName = name;
	    }
	
	    protected override System.DateTime GetFireDate()
	    {
	        return DateUtil.UnixTimeToDateTime(this.fireDateUnixTime);
	    }
	
	    protected override int GetApplicationIconBadgeNumber()
	    {
	        return 1;
	    }
	
	    protected override string GetAlertBody()
	    {
	        // FacilityLevel + 1 means a facility at level 2 is announced as reaching level 3.
	        return Text.Get("local_notification.building_complete", this.facilityName, this.facilityEntry.FacilityLevel + 1);
	    }
	
	    public override string GetStrategyKey()
	    {
	        // There is one key per facility entry: ID 12 gives "BuildingComplete12", and a rebuilt
	        // strategy for the same facility replaces the old one in the manager.
	        return string.Format("BuildingComplete{0}", this.facilityEntry.ID);
	    }
	
	    protected override bool IsMuted()
	    {
	        UserSettingData dao = (UserSettingData)TeldaRel.Transaction.HeapManager.Get(typeof(UserSettingData).ToString());
	        var entry = dao.GetFirstMatchedEntry<UserSettingDataEntry>(e => true);
	        // Reads the first user setting entry; the notification is muted when BuildingPNOn is
	        // off.
	        return !entry.BuildingPNOn;
	    }
	
	    protected override int GetNotificationId()
	    {
	        // Every building-complete notification uses id 2, whichever facility it belongs to.
	        return 2;
	    }
	}
}
