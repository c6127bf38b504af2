/*
 * Keeps a map of notification strategies keyed by strategy key and turns them into device local
 * notifications when the app goes to the background. Setup cancels anything already scheduled and
 * fills the map from the current game data. While the app runs, AddStrategy, AddOrReplaceStrategy
 * and RemoveStrategy edit the map. On pause each strategy builds a notification, and those that
 * are neither null, muted nor past are scheduled through a platform controller. On resume all
 * scheduled notifications are cancelled and the map is rebuilt. Android gets a native controller;
 * other platforms get a base controller that only logs.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Library;
using Landetix.PushStrategy;

namespace Landetix.GameComponent.Common
{
	public class LocalNotificationManager : Singleton<LocalNotificationManager>
	{

	    // 複数のnotification　へ同じ位置に通知が来ないように明示的にnotificationIdを付けスケジュールしているため、
	    // アクティブなnotificationにnotificationIdが重複した場合、何か問題がおきるかもしれない。
	    private Dictionary<string, ILocalNotificationStrategy> managedLocalNotificationStrategy = new Dictionary<string, ILocalNotificationStrategy>();
	
	    public LocalNotificationManager()
	    {
	    }
	
	    public void Setup()
	    {
	        var controller = CreateLocalNotificationController();
	        controller.Setup();
	        // CancelAll runs before the map is filled, so nothing scheduled earlier stays next to
	        // what the next pause schedules.
	        controller.CancelAll();
	        ReloadAllStrategies();
	    }
	
	    /// <summary>
	    /// orcで登録されているLocalNotificationStrategyを追加。
	    /// </summary>
	    public void AddStrategy(ILocalNotificationStrategy strategy)
	    {
	        string key = strategy.GetStrategyKey();
	        // A strategy whose timer is at or before the current time is dropped with a warning.
	        // The current time is divided by 1000 here, the same conversion this code uses when it
	        // builds fire dates. A later strategy with an existing key replaces the old one.
	        if (strategy.GetTimerInUnixTime() <= DateUtil.UnixTime() / 1000)
	        {
	            Debug.LogWarning(String.Format("LocalNotificationStrategy key [{0}] already past.", key));
	            return;
	        }
	        //強制上書き
	        Debug.Log(string.Format("==={0} ====", strategy.GetMessage()));
	        managedLocalNotificationStrategy[key] = strategy;
	    }
	
	    /// <summary>
	    /// 登録されているStrategyを削除。
	    /// </summary>
	    public void RemoveStrategy(string key)
	    {
	        //なかったら返す
	        if (!managedLocalNotificationStrategy.ContainsKey(key))
	        {
	            Debug.LogWarning(String.Format("LocalNotificationStrategy key [{0}] doesn't exist.", key));
	            return;
	        }
	
	        managedLocalNotificationStrategy.Remove(key);
	    }
	
	    public bool HasStrategy(string key)
	    {
	        return managedLocalNotificationStrategy.ContainsKey(key);
	    }
	
	    /// <summary>
	    /// orcで登録されているLocalNotificationStrategyを追加。
	    /// </summary>
	    public void AddOrReplaceStrategy(ILocalNotificationStrategy strategy)
	    {
	        // Unlike AddStrategy, this does no past-time check. An expired strategy is kept here
	        // and is only filtered out when Pause compares its fire date with now.
	        string key = strategy.GetStrategyKey();
	        //強制上書き
	        managedLocalNotificationStrategy[key] = strategy;
	    }
	
	    /// <summary>
	    /// 現在のDB状態からNotificationStrategyを再生成する。
	    /// </summary>
	    public void ReloadAllStrategies()
	    {
	        // Reload only adds or replaces entries. The stamina key is fixed and facility keys
	        // follow facility entry IDs. An entry whose key is no longer produced stays in the map
	        // until RemoveStrategy drops it.
	        AddOrReplaceStrategy(new BattlePowerLocalNotificationStrategy());
	        AddOrReplaceStrategy(new StaminaLocalNotificationStrategy());
	
	        //建設リソース生成
	        var createResourceAry = FacilityRefStrategyCreator.createFacilityRefStrategies();
	        foreach (var strategy in createResourceAry)
	        {
	            AddOrReplaceStrategy(strategy);
	        }
	    }
	
	    /// <summary>
	    /// バックグラウンド遷移/復帰時のイベントを検知
	    /// </summary>
	    /// <param name="pauseStatus"></param>
	    private void OnApplicationPause(bool pauseStatus)
	    {
	        if (pauseStatus)
	        {
	            //フォアグラウンドからバックグラウンドに遷移したとき
	            Pause();
	        }
	        else
	        {
	            //バックグラウンドからフォアグラウンドに復帰したとき
	            Resume();
	            // On return, the cancel happens first and the reload second, so the map reflects
	            // the current data before the next pause reads it.
	            ReloadAllStrategies();
	        }
	    }
	
	    /// <summary>
	    /// バックグラウンドに遷移したときLocalNotificationManagerに積まれた情報を、通知としてスケジュールする
	    /// </summary>
	    private void Pause()
	    {
	        Debug.Log("========managedLocalNotification count :" + managedLocalNotificationStrategy.Count);
	        foreach (string key in managedLocalNotificationStrategy.Keys)
	        {
	            var strategy = managedLocalNotificationStrategy[key];
	            // CreateLocalNotification is called here, at pause time, and a null result is
	            // treated the same as a muted one.
	            var notification = strategy.CreateLocalNotification();
	
	            //通知不要のものはスルー
	            if (notification == null || notification.IsMuted)
	            {
	                Debug.Log(string.Format("strategy [{0}] is muted.", key));
	                continue;
	            }
	
	            Debug.Log("====== fireDate:" + notification.FireDate + " Now:" + DateUtil.UnixTimeToDateTime(DateUtil.UnixTime() / 1000) + "========");
	
	            // Only fire dates strictly later than the current second are scheduled; a fire
	            // date equal to now is logged and skipped. A new controller is created for each
	            // scheduled notification.
	            if (notification.FireDate > DateUtil.UnixTimeToDateTime(DateUtil.UnixTime() / 1000))
	            {
	                Debug.Log("======Schedule=====");
	                var controller = CreateLocalNotificationController();
	                controller.Schedule(notification);
	            }
	            else
	            {
	                Debug.Log(String.Format("LocalNotification is NOT scheduled. FireDate is past. {0}", notification.ToString()));
	            }
	        }
	    }
	
	    private void Resume()
	    {
	        var controller = CreateLocalNotificationController();
	        controller.CancelAll();
	    }
	
	    /// <summary>
	    /// Each call creates a new controller object; none is cached between calls.
	    /// </summary>
	    private LocalNotificationController CreateLocalNotificationController()
	    {
	        // Returns the Android controller on Android, and the logging-only base controller elsewhere.
	        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
	        {
	            return new LocalNotificationController_Android();
	        }
	        return new LocalNotificationController();
	    }
	
	    /// <summary>
	    /// プラットフォームごとに差異がある通知機構を吸収するためのユーティリティ。
	    /// 基底クラスは最小限の処理（ログ出力）のみを実装。
	    /// </summary>
	    private class LocalNotificationController
	    {
	        public virtual void Setup()
	        {
	            Debug.Log("LocalNotificationController::Setup()");
	        }
	
	        public virtual void Schedule(LocalNotification notification)
	        {
	            Debug.Log(String.Format("LocalNotificationController::Schedule({0})", notification.ToString()));
	        }
	
	        public virtual void CancelAll()
	        {
	            Debug.Log("LocalNotificationController::Cancel()");
	        }
	    }

	    private class LocalNotificationController_Android : LocalNotificationController
	    {
	        public LocalNotificationController_Android()
	        {
	        }
	
	        public override void Setup()
	        {
	        }
	
	        public override void Schedule(LocalNotification notification)
	        {
	            using (UnityEngine.AndroidJavaClass cls = new UnityEngine.AndroidJavaClass("com.bridafen.localnotificationmanager.LNManager"))
	            {
	                string action = notification.AlertAction;
	                string body = notification.AlertBody;
	                // The value sent is the whole seconds from DateUtil.UnixDateTime() to
	                // FireDate, not a timestamp. For a fire date 90.7 seconds later, TotalSeconds
	                // is 90.7 and FloorToInt gives 90. The double is narrowed to float before
	                // flooring.
	                int fireUnixTimeMs = UnityEngine.Mathf.FloorToInt((float)(notification.FireDate - DateUtil.UnixDateTime()).TotalSeconds);
	                int notifactionId = notification.NotificationId;
	                // The static call receives the arguments in this order: action text, body
	                // text, the seconds value, then the notification id. The int it returns is not
	                // used.
	                cls.CallStatic<int>("ScheduleLocalNotification", action, body, fireUnixTimeMs, notifactionId);
	            }
	        }
	
	        public override void CancelAll()
	        {
	            using (var cls = new UnityEngine.AndroidJavaClass("com.bridafen.localnotificationmanager.LNManager"))
	            {
	                // Cancelling works on the native instance: the activity is set first, then its
	                // local notifications and alarms are cancelled, with 0 passed to the alarm
	                // call.
	                var instance = cls.CallStatic<UnityEngine.AndroidJavaObject>("getInstance");
	                instance.Call("setActivity");
	                instance.Call("CancelLocalNotifications");
	                instance.Call("CancelAllAlarms", new object[]{0});
	            }
	        }
	    }
	}
}
