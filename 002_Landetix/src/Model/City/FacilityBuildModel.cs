using Landetix.Dao.MasterData;

namespace Landetix.Model.City
{
	/// <summary>
	/// One facility the player may place: a new one at level 1, or a stored one rebuilt at its
	/// stored level.
	/// </summary>
	public class FacilityBuildModel
	{
		public FacilityBuildModel(FacilityMasterEntry facilityMasterEntry, FacilityLevelMasterEntry facilityLevelMasterEntry,
			int facilityLevel, bool isRebuild, int facilityStorageID, int buildMaxCount, bool canBuild)
		{
			FacilityMasterEntry = facilityMasterEntry;
			FacilityLevelMasterEntry = facilityLevelMasterEntry;
			FacilityLevel = facilityLevel;
			IsRebuild = isRebuild;
			FacilityStorageID = facilityStorageID;
			BuildMaxCount = buildMaxCount;
			CanBuild = canBuild;
		}

		public FacilityMasterEntry FacilityMasterEntry { get; private set; }

		public FacilityLevelMasterEntry FacilityLevelMasterEntry { get; private set; }

		public int FacilityID { get { return FacilityMasterEntry.FacilityID; } }

		public string Name { get { return FacilityMasterEntry.Name; } }

		public string Description { get { return FacilityMasterEntry.Description; } }

		public int FacilityLevel { get; private set; }

		/// <summary>
		/// True for a stored facility, which FacilityStorageID names.
		/// </summary>
		public bool IsRebuild { get; private set; }

		public int FacilityStorageID { get; private set; }

		public int BuildMaxCount { get; private set; }

		/// <summary>
		/// False once the city holds as many of the facility as it may.
		/// </summary>
		public bool CanBuild { get; private set; }

		public int LevelUpMoneyCost { get { return FacilityLevelMasterEntry.LevelUpMoneyCost; } }

		public int LevelUpMaterialCost { get { return FacilityLevelMasterEntry.LevelUpMaterialCost; } }

		public int LevelUpTime { get { return FacilityLevelMasterEntry.LevelUpTime; } }
	}
}
