/*
 * Shared base for skill cut-ins. Initialize loads the character bust-up through a mask, builds a
 * per-instance touch-guard key and registers with the back-key history. GetPlayRoutine makes sure
 * the sound bank is loaded before running the base play routine. A click or back key guards
 * touches and skips, and OnDestroy releases the guard and the history entry.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using TeldaRel.Scene;
using TeldaRel.DeAL;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn
{
	public abstract class SkillEffectCutInControllerBase : CutInControllerBase, IBackKeyAcceptable, ISkillEffectCutInController
	{
		[SerializeField]
		protected UI2DSprite characterSprite;
		
		[SerializeField]
		protected Texture2D bustUpMaskTexture;
		
		/// <summary>
		/// Type name plus instance ID, so two live cut-ins get distinct keys; null until Initialize
		/// runs.
		/// </summary>
		private string touchGuardKey = null;
		
		protected abstract string SEEventName { get; }
		
		protected string SEBankName
		{
			get
			{
				return "WarField3DSE";
			}
		}

		protected SkillEffectCutInControllerBase()
		{
		}
		
		private void OnDestroy()
		{
			// Undoes the guard from OnClickCutIn and the registration from Initialize.
			TouchGuardManager.UnguardAllIfNecessary(touchGuardKey);
			HistoryManager.RemoveBackableElem(this);			
		}
		
		public virtual void Initialize(uint characterID, IResourceCache resourceCache)
		{
			base.Initialize(true);
			var spriteHelper = new CharacterSpriteHelper(resourceCache);
			spriteHelper.LoadBustUpWithMask(characterSprite, characterID, bustUpMaskTexture);
			touchGuardKey = this.GetType().ToString() + "." + GetInstanceID();
			HistoryManager.PushBackableElem(this);
		}
		
		protected override IEnumerator GetPlayRoutine(Action callback)
		{
			if(!TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded(SEBankName))
			{
				TeldaRel.Singleton<DeALAudio>.Instance.LoadBank(SEBankName);
			}

			// Waits at most about three seconds of frame time for the bank; after that the cut-in
			// plays anyway.
			float wait = 3.0f;
			while(!TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded(SEBankName) && 0 < wait)
			{
				wait -= Time.deltaTime;
				yield return null;
			}
			
			Wait(0.1f,
				() =>
				{
					if(TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded(SEBankName))
					{
						TeldaRel.Singleton<DeALAudio>.Instance.Play(
							SEBankName,
							SEEventName
						);
					}
				});
			
			var baseRoutine = base.GetPlayRoutine(callback);
			yield return StartCoroutine(baseRoutine);
		}
		
		public override void OnClickCutIn()
		{
			// Guards under this cut-in's own key before skipping; OnDestroy releases it.
			TouchGuardManager.Guard(touchGuardKey);
			Skip();
		}

		public void Back()
		{
			// The back key behaves exactly like a click on the cut-in.
			OnClickCutIn();
		}
	}
}
