using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.City
{
	/// <summary>
	/// Builds the facility kinds of the master data, each with a new level 1 facility followed by
	/// the stored ones of that kind, from the city model.
	/// </summary>
	public class FacilityBuildModelBuilder
	{
		public List<FacilityBuildTypeModel> BuildFacilityBuildTypeModelList()
		{
			CityModel cityModel = ModelFacade.Get<CityModel>();
			List<UserFacilityStorageDataEntry> storedFacilities = cityModel.GetUserFacilityStorageData();
			List<FacilityBuildTypeModel> typeModels = new List<FacilityBuildTypeModel>();

			foreach (FacilityMasterEntry facilityMaster in cityModel.GetFacilityMasterData())
			{
				int facilityID = facilityMaster.FacilityID;
				// A kind with no build limit for the player's rank and castle levels may not be placed.
				FacilityBuildMaxMasterEntry buildMax = cityModel.GetFacilityBuildMaxMasterData(facilityID);
				int buildMaxCount = buildMax != null ? buildMax.BuildMaxCount : 0;
				bool canBuild = cityModel.GetFacilityBuildCount(facilityID) < buildMaxCount;

				List<FacilityBuildModel> buildModels = new List<FacilityBuildModel>();
				buildModels.Add(new FacilityBuildModel(facilityMaster, cityModel.GetFacilityLevelMasterData(facilityID, 1),
					1, false, 0, buildMaxCount, canBuild));
				foreach (UserFacilityStorageDataEntry stored in storedFacilities)
				{
					if (stored.FacilityID != facilityID) {
						continue;
					}
					buildModels.Add(new FacilityBuildModel(facilityMaster, cityModel.GetFacilityLevelMasterData(facilityID, stored.FacilityLevel),
						stored.FacilityLevel, true, (int)stored.ID, buildMaxCount, canBuild));
				}
				typeModels.Add(new FacilityBuildTypeModel(facilityMaster, buildMaxCount, buildModels));
			}
			return typeModels;
		}
	}
}
