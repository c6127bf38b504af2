using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.City
{
	/// <summary>
	/// One kind of facility with the new and stored ones of that kind the player may place.
	/// </summary>
	public class FacilityBuildTypeModel
	{
		private readonly FacilityMasterEntry facilityMasterEntry;

		public FacilityBuildTypeModel(FacilityMasterEntry facilityMasterEntry, int buildMaxCount, List<FacilityBuildModel> facilityBuildModelList)
		{
			this.facilityMasterEntry = facilityMasterEntry;
			BuildMaxCount = buildMaxCount;
			FacilityBuildModelList = facilityBuildModelList;
		}

		public int FacilityID { get { return facilityMasterEntry.FacilityID; } }

		public string Name { get { return facilityMasterEntry.Name; } }

		public string Description { get { return facilityMasterEntry.Description; } }

		public int BuildMaxCount { get; private set; }

		public List<FacilityBuildModel> FacilityBuildModelList { get; private set; }

		/// <summary>
		/// True when any facility of the kind may be placed.
		/// </summary>
		public bool CanBuild { get { return FacilityBuildModelList.Exists(model => model.CanBuild); } }
	}
}
