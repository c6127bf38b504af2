/*
 * Animates honor gained across one or more honor ranks, with one label counting the total and one
 * counting what remains to the next rank. Initialize stores the model and SkipController and seeds
 * both labels from the first rank entry. The animation walks the rank list in order, counting both
 * labels per entry over a clamped duration with a counting sound. When an entry that is not the
 * top rank fills, it waits for the rank-up animation and popup before going on, and raises
 * EndAnimation after the last entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.WarFieldResult
{
	public class HonorPanelController : GameBehaviour
	{
		public event Action EndAnimation = ()=>{};
		
		[SerializeField] private GameObject totalValueObject = null;
		[SerializeField] private GameObject nextValueObject = null;
		
		[SerializeField] private GameObject rankDialogOffset = null;
		
		/// <summary>
		/// Bounds in seconds for each entry's count duration; the lower bound is one frame at 30
		/// per second.
		/// </summary>
		[SerializeField] private float minDuration = 1.0f / 30.0f;
		[SerializeField] private float maxDuration = 2.0f;
		
		[SerializeField] private SummaryController summaryController = null;

		private HonorResultViewModel honorResultModel = null;
		private SkipController skipController = null;
		
		void Awake()
		{
			totalValueObject.SetActive(false);
			nextValueObject.SetActive(false);
		}
		
		public void Initialize(HonorResultViewModel honorResultViewModel, SkipController skipController)
		{
			this.honorResultModel = honorResultViewModel;
			this.skipController = skipController;
			SetInitValue();
		}
		
		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}

		/// <summary>
		/// With HonorMin 100 and HonorMax 250 the next label starts at 150 and the total at 0; an
		/// empty rank list leaves both label texts unset.
		/// </summary>
		private void SetInitValue()
		{
			if(honorResultModel!=null)
			{
				totalValueObject.SetActive(true);
				nextValueObject.SetActive(true);
				
				var rakupList = honorResultModel.HonorRankList;
				
				var count = rakupList.Count;
				if(count>=1)
				{
					var rakup = rakupList[0];
					totalValueObject.GetComponent<UILabel>().text = (0).ToString();
					nextValueObject.GetComponent<UILabel>().text = ((int)(rakup.HonorMax -rakup.HonorMin)).ToString();
				}
			}
		}
		
		private IEnumerator StartAnimationIter()
		{
			if(honorResultModel != null)
			{
				var nBefore = (int)honorResultModel.BeforeHonor;
				var nGoal = (int)(honorResultModel.BeforeHonor + honorResultModel.DeltaHonorIncreased);
				
				var honorRankList = honorResultModel.HonorRankList;
				
				// Example entry with HonorMin 100, HonorMax 250, nBefore 100 and nGoal 200: total
				// counts 0 to 100, next counts 150 to 50, duration (150-50)/30 = 3.3 clamped to
				// 2.0.
				foreach(var rakupView in honorRankList)
				{
					var totalCurrent = (int)(rakupView.HonorMax - rakupView.HonorMin);
					var next = Mathf.Max(0, (int)rakupView.HonorMax - nGoal);
					var nDuration = GetDuration(next, totalCurrent);
					
					var bRankup = false;
					{
						// Both values are offsets from nBefore; for a later entry, v0 equals the
						// gain the previous entry ended on.
						var v0 = (int)rakupView.HonorMin - nBefore;
						{
							var v1 = Math.Min((int)rakupView.HonorMax, nGoal) - nBefore;
							{
								var counter = totalValueObject.GetComponent<CountupUILabel>();
								counter.Duration = nDuration;
								
								if(!skipController.IsSkipping())
								{
									counter.SetValueWithoutAnimation(v0);
									counter.SetValue(v1, true);
								}
								else
								{
									// When skipping, start equals target, so the label jumps
									// straight to v1.
									counter.SetValueWithoutAnimation(v1);
									counter.SetValue(v1, true);
								}
							}
						}
					}
					
					var current = (int)(rakupView.HonorMax - rakupView.HonorMin);
					{
						var v1 = Mathf.Max(0, (int)rakupView.HonorMax - nGoal);
						{
							var counter = nextValueObject.GetComponent<CountupUILabel>();
							counter.Duration = nDuration;
							
							if(!skipController.IsSkipping())
							{
								counter.SetValueWithoutAnimation(current);
								counter.SetValue(v1, true);
							}
							else
							{
								counter.SetValueWithoutAnimation(v1);
								counter.SetValue(v1, true);
							}
						}
						
						// An entry is a rank-up only when its remainder reaches 0 and it is not
						// the top rank; nGoal 300 against HonorMax 250 gives remainder 0.
						if(!rakupView.RankIsMax && v1 <= 0)
						{
							bRankup = true;
						}
					}
					
					var ae = DeALAudio.Instance.Play("CommonEffortSE", "AddNumber");
					
					// GetDuration keeps the duration positive unless minDuration is set to 0 or
					// below, so the 0.01-second wait is a fallback.
					if(nDuration > 0.0f)
					{
						yield return new WaitForSeconds(nDuration);
					}
					else
					{
						yield return new WaitForSeconds(0.01f);
					}
					
					if(ae != null){
						ae.Pause();
						ae.Stop();
						ae = null;
						Debug.Log("HonorPanelController:Sound Stop");
					}
					
					if(bRankup)
					{
						// Waiting on the nested coroutine holds the next entry's count until the
						// rank-up sequence ends; the popup receives the entry's Rank plus one.
						yield return StartCoroutine(SpawnHonorRankUp((int)rakupView.Rank + 1));
					}
					
					yield return 0;
				}
			}
			
			EndAnimation();

			
			yield return 0;
		}
		
		/// <summary>
		/// v0 is the remainder and v1 the span, so the counted amount runs at 30 per second: 45
		/// points take 1.5 seconds; while skipping it is divided by 20 and capped at 0.05.
		/// </summary>
		private float GetDuration(int v0, int v1)
		{
			var val = v1 - v0;
			
			var duration = val * 1.0f / 30.0f;
			
			duration = Mathf.Min(Mathf.Max(this.minDuration, duration), this.maxDuration);
			if(skipController.IsSkipping()){
				duration /= 20.0f;
				duration = Mathf.Min(duration, 0.05f);
			}			
			return duration;
		}
		
		
		/// <summary>
		/// Each step waits until its spawned object is destroyed, so the summary fade-out and
		/// fade-in bracket the popup.
		/// </summary>
		private IEnumerator SpawnHonorRankUp(int rank)
		{
			var prefabRankUpAnimation = Resources.Load("Prefabs/Common/RankUp/RankUpAnimation") as GameObject;
			var goPrefabRankUpAnimation = NGUITools.AddChild(this.rankDialogOffset, prefabRankUpAnimation);
			UIMisc.ToForefront(goPrefabRankUpAnimation, false);
			
			while(goPrefabRankUpAnimation != null)
			{
				yield return 0;
			}
			
			
			
			summaryController.FadeoutRankup();
			
			var prefabRankUpPopups = Resources.Load("Prefabs/Common/RankUp/RankUpPopupController") as GameObject;
			var goPrefabRankUpPopups = NGUITools.AddChild(this.rankDialogOffset, prefabRankUpPopups);
			var rankUpPopupController = goPrefabRankUpPopups.GetComponent<RankUpPopupController>();
			
			rankUpPopupController.Init(rank, UIMisc.GetUIRoot(this.gameObject).transform);

			
			while(goPrefabRankUpPopups != null)
			{
				yield return 0;
			}
			
			summaryController.FadeinRankup();
			yield return 0;
		}
	}
}
