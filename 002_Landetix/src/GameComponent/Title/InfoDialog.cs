/*
 * Builds the title-screen info dialog from a prefab and routes its buttons to web-view pages and
 * to a purchase recovery flow. OpenInfoDialog instantiates the prefab and optionally parents it.
 * It then hides the how-to-play button when asked, stores the close callback, anchors to the "UI
 * Root" object and opens the dialog. Most button handlers raise a named touch guard before opening
 * a web view and lift it in that view's callback, using the same name on both sides. Purchase
 * recovery first asks for the purchasing status and runs recovery only when a pending transaction
 * exists.
 */
using System;
using System.Collections;

using UnityEngine;

using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;
using Landetix.TransactionObject;
using BridaFen.WebViewPlus.Ui;



namespace Landetix.GameComponent.Title {
	public class InfoDialog : GameDialogBase {

		[SerializeField] private GameObject howToPlayButtonGO;

		private Action closeCallback;

		public static void OpenInfoDialog(Transform parent = null, Action closeCallback = null, bool isTitleOnlyMode = false) {

			// プレハブよりインスタンスを取得します。
			Transform t = UnityEngine.Object.Instantiate(
				Resources.Load("Prefabs/Title/InfoDialog", typeof(Transform))
			) as Transform;

			// 親が指定されていれば、親子付けします。
			if (parent != null) {
				// Local scale, position and rotation are reset so the dialog sits at the parent's
				// origin at unit scale, and the layer is copied to the whole hierarchy so it
				// matches the parent.
				t.parent = parent;
				t.localScale = Vector3.one;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				NGUITools.SetLayer(t.gameObject, parent.gameObject.layer);
			}
			

			InfoDialog dialog = t.GetComponent<InfoDialog>();
			dialog.Initialize(isTitleOnlyMode);

			dialog.closeCallback = closeCallback;
			// Requires an object named "UI Root" in the scene; if Find returns null, reading
			// go.transform throws before the dialog opens.
			GameObject go = GameObject.Find("UI Root");
			dialog.SetAnchor(go.transform);

			dialog.Open();
		}
		private void Initialize(bool isTitleOnlyMode) {
			// Either title-only mode or the global flag hides the button; otherwise the prefab's
			// own active state is kept.
			if (isTitleOnlyMode || GlobalConfig.HideHowToPlayButton) {
				howToPlayButtonGO.SetActive(false);
			}
		}

		protected override void OnOpen() {
			base.OnOpen();
		}

		public void OpenNotificationDialog() {
			// The guard name must match the one passed to Unguard in the callback, or the guard
			// stays up after the web view closes.
			TouchGuardManager.Guard("InfoDialog.NotificationDialog");
			Singleton<WebViewManager>.Instance.OpenNotificationDialog((WebViewDialog webView) => TouchGuardManager.Unguard("InfoDialog.NotificationDialog"));
		}

		public void OpenHowToPlayDialog() {
			// How-to-play and FAQ open without a touch guard, unlike the other web-view buttons.
			Singleton<WebViewManager>.Instance.OpenHowToPlay();
		}

		public void OpenFAQ() {
			Singleton<WebViewManager>.Instance.OpenFAQ();
		}

		public void OpenFeedbackDialog() {
			TouchGuardManager.Guard("TitleRoot.FeedBackDialog");
			Singleton<WebViewManager>.Instance.OpenFeedbackDialog((WebViewDialog webView) => TouchGuardManager.Unguard("TitleRoot.FeedBackDialog"));
		}

		public void OpenInquiryDialog() {
			TouchGuardManager.Guard("OtherTopView.InquiryDialog");
			Singleton<WebViewManager>.Instance.OpenInquiryDialog((WebViewDialog webView) => TouchGuardManager.Unguard("OtherTopView.InquiryDialog"));
		}
		/// <summary>
		/// 購入処理復旧ボタン
		/// </summary>
		public void OnClickPurchaseProcessButton() {
			// Recovery starts only from the confirm callback, so dismissing the prompt any other
			// way does nothing.
			AlertDialog.OpenYesNo(null,
				TeldaRel.Localize.Text.Get("title.purchase_process"),
				TeldaRel.Localize.Text.Get("title.purchase_process_confirm"),
				() => {
					StartCoroutine(PurchaseRecoveryProcess());
				});
		}
		/// <summary>
		/// 購入処理復旧実行
		/// </summary>
		private IEnumerator PurchaseRecoveryProcess() {
			// The indicator and touch guard stay up across both requests; each branch below closes
			// and unguards before it shows its alert.
			LoadingIndicator loadingIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
			TouchGuardManager.Guard("PurchaseRecoveryProcess");

			SakashoGetPurchasingStatus purchasingStatusTransaction = new SakashoGetPurchasingStatus();
			TransactionJob statusRequestJob = new TransactionJob(purchasingStatusTransaction, "SakashoGetPurchasingStatus");
			JobManager.Run(statusRequestJob);
			// Polls once per frame until the status job reports done.
			while (statusRequestJob.IsDone == false) {
				yield return null;
			}
			// With no pending transaction the recovery request is skipped and the not-found
			// message is shown.
			if (purchasingStatusTransaction.IsTransactionExist) {
				SakashoPurchaseRecovery recoveryTransaction = new SakashoPurchaseRecovery();
				TransactionJob recoveryRequestJob = new TransactionJob(recoveryTransaction, "SakashoPurchaseRecovery");
				JobManager.Run(recoveryRequestJob);

				while (recoveryRequestJob.IsDone == false) {
					yield return null;
				}

				loadingIndicator.Close();
				TouchGuardManager.Unguard("PurchaseRecoveryProcess");

				if (recoveryTransaction.RecoveryFailedProducts.Count > 0) {
					// Builds a space-separated ID list that is passed as a format argument; IDs
					// "a" and "b" give "a b " with a trailing space.
					string failedProductID = string.Empty;
					foreach (SakashoPurchaseRecovery.RecoveryFailedProductInfo info in recoveryTransaction.RecoveryFailedProducts) {
						failedProductID += info.ProductID + " ";
					}
					AlertDialog.OpenOk(null,
						TeldaRel.Localize.Text.Get("shop.cannot_recovery_title"),
						TeldaRel.Localize.Text.Get("shop.cannot_recovery", failedProductID),
						null,false,null,null,null,true
					);
				} else {
					// Success is reported only when a balance or an inventory item was recovered;
					// otherwise the player sees the same not-found text as when no transaction
					// exists.
					if (recoveryTransaction.RecoveredBalances.Count > 0 || recoveryTransaction.RecoveredInventories.Count > 0) {
						AlertDialog.OpenOk(null,
							TeldaRel.Localize.Text.Get("title.purchase_process"),
							TeldaRel.Localize.Text.Get("title.purchase_process_successed"),
							() => {
								// The dirty-data refresh is deferred until the player dismisses
								// the success alert.
								HeapManager.UpdateDirtyDao();
							});
					} else {
						AlertDialog.OpenOk(null,
							TeldaRel.Localize.Text.Get("title.purchase_process"),
							TeldaRel.Localize.Text.Get("title.purchase_process_not_found")
						);
					}
				}
			} else {
				loadingIndicator.Close();
				TouchGuardManager.Unguard("PurchaseRecoveryProcess");

				AlertDialog.OpenOk(null,
					TeldaRel.Localize.Text.Get("title.purchase_process"),
					TeldaRel.Localize.Text.Get("title.purchase_process_not_found")
				);
			}
		}

		/// <summary>
		/// 利用規約ダイアログを開く
		/// </summary>
		public void OpenTermOfUseDialog() {
			TouchGuardManager.Guard("InfoDialog.TermOfUseDialog");
			Singleton<WebViewManager>.Instance.OpenTermOfUseDialog((WebViewDialog webView) => TouchGuardManager.Unguard("InfoDialog.TermOfUseDialog"));
		}
		/// <summary>
		/// プライバシーポリシーダイアログを開く
		/// </summary>
		public void OpenPrivacyPolicyDialog() {
			TouchGuardManager.Guard("InfoDialog.PrivacyPolicyDialog");
			Singleton<WebViewManager>.Instance.OpenPrivacyPolicyDialog((WebViewDialog webView) => TouchGuardManager.Unguard("InfoDialog.PrivacyPolicyDialog"));
		}

		protected override void OnClose() {
			// The close callback runs before the base close handling.
			if(closeCallback != null){
				closeCallback();
			}
			base.OnClose();
		}
	}
}
