using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// The day's result popup that also shows the gifts won that day, one icon a gift.
	/// </summary>
	public class RmcDailyResultRewardController : RmcDailyResultController
	{
		[SerializeField] private List<RmcLoginBonusItemIcon> giftIcons;

		public List<uint> GiftMasterIDList { get; set; }

		public override void Open()
		{
			base.Open();
			RmcTermResultRewardController.ShowGifts(giftIcons, GiftMasterIDList);
		}
	}
}
