/*
 * Drives the button that starts leaving a war field. A click blocks touches, plays a select sound
 * and opens a yes/no confirmation dialog. If the GetMasterDone event from ExitWarField has not
 * fired yet, the click first waits behind a loading indicator. The owner supplies the dialog open
 * and close effects through Initialize, which also subscribes to that event and queues the
 * unsubscription on the destroy event that OnDestroy runs. Yes closes the dialog without the close
 * effect and then calls Exit, raising OnExit on success, while No closes it with the close effect.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldButtonController : GameBehaviour
	{
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject confirmationDialogPrefab;
		
		[UnityEngine.SerializeField]
		private UIButton uiButton;
		
		private UIRoot uiRoot;
		
		/// <summary>
		/// Built from the instance ID, so each button instance guards and unguards touches under
		/// its own key.
		/// </summary>
		private string touchGuardKey;
		
		private ExitWarField exitWarField;
		
		private TeldaRel.DeAL.AudioBank preloadAudioResourcesAudioBank;
		
		private System.Action<System.Action> onDialogOpen;
		
		private System.Action<System.Action> onDialogClose;
		
		/// <summary>
		/// Set only by OnGetMasterDone, and reset to false by Initialize, so a click before the
		/// event fires takes the waiting path.
		/// </summary>
		private bool isGetMasterDone;
		
		protected void OnDestroy()
		{
			this.destroy();
		}
		
		/// <summary>
		/// Starts as an empty lambda so OnDestroy can invoke it with no subscribers; Initialize
		/// appends the event unsubscription to it.
		/// </summary>
		private event System.Action destroy = () => {
		};
		
		public System.Action OnExit { get; set; }
		
		public void Initialize(UIRoot uiRoot, ExitWarField exitWarField, System.Action<System.Action> onDialogOpen, System.Action<System.Action> onDialogClose, TeldaRel.DeAL.AudioBank preloadAudioResourcesAudioBank)
		{
			this.touchGuardKey = string.Format("ExitWarFieldButtonController.OnClick.{0}", base.GetInstanceID());
			this.uiRoot = uiRoot;
			this.exitWarField = exitWarField;
			this.onDialogOpen = onDialogOpen;
			this.onDialogClose = onDialogClose;
			this.preloadAudioResourcesAudioBank = preloadAudioResourcesAudioBank;
			this.isGetMasterDone = false;
			if (this.exitWarField != null)
			{
				this.exitWarField.GetMasterDone += this.OnGetMasterDone;
				this.destroy += delegate
				{
					this.exitWarField.GetMasterDone -= this.OnGetMasterDone;
				};
			}
		}
		
		private void OnGetMasterDone()
		{
			this.isGetMasterDone = true;
		}
		
		public void OnClickButton()
		{
			base.StartCoroutine(this.OnClickButtonRoutine());
		}
		
		private IEnumerator OnClickButtonRoutine()
		{
			Landetix.GameComponent.Common.TouchGuardManager.Guard(this.touchGuardKey);
			if (this.preloadAudioResourcesAudioBank != null)
			{
				this.preloadAudioResourcesAudioBank.PlayEvent("Select_Normal", null, null, null);
			}
			// Captured before any waiting, so it records whether the master data was already there
			// at click time, which later decides who plays the open effect.
			bool isGetMasterDone = this.isGetMasterDone;
			if (!isGetMasterDone)
			{
				bool isWaitGetMasterDone = false;
				bool isDialogOpenEffectDone = false;
				if (this.onDialogOpen != null)
				{
					this.onDialogOpen(delegate
					{
						isDialogOpenEffectDone = true;
					});
				}
				Landetix.GameComponent.Common.UI.LoadingIndicator loadingIndicator = Landetix.GameComponent.Common.UI.LoadingIndicator.OpenBottomLeftCommunicatingDialog(this.uiRoot.transform, false, null);
				base.StartCoroutine(this.WaitGetMasterDoneRoutine(delegate
				{
					isWaitGetMasterDone = true;
				}));
				// Both flags must be set, so the indicator closes only after the slower of the
				// open effect and the master data wait finishes.
				while (!isWaitGetMasterDone || !isDialogOpenEffectDone)
				{
					yield return null;
				}
				loadingIndicator.Close();
			}
			ExitWarFieldConfirmationDialogController confirmationDialogController = Landetix.GameComponent.Common.UI.GameDialogFactory.CreateDialog<ExitWarFieldConfirmationDialogController>(this.uiRoot.gameObject, this.confirmationDialogPrefab);
			System.Action onClickYes = delegate
			{
				if (this.preloadAudioResourcesAudioBank != null)
				{
					this.preloadAudioResourcesAudioBank.PlayEvent("Select_Normal", null, null, null);
				}
				// Clearing the close hook leaves the open effect showing for the dialogs that
				// follow the exit, and Exit runs only after the close animation completes.
				confirmationDialogController.OnDialogClose = null;
				confirmationDialogController.OnDialogClosed = delegate
				{
					if (this.exitWarField != null && this.exitWarField.Exit())
					{
						if (this.OnExit != null)
						{
							this.OnExit();
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning("Exit WarField failed.");
					}
				};
				confirmationDialogController.Close();
			};
			System.Action onClickNo = delegate
			{
				if (this.preloadAudioResourcesAudioBank != null)
				{
					this.preloadAudioResourcesAudioBank.PlayEvent("Select_Normal", null, null, null);
				}
				// Declining plays the owner's close effect as the dialog closes and clears any
				// after-close action left by a previous assignment.
				confirmationDialogController.OnDialogClose = this.onDialogClose;
				confirmationDialogController.OnDialogClosed = null;
				confirmationDialogController.Close();
			};
			confirmationDialogController.Initialize(this.uiRoot);
			confirmationDialogController.OnClickYes = onClickYes;
			confirmationDialogController.OnClickNo = onClickNo;
			// When the master data was missing, the open effect already ran in the waiting branch,
			// so it is attached here only in the other case and is not played twice.
			if (isGetMasterDone)
			{
				confirmationDialogController.OnDialogOpen = this.onDialogOpen;
			}
			bool isDialogOpened = false;
			confirmationDialogController.OnDialogOpened = delegate
			{
				isDialogOpened = true;
			};
			confirmationDialogController.Open();
			while (!isDialogOpened)
			{
				yield return null;
			}
			// Touches stay blocked from the click until the confirmation dialog reports that it
			// has opened.
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(this.touchGuardKey);
			yield break;
		}
		
		private IEnumerator WaitGetMasterDoneRoutine(System.Action callback)
		{
			// Polls once per frame; the callback runs on the first frame after OnGetMasterDone
			// sets the flag.
			while (!this.isGetMasterDone)
			{
				yield return null;
			}
			callback();
			yield break;
		}
	}
}
