/*
 * Turns a FirstTimeRewardsModel into its view model, adding one entry per reward type present in
 * the model.
 */
using Landetix.Model.Item;
using Landetix.Model.WarField.Loot;
using Landetix.Model.Inventory;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.Model.WarFieldResult
{
	public class FirstTimeRewardsResultViewModelBuilder
	{
		public FirstTimeRewardsResultViewModelBuilder ()
		{
		}

		/// <summary>
		/// モデルからビューモデルを構築する
		/// </summary>
		/// <param name="rewardsModel">Model.</param>
		public FirstTimeRewardsResultViewModel Build (FirstTimeRewardsModel rewardsModel)
		{
			FirstTimeRewardsResultViewModel result = new FirstTimeRewardsResultViewModel ();
			// Each key is cast to FirstTimeRewardType, and GetFirstGiftModel supplies only the
			// first gift of each bundle. Any further gifts in a bundle get no entry.
			foreach (var pair in rewardsModel.Gifts) {
				FirstTimeRewardResultViewModel model = new FirstTimeRewardResultViewModel (pair.Value.GetFirstGiftModel(), (FirstTimeRewardType)pair.Key);
				result.Add (model);
			}
			return result;
		}
	}
}
