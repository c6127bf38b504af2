/*
 * Runs a two-step prompt for deleting the device cache. Show plays the ask panel and registers the
 * panel for the back key. The first Yes hides the buttons, swaps the Yes and No positions, changes
 * the alert text and shows the buttons again. The second Yes deletes the cache and switches to the
 * confirm panel, whose button quits the application. No and the back key open the quit-application
 * dialog instead, and each animation step blocks touches under one static guard key while it
 * plays.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Localize;
using TeldaRel.Scene;
using System;
using System.Collections;

namespace Landetix.GameComponent.Title.HiddenCommand
{
	public class ResetCachePanelController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
	{
		[UnityEngine.SerializeField]
		private UILabel titleLabel;
		
		[UnityEngine.SerializeField]
		private UILabel descriptionLabel;
		
		[UnityEngine.SerializeField]
		private UILabel alertLabel;
		
		[UnityEngine.SerializeField]
		private UILabel confirmLabel;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject askPanel;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject confirmPanel;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject buttonsObject;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject yesButtonObject;
		
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject noButtonObject;

	    /// <summary>
	    /// One key is shared by every step, and each Guard is matched by an Unguard under the same
	    /// key when its animation ends.
	    /// </summary>
	    private static readonly string TouchGuardKey = "ResetCachePanelController.Guard";
		
		/// <summary>
		/// Counts Yes presses that reached the second prompt; it is never reset here, so once it is
		/// nonzero every Yes leads to the cache deletion.
		/// </summary>
		private int countClickYesButton;
		
		public void Initialize()
		{
			this.titleLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Title", new object[0]);
			this.descriptionLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Description", new object[0]);
			this.alertLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Alert1", new object[0]);
			this.confirmLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Confirm", new object[0]);
		}
		
		public void Show(System.Action callback = null)
		{
			base.StartCoroutine(this.Show1stAskPanel(callback));
		}
		
		public void Back()
		{
			this.OnClickNoButton();
		}
		
		public void OnClickYesButton()
		{
			if (this.countClickYesButton == 0)
			{
				this.OnClickYesButton1stTime();
			}
			else
			{
				this.OnClickYesButton2ndTime();
			}
		}
		
		public void OnClickNoButton()
		{
			this.AskApplicationQuit();
		}
		
		public void OnClickConfirmButton()
		{
			this.ExecApplicationQuit();
		}
		
		private void AskApplicationQuit()
		{
			string BackGuardKey = TouchGuardKey;
			// Blocks both NGUI and touch-manager input while the quit dialog is up; both are
			// released when that dialog closes.
			TouchGuardManager.GuardNGUI(BackGuardKey);
			TouchGuardManager.GuardTouchManager(BackGuardKey);
			AlertDialog alertDialog = AlertDialog.OpenQuitApplicationDialog();
			alertDialog.OnDialogClosed = delegate
			{
				TouchGuardManager.UnguardTouchManager(BackGuardKey);
				TouchGuardManager.UnguardNGUI(BackGuardKey);
			};
		}
		
		private void ExecApplicationQuit()
		{
			UnityEngine.Application.Quit();
		}
		
		private void ExecResetCache()
		{
			Landetix.GameComponent.Common.Util.DeleteDeviceCache();
		}
		
		private void OnClickYesButton1stTime()
		{
			base.StartCoroutine(this.Show2ndAskPanel());
		}
		
		private void OnClickYesButton2ndTime()
		{
			base.StartCoroutine(this.ShowConfirmPanel());
		}
		
		private void SwapButtonPosition()
		{
			UnityEngine.Vector3 yesButtonPosition = this.yesButtonObject.transform.localPosition;
			UnityEngine.Vector3 noButtonPosition = this.noButtonObject.transform.localPosition;
			this.yesButtonObject.transform.localPosition = noButtonPosition;
			this.noButtonObject.transform.localPosition = yesButtonPosition;
		}
		
		private void SetAlertMessage()
		{
			// Called only after Show2ndAskPanel raises the count, so on that path the count is at
			// least 1 and the second alert is chosen.
			if (this.countClickYesButton == 0)
			{
				this.alertLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Alert1", new object[0]);
			}
			else
			{
				this.alertLabel.text = TeldaRel.Localize.Text.Get("HiddenCommand.ResetCache.Alert2", new object[0]);
			}
		}
		
		private IEnumerator Show1stAskPanel(System.Action callback = null)
		{
			TouchGuardManager.Guard(TouchGuardKey);
			UnityEngine.Animation anim = this.askPanel.GetComponent<UnityEngine.Animation>();
			anim.Play("Show");
			while (anim.isPlaying)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			// Registers for the back key only after the show animation and the callback are done.
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			TouchGuardManager.Unguard(TouchGuardKey);
		}
		
		private IEnumerator Show2ndAskPanel()
		{
			Landetix.GameComponent.Common.TouchGuardManager.Guard(TouchGuardKey);
			// Raised before the animation, for example from 0 to 1, so a later Yes takes the
			// confirm path and SetAlertMessage picks the second alert.
			this.countClickYesButton++;
			UnityEngine.Animation anim = this.buttonsObject.GetComponent<UnityEngine.Animation>();
			anim.Play("Hide");
			while (anim.isPlaying)
			{
				yield return null;
			}
			// The swap happens while the buttons are hidden, so for the second press Yes appears
			// where No was.
			this.SwapButtonPosition();
			this.SetAlertMessage();
			anim.Play("Show");
			while (anim.isPlaying)
			{
				yield return null;
			}
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(TouchGuardKey);
		}
		
		private IEnumerator ShowConfirmPanel()
		{
			Landetix.GameComponent.Common.TouchGuardManager.Guard(TouchGuardKey);
			// The cache is deleted as soon as the second Yes is handled, before the panel
			// animations play.
			this.ExecResetCache();
			UnityEngine.Animation animAsk = this.askPanel.GetComponent<UnityEngine.Animation>();
			UnityEngine.Animation animConfirm = this.confirmPanel.GetComponent<UnityEngine.Animation>();
			animAsk.Play("Hide");
			while (animAsk.isPlaying)
			{
				yield return null;
			}
			animConfirm.Play("Show");
			while (animConfirm.isPlaying)
			{
				yield return null;
			}
			Landetix.GameComponent.Common.TouchGuardManager.Unguard(TouchGuardKey);
		}
	}
}
