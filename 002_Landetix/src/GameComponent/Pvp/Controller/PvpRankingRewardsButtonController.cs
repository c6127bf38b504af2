/*
 * Opens the ranking rewards page in a web view and keeps touch input guarded until the page is
 * closed. A dismissal releases the guard one frame later. If Escape went down while the page was
 * open, Update instead releases it one frame after Escape is let go.
 */
using System.Collections;
using BridaFen.WebViewPlus.Ui;
using Landetix.GameComponent.Common;
using Landetix.Library.Boumaru;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpRankingRewardsButtonController : GameBehaviour
	{
		private string rankingRewardsUrl;

		private bool isDialogOpened;

		private bool isWaitingKeyDownEscape;
		private bool isKeyDownEscapeDone;
		private bool isWaitingKeyUpEscape;

		private readonly string touchGuardKey = "PvpRankingRewardsButtonController.OnClick";

		/// <summary>
		/// Two-stage wait: key-down sets isKeyDownEscapeDone so that OnDialogCloseRoutine leaves
		/// the guard alone, and key-up starts the delayed unguard.
		/// </summary>
		void Update()
		{
			if (isWaitingKeyDownEscape && Input.GetKeyDown(KeyCode.Escape)) {
				isWaitingKeyDownEscape = false;
				isKeyDownEscapeDone = true;
				isWaitingKeyUpEscape = true;
			}

			if (isWaitingKeyUpEscape && Input.GetKeyUp(KeyCode.Escape)) {
				isWaitingKeyUpEscape = false;
				StartCoroutine(TouchUnguardRoutine());
			}
		}

		public void Initialize(string rankingRewardsUrl)
		{
			isWaitingKeyDownEscape = false;
			isKeyDownEscapeDone = false;
			isWaitingKeyUpEscape = false;

			this.rankingRewardsUrl = rankingRewardsUrl;
		}

		public void OnClickButton()
		{
			TouchGuardManager.Guard(touchGuardKey);

			isWaitingKeyDownEscape = true;
			isKeyDownEscapeDone = false;

			Boumaru boumaru = new Boumaru();

			// The dismiss handler is attached before LoadUrl, and each click builds a new Boumaru
			// instance.
			boumaru.Dialog.OnDismiss += (WebViewDialog webView) => {
				OnDialogClose();
			};

			boumaru.LoadUrl(rankingRewardsUrl);

			isDialogOpened = true;
		}

		private void OnDialogClose()
		{
			StartCoroutine(OnDialogCloseRoutine());
		}

		private IEnumerator OnDialogCloseRoutine()
		{
			isDialogOpened = false;

			yield return null;

			if (!isKeyDownEscapeDone) {
				TouchGuardManager.Unguard(touchGuardKey);
			}
		}

		private IEnumerator TouchUnguardRoutine()
		{
			yield return null;
			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
