using System;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// Top bar of the ranking screen: the title for the current tab, the refresh button of the
	/// normal mode, the position-up text after a match and the reward the player's range gets.
	/// </summary>
	public class RmcRankingHeaderController : GameBehaviour
	{
		[SerializeField]
		private UISprite titleSprite = null;

		[SerializeField]
		private GameObject refreshRankingButtonGO = null;

		[SerializeField]
		private GameObject positionUpTextGO = null;

		[SerializeField]
		private GameObject positionHiddenTextGO = null;

		[SerializeField]
		private GameObject rewardGO = null;

		[SerializeField]
		private RmcUpDownIndicatorController rewardGradeChangeCtrl = null;

		private Action onRefreshRanking;

		public void Initialize()
		{
			HideAll();
		}

		/// <summary>
		/// The refresh button calls onRefreshRanking once ShowRefreshRankingButton has shown it.
		/// </summary>
		public void SetupNormal(Action onRefreshRanking)
		{
			this.onRefreshRanking = onRefreshRanking;
			HideAll();
			ChangeTabState(RmcUIRankingController.TabState.Position);
		}

		public void SetupRankingChange()
		{
			this.onRefreshRanking = null;
			HideAll();
			ChangeTabState(RmcUIRankingController.TabState.Position);
		}

		public void SetupPositionHidden()
		{
			this.onRefreshRanking = null;
			HideAll();
			positionHiddenTextGO.SetActive(true);
			ChangeTabState(RmcUIRankingController.TabState.Position);
		}

		public void ShowRefreshRankingButton()
		{
			refreshRankingButtonGO.SetActive(onRefreshRanking != null);
		}

		public void ShowPositionUpText()
		{
			positionUpTextGO.SetActive(true);
		}

		/// <summary>
		/// Shows the grade change that the player's place in the list earns.
		/// </summary>
		public void ShowReward(int diffGrade)
		{
			rewardGO.SetActive(true);
			rewardGradeChangeCtrl.Setup(diffGrade);
		}

		/// <summary>
		/// An unknown state throws, like the footer's tabs.
		/// </summary>
		public void ChangeTabState(RmcUIRankingController.TabState tabState)
		{
			switch (tabState)
			{
				case RmcUIRankingController.TabState.Position:
					titleSprite.spriteName = "RMTitleRanking";
					break;
				case RmcUIRankingController.TabState.MidTermReward:
					titleSprite.spriteName = "RMTitleMidTermReward";
					break;
				case RmcUIRankingController.TabState.DailyReward:
					titleSprite.spriteName = "RMTitleDailyReward";
					break;
				default:
					throw new ArgumentException(string.Format("Unhandled TabState:{0}!", tabState));
			}
			rewardGO.SetActive(rewardGO.activeSelf && tabState == RmcUIRankingController.TabState.Position);
		}

		/// <summary>
		/// Called by the refresh button.
		/// </summary>
		public void OnTapRefreshRankingButton()
		{
			refreshRankingButtonGO.SetActive(false);
			if (onRefreshRanking != null)
			{
				onRefreshRanking();
			}
		}

		private void HideAll()
		{
			refreshRankingButtonGO.SetActive(false);
			positionUpTextGO.SetActive(false);
			positionHiddenTextGO.SetActive(false);
			rewardGO.SetActive(false);
		}
	}
}
