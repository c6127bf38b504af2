/*
 * Describes one facility unlock step by pairing a build-max entry with its facility's master
 * entry. The constructor derives BuildCount from the previous step's max count, or sets it to 1
 * when there is no previous step, and takes BuildMaxCount from the new entry.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.City
{

    public class CityFacilityUnlockModel
        
    {
		private FacilityBuildMaxMasterEntry facilityBuildMaxMasterEntry;
		private FacilityMasterEntry facilityMasterEntry;

		public CityFacilityUnlockModel(FacilityBuildMaxMasterEntry prevFacilityBuildMaxMasterEntry, FacilityBuildMaxMasterEntry facilityBuildMaxMasterEntry, FacilityMasterEntry facilityMasterEntry)
		{
			this.facilityBuildMaxMasterEntry = facilityBuildMaxMasterEntry;
			this.facilityMasterEntry = facilityMasterEntry;

			// A null previous entry marks the first unlock. A first step with max 3 gives
			// BuildCount 1 and BuildMaxCount 3, while a later step whose previous max was 3 and
			// whose new max is 5 gives 3 and 5.
			IsFirstFacility = prevFacilityBuildMaxMasterEntry == null ? true : false;
			BuildCount = 1;
			BuildMaxCount = facilityBuildMaxMasterEntry.BuildMaxCount;
			if (!IsFirstFacility) {
				BuildCount = prevFacilityBuildMaxMasterEntry.BuildMaxCount;
			}
		}

		public int FacilityID {
			get { return facilityBuildMaxMasterEntry.FacilityID; }
		}

		public string Name {
			get { return facilityMasterEntry.Name; }
		}

		public string Description {
			get { return facilityMasterEntry.Description; }
		}	
	
		public int CastleLevel {
			get { return facilityBuildMaxMasterEntry.CastleLevel; }
		}
	
		public bool IsFirstFacility { get; private set; }

		public int BuildCount { get; private set; }
		public int BuildMaxCount { get; private set; }

    }

}
