using Landetix.Dao.MasterData;

namespace Landetix.Model.Gacha
{
	/// <summary>
	/// The gacha line of the information bar: the link text of a gacha campaign in its period.
	/// </summary>
	public class GachaInformationBarModel
	{
		public GachaInformationBarModel(GachaCampaignBannerMasterEntry entry)
		{
			LinkText = entry.LinkText;
		}

		public string LinkText { get; private set; }
	}
}
