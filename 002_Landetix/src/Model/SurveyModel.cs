using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model
{
	/// <summary>
	/// The survey the information bar advertises: the newest entry of the survey master.
	/// </summary>
	public class SurveyModel
	{
		/// <summary>
		/// The survey master's Dao, kept in the heap under its class name like every master.
		/// </summary>
		private const string SurveyMasterKey = "Landetix.Dao.MasterData.SurveyMaster";

		/// <summary>
		/// The entry with the highest ID; null while the master holds none or is not loaded.
		/// </summary>
		public SurveyMasterEntry GetValidSurveyEntry()
		{
			var master = HeapManager.Get(SurveyMasterKey) as TeldaRel.Transaction.Dao;
			if (master == null)
			{
				return null;
			}
			SurveyMasterEntry latest = null;
			foreach (SurveyMasterEntry entry in master.Entries<SurveyMasterEntry>())
			{
				if (latest == null || latest.ID < entry.ID)
				{
					latest = entry;
				}
			}
			return latest;
		}
	}
}
