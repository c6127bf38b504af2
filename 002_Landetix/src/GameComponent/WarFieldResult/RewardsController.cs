/*
 * Runs the rewards phase of the result screen and answers the back key. It fades in, shows the
 * next button, registers with the back-key history, waits briefly, then starts the first-time
 * rewards page. The next button and Back both call OnNextPhase, which advances the shared
 * SkipController; EndAnimation is raised only when that state is END, which the rewards page
 * finishing also sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;


namespace Landetix.GameComponent.WarFieldResult
{
	public class RewardsController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
	{
		public event Action EndAnimation = ()=>{};
		
		[SerializeField] private FirstTimeRewardsController firstTimeRewardsController;
		[SerializeField] private GameObject nextButton;

		[SerializeField] private float waitStartTime = 0.15f;
		
		public void Initialize(Model.WarFieldResult.WarFieldResultModel warFieldResultModel, int index)
		{
			// The same SkipController is handed to the rewards page, so state changes made here
			// change its pacing.
			var skipController = GetComponent<SkipController>();
			
			firstTimeRewardsController.Initialize(warFieldResultModel.FirstTimeRewardsResultViewModel, skipController, index);
			
			nextButton.gameObject.SetActive(false);
		}
		
		public void Back()
		{
			OnNextPhase();
		}
		
		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}
		
		public void Fadeout()
		{
			var animation = GetComponent<Animation>();
			animation.Play("Fadeout");	
		}
		
		public bool HasContents()
		{
			if(firstTimeRewardsController.HasContents())
			{
				return true;
			}
			return false;	
		}
		
		private IEnumerator StartAnimationIter()
		{
			var anim = GetComponent<Animation>();
			anim.Play("Fadein");
			
			while(anim.isPlaying)
			{
				yield return 0;
			}
			
			nextButton.gameObject.SetActive(true);
			
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			
			yield return new WaitForSeconds(waitStartTime);
			
			OnFirstTiemRewardsAnimation();
			
		}
		
		private void OnFirstTiemRewardsAnimation()
		{
			// Subscribing on every start means a second StartAnimation would attach this handler
			// twice.
			firstTimeRewardsController.EndAnimation += OnActivateNextButton;
			firstTimeRewardsController.StartAnimation();
		}
		
		private void OnActivateNextButton()
		{
			var skipController = GetComponent<SkipController>();
			skipController.SetEnd();
			
			nextButton.gameObject.SetActive(true);
		}
		
		public void OnNextPhase()
		{
			var skipController = GetComponent<SkipController>();
			skipController.GoToNext();
			
			// Only END hides the button, unregisters from the back-key history and raises
			// EndAnimation; other states leave the phase open.
			if(skipController.GetState() == SkipState.SKIPPING)
			{
				Debug.Log("Skipping@Panel3");
			}
			else if(skipController.GetState() == SkipState.END)
			{
				DeALAudio.Instance.Play("CommonUISE", "Okay");
				
				Debug.Log("OnNextPhase@Panel3");
				
				nextButton.gameObject.SetActive(false);
				
				TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
				
				EndAnimation();
			}
		}
	}
}
