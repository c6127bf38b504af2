/*
 * Describes the resource-full notification for one facility. It uses the fire time passed in by
 * the creator, a body naming the facility and its current level, and a key built from the facility
 * entry ID. The mute flag comes from the player's resource notification setting.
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
    public class ResourceMaxLocalNotificationStrategy : AbstractLocalNotificationStrategy
    {
        // そこからの時間
        private int waitSeconds;
        private long fireDateUnixTime;
        private string facilityName;
        private UserFacilityDataEntry facilityEntry;

        public ResourceMaxLocalNotificationStrategy(UserFacilityDataEntry entry, string name, long unixtime)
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
            // Uses the current FacilityLevel, unlike the building-complete body, which adds one.
            return Text.Get("local_notification.resource_max", this.facilityName, this.facilityEntry.FacilityLevel);
        }

        public override string GetStrategyKey()
        {
      		// ID 12 gives "ResourceMax12", so it never collides with the building-complete key for
      		// the same facility.
      		return string.Format("ResourceMax{0}", this.facilityEntry.ID);
        }

        protected override bool IsMuted()
        {
            UserSettingData dao = (UserSettingData)TeldaRel.Transaction.HeapManager.Get(typeof(UserSettingData).ToString());
            var entry = dao.GetFirstMatchedEntry<UserSettingDataEntry>(e => true);
            // Muted when ResourcePNOn is off in the first user setting entry.
            return !entry.ResourcePNOn;
        }

        protected override int GetNotificationId()
        {
            // All resource-full notifications share id 3.
            return 3;
        }
    }
}
