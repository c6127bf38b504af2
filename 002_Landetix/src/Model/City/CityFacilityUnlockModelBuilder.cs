/*
 * Builds facility unlock models from build-max master entries. Each model is paired with its
 * facility's master entry and, unless the entry is that facility's first build-max entry, with a
 * previous entry found by rank and castle level. The constructor captures all state up front: both
 * master lists (the build-max list sorted by ascending BuildMaxCount), the user's war field
 * records keyed by ID, the user model and the summed castle level. An instance therefore reflects
 * the data as it was at construction.
 */
using System;
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.City
{

    public class CityFacilityUnlockModelBuilder
        
    {

		private UserModel userModel;
		private List<FacilityMasterEntry> facilityMasterEntryList;
		private List<FacilityBuildMaxMasterEntry> facilityBuildMaxMasterEntryList;
		private Dictionary<uint, UserWarFieldDataEntry> userWarFieldDataMap;
		private int castleLevelSum;

		public CityFacilityUnlockModelBuilder()
		{
			userModel = ModelFacade.Get<UserModel>();
			CityModel cityModel = ModelFacade.Get<CityModel>();
			FacilityMaster facilityMaster = HeapManager.Get(typeof(FacilityMaster).ToString()) as FacilityMaster;
			FacilityBuildMaxMaster facilityBuildMaxMaster = HeapManager.Get(typeof(FacilityBuildMaxMaster).ToString()) as FacilityBuildMaxMaster;
		
			facilityMasterEntryList = facilityMaster.Entries<FacilityMasterEntry>();
			facilityBuildMaxMasterEntryList = facilityBuildMaxMaster.Entries<FacilityBuildMaxMasterEntry>();
			// Ascending BuildMaxCount order matters: the first-entry check takes the first match
			// for a facility, and the previous-entry lookup takes the last match.
			facilityBuildMaxMasterEntryList.Sort(delegate (FacilityBuildMaxMasterEntry a, FacilityBuildMaxMasterEntry b) {
				// Subtraction comparator: for maxes 5 and 3, 5 - 3 = 2 puts 3 before 5.
				return a.BuildMaxCount - b.BuildMaxCount;
			});

			UserWarFieldData userWarFieldData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldData>();
			userWarFieldDataMap = new Dictionary<uint, UserWarFieldDataEntry>();
			List<UserWarFieldDataEntry> userWarFieldDataListEntry = userWarFieldData.Entries<UserWarFieldDataEntry>();
			
			foreach (UserWarFieldDataEntry userWarFieldDataEntry in userWarFieldDataListEntry) {
				// A later record with the same war field ID replaces an earlier one.
				userWarFieldDataMap[userWarFieldDataEntry.WarFieldID] = userWarFieldDataEntry;	
			}
			
			castleLevelSum = cityModel.GetCastleLevelSum();
		}

		public List<CityFacilityUnlockModel> BuildByMaster(List<FacilityBuildMaxMasterEntry> facilityBuildMaxMasterList)
		{
			List<CityFacilityUnlockModel> cityFacilityUnlockModelList = new List<CityFacilityUnlockModel>();	
			
			foreach (FacilityBuildMaxMasterEntry facilityBuildMaxMasterEntry in facilityBuildMaxMasterList) {
				cityFacilityUnlockModelList.Add(BuildByMaxMasterEntry(facilityBuildMaxMasterEntry));
			}

			return cityFacilityUnlockModelList;
		}

		public CityFacilityUnlockModel BuildByMaxMasterEntry(FacilityBuildMaxMasterEntry entry)
		{
			FacilityMasterEntry facilityMasterEntry = GetFacilityMasterData(entry.FacilityID);

			if (!IsFirstFacilityBuildMaxMasterData(entry)) {
				// Looks for an entry one rank and one castle level below this one. If either value
				// drops to 0, the lookup uses the user's rank or castle level sum instead.
				FacilityBuildMaxMasterEntry prevFacilityBuildMaxMasterEntry = GetFacilityBuildMaxMasterData(entry.FacilityID, entry.Rank - 1, entry.CastleLevel - 1);
				return new CityFacilityUnlockModel(prevFacilityBuildMaxMasterEntry, entry, facilityMasterEntry);
			}

			return new CityFacilityUnlockModel(null, entry, facilityMasterEntry);
		}

		private FacilityMasterEntry GetFacilityMasterData(int facilityID)
		{
			return facilityMasterEntryList.Find(e => e.FacilityID == facilityID);
		}

		private bool IsFirstFacilityBuildMaxMasterData(FacilityBuildMaxMasterEntry entry)
		{
			// The facility's first entry in BuildMaxCount order counts as its first step; a
			// facility with no entries is never first.
			FacilityBuildMaxMasterEntry facilityBuildMaxMasterEntry = facilityBuildMaxMasterEntryList.Find(buildMax => buildMax.FacilityID == entry.FacilityID);
			if (facilityBuildMaxMasterEntry != null) {
				return facilityBuildMaxMasterEntry.ID == entry.ID;	
			}

			return false;
		}

		private FacilityBuildMaxMasterEntry GetFacilityBuildMaxMasterData(int facilityID, int rank = 0, int castleLevel = 0)
		{
			// Zero means unspecified and is replaced with the user's current value, so an entry of
			// rank 1 asks for rank 0 and gets the user's rank.
			if (rank == 0) {
				rank = userModel.Rank;
			}

			if (castleLevel == 0) {
				castleLevel = castleLevelSum;
			}
			
			// Returns the last qualifying entry, which has the largest BuildMaxCount, or null when
			// none qualifies. A zero CastleLevel, Rank or WarFieldID on an entry means that
			// requirement is absent.
			return facilityBuildMaxMasterEntryList.FindLast(delegate (FacilityBuildMaxMasterEntry e) {
				bool isConditionMet = e.FacilityID == facilityID;
				if (isConditionMet && e.CastleLevel != 0) {
					isConditionMet = e.CastleLevel <= castleLevel;
				}
							
				if (isConditionMet && e.Rank != 0) {
					isConditionMet = e.Rank <= rank;
				}
				
				if (isConditionMet && e.WarFieldID != 0) {
					if (userWarFieldDataMap.ContainsKey(e.WarFieldID)) {
						// The war field requirement is met only if the user has a record for it
						// with a nonzero ClearCount; having no record fails it.
						isConditionMet = userWarFieldDataMap[e.WarFieldID].ClearCount != 0;
					} else {
						isConditionMet = false;
					}
				}
				
				return isConditionMet;
			});
		}
    }

}
