/*
 * Describes the notification for full stamina recovery. The fire time is read from the user model
 * each time the date is requested, not stored.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model;
using TeldaRel.Localize;
using Landetix.Dao;

namespace Landetix.PushStrategy
{
	using Dao = TeldaRel.Transaction.Dao;
	public class StaminaLocalNotificationStrategy : AbstractLocalNotificationStrategy 
	{
	    private UserModel user;
	
	    /// <summary>
	    /// 全回復するタイミングでの通知戦略を生成。
	    /// </summary>
	    public StaminaLocalNotificationStrategy(UserModel user)
	    {
	        // Lets a caller supply the UserModel; the parameterless constructor takes it from
	        // ModelFacade instead.
	        this.user = user;
	    }
	
	    public StaminaLocalNotificationStrategy()
	    {
	        this.user = ModelFacade.Get<UserModel>();
	    }
	
	    protected override System.DateTime GetFireDate()
	    {
	        // The recover time is divided by 1000 before conversion, the same step the facility
	        // code applies to values on the UnixTime() scale.
	        var staminaFullTime = this.user.GetStaminaFullRecoverTime(0) / 1000;
	        return DateUtil.UnixTimeToDateTime(staminaFullTime);
	    }
	
	    protected override int GetApplicationIconBadgeNumber()
	    {
	        return 1;
	    }
	
	    protected override string GetAlertBody()
	    {
	        return Text.Get("local_notification.recover_stamina");
	    }
	
	    public override string GetStrategyKey()
	    {
	        // A fixed key means the manager holds at most one stamina strategy, and each reload
	        // replaces it.
	        return "Stamina";
	    }
	
	    protected override bool IsMuted()
	    {
	        UserSettingData dao = (UserSettingData)TeldaRel.Transaction.HeapManager.Get(typeof(UserSettingData).ToString());
	        var entry = dao.GetFirstMatchedEntry<UserSettingDataEntry>(e => true);
	        // Muted when StaminaPNOn is off. The id below, 4, differs from the facility ids 2 and
	        // 3.
	        return !entry.StaminaPNOn;
	    }
	
	    protected override int GetNotificationId()
	    {
	        return 4;
	    }
	}
}
