/*
 * Builds the facility notification strategies from the current player facility data. It creates a
 * resource-full strategy for each generating money or material maker, and a building-complete
 * strategy for each building facility whose finish time is still ahead. Vacant entries are
 * skipped. Each entry has a single state, so it yields at most one strategy.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Model.City;

namespace Landetix.PushStrategy
{
	using Dao = TeldaRel.Transaction.Dao;
	public class FacilityRefStrategyCreator
	{
	    public FacilityRefStrategyCreator()
	    {
	    }
	
	    public static List<ILocalNotificationStrategy> createFacilityRefStrategies()
	    {
	        var facilityModel = ModelFacade.Get<CityModel>();
	        var userFacilityDataObject = (UserFacilityData)HeapManager.Get(typeof(UserFacilityData).ToString());
	        var resultAryList = new List<ILocalNotificationStrategy>();
	        var now = DateUtil.UnixTime();
	
	        foreach (var entry in userFacilityDataObject.Entries<UserFacilityDataEntry>())
	        {        
	            if (entry.CurrentState == FacilityState.vacancy) continue;
	
	            var facilityLevelEntry = facilityModel.GetFacilityLevelMasterData(entry.FacilityID, entry.FacilityLevel);
	            var facilityEntry = facilityModel.GetFacilityMasterData(entry.FacilityID);
	            var facilityName = facilityEntry.Name;
	
	            if (facilityEntry.FacilityType == FacilityMasterEntry.Type.MoneyMaker
	                || facilityEntry.FacilityType == FacilityMasterEntry.Type.MaterialMaker)
	            {
	                if (entry.CurrentState == FacilityState.generating)
	                {
	                    int nowStockAmount = CityModel.GetStockAmount(entry, facilityLevelEntry);
	
	                    // 残り時間を算出
	                    var timer = new TimeSpan((TimeSpan.TicksPerMillisecond * 1000 * 60 * 60) * (facilityLevelEntry.MaxStock - nowStockAmount) / facilityLevelEntry.GenerateSpeed);
	                    // The timer is the time until storage is full; the tick constant is one
	                    // hour. MaxStock 100, stock 40 and GenerateSpeed 30 give 60/30 = 2 hours,
	                    // or 7200 seconds. Multiplying before dividing keeps fractional hours. A
	                    // stock above MaxStock gives a negative timer, which this check skips.
	                    if (timer.TotalSeconds >= 0)
	                    {
	                        //次回時間通知
	                        //通知時間を算出:現在時刻 + バックグラウンドでの時間(上記で算出)
	                        long timeLimit = DateUtil.UnixTime() / 1000 + (long)timer.TotalSeconds;
	                        resultAryList.Add(new ResourceMaxLocalNotificationStrategy(entry, facilityName, timeLimit));
	                    }
	                }
	            }
	
	            // FinishUpgradingTime is compared with the raw UnixTime() value and is divided by
	            // 1000 only when it is passed on, which matches the scale of timeLimit above.
	            if (entry.CurrentState == FacilityState.building 
	                    && entry.FinishUpgradingTime > now)
	            {
	                resultAryList.Add(new BuildingCompleteLocalNotificationStrategy(entry, facilityName, entry.FinishUpgradingTime / 1000));
	            }
	        }
	        return resultAryList;
	    }
	}
}
