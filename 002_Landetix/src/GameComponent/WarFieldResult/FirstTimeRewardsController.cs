/*
 * Shows one page of first-time rewards, up to three, one after another. Initialize takes a page
 * index, keeps only that page's slice of the reward list and stores the shared SkipController. For
 * each reward, the animation plays a cut-in and waits until its object is destroyed, then adds a
 * panel stacked below the earlier ones and waits while it animates; EndAnimation follows the last
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.WarFieldResult
{
	public class FirstTimeRewardsController : GameBehaviour
	{
		public event Action EndAnimation = ()=>{};
		
		/// <summary>
		/// Page size: page index n covers list positions 3n to 3n+2.
		/// </summary>
		private const int MaxPanels = 3;
		
		[SerializeField] private float deltaTime = 0.2f;
		/// <summary>
		/// Vertical spacing between stacked panels in local units.
		/// </summary>
		[SerializeField] private float cellHeight = 250.0f;

		[SerializeField] private GameObject cutinOffset;
		[SerializeField] private GameObject panelOffset;
		
		[SerializeField] private GameObject cutinPrefab = null;
		[SerializeField] private GameObject panelPrefab = null;

		private SkipController skipController;

		private List<IFirstTimeRewardResultViewModel> rewardsViewModel = null;

		/// <summary>
		/// A null model leaves rewardsViewModel unchanged, null on first use, so HasContents
		/// returns false and the animation only raises EndAnimation.
		/// </summary>
		public void Initialize(FirstTimeRewardsResultViewModel firstTimeRewardsResultViewModel, SkipController skipController, int index)
		{
			if(firstTimeRewardsResultViewModel != null){
				// For index 1: nStart 3 and nEnd 6, so rewards 3, 4 and 5 are kept.
				var nStart = index * MaxPanels;
				var nEnd = (index+1) * MaxPanels;
				this.rewardsViewModel = GetFirstTimeRewardResultViewModelList(firstTimeRewardsResultViewModel.RewardsViewModel, nStart, nEnd);
			}
			this.skipController = skipController;
			SetInit();
		}
		
		/// <summary>
		/// Copies items whose position lies in [nStart, nEnd); a list no longer than nStart gives
		/// an empty result, one ending mid-page a partial page.
		/// </summary>
		private List<IFirstTimeRewardResultViewModel> GetFirstTimeRewardResultViewModelList(List<IFirstTimeRewardResultViewModel> rewardsViewModel, int nStart, int nEnd)
		{
			List<IFirstTimeRewardResultViewModel> result = new List<IFirstTimeRewardResultViewModel>();
			
			for(int i=0; i<rewardsViewModel.Count; i++)
			{
				if( nStart <= i && i < nEnd)
				{
					result.Add(rewardsViewModel[i]);
				}
			}
			return result;
		}
		
		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}
		
		public bool HasContents()
		{
			if(rewardsViewModel != null && rewardsViewModel.Count > 0){
				return true;
			}
			return false;
		}
		
		private void SetInit()
		{
			
		}
		
		private IEnumerator StartAnimationIter()
		{
			if(rewardsViewModel != null){
				var i = 0;
				// The counter i gives each panel its row: i of 2 places it at y -500 with the
				// default cellHeight.
				foreach(IFirstTimeRewardResultViewModel viewModel in rewardsViewModel)
				{
					DeALAudio.Instance.Play("CommonEffortSE", "GetAchievement");
					var cutinObject = NGUITools.AddChild(this.cutinOffset, cutinPrefab);
					var firstTimeRewardCutinController = cutinObject.GetComponent<FirstTimeRewardCutinController>();
					firstTimeRewardCutinController.Initialize(viewModel);
					firstTimeRewardCutinController.StartAnimation();
					
					// A destroyed Unity object compares equal to null, so this waits until the
					// cut-in object is destroyed.
					while(cutinObject != null)
					{
						yield return 0;
					}
					
					// Skip is checked per reward; both branches build the panel the same way and
					// differ only in the flag passed to its Initialize.
					if(!skipController.IsSkipping())
					{
						var ae = DeALAudio.Instance.Play("GachaCutSE", "FirstCharacter");
						var panelObject = NGUITools.AddChild(this.panelOffset, panelPrefab);
						panelObject.transform.localPosition = new Vector3(0, -cellHeight * i, 0);
						var firstTimeRewardPanelController = panelObject.GetComponent<FirstTimeRewardPanelController>();
						firstTimeRewardPanelController.Initialize(viewModel, false);
						firstTimeRewardPanelController.StartAnimation();
						
						while(firstTimeRewardPanelController.IsAnimating())
						{
							yield return 0;
						}
						
						// Stops the character sound once the panel finishes, if Play returned an
						// instance.
						if(ae != null){
							ae.Stop();
						}
						
					}
					else
					{
						var ae = DeALAudio.Instance.Play("GachaCutSE", "FirstCharacter");

						var panelObject = NGUITools.AddChild(this.panelOffset, panelPrefab);
						panelObject.transform.localPosition = new Vector3(0, -cellHeight * i, 0);
						var firstTimeRewardPanelController = panelObject.GetComponent<FirstTimeRewardPanelController>();
						firstTimeRewardPanelController.Initialize(viewModel, true);
						firstTimeRewardPanelController.StartAnimation();
						
						while(firstTimeRewardPanelController.IsAnimating())
						{
							yield return 0;
						}
						
						if(ae != null){
							ae.Stop();
						}
						
					}
					
					// Pause between rewards: 0.2 seconds by default, 0.01 while skipping.
					yield return new WaitForSeconds(GetDeltaTime());
					
					i++;
				}
			}
			else{
				Debug.Log("hogeeeeee");
			}
			
			// Raised even when no rewards were set.
			EndAnimation();
			
			yield return 0;
		}
		
		private float GetDeltaTime()
		{
			if(!skipController.IsSkipping())
			{
				return this.deltaTime;
			}
			else
			{
				return this.deltaTime / 20.0f;
			}
		}
	}
}
