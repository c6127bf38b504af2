/*
 * Collects first-time reward bundles keyed by reward type, then grants them all at once. GiveAll
 * sends one item log per gift before each bundle is given.
 */
using Landetix.HadoopLogs;
using Landetix.Model.Item;
using System.Collections.Generic;

namespace Landetix.Model.WarFieldResult
{
	public class FirstTimeRewardsModel
	{
		private Dictionary<uint, GiftBundleListModel> firstTimeRewardGifts;
		
		public FirstTimeRewardsModel ()
		{
			firstTimeRewardGifts = new Dictionary<uint, GiftBundleListModel> ();
		}

		/// <summary>
		/// Exposes the live dictionary, so changes made through it affect GiveAll.
		/// </summary>
		public Dictionary<uint, GiftBundleListModel> Gifts
		{
			get{ return firstTimeRewardGifts; }
		}

		public void GiveAll()
		{
			foreach (var pair in firstTimeRewardGifts) {
				GetItemLog.ItemFromType from = GetItemLog.ItemFromType.UNKNOWN;
				// Keys outside the four known reward types are logged with the source UNKNOWN.
				if(pair.Key == (uint)FirstTimeRewardType.WarFieldClear) {
					from = GetItemLog.ItemFromType.FIRST_WARFIELD_CLEAR;
				} else if (pair.Key == (uint)FirstTimeRewardType.SEvaluation) {
					from = GetItemLog.ItemFromType.FIRST_S_EVALUATION;
				} else if (pair.Key == (uint)FirstTimeRewardType.ScenarioClear) {
					from = GetItemLog.ItemFromType.FIRST_SCENARIO_CLEAR;
				} else if (pair.Key == (uint)FirstTimeRewardType.WorldClear) {
					from = GetItemLog.ItemFromType.FIRST_WORLD_CLEAR;
				}

				// The logs go out before Give, so a bundle whose Give fails has already been
				// logged.
				foreach (AbstractGiftModel gift in pair.Value.GetGiftList()) {
					GetItemLog log = new GetItemLog(
						(int)gift.ItemType.TypeID, (int)gift.ElementID, from, (int)gift.Amount, gift.ItemModel.ItemName);
					log.Send();
				}
				pair.Value.Give();
			}
		}

		public void Add(FirstTimeRewardType type, GiftBundleListModel giftBundleListModel)
		{
			// Dictionary.Add throws ArgumentException if the same type is added twice.
			firstTimeRewardGifts.Add ((uint)type, giftBundleListModel);
		}

		public override string ToString ()
		{
			string ret = string.Empty;
			
			foreach (var pair in firstTimeRewardGifts) {
				ret += "FirstTimeReward:" + pair.Key + "," + pair.Value.ToString();
			}
			
			return "[FirstTimeRewardsModel]" + ret;
		}
	}
}
