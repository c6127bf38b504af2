using System;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model;
using TeldaRel.Localize;

namespace Landetix.PushStrategy
{
	/// <summary>
	/// Reminder for the moment battle power is fully recovered. There is only one, under the fixed
	/// key "BattlePower".
	/// </summary>
	public class BattlePowerLocalNotificationStrategy : AbstractLocalNotificationStrategy
	{
		private UserModel user;

		public BattlePowerLocalNotificationStrategy(UserModel user)
		{
			this.user = user;
		}

		public BattlePowerLocalNotificationStrategy()
		{
			this.user = ModelFacade.Get<UserModel>();
		}

		protected override DateTime GetFireDate()
		{
			// Full power is one interval after the next recovery for each point still missing
			// after it; a full battle power gives now, which Pause does not schedule.
			BattlePower battlePower = this.user.BattlePower;
			long fullTime = battlePower.IsMax
				? DateUtil.UnixTimeAsSecs()
				: battlePower.NextRecoverTime + (BattlePower.MaxValue - battlePower.Value - 1) * BattlePower.RecoverInterval;
			return DateUtil.UnixTimeToDateTime(fullTime);
		}

		protected override int GetApplicationIconBadgeNumber()
		{
			return 1;
		}

		protected override string GetAlertBody()
		{
			return Text.Get("local_notification.recover_battle_power");
		}

		public override string GetStrategyKey()
		{
			return "BattlePower";
		}

		protected override bool IsMuted()
		{
			UserSettingData dao = (UserSettingData)TeldaRel.Transaction.HeapManager.Get(typeof(UserSettingData).ToString());
			var entry = dao.GetFirstMatchedEntry<UserSettingDataEntry>(e => true);
			// Controlled by the battle power notification setting.
			return !entry.PowerPNOn;
		}

		protected override int GetNotificationId()
		{
			return (int)NotificationId.BattlePowerMax;
		}
	}
}
