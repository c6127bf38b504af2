/*
 * Fills and plays the rank-up reward panel of the range-clear result. Panel 1 lists the cleared
 * range's rewards under its title; panel 2, only when next-range info and rewards both exist,
 * lists the next range's rewards with the number of areas it needs. Initialize must run before
 * StartAnimation, which reads the hasNextRound flag it sets.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using Landetix.Model.Item;
using Landetix.Model.NPCWarField;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.NPCWarField.BattleResult{
	public class SecondRewardPanelController : GameBehaviour
	{
		[SerializeField] private GameObject panel1Object;
		[SerializeField] private GameObject panel2Object;
		
		[SerializeField] private ClearTitleController clearTitleController;
		[SerializeField] private ClearCountController clearCountController;
		private bool hasNextRound = false;
				
		private void Awake()
		{
			panel1Object.SetActive(false);
			panel2Object.SetActive(false);
		}
		
		public void Initialize(NPCBattleResultWinModel winModel)
		{
			//現レンジ
			panel1Object.GetComponent<NPCBattleResultPanelController>().Initialize(winModel.RangeClearRewardsModel);

			//次レンジ
			if(winModel.NextRangeClearRewardsModel != null){
				panel2Object.GetComponent<NPCBattleResultPanelController>().Initialize(winModel.NextRangeClearRewardsModel);
			}
			
			if(winModel.RoundInfo != null){
				RoundRangeType lastType = winModel.RoundInfo.Range;
				clearTitleController.Initialize(lastType);
			}
			
			if(winModel.NextRoundInfo != null && winModel.NextRangeClearRewardsModel != null){
				hasNextRound = true;

				RoundRangeType nextType = winModel.NextRoundInfo.Range;
				//最大-現在値
				int lap = (int)(winModel.NextRoundInfo.MaxRound - winModel.NextRoundInfo.Round);
				clearCountController.Initialize(nextType, lap);
			}else{
				hasNextRound = false;
				panel2Object.SetActive(false);
			}
		}
		
		/// <summary>
		/// Panel 1's animation is not awaited; the coroutine waits only when panel 2 plays, and
		/// otherwise ends at once.
		/// </summary>
		public IEnumerator StartAnimation()
		{
			panel1Object.SetActive(true);
			{
				var panelController = panel1Object.GetComponent<NPCBattleResultPanelController>();
				StartCoroutine(panelController.StartAnimation());
			}
			
			if(hasNextRound){
				panel2Object.SetActive(true);
				var panelController = panel2Object.GetComponent<NPCBattleResultPanelController>();
				yield return StartCoroutine(panelController.StartAnimation());
			}
		}
	}
}
