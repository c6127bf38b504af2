/*
 * Shows the ranking-reward page when PvP has closed. Execute blocks touches and waits behind a
 * loading indicator for the reward claim to finish. It stops early for states that have nothing to
 * show; otherwise it opens a web dialog at closedUrl and waits until that is dismissed. Update
 * watches the Escape key so that an Escape dismissal releases the touch guard only after the key
 * comes back up.
 */
using System.Collections;
using UnityEngine;
using Landetix.Library.Boumaru;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Events.Ranking;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpClosedHandler : GameBehaviour, IPvpClosedHandler {
		private string closedUrl;
		private bool isDialogOpened = false;
		private bool isWaitingKeyDownEscape = false;
		private bool isKeyDownEscapeDone = false;
		private bool isWaitingKeyUpEscape = false;
		private readonly string touchGuardKey = "PvpClosedHandler.Execute";

		/// <summary>
		/// Escape press and release are tracked across frames. The guard is released one frame
		/// after the key comes up.
		/// </summary>
		private void Update() {
			if (this.isWaitingKeyDownEscape && Input.GetKeyDown("escape")) {
				this.isWaitingKeyDownEscape = false;
				this.isKeyDownEscapeDone = true;
				this.isWaitingKeyUpEscape = true;
			}
			if (this.isWaitingKeyUpEscape && Input.GetKeyUp("escape")) {
				this.isWaitingKeyUpEscape = false;
				StartCoroutine(TouchUnguardRoutine());
			}
		}

		/// <summary>
		/// Clears every flag so each Execute starts without state left from an earlier run.
		/// </summary>
		public void Initialize(string closedUrl) {
			this.closedUrl = closedUrl;
			isDialogOpened = false;
			isWaitingKeyDownEscape = false;
			isKeyDownEscapeDone = false;
			isWaitingKeyUpEscape = false;
		}

		public IEnumerator Execute(EventRankingRewardClaimHandler eventRankingRewardClaimHandler) {
			TouchGuardManager.Guard(this.touchGuardKey);

			LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog();
			// Waits while the claim is Processing; the indicator is closed before the state is
			// read.
			while(eventRankingRewardClaimHandler.CurrentState == EventRankingRewardClaimHandler.State.Processing) {
				yield return null;
			}
			loadingIndicator.Close();

			switch(eventRankingRewardClaimHandler.CurrentState) {
			case EventRankingRewardClaimHandler.State.BeforeTerm:
			case EventRankingRewardClaimHandler.State.Expired:
			case EventRankingRewardClaimHandler.State.InvalidUserRank:
				TouchGuardManager.Unguard(touchGuardKey);
				yield break;
			default:
				break;
			}

			// Escape watching starts only once the dialog is about to open.
			this.isWaitingKeyDownEscape = true;
			this.isKeyDownEscapeDone = false;

			//Open rank reward dialog
			var boumaru = new Boumaru();
			boumaru.Dialog.OnDismiss += delegate (BridaFen.WebViewPlus.Ui.WebViewDialog webView) {
				OnDialogClose();
			};
			boumaru.LoadUrl(closedUrl);
			isDialogOpened = true;
			while (isDialogOpened) {
				yield return null;
			}
		}

		private void OnDialogClose() {
			StartCoroutine(OnDialogCloseRoutine());
		}

		private IEnumerator OnDialogCloseRoutine() {
			this.isDialogOpened = false;

			// need to wait because when keydown-escape is pressed, it's dispatched both selectDialogScene's
			// delegate and webViewDialog's delegate.
			// Input.GetKeyUp("escape") in Update() is not valid because keyDown is already consumed.
			yield return null;

			// After a non-Escape dismissal the guard is released here. After an Escape dismissal,
			// Update releases it when the key comes up.
			if (!this.isKeyDownEscapeDone) {
				TouchGuardManager.Unguard(touchGuardKey);
			}
		}

		// to reserve escape-key-down event that's not processed yet on the same frame.
		private IEnumerator TouchUnguardRoutine() {
			yield return null;
			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
