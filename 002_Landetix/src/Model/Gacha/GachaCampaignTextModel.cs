using Landetix.Dao.MasterData;

namespace Landetix.Model.Gacha
{
	/// <summary>
	/// The texts of one gacha campaign, as its campaign banner master entry holds them: the
	/// campaign dialog's title and body, and the link line its button shows.
	/// </summary>
	public class GachaCampaignTextModel
	{
		public GachaCampaignTextModel(GachaCampaignBannerMasterEntry entry)
		{
			TitleText = entry.TitleText;
			BodyText = entry.BodyText;
			LinkText = entry.LinkText;
		}

		public string TitleText { get; private set; }

		public string BodyText { get; private set; }

		public string LinkText { get; private set; }
	}
}
