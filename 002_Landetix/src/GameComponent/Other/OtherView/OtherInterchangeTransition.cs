/*
 * Plays paired Animation clips on a title and a main button for the open, confirm and close stages
 * of the interchange dialog. Each stage starts both clips together and counts them down as they
 * finish. It calls the caller's callback only after both have ended.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Other.OtherView
{
	public class OtherInterchangeTransition : GameBehaviour
	{
	    [SerializeField]
	    private Animation Title;
	    
	    [SerializeField]
	    private Animation MainButton;
	    	    
	    protected void Start()
	    {
		}
		
		public void PlayAnimation(Animation animationName, string animationClipName,Action callback)
		{
			StartCoroutine(PlayAnimationRoutine(animationName, animationClipName,callback));
		}
		
		private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName,Action callback)
		{
			animationName.Play(animationClipName);
			// A clip counts as finished when it stops playing or its Animation component is
			// disabled, so a disabled component cannot stall the wait.
			while (animationName.enabled && animationName.IsPlaying(animationClipName))
			{
				yield return null;                
			}
			if (callback != null)
			{
				callback();
			}
		}
		
		public void OpenInterchange(Action callback)
		{
			StartCoroutine(OpenInterchangeRoutine(callback));
		}
		
		private IEnumerator OpenInterchangeRoutine(Action callback)
		{
			int waitCount = 0;
			
			// The counter reaches 2 once both clips are started. Each finish callback lowers it by
			// one, and the loop below polls once per frame until it reaches 0.
			waitCount++;
			PlayAnimation(Title, "OpenInterchangeTitle",()=>waitCount--);
			
			waitCount++;
			PlayAnimation(MainButton, "OpenInterchangeMainButton",()=>waitCount--);            

			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}
		
		public void ConfirmInterchange(Action callback)
		{
			StartCoroutine(ConfirmInterchangeRoutine(callback));
		}
		
		private IEnumerator ConfirmInterchangeRoutine(Action callback)
		{
			int waitCount = 0;
			
			waitCount++;
			PlayAnimation(Title, "ConfirmInterchangeTitle",()=>waitCount--);
			
			waitCount++;
			// The confirm stage reuses the close clip for the main button; only its title clip
			// differs from CloseInterchange.
			PlayAnimation(MainButton, "CloseInterchangeMainButton",()=>waitCount--);            
			
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}
		
		public void CloseInterchange(Action callback)
		{
			StartCoroutine(CloseInterchangeRoutine(callback));
		}
		
		private IEnumerator CloseInterchangeRoutine(Action callback)
		{
			int waitCount = 0;			
			waitCount++;
			PlayAnimation(Title, "CloseInterchangeTitle",()=>waitCount--);
			
			waitCount++;
			PlayAnimation(MainButton, "CloseInterchangeMainButton",()=>waitCount--);
			
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}
	}
}
