/*
 * Plays the opening splash of the result screen: after a one-second blank it shows the win letter
 * and background, raises StartBGM, runs the background intro, then fades in the title and raises
 * EndAnimation a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WarFieldResult
{
	public class SplashController : GameBehaviour 
	{
		public event Action StartBGM = ()=>{};
		public event Action EndAnimation = ()=>{};
		
		[SerializeField] private BackgroundController backController;
		[SerializeField] private WinLetterController winController;
		
		[SerializeField] private GameObject titleObject;
		[SerializeField] private UILabel titleLabel;
		
		void Start()
		{
			
		}
		
		public void Initialize(Model.WarFieldResult.WarFieldResultModel warFieldResultModel)
		{
			// Only sets the label text; the title object stays hidden until the intro finishes.
			titleLabel.text = warFieldResultModel.WarFieldTitle;
		}
		
		public void StartAnimation()
		{
			StartCoroutine(StartAnimationIter());
		}
		
		private IEnumerator StartAnimationIter()
		{
			// Hides everything first, so the one-second wait shows an empty screen.
			titleObject.SetActive(false);
			winController.gameObject.SetActive(false);
			backController.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(1f);
			
			winController.gameObject.SetActive(true);
			backController.gameObject.SetActive(true);
			
			StartBGM();
			
			var iLetter = backController.StartAnimation();
			// Stepped here rather than started on the background object, so it runs on this
			// component's coroutine.
			while(iLetter.MoveNext())
			{
				yield return 0;
			}
			
			titleObject.SetActive(true);
			titleObject.GetComponent<Animation>().Play("Fadein");
			GetComponent<Animation>().Play("Fadein");
			GetComponent<Animation>().Play("Fadein");
			
			yield return new WaitForSeconds(1f);
			
			EndAnimation();
			
			yield return 0;
		}
	}
}
