using Landetix.Dao.MasterData;

namespace Landetix.Model.Gacha
{
	/// <summary>
	/// Finds the gacha campaign the information bar advertises.
	/// </summary>
	public class GachaInformationBarModelBuilder
	{
		/// <summary>
		/// The campaign in its period with the highest ID (the gacha top also takes the highest); null
		/// when no campaign is in its period.
		/// </summary>
		public GachaInformationBarModel BuildLatestActiveInformation()
		{
			GachaCampaignBannerMaster master = TeldaRel.Transaction.Dao.GetInstance<GachaCampaignBannerMaster>();
			GachaCampaignBannerMasterEntry latest = master == null ? null : master.GetFirstMatchedEntry(entry => entry.IsValidPeriod, (a, b) => b.ID.CompareTo(a.ID));
			return latest == null ? null : new GachaInformationBarModel(latest);
		}
	}
}
