/*
 * Produces the ordered list of city banners to show now from the banner master data. Each entry
 * must first fall inside its time constraint, and then the first matching rule decides whether it
 * is kept. Invite code popups depend on the inspection and invite-button settings. Event and
 * reinforcement scenario banners need those scenario types unlocked, and reinforcement also needs
 * a scenario within its time limit. Beginner and returner gacha banners need that gacha's period,
 * and all other banners are kept. The kept banners are sorted by SortID then TimeStart, and gem
 * shop banners move to the front while a gem discount runs.
 */
using System;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.Model.Gacha;
using Landetix.Model.Scenario;
using Landetix.Model.Shop;
using System.Collections.Generic;
using TeldaRel.Transaction;

namespace Landetix.Model.City.CityBanner
{
    public class CityBannerModelBuilder
    {
        public CityBannerModelBuilder() {}

        public List<CityBannerModel> Build() {
            List<CityBannerModel> models = new List<CityBannerModel>();
			
			CityBannerMaster master = TeldaRel.Transaction.Dao.GetInstance<CityBannerMaster>();
			// With no banner master loaded, the result is an empty list.
			if (master != null) {
				ScenarioTypeLockChecker scenarioTypeLockChecker = new ScenarioTypeLockChecker();
				// Lock and discount states are read once before the loop and reused for every
				// entry.
				bool isEventScenarioOpened = !scenarioTypeLockChecker.CheckIfEventScenarioLocked();
				bool isReinforcementScenarioOpened = !scenarioTypeLockChecker.CheckIfReinforcementScenarioLocked();
				bool isGemDiscountOpened = IsGemDiscountOpening();
				
				// One timestamp serves the whole loop, so every entry is tested against the same
				// instant.
				DateTime now = DateUtil.UnixDateTime();
				
				List<CityBannerMasterEntry> entryList = master.Entries<CityBannerMasterEntry>();
				foreach (CityBannerMasterEntry entry in entryList) {
					if (!entry.TimeConstraint.Contains(now)) {
						continue;
					}
					
					// Invite code banners are hidden during inspection or when the invite button is
					// hidden; the check order means an invite code popup wins over its scene rules.
					if (entry.Popup == CityBannerPopup.InviteCode) {
						if (!GlobalConfig.IsUnderInspection && !GlobalConfig.HideInviteButton) {
							models.Add(new CityBannerModel(entry));
						} 
						continue;
					}
					
					if (entry.Scene == CityBannerScene.EventScenario) {
						if (isEventScenarioOpened) {
							models.Add(new CityBannerModel(entry));
						}
						continue;
					}
					
					if (entry.Scene == CityBannerScene.ReinforcementScenario) {
						if (isReinforcementScenarioOpened && IsReinforcementScenarioOpening()) {
							models.Add(new CityBannerModel(entry));
						}
						continue;
					}
					
					if (entry.Scene == CityBannerScene.BeginnerGacha) {
						if (IsBeginnerGachaOpening()) {
							models.Add(new CityBannerModel(entry));
						}
						continue;
					}
					
					if (entry.Scene == CityBannerScene.ReturnerGacha) {
						if (IsReturnerGachaOpening()) {
							models.Add(new CityBannerModel(entry));
						}
						continue;
					}
					
					models.Add(new CityBannerModel(entry));
				}
				
				// Sorts by ascending SortID, with ties broken by earlier TimeStart. For example,
				// (SortID 2, start 100), (1, 300) and (1, 200) sort as (1, 200), (1, 300), (2,
				// 100). List.Sort is not stable, so banners equal on both keys may come out in
				// either order.
				models.Sort(delegate(CityBannerModel entryA, CityBannerModel entryB) {
					if (entryA.SortID == entryB.SortID) {
						return entryA.TimeStart.CompareTo(entryB.TimeStart);
					}
					return entryA.SortID.CompareTo(entryB.SortID);
				});
				
				// Splits the list without re-sorting: each group keeps its sorted order, and the
				// gem shop group goes first.
				if (isGemDiscountOpened) {
					List<CityBannerModel> gemBannerList = new List<CityBannerModel>();
					List<CityBannerModel> otherBannerList = new List<CityBannerModel>();
					models.ForEach(delegate(CityBannerModel cityBannerModel) {
						if (cityBannerModel.Popup == CityBannerPopup.GemShop) {
							gemBannerList.Add(cityBannerModel);
						}
						else {
							otherBannerList.Add(cityBannerModel);
						}
					});
					models.Clear();
					models.AddRange(gemBannerList);
					models.AddRange(otherBannerList);
				}
			}
			
            return models;
        }

        /// <summary>
        /// Returns true as soon as any reinforcement scenario's model is within its time limit, and
        /// false when there are none.
        /// </summary>
        private bool IsReinforcementScenarioOpening()
        {
            ScenarioMaster scenarioMaster = (ScenarioMaster)HeapManager.Get(typeof(ScenarioMaster).ToString());
            List<ScenarioMasterEntry> scenarioMasterEntryList = scenarioMaster.GetByScenarioType(ScenarioTypeName.ReinforcementScenario);
            if (scenarioMasterEntryList != null && scenarioMasterEntryList.Count > 0) {
                // The time limit check gets UnixTime divided by 1000 with integer division, so
                // 5999 becomes 5.
                long now = DateUtil.UnixTime() / 1000;
                ScenarioModelBuilder scenarioModelBuilder = new ScenarioModelBuilder();
                foreach (ScenarioMasterEntry entry in scenarioMasterEntryList) {
                    ScenarioModel scenarioModel = scenarioModelBuilder.BuildByScenarioMaster(entry);
                    if (scenarioModel.IsInTimeLimitation(now)) {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsGemDiscountOpening()
        {
            // Any positive time left counts as an active discount; zero or a negative value does
            // not.
            int gemDiscountTimeLeft = ShopModelUtility.GetDiscountGemTimeLeft();
            return gemDiscountTimeLeft > 0;
        }

        private bool IsBeginnerGachaOpening()
        {
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			return gachaModel.IsGachaInThePeriod(Landetix.Dao.MasterData.Identification.Beginner);
        }
        
        private bool IsReturnerGachaOpening()
        {
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			return gachaModel.IsGachaInThePeriod(Landetix.Dao.MasterData.Identification.Returner);
        }
    }
}
