/*
 * Holds the player's city state and the rules that change it: facility panels in each territory,
 * stored facilities, carpenters, and the stat bonuses that facilities add to the UserModel.
 * Initialize loads master tables and player data through Dao.GetInstance, and creates the single
 * city record if none exists. The other methods then read and change those shared entries.
 * Facility work runs in two steps: a start call (BuildFacility, UpgradeFacility, StoreFacility,
 * RebuildFacility) sets a state, charges costs and sends a log, and a matching Finish call later
 * applies the level and bonus changes. Most mutating calls raise ChangeCityState, and several
 * return the wait object from HeapManager.UpdateDirtyDao.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.HadoopLogs;
using Landetix.Model.Shop;
using Landetix.PushStrategy;
using Landetix.Unit;
using UnityEngine;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Transaction;
using System;
using System.Linq;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.City
{
    using Dao = TeldaRel.Transaction.Dao;

    public class CityModel
    {
        /// <summary>
        /// Facility IDs compared against FacilityID on user panels. The main castle ID is also used
        /// for the castle-level sum, for the maximum castle level in GetLockedFacilities, and for
        /// choosing the build sound effect.
        /// </summary>
        public const int mainCastleFacilityID = 1;
        public const int lumbermillID = 3;
        /// <summary>
        /// The sub castle counts toward GetCastleLevelSum together with the main castle, but
        /// IsCastle only recognises the main castle ID.
        /// </summary>
        public const int subCastleFacilityID = 100;
        public const int castlePanelID = 0;
        /// <summary>
        /// Sentinel for currentTerritoryID before any territory has been chosen. Panel lookups made
        /// while it is still set match no user facility entries unless one really has this ID.
        /// </summary>
        public const int undefinedTerritoryID = 99999999;

        /// <summary>
        /// Seed values for the one UserCityDataEntry that InitializeData creates when the player
        /// has no city record yet: one carpenter, zero unpurchased gems and an empty territory
        /// list. The dictionary is static, so every new record is built from the same instance.
        /// </summary>
        private static readonly System.Collections.IDictionary initialData = new Dictionary<string, object> 
            { { "ID", 1},
              { "CarpenterCount", 1},
              { "UnpurchasedGemForCompleteConstruction" , 0},
              { "TerritoryIDs", new List<uint>[] {} }
            };

        private FacilityMaster facilityMaster;
        private FacilityLevelMaster facilityLevelMaster;
        private FacilityPanelMaster facilityPanelMaster;
        private FacilityBuildMaxMaster facilityBuildMaxMaster;
        private CityResidentMaster cityResidentMaster;
        private CityConstMaster cityConstMaster;
        private TimeSkipJewelMaster timeSkipJewelMaster;
        private UserCityDataEntry userCityData;
        private UserFacilityData facilities;
        private UserFacilityStorageData facilityStorageData;
		private UserModel userModel;
        private bool isInitialized;
        
        // 表示中の都市（TerritoryID）
        private int currentTerritoryID = undefinedTerritoryID;
        
        /// <summary>
        /// Starts as an empty lambda so the setter can invoke it without a null check.
        /// </summary>
        public event Action<int> CurrentTerritoryIDChanged = a => {};
        public int CurrentTerritoryID 
        {
            get { return currentTerritoryID; }
            // The event fires on every assignment, even when the new value equals the old one.
            set 
            {
                currentTerritoryID = value; 
                CurrentTerritoryIDChanged(currentTerritoryID);
            }
        }

        public UserModel UserModel {
            get {
                return userModel;
            }
        }

        public CityModel()
        {
            // Runs with no argument, so the UserModel comes from ModelFacade. Because this sets
            // isInitialized, a later Initialize(userModel) call returns at once and does not
            // replace it.
            Initialize();
        }
        
        /// <summary>
        /// Raised after nearly every change to panels, carpenters or resources so that listeners
        /// can refresh. The empty default lambda makes invocation without a null check possible.
        /// </summary>
        public event Action ChangeCityState = () => {};
        
		public void Initialize (UserModel userModel = null)
		{
			// Guard that makes repeated calls no-ops. Reinitialize clears the flag to force a
			// reload.
			if (isInitialized) return;
            
			this.userModel = userModel == null ? ModelFacade.Get<UserModel>() : userModel;
            facilityMaster = Dao.GetInstance<FacilityMaster> ();
            facilityLevelMaster = Dao.GetInstance<FacilityLevelMaster> ();
            facilityPanelMaster = Dao.GetInstance<FacilityPanelMaster> ();
            facilityBuildMaxMaster = Dao.GetInstance<FacilityBuildMaxMaster> ();
            cityResidentMaster = Dao.GetInstance<CityResidentMaster>();
            timeSkipJewelMaster = Dao.GetInstance<TimeSkipJewelMaster>();
            cityConstMaster = Dao.GetInstance<CityConstMaster>();
			facilities = Dao.GetInstance<UserFacilityData> ();
            facilityStorageData = Dao.GetInstance<UserFacilityStorageData>();

            // InitializeData must run after the Dao lookups above and before the flag is set,
            // because it may throw when the city data has more than one record.
            InitializeData();
            isInitialized = true;
		}
		
        /// <summary>
        /// Reloads every master and player reference and the city record. The UserModel is taken
        /// from ModelFacade again, because no argument is passed.
        /// </summary>
        public void Reinitialize()
        {
            isInitialized = false;
            Initialize();
        }
        
        // 最初に登録されている領地ID
        public int GetFirstTerritoryID() {
            // An empty territory list yields 0, not an exception. Callers cannot tell that case
            // apart from a real territory whose ID is 0.
            if (userCityData.TerritoryIDs.Count == 0)
            {
                return 0;
            }
            return userCityData.TerritoryIDs[0];
        }
        
        public FacilityPanelMasterEntry GetFacilityPanelInfo(int territoryID, int panelID)
        {
            return facilityPanelMaster.FindByIDs(territoryID, panelID);
        }
        
        public List<FacilityPanelMasterEntry> GetUnlockedFacilityPanelMaster(int rank)
        {
            // Exact match on RequiredRank, so this lists only the panels that unlock at that rank,
            // not every panel available at or below it.
            return facilityPanelMaster.GetAllMatchedEntry(panel=>panel.RequiredRank == rank);
        }
        
        public int GetNextPanelUnlockRank(int rank)
        {
            // The comparer orders panels by ascending RequiredRank. When no panel needs a rank
            // above the given one, the method returns 0.
            FacilityPanelMasterEntry next = facilityPanelMaster.GetFirstMatchedEntry(panel=>panel.RequiredRank > rank, (a, b)=>(a.RequiredRank - b.RequiredRank));
            return next != null ? next.RequiredRank : 0;
        }

        public List<UserFacilityDataEntry> GetFacilityPanelInfos(int territoryID)
        {
            return facilities.GetAllMatchedEntry(instance => instance.TerritoryID == territoryID);
        }
        
        public List<UserFacilityDataEntry> GetUserFacilityPanelInfosInCurrent()
        {
            return GetFacilityPanelInfos(CurrentTerritoryID);
        }
        
        public UserFacilityDataEntry GetUserFacilityPanelInfo(int territoryID, int panelID)
        {
            return facilities.GetFirstMatchedEntry( p => p.TerritoryID == territoryID && p.PanelID == panelID );
        }
        
        public UserFacilityDataEntry GetUserFacilityPanelInfoInCurrent(int panelID)
        {
            return GetUserFacilityPanelInfo(CurrentTerritoryID, panelID);
        }

        public UserFacilityDataEntry CreateUserFacilityPanelInfo(int territoryID, int panelID, int buildFacilityID, int initialLevel = 0)
        {
            // A panel is only created in a territory that already has at least one user facility
            // entry. Otherwise null is returned and nothing is inserted.
            UserFacilityDataEntry territory = facilities.GetFirstMatchedEntry(info => info.TerritoryID == territoryID);
            if (territory == null)
            {
                return null;
            }
            UserFacilityDataEntry panel = facilities.GetFirstMatchedEntry(info => info.TerritoryID == territoryID && info.PanelID == panelID);
            // An existing panel is returned as it is. Its facility ID and level are not
            // overwritten with the arguments.
            if (panel != null)
            {
                return panel;
            }
            UserFacilityDataEntry result = new UserFacilityDataEntry
                (territoryID, panelID, buildFacilityID, initialLevel);
            facilities.InsertEntry(result);
            return result;
        }
        
        public UserFacilityDataEntry CreateUserFacilityPanelInfoInCurrent(int panelID, int buildFacilityID)
        {
            return CreateUserFacilityPanelInfo (CurrentTerritoryID, panelID, buildFacilityID, 0);
        }
        
        public UserFacilityStorageDataEntry GetUserFacilityStorageInfo(int storageID)
        {
            return facilityStorageData.GetFirstMatchedEntry (entry => entry.ID == storageID);
        }

        public void FinishLevelUpFacility (int panelID)
        {
			// Completes a build or upgrade for a panel in the current territory. The timer is
			// cleared, the level goes up by one, and the panel goes back to generating.
			UserFacilityDataEntry panelInfo = facilities.GetFirstMatchedEntry( 
                info => info.TerritoryID == CurrentTerritoryID && info.PanelID == panelID );
            if (panelInfo == null)
			{
				return;
			}
            panelInfo.FinishUpgradingTime = 0;
            // A zero harvest time means the panel was not generating. It starts accumulating stock
            // from now, while a panel that already had a time keeps it.
            if (panelInfo.LastHarvestTime == 0) {
                panelInfo.LastHarvestTime = DateUtil.UnixTime ();
            }
            panelInfo.CurrentState = FacilityState.generating;
            panelInfo.FacilityLevel++;
            
			// The master for the level just left may be missing (for example 0 before a first
			// build), and in that case its bonuses count as 0. Each UserModel stat grows by the
			// difference between the new and old level, and only when the difference is positive.
			// Example: AddStamina going from 10 to 15 raises StaminaMax by 5 and restores 5
			// stamina.
			FacilityLevelMasterEntry levelMaster = GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel - 1);
			FacilityLevelMasterEntry nextLevelMaster = GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel);
			
			if ((levelMaster != null ? levelMaster.AddStamina : 0) < nextLevelMaster.AddStamina) {
				int value = nextLevelMaster.AddStamina - (levelMaster != null ? levelMaster.AddStamina : 0);
				userModel.StaminaMax += value;
				userModel.RecoverStamina(value);
			}
			if ((levelMaster != null ? levelMaster.AddDeckCostMax : 0) < nextLevelMaster.AddDeckCostMax) {
				userModel.DeckCostMax += nextLevelMaster.AddDeckCostMax - (levelMaster != null ? levelMaster.AddDeckCostMax : 0);
			}
			if ((levelMaster != null ? levelMaster.AddCharacterNum : 0) < nextLevelMaster.AddCharacterNum) {
				userModel.CharacterNum += nextLevelMaster.AddCharacterNum - (levelMaster != null ? levelMaster.AddCharacterNum : 0);
			}
			if ((levelMaster != null ? levelMaster.AddItemMax : 0) < nextLevelMaster.AddItemMax) {
				// The AddItemMax difference is added to ItemNum.
				userModel.ItemNum += nextLevelMaster.AddItemMax - (levelMaster != null ? levelMaster.AddItemMax : 0);
			}
			
			ChangeCityState();
        }
        
		/// <summary>
		/// Second half of storing. It removes the bonuses of the panel's current level from the
		/// UserModel, records the facility and level as a storage entry, and sets the panel level
		/// to 0. The panel keeps its FacilityID and state here.
		/// </summary>
		public void FinishStoringFacility(int panelID)
		{
			UserFacilityDataEntry panelInfo = facilities.GetFirstMatchedEntry( 
                info => info.TerritoryID == CurrentTerritoryID && info.PanelID == panelID );
			if (panelInfo == null)
			{
				return;
			}
			
            int facilityID = panelInfo.FacilityID;
			int facilityLevel = panelInfo.FacilityLevel;
			FacilityLevelMasterEntry levelMasterEntry = GetFacilityLevelMasterData(facilityID, facilityLevel);
			// Without a level master nothing is subtracted and no storage entry is created.
			if (levelMasterEntry == null) 
			{
				return;
			}
			if (0 < levelMasterEntry.AddStamina) 
			{
				userModel.StaminaMax -= levelMasterEntry.AddStamina;
			}
			if (0 < levelMasterEntry.AddDeckCostMax) 
			{
				userModel.DeckCostMax -= levelMasterEntry.AddDeckCostMax;
			}
			if (0 < levelMasterEntry.AddCharacterNum) 
			{
				userModel.CharacterNum -= levelMasterEntry.AddCharacterNum;
			}
			if (0 < levelMasterEntry.AddItemMax) 
			{
				userModel.ItemNum -= levelMasterEntry.AddItemMax;
			}
 
 
			// The storage entry keeps the level, so RebuildFacility can later restore the facility
			// at that same level.
			UserFacilityStorageDataEntry storageTmp = new UserFacilityStorageDataEntry(facilityID, facilityLevel);
			facilityStorageData.InsertEntry(storageTmp);
			panelInfo.FacilityLevel = 0;
			ChangeCityState();
		}
 
        /// <summary>
        /// Second half of RebuildFacility. The panel already holds the stored ID and level, so the
        /// full bonus of that level is added back. This mirrors the subtraction in
        /// FinishStoringFacility, except that stamina is not recovered.
        /// </summary>
        public void FinishRebuildingFacility(int panelID) 
        {
            UserFacilityDataEntry panelInfo = facilities.GetFirstMatchedEntry( 
                info => info.TerritoryID == CurrentTerritoryID && info.PanelID == panelID );
            if (panelInfo == null)
            {
                return;
            }
            panelInfo.FinishUpgradingTime = 0;
            if (panelInfo.LastHarvestTime == 0) 
            {
                panelInfo.LastHarvestTime = DateUtil.UnixTime ();
            }
            panelInfo.CurrentState = FacilityState.generating;
            FacilityLevelMasterEntry levelMasterEntry = GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel);
            if (0 < levelMasterEntry.AddStamina) 
            {
                int value = levelMasterEntry.AddStamina;
                userModel.StaminaMax += value;
            }
            if (0 < levelMasterEntry.AddDeckCostMax) 
            {
                userModel.DeckCostMax += levelMasterEntry.AddDeckCostMax;
            }
            if (0 < levelMasterEntry.AddCharacterNum) 
            {
                userModel.CharacterNum += levelMasterEntry.AddCharacterNum;
            }
            if (0 < levelMasterEntry.AddItemMax) 
            {
                userModel.ItemNum += levelMasterEntry.AddItemMax;
            }

            ChangeCityState();
        }

		/// <summary>
		/// Sets the facility on an existing panel of the current territory and then starts its
		/// first level, as an upgrade from the panel's current level.
		/// </summary>
		public void BuildFacility (int panelID, int facilityID)
        {
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			panelInfo.FacilityID = facilityID;
			BuildOrUpgradeFacility (panelInfo);
        }
		
        public void UpgradeFacility (int panelID)
        {
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			BuildOrUpgradeFacility (panelInfo);
        }
        
		public void StoreFacility (int panelID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			StoreFacility(panelInfo);
		}
		
		/// <summary>
		/// The panel takes the stored facility's ID and level before the storage entry is removed
		/// inside the overload.
		/// </summary>
		public void RebuildFacility (int panelID, int storageID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			UserFacilityStorageDataEntry storageInfo = GetUserFacilityStorageInfo (storageID);
			
			panelInfo.FacilityID = storageInfo.FacilityID;
			panelInfo.FacilityLevel = storageInfo.FacilityLevel;
			
			RebuildFacility (panelInfo, storageInfo);
		}
		
		/// <summary>
		/// Starts the timer toward level FacilityLevel + 1 and charges that level's money and
		/// material cost. LevelUpTime is in seconds and the Unix times are in milliseconds.
		/// Example: a start of 1,000,000 ms with a LevelUpTime of 60 gives a finish of 1,060,000
		/// ms.
		/// </summary>
		public IWaitObject BuildOrUpgradeFacility (UserFacilityDataEntry panelInfo)
		{
			var nextLevelMaster = GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel + 1);
			// If a timer is already set it is kept as it is, but the cost below is still charged
			// and the log is still sent.
			if (panelInfo.FinishUpgradingTime == 0) 
			{
				long elapsedMilliseconds = DateUtil.UnixTime();
				panelInfo.StartUpgradingTime = elapsedMilliseconds;
				panelInfo.FinishUpgradingTime = elapsedMilliseconds + nextLevelMaster.LevelUpTime * 1000;
				panelInfo.CurrentState = FacilityState.building;
			}
			// Stock stops accumulating while the panel builds. FinishLevelUpFacility restarts it.
			panelInfo.LastHarvestTime = 0;
			var levelMaster = GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel + 1);
			userModel.Money -= levelMaster.LevelUpMoneyCost;
			userModel.Material -= levelMaster.LevelUpMaterialCost;
			ChangeCityState();

            var facilityMaster = GetFacilityMasterData(panelInfo.FacilityID);

            // The finish time is passed in seconds, the same unit as the LevelUpTime input.
            var strategy = new BuildingCompleteLocalNotificationStrategy(panelInfo, facilityMaster.Name, panelInfo.FinishUpgradingTime / 1000);            
            Singleton<LocalNotificationManager>.Instance.AddOrReplaceStrategy(strategy);
            
			// Reaching level 1 is logged as a construction start. Any higher level is logged as a
			// level-up from the current level to the next.
			if (levelMaster.Level == 1) {
				new ConstructionStartLog(
					panelInfo.PanelID,
					panelInfo.PanelID,
					panelInfo.FacilityID,
					1,
					userModel.Material,
					levelMaster.LevelUpMoneyCost,
					levelMaster.LevelUpMaterialCost,
					userModel.Money,
					levelMaster.LevelUpTime).Send ();
			}
			else {
				new ConstructionLevelUpLog(
					panelInfo.PanelID,
					panelInfo.PanelID,
					panelInfo.FacilityID,
					userModel.Material,
					panelInfo.FacilityLevel,
					panelInfo.FacilityLevel+1,
					levelMaster.LevelUpMoneyCost,  // this value is next level's cost
					levelMaster.LevelUpMaterialCost,  // this value is next level's cost
					userModel.Money).Send ();
			}
			return HeapManager.UpdateDirtyDao ();
		}
		
		/// <summary>
		/// First half of storing. It only marks the panel as storing and logs it.
		/// FinishStoringFacility later strips the bonuses and creates the storage entry.
		/// </summary>
		public IWaitObject StoreFacility (UserFacilityDataEntry panelInfo)
		{
			panelInfo.CurrentState = FacilityState.storing;
			ChangeCityState();

			new FacilityStorageLog(
				panelInfo.PanelID,
				panelInfo.PanelID,
				panelInfo.FacilityID,
				panelInfo.FacilityLevel).Send ();
			return HeapManager.UpdateDirtyDao ();
		}
		
		/// <summary>
		/// The storage entry is removed by its ID as a string. The panel is marked finishRebuilding
		/// and has no timer, so the bonuses are only applied by a later FinishRebuildingFacility
		/// call.
		/// </summary>
		public IWaitObject RebuildFacility (UserFacilityDataEntry panelInfo, UserFacilityStorageDataEntry storageInfo)
		{
			facilityStorageData.RemoveEntry (storageInfo.ID.ToString());
			panelInfo.LastHarvestTime = 0;
			panelInfo.FinishUpgradingTime = 0;
			panelInfo.CurrentState = FacilityState.finishRebuilding;
	
            var facilityMaster = GetFacilityMasterData(panelInfo.FacilityID);

            // FinishUpgradingTime was zeroed above, so the notification strategy gets 0 as its
            // time.
            var strategy = new BuildingCompleteLocalNotificationStrategy(panelInfo, facilityMaster.Name, panelInfo.FinishUpgradingTime / 1000);
            Singleton<LocalNotificationManager>.Instance.AddOrReplaceStrategy(strategy);

			new FacilityReconstructionLog(
				panelInfo.PanelID,
				panelInfo.PanelID,
				panelInfo.FacilityID,
				panelInfo.FacilityLevel).Send ();
			ChangeCityState();
			return HeapManager.UpdateDirtyDao ();
		}
		
        /// <summary>
        /// Carpenter changes made through EmployOneCarpenter do not raise the event by themselves.
        /// This raises it and saves.
        /// </summary>
        public IWaitObject UpdateCarpenters()
        {
            ChangeCityState();
            return HeapManager.UpdateDirtyDao();
        }

		/// <summary>
		/// Stops a running build or upgrade. A panel at level 0 (a first build) is reset to empty.
		/// A built panel resumes generating from now. Half of the next level's cost is refunded,
		/// using integer division, so a cost of 101 returns 50.
		/// </summary>
		public void CancelBuildFacility (int panelID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			// The level master is looked up through the ModelFacade instance and not through this
			// one.
			FacilityLevelMasterEntry nextFacilityLevelMaster = ModelFacade.Get<CityModel>().GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel + 1);
			
			int facilityID = panelInfo.FacilityID;
			int facilityLevel = panelInfo.FacilityLevel;
			int constructTime = nextFacilityLevelMaster.LevelUpTime;
			// The elapsed time is computed in seconds from the start stamp, for the end log only.
			int elapsedTime = (int)(DateUtil.UnixTime () - panelInfo.StartUpgradingTime) / 1000;
			// This flag is 1 when the panel already had a built facility before this build
			// started, and 0 for a first build.
			int beforementsions = (panelInfo.FacilityLevel > 0) ? 1 : 0;
			
			panelInfo.FinishUpgradingTime = 0;
			
			if (panelInfo.FacilityLevel == 0)
			{
				InitPanel (panelID);
			}
			else
			{
				panelInfo.LastHarvestTime = DateUtil.UnixTime ();
				panelInfo.CurrentState = FacilityState.generating;
			}
			
			userModel.Money += nextFacilityLevelMaster.LevelUpMoneyCost/2;
			userModel.Material += nextFacilityLevelMaster.LevelUpMaterialCost/2;
			ChangeCityState();
			
			new ConstructionEndLog (
				panelID,
				panelID,
				facilityID,
				facilityLevel + 1,
				userModel.Material,
				userModel.Money,
				constructTime,
				elapsedTime,
				0,
				beforementsions,
				1, // 建設時職人の数	0：建設をしない、1：建設をする
				facilityLevel).Send ();
				
			HeapManager.UpdateDirtyDao();
		}
		
		/// <summary>
		/// Only marks the build as finished and clears the timer. The level increase and bonuses
		/// still need FinishLevelUpFacility. Gem payment is not handled here.
		/// </summary>
		public void CompleteLevelupFacilityRightNow (int panelID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			panelInfo.FinishUpgradingTime = 0;
			panelInfo.CurrentState = FacilityState.finishBuilding;
			ChangeCityState();
		}
		
		/// <summary>
		/// The remaining time is rounded up to whole minutes and priced from the
		/// TimeSkipJewelMaster tier for that minute count. Example: 150,000 ms left gives 3
		/// minutes, and a tier with ParamA 10 and ParamB 1 gives ceil(3/10)+1 = 2 gems. With no
		/// tier, or a result below 1, the cost is 1 gem.
		/// </summary>
		public int GetGemForCompleteBulidFacility (long finishUpgradingTime)
		{
			long elapsedTime = finishUpgradingTime - DateUtil.UnixTime();
			int minutes = Mathf.CeilToInt(elapsedTime / (60.0f * 1000));
			TimeSkipJewelMasterEntry entry = timeSkipJewelMaster.FindByMinutes(minutes);
			int gem = 1;
			if (entry != null)
			{
				gem = Mathf.CeilToInt((float)minutes / (float)entry.ParamA) + entry.ParamB;
			}
			
			if (gem < 1)
			{
				gem = 1;
			}
			return gem;
		}
		
		public int GetGemForCompleteBuildFacilityByPanelID (int panelID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			return GetGemForCompleteBulidFacility (panelInfo.FinishUpgradingTime);
		}

		/// <summary>
		/// Collects the accumulated stock of a panel in the current territory. History facilities
		/// never produce stock. Money and material makers add the stock to the matching UserModel
		/// resource, and the harvest clock restarts only when the stock reaches the minimum.
		/// </summary>
		public int Harvest(int panelID) 
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			FacilityMasterEntry facilityMasterEntry = GetFacilityMasterData(panelInfo.FacilityID);
			
			if (facilityMasterEntry.FacilityType == FacilityMasterEntry.Type.History)
			{
				return 0;
			}
			
			// The stock is computed from the panel's current level master, capped at MaxStock
			// inside GetStockAmount.
			int stock = GetStockAmount(panelInfo, this.GetFacilityLevelMasterData(panelInfo.FacilityID, panelInfo.FacilityLevel));
			if (this.CanHarvest(stock))
			{
				switch(facilityMasterEntry.FacilityType)
				{
					case FacilityMasterEntry.Type.MoneyMaker:
						userModel.Money += stock;
						break;
					case FacilityMasterEntry.Type.MaterialMaker:
						userModel.Material += stock;
						break;
				}
				panelInfo.LastHarvestTime = DateUtil.UnixTime();
				ChangeCityState();
				HeapManager.UpdateDirtyDao ();
				return stock;
			}
			else
			{
				return 0;
			}
		}

        /// <summary>
        /// The minimum is read from the city constant "min_harvest_num" and parsed on every call.
        /// int.Parse throws if that value is not an integer.
        /// </summary>
        public bool CanHarvest(int stock)
        {
            return stock >= int.Parse(cityConstMaster.FindFromKey("min_harvest_num"));
        }
		
		/// <summary>
		/// Returns the panel to an empty state. -1 means no facility, and the harvest and timer
		/// fields are left as they are.
		/// </summary>
		public void InitPanel (int panelID)
		{
			UserFacilityDataEntry panelInfo = GetUserFacilityPanelInfo (CurrentTerritoryID, panelID);
			panelInfo.FacilityID = -1;
			panelInfo.FacilityLevel = 0;
			panelInfo.CurrentState = FacilityState.vacancy;
		}
		
		public int GetMainCastleLevel ()
		{
			// Takes the first entry with the main castle ID from any territory, and returns 0 when
			// there is none.
			UserFacilityDataEntry main = facilities.GetFirstMatchedEntry( 
                p => p.FacilityID == CityModel.mainCastleFacilityID);
			if (main != null)
			{
				return main.FacilityLevel;
			}
			return 0;
		}
		
		/// <summary>
		/// Sums main and sub castle levels across all territories. For example, a main castle at 5
		/// and sub castles at 2 and 3 give 10. GetFacilityBuildMaxMasterData uses this sum as the
		/// default castle level.
		/// </summary>
		public int GetCastleLevelSum ()
		{
            // 本城と出城
			List<UserFacilityDataEntry> castleList= facilities.GetAllMatchedEntry( 
                p => p.FacilityID == CityModel.mainCastleFacilityID || 
                     p.FacilityID == CityModel.subCastleFacilityID );
			int level = 0;
			foreach (UserFacilityDataEntry castle in castleList)
			{
				level += castle.FacilityLevel;
			}
			return level;	
		}
		
		public int GetFacilityNum (FacilityState state)
		{
			List<UserFacilityDataEntry> castleList= facilities.GetAllMatchedEntry(p=>p.CurrentState == state);
			return castleList.Count;
		}

		/// <summary>
		/// Counts panels that are ready to complete: those already marked finishBuilding, plus
		/// building panels whose finish time has passed `now` (in milliseconds). No states are
		/// changed.
		/// </summary>
		public int GetBuildFinishedNum (long now)
		{
			int finishedCount = facilities.GetAllMatchedEntry(p=>p.CurrentState == FacilityState.finishBuilding).Count;
			List<UserFacilityDataEntry> timerPassedEntries = facilities.GetAllMatchedEntry(
                e=>e.CurrentState == FacilityState.building && e.FinishUpgradingTime <= now);
			return finishedCount + timerPassedEntries.Count();
		}

		public long GetNextBuildFinishTime (long now)
		{
			// The comparer orders running builds by ascending finish time. The method returns 0
			// when nothing finishes after now.
			UserFacilityDataEntry info = facilities.GetFirstMatchedEntry(e=>e.CurrentState == FacilityState.building&&e.FinishUpgradingTime > now,
                (e1, e2) => (int)(e1.FinishUpgradingTime - e2.FinishUpgradingTime));
			return info != null ? info.FinishUpgradingTime : 0;
		}
		
		/// <summary>
		/// Compares the current count with the cap unlocked for the player's rank and castle level.
		/// </summary>
		public bool IsBuildFacilityMax (int facilityID)
		{
			int currentCount = this.GetFacilityBuildCount (facilityID);
			
            FacilityBuildMaxMasterEntry data = this.GetFacilityBuildMaxMasterData(facilityID);
			
			return data.BuildMaxCount <= currentCount;
		}
		
		public int GetFacilityBuildCount (int facilityID)
		{	
			// Counts every panel in every territory with this facility ID, whatever its level. A
			// stored panel keeps its FacilityID at level 0, so it is included.
			List<UserFacilityDataEntry> matchedFacilities = facilities.GetAllMatchedEntry( p => p.FacilityID == facilityID);
            return matchedFacilities.Count;
		}

        public int GetFacilityStorageCount(int facilityID)
        {
            List<UserFacilityStorageDataEntry> storedFacilities = facilityStorageData.GetAllMatchedEntry( p => p.FacilityID == facilityID);
            return storedFacilities.Count;
        }
		
		/// <summary>
		/// Carpenters are shared by all territories: every panel in the building state uses one, in
		/// whatever territory it is.
		/// </summary>
		public bool CanUseCarpenter ()
		{
			int buildingCount = GetFacilityNum(FacilityState.building);
			return buildingCount < userCityData.CarpenterCount;
		}
		
		/// <summary>
		/// Example: 3 carpenters and 2 panels building give 1 free carpenter.
		/// </summary>
		public int LeisureCarpenterNum ()
		{
			int buildingCount = GetFacilityNum(FacilityState.building);
			int carpenterNum = GetUserCityData().CarpenterCount;
			return carpenterNum - buildingCount;
		}
		
		public string GetCityConstData (string key)
		{
			return cityConstMaster.FindFromKey(key);
		}
        
        /// <summary>
        /// Unlike EmployOneCarpenter, this raises ChangeCityState. Neither method checks
        /// MaxCarpenter.
        /// </summary>
        public void EmployCarpenter () 
        {
			userCityData.CarpenterCount++;
            ChangeCityState();
        }
		
		public int CarpenterCount ()
		{
			return userCityData.CarpenterCount;
		}
		
		public void EmployOneCarpenter ()
		{
			userCityData.CarpenterCount++;
		}
		
		/// <summary>
		/// Parsed from the city constant "max_carpenter_employ" on each call.
		/// </summary>
		public int MaxCarpenter ()
		{
			return int.Parse(GetCityConstData("max_carpenter_employ"));
		}
		
		public bool IsMaxCarpenter ()
		{
			return MaxCarpenter() <= userCityData.CarpenterCount;
		}
		
		/// <summary>
		/// The product for the next carpenter is chosen by the current count: with 2 carpenters the
		/// product is the third type in the array. At 5 or more carpenters, or when the shop lists
		/// no product for that type, the result is null.
		/// </summary>
		public IShopProduct GetNextCarpenterProduct ()
		{
			ShopProductType[] shopProductTypes = new ShopProductType[] {
				ShopProductType.Takumi_01,
				ShopProductType.Takumi_02,
				ShopProductType.Takumi_03,
				ShopProductType.Takumi_04,
				ShopProductType.Takumi_05};
			
			List<IShopProduct> products = null;
			if (CarpenterCount() < shopProductTypes.Length) {
				products = ShopModel.GetProducts(shopProductTypes[CarpenterCount()]);
			}
			return (products != null && products.Count > 0) ? products [0] : null;
		}

		public FacilityMasterEntry GetFacilityMasterData (int facilityID)
		{
            return facilityMaster.Find(facilityID);
		}
		
		public List<FacilityMasterEntry> GetFacilityMasterData ()
		{
			return facilityMaster.Entries();
		}
		
		public FacilityLevelMasterEntry GetFacilityLevelMasterData (int facilityID, int facilityLevel)
		{
            return facilityLevelMaster.FindByIdAndLevel(facilityID, facilityLevel);
		}
	
		/// <summary>
		/// A rank or castle level of 0 means the current player value is used. A row applies when
		/// its facility ID matches and each nonzero requirement is met: the castle level, the rank,
		/// and a cleared war field (a matching record whose ClearCount is not 0). A zero
		/// requirement is ignored. Matching rows are compared by BuildMaxCount.
		/// </summary>
		public FacilityBuildMaxMasterEntry GetFacilityBuildMaxMasterData (int facilityID, int rank = 0, int castleLevel = 0)
		{
			UserWarFieldData userWarField = Dao.GetInstance<UserWarFieldData>();
			if(rank == 0)
			{
				rank = userModel.Rank;
			}
			if(castleLevel == 0)
			{
				castleLevel = GetCastleLevelSum();
			}
			return facilityBuildMaxMaster.GetLastMatchedEntry(e=> {
				bool isUnlocked = e.FacilityID == facilityID;
				if(isUnlocked && e.CastleLevel != 0)
				{
					isUnlocked = e.CastleLevel <= castleLevel;
				}
				if(isUnlocked && e.Rank != 0)
				{
					isUnlocked = e.Rank <= rank;
				}
				if(isUnlocked && e.WarFieldID != 0)
				{
					UserWarFieldDataEntry u = userWarField.FindByWarFieldID(e.WarFieldID);
					isUnlocked = u != null && u.ClearCount != 0;
				}
				return isUnlocked;
			}, (e1, e2) => (e1.BuildMaxCount - e2.BuildMaxCount));
		}
		
		// その施設名の中で解禁条件が一番厳しいかどうかを確認  
		public bool IsFirstFacilityBuildMaxMasterData (FacilityBuildMaxMasterEntry entry)
		{
			// Reference comparison with the entry that has the lowest BuildMaxCount for the same
			// facility. It is true only for that exact master entry object.
			var first = facilityBuildMaxMaster.GetFirstMatchedEntry(buildMax=>buildMax.FacilityID == entry.FacilityID, 
                (a, b)=>(a.BuildMaxCount - b.BuildMaxCount));
			return first == entry;
		}
		
		public List<FacilityBuildMaxMasterEntry> GetUnlockedFacilityDataByRank (int honorRank)
		{
			// A rank of 0 or below yields an empty list. Otherwise only rows whose Rank equals the
			// given rank are returned.
			return facilityBuildMaxMaster.GetAllMatchedEntry(buildMax=>(honorRank > 0) && (buildMax.Rank == honorRank));
		}
		
		public int GetNextFacilityUnlockRank (int rank)
		{
			var next = facilityBuildMaxMaster.GetFirstMatchedEntry(buildMax=>buildMax.Rank > rank, (a, b)=>(a.Rank - b.Rank));
			return next != null ? next.Rank : 0;
		}
		
		public List<FacilityBuildMaxMasterEntry> GetUnlockedFacilityDataByCastleLevel (int castleLevel)
		{
			if (castleLevel > 0) {
				return facilityBuildMaxMaster.GetAllMatchedEntry(buildMax=>(buildMax.CastleLevel == castleLevel));
			} else {
				return new List<FacilityBuildMaxMasterEntry>();
			}
		}
		
		public int GetNextFacilityUnlockCastleLevel (int castleLevel)
		{
			var next = facilityBuildMaxMaster.GetFirstMatchedEntry(buildMax=>buildMax.CastleLevel > castleLevel, (a, b)=>(a.CastleLevel - b.CastleLevel));
			return next != null ? next.CastleLevel : 0;
		}
		
		/// <summary>
		/// Groups build-max rows by CastleLevel and returns the rows for the levels above the given
		/// one, up to the main castle's max level, in ascending level order. Example: castle level
		/// 3 and a max of 10 collect the rows for levels 4 to 10. Rows with CastleLevel 0 appear
		/// only when a negative level is passed.
		/// </summary>
		public List<FacilityBuildMaxMasterEntry> GetLockedFacilities (int castleLevel)
		{
			int maxCastleLevel = GetMaxLevel (mainCastleFacilityID);
			Dictionary<int, List<FacilityBuildMaxMasterEntry>> m = new Dictionary<int, List<FacilityBuildMaxMasterEntry>> ();
			List<FacilityBuildMaxMasterEntry> allEntries = facilityBuildMaxMaster.Entries ();
			
			foreach (FacilityBuildMaxMasterEntry entry in allEntries) {
				if (!m.ContainsKey (entry.CastleLevel)) {
					m.Add (entry.CastleLevel, new List<FacilityBuildMaxMasterEntry> ());
				}
				
				m [entry.CastleLevel].Add (entry);
			}
			
			List<FacilityBuildMaxMasterEntry> ret = new List<FacilityBuildMaxMasterEntry> ();
			for (int i = castleLevel+1; i <= maxCastleLevel; i++) {
				if (m.ContainsKey (i)) {
					ret.AddRange (m [i]);
				}
			}
			
			return ret;
		}
				
		public List<FacilityPanelMasterEntry> GetFacilityPanelMasterData ()
		{
			return facilityPanelMaster.Entries();
		}
		
		public UserCityDataEntry GetUserCityData ()
		{
			return userCityData;
		}
		
		public List<UserFacilityStorageDataEntry> GetUserFacilityStorageData ()
		{
            return facilityStorageData.Entries();
		}
		
		/// <summary>
		/// Counts the panels in the current territory that have a built facility, and the sum of
		/// their levels. It then takes the last resident tier whose thresholds are both met.
		/// Example: levels 1, 2 and 4 give 3 facilities and a level total of 7.
		/// </summary>
		public int GetCurrentResidentNum ()
		{
			// 建物数のカウント
			List<UserFacilityDataEntry> userFacilityPanelInfoList = facilities.GetAllMatchedEntry(
                facility=>(facility.TerritoryID == currentTerritoryID && facility.FacilityLevel > 0));
			int facilityTotal = userFacilityPanelInfoList.Count;
	
			// 建物レベルのカウント
			int facilityLevelTotal = 0;
			foreach(UserFacilityDataEntry facilityInfo in userFacilityPanelInfoList) {
				facilityLevelTotal += facilityInfo.FacilityLevel;
			}
			
			CityResidentMasterEntry entry = cityResidentMaster.GetLastMatchedEntry(
                tier=>facilityTotal >= tier.FacilityTotal && facilityLevelTotal >= tier.FacilityLevelTotal);
			return entry.ResidentNum;
		}

		public int GetMaxLevel (int facilityID)
		{
			// The last matching row is taken as the maximum level, so this depends on the row
			// order of the master data.
			FacilityLevelMasterEntry entry = facilityLevelMaster.GetLastMatchedEntry(
                levelEntry=>levelEntry.FacilityID == facilityID );
			return entry.Level;
		}
		
		/// <summary>
		/// True only for the main castle. Sub castles return false.
		/// </summary>
		public static bool IsCastle (int facilityID)
		{
			return facilityID == mainCastleFacilityID;
		}
		
		/// <summary>
		/// A panel with no harvest time (building, empty or not generating) has no stock.
		/// GenerateSpeed is per hour. Example: 30 minutes elapsed at 120 per hour gives 1800 × 120
		/// / 3600 = 60, capped at MaxStock.
		/// </summary>
		public static int GetStockAmount (UserFacilityDataEntry userFacility, FacilityLevelMasterEntry levelMaster)
		{
			if (userFacility == null || userFacility.LastHarvestTime == 0 || levelMaster == null)
			{
				return 0;
			}
			
			TimeSpan elapsed = TimeSpan.FromMilliseconds((double)(DateUtil.UnixTime() - userFacility.LastHarvestTime));
            int amount = (int)((float)elapsed.TotalSeconds * (levelMaster.GenerateSpeed / 3600f));
            if (amount > levelMaster.MaxStock)
            {
                amount = levelMaster.MaxStock;
            }
            
			return amount;
		}
        
        public bool IsPanelUnlocked(int territoryID, int panelID)
        {
            // マスターがなかった時はよくわからないから解禁していないとする  
            FacilityPanelMasterEntry master = GetFacilityPanelInfo(territoryID, panelID);
            // A panel is locked when no master entry exists or when the player's rank is below
            // RequiredRank.
            if (master == null || userModel.Rank < master.RequiredRank)
            {
                return false;
            }
            return true;
        }
        
        public uint GetUnpurchasedGemForCompleteConstruction()
        {
            return userCityData.UnpurchasedGemForCompleteConstruction;
        }
        
        public void SetUnpurchasedGemForCompleteConstruction(uint num)
        {
            // Only changes the in-memory record. Nothing here saves it or raises ChangeCityState.
            userCityData.UnpurchasedGemForCompleteConstruction = num;
        }

        /// <summary>
        /// Totals of the bonuses from all user facilities, filled by MakeCityParams. The four
        /// PowerUpParams hold the sums for each weapon kind.
        /// </summary>
        public class CityParams {
            public int MaxMoneyStock { get; set; }
            public int MoneyGenerateSpeed { get; set; }
            public int MaxMaterialStock { get; set; }
            public int MaterialGenerateSpeed { get; set; }
            public int AddDeckCostMax { get; set; }
            public int AddStamina { get; set; }
            public int AddCharacterNum { get; set; }
            public int AddItemMax { get; set; }
            public PowerUpParams BowParams { get; set; }
            public PowerUpParams SpearParams { get; set; }
            public PowerUpParams HorseParams { get; set; }
            public PowerUpParams GunParams { get; set; }
        }
        
        /// <summary>
        /// A value type, so AddParams works on a copy and the caller must assign the result back.
        /// </summary>
        public struct PowerUpParams {
            public float HP;
            public float Atk;
            public float Def;
            public float Int;
        }

        /// <summary>
        /// Uses every user facility entry in every territory, not just the current one.
        /// </summary>
        public CityParams GetCityParams() {
            List<UserFacilityDataEntry> userFacilityDataEntries = facilities.Entries ();
            List<IUserFacilityLevel> userFacilityLevels = new List<IUserFacilityLevel> ();
            foreach (UserFacilityDataEntry u in userFacilityDataEntries) {
                userFacilityLevels.Add (u);
            }
            return MakeCityParams (userFacilityLevels, facilityMaster, facilityLevelMaster);
        }
        
        /// <summary>
        /// A facility missing from either master, for example a level 0 panel without a level row,
        /// is skipped. Money and material makers add up stock and speed. History facilities add
        /// stat bonuses, plus per-weapon power-ups for each weapon flag set in their master.
        /// </summary>
        public static CityParams MakeCityParams(List<IUserFacilityLevel> userFacilityLevels, FacilityMaster facilityMaster, FacilityLevelMaster facilityLevelMaster) {

            CityParams retval = new CityParams();

            foreach (var u in userFacilityLevels) {
                FacilityMasterEntry master = facilityMaster.Find(u.FacilityID);
                if (master == null) {
                    continue;
                }
                
                FacilityLevelMasterEntry facilityLevelMasterEntry = facilityLevelMaster.FindByIdAndLevel(u.FacilityID, u.FacilityLevel);
                if(facilityLevelMasterEntry == null)
                {
                    continue;
                }
                
                switch (master.FacilityType) {
                    case FacilityMasterEntry.Type.MoneyMaker:
                        retval.MaxMoneyStock += facilityLevelMasterEntry.MaxStock;
                        retval.MoneyGenerateSpeed += facilityLevelMasterEntry.GenerateSpeed;
                        break;
                    case FacilityMasterEntry.Type.MaterialMaker:
                        retval.MaxMaterialStock += facilityLevelMasterEntry.MaxStock;
                        retval.MaterialGenerateSpeed += facilityLevelMasterEntry.GenerateSpeed;
                        break;
                    case FacilityMasterEntry.Type.History:
                        retval.AddDeckCostMax += facilityLevelMasterEntry.AddDeckCostMax;
                        retval.AddStamina += facilityLevelMasterEntry.AddStamina;
                        retval.AddCharacterNum += facilityLevelMasterEntry.AddCharacterNum;
                        retval.AddItemMax += facilityLevelMasterEntry.AddItemMax;
                       
                        if (master.IsPowerUpBow) {
                            retval.BowParams = AddParams(retval.BowParams,facilityLevelMasterEntry);
                        }
                        if (master.IsPowerUpSpear) {
                            retval.SpearParams = AddParams(retval.SpearParams,facilityLevelMasterEntry);
                        }
                        if (master.IsPowerUpHorse) {
                            retval.HorseParams = AddParams(retval.HorseParams,facilityLevelMasterEntry);
                        }
                        if (master.IsPowerUpGun) {
                            retval.GunParams = AddParams(retval.GunParams, facilityLevelMasterEntry);
                        }
                        break;
                }
            }

            return retval;
        }
        
        private static PowerUpParams AddParams(PowerUpParams baseParams, FacilityLevelMasterEntry levelMasterEntry) {
            baseParams.HP += levelMasterEntry.HP;
            baseParams.Atk += levelMasterEntry.Atk;
            baseParams.Def += levelMasterEntry.Def;
            baseParams.Int += levelMasterEntry.Int;
            return baseParams;
        }

        /// <summary>
        /// Maps the bow bonuses to the LongRange key. A null input gives four default-constructed
        /// entries, so callers always receive the same four keys.
        /// </summary>
        public static Dictionary<uint, MinimalCityPowerUpParam> GetMinimalCityPowerUpParamsByCityParams(CityParams cityParams) {
            Dictionary<uint, MinimalCityPowerUpParam> ret = new Dictionary<uint, MinimalCityPowerUpParam> ();
            if (cityParams != null) {
                ret.Add ((uint) AttackType.ArmsType.Spear, ConvertPowerUpParamsToMinimalCityPowerUpParam(cityParams.SpearParams));
                ret.Add ((uint) AttackType.ArmsType.Horse, ConvertPowerUpParamsToMinimalCityPowerUpParam(cityParams.HorseParams));
                ret.Add ((uint) AttackType.ArmsType.LongRange, ConvertPowerUpParamsToMinimalCityPowerUpParam(cityParams.BowParams));
                ret.Add ((uint) AttackType.ArmsType.Gun, ConvertPowerUpParamsToMinimalCityPowerUpParam(cityParams.GunParams));
            } else {
                ret.Add ((uint) AttackType.ArmsType.Spear, new MinimalCityPowerUpParam());
                ret.Add ((uint) AttackType.ArmsType.Horse, new MinimalCityPowerUpParam());
                ret.Add ((uint) AttackType.ArmsType.LongRange, new MinimalCityPowerUpParam());
                ret.Add ((uint) AttackType.ArmsType.Gun, new MinimalCityPowerUpParam());
            }
            return ret;
        }

        /// <summary>
        /// The stored values are scaled by 1/100, so an HP of 25 becomes 0.25. The conversion below
        /// multiplies by 100 to reverse it.
        /// </summary>
        public static MinimalCityPowerUpParam ConvertPowerUpParamsToMinimalCityPowerUpParam(PowerUpParams powerUpParams) {
            return new MinimalCityPowerUpParam (powerUpParams.HP * 0.01f, powerUpParams.Atk * 0.01f, powerUpParams.Def * 0.01f, powerUpParams.Int * 0.01f);
        }

        public static PowerUpParams ConvertMinimalCityPowerUpParamToPowerUpParams(MinimalCityPowerUpParam minimalCityPowerUpParam) {
            return new PowerUpParams () { HP = minimalCityPowerUpParam.Life * 100f, 
                Atk = minimalCityPowerUpParam.Atk * 100f, 
                Def = minimalCityPowerUpParam.Def * 100f, 
                Int = minimalCityPowerUpParam.Wis * 100f 
            };
        }
        
        /// <summary>
        /// The player may have at most one city record. More than one throws. When there is none, a
        /// record is built from initialData and inserted. Otherwise the existing record is used.
        /// </summary>
        private void InitializeData ()
        {
            UserCityData dao = Dao.GetInstance<UserCityData>();
            List<UserCityDataEntry> cityEntries = dao.Entries();
            
            if (1 < cityEntries.Count)
            {
                throw new Exception("More than 2 entries found for UserCityDataEntry! Data is broken.");
            }
            
            if (cityEntries.Count == 0)
            {                
                userCityData = new UserCityDataEntry(initialData);
				dao.InsertEntry(userCityData);
            }
            else
            {
                userCityData = cityEntries[0];
            }
        }

        /// <summary>
        /// The sound cue is picked by facility ID: the main castle has its own build sound, and
        /// every other facility shares one.
        /// </summary>
        public void PlayBuildOrUpgradeFacilitySE(int facilityID)
        {
            // 本城建築時かの判定とそれによるSE分岐
            if (facilityID == mainCastleFacilityID)
            {
                Singleton<DeALAudio>.Instance.Play("CityUISE", "StartBuildingCastle");
            }
            else
            {
                Singleton<DeALAudio>.Instance.Play("CityUISE", "StartBuilding");
            }
        }
    }
}
