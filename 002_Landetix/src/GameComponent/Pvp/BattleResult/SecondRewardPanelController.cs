/*
 * Fills and plays the second reward panel of the victory screen. Panel 1 lists the rewards of the
 * cleared range, and panel 2 lists those of the next range along with the count still needed.
 * Initialize decides from the win model whether a next round exists, and StartAnimation shows
 * panel 2 only in that case.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Controller;
using Landetix.Model.Item;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class SecondRewardPanelController : GameBehaviour
	{
		[SerializeField]
		private GameObject panel1Object;
		[SerializeField]
		private GameObject panel2Object;
		[SerializeField]
		private ClearTitleController clearTitleController;
		[SerializeField]
		private ClearCountController clearCountController;

		/// <summary>
		/// True only when both NextRoundInfo and NextRangeClearRewardsModel are set.
		/// </summary>
		private bool hasNextRound;

		private void Awake()
		{
			panel1Object.SetActive(false);
			panel2Object.SetActive(false);
		}

		public void Initialize(PvpBattleResultWinModel winModel)
		{
			//---
			panel1Object.GetComponent<PvpBattleResultPanelController>()
				.Initialize(winModel.RangeClearRewardsModel);

			if(winModel.NextRangeClearRewardsModel!=null){
				panel2Object.GetComponent<PvpBattleResultPanelController>()
				.Initialize(winModel.NextRangeClearRewardsModel);
			}

			//---
			if(winModel.RoundInfo!=null)
			{
				RoundRangeType clearLocationRange = winModel.RoundInfo.Range;
				this.clearTitleController.Initialize(clearLocationRange);
			}

			//---
			if(winModel.NextRoundInfo!=null && winModel.NextRangeClearRewardsModel!=null)
			{
				this.hasNextRound = true;

				RoundRangeType leftClearCountRange = winModel.NextRoundInfo.Range;
				// Points still needed in the next range; with MaxRound 10 and Round 7 this is 3.
				int leftClearCount = (int)(winModel.NextRoundInfo.MaxRound - winModel.NextRoundInfo.Round);

				this.clearCountController.Initialize(leftClearCountRange, leftClearCount);
			}
			else
			{
				this.hasNextRound = false;

				//Clear左パネルなくす
				panel2Object.SetActive(false);
			}
		}

		public IEnumerator StartAnimation()
		{
			panel1Object.SetActive(true);
			
			var panelController = panel1Object.GetComponent<PvpBattleResultPanelController>();
			// Panel 1 is not awaited. The routine waits only for panel 2, so with no next round it
			// ends right after starting panel 1.
			StartCoroutine(panelController.StartAnimation());

			if(this.hasNextRound)
			{
				panel2Object.SetActive(true);
			
				var panel2Controller = panel2Object.GetComponent<PvpBattleResultPanelController>();
				yield return StartCoroutine(panel2Controller.StartAnimation());
			}
		}	

	}
}
