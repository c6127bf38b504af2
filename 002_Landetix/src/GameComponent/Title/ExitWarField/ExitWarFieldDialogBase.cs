/*
 * Shared base for the war-field exit dialogs that adds optional outside effects to the open and
 * close animations of FullScreenDialogBase. Open and close each count their pending parts: the
 * dialog's own animation, plus the caller's OnDialogOpen or OnDialogClose effect when one is set.
 * The completion callback runs only after every part has reported. Starting one direction first
 * fires the other direction's leftover finish callback and stops its animation coroutine.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldDialogBase : Landetix.GameComponent.Common.UI.FullScreenDialogBase
	{
		private UIRoot uiRoot;
		
		private IEnumerator playOpenAnimationRoutine;
		
		private IEnumerator playCloseAnimationRoutine;
		
		public System.Action<System.Action> OnDialogOpen;
		
		public System.Action<System.Action> OnDialogClose;
		
		/// <summary>
		/// Resets and updates the panel's anchors; uiRoot must be set here before Open or Close,
		/// because the effect routines run coroutines on it.
		/// </summary>
		public void Initialize(UIRoot uiRoot)
		{
			UIPanel uiPanel = base.GetComponent<UIPanel>();
			uiPanel.ResetAnchors();
			uiPanel.UpdateAnchors();
			this.uiRoot = uiRoot;
		}
		
		protected override void CloseEffect(System.Action callback)
		{
			this.uiRoot.StartCoroutine(this.CloseEffectRoutine(callback));
		}
		
		private IEnumerator CloseEffectRoutine(System.Action callback)
		{
			// Fires any finish callback left from an interrupted open so that open's wait can end,
			// then stops the open animation.
			if (base.OnOpenAnimationFinish != null)
			{
				base.OnOpenAnimationFinish();
				base.OnOpenAnimationFinish = null;
			}
			if (this.playOpenAnimationRoutine != null)
			{
				this.uiRoot.StopCoroutine(this.playOpenAnimationRoutine);
				this.playOpenAnimationRoutine = null;
			}
			// Example: with OnDialogClose set the count reaches 2, and the animation finish and
			// the effect callback each lower it by one before the callback runs.
			int waitCount = 0;
			waitCount++;
			base.OnCloseAnimationFinish = delegate
			{
				waitCount--;
			};
			this.playCloseAnimationRoutine = base.PlayCloseAnimation();
			this.uiRoot.StartCoroutine(this.playCloseAnimationRoutine);
			if (this.OnDialogClose != null)
			{
				waitCount++;
				this.OnDialogClose(delegate
				{
					waitCount--;
				});
			}
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		
		protected override void OpenEffect(System.Action callback)
		{
			base.StartCoroutine(this.OpenEffectRoutine(callback));
		}
		
		private IEnumerator OpenEffectRoutine(System.Action callback)
		{
			if (base.OnCloseAnimationFinish != null)
			{
				base.OnCloseAnimationFinish();
				base.OnCloseAnimationFinish = null;
			}
			if (this.playCloseAnimationRoutine != null)
			{
				this.uiRoot.StopCoroutine(this.playCloseAnimationRoutine);
				this.playCloseAnimationRoutine = null;
			}
			int waitCount = 0;
			waitCount++;
			base.OnOpenAnimationFinish = delegate
			{
				waitCount--;
			};
			this.playOpenAnimationRoutine = base.PlayOpenAnimation();
			this.uiRoot.StartCoroutine(this.playOpenAnimationRoutine);
			if (this.OnDialogOpen != null)
			{
				waitCount++;
				this.OnDialogOpen(delegate
				{
					waitCount--;
				});
			}
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
	}
}
