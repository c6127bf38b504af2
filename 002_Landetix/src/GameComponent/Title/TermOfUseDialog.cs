/*
 * Creates a terms-of-use dialog from a prefab and reports the player's choice through one of three
 * callbacks. MakeTermOfUseDialog instantiates, optionally parents and anchors the dialog, but does
 * not open it; the caller does that. Agree, disagree and cancel each add their callback to
 * OnDialogClosed and then close, so the chosen callback runs when closing completes. Agree,
 * disagree and terms buttons return early while a touch guard is active, which also blocks them
 * while the terms web view is open.
 */
using System;
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;
using Landetix.Library;
using BridaFen.WebViewPlus.Ui;

namespace Landetix.GameComponent.Title {
	public class TermOfUseDialog : GameDialogBase {
		
		private Action agreeCallback;
		private Action disagreeCallback;
		private Action cancelCallback;
		public static TermOfUseDialog MakeTermOfUseDialog(Transform parent = null, Action agreeCallback = null, Action disagreeCallback = null, Action cancelCallback = null) {

			// プレハブよりインスタンスを取得します。
			Transform t = UnityEngine.Object.Instantiate(
				Resources.Load("Prefabs/Title/TermOfUseDialog", typeof(Transform)) 
			) as Transform;

			// 親が指定されていれば、親子付けします。
			if (parent != null) {
				// Local transform is reset to the parent's origin at unit scale, and the layer is
				// copied so the dialog matches the parent.
				t.parent = parent;
				t.localScale = Vector3.one;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				NGUITools.SetLayer(t.gameObject, parent.gameObject.layer);
			}
			

			TermOfUseDialog dialog = t.GetComponent<TermOfUseDialog>();
			dialog.agreeCallback = agreeCallback;
			dialog.disagreeCallback = disagreeCallback;
			dialog.cancelCallback = cancelCallback;
			dialog.SetAnchor();
			return dialog;
		}

		protected override void OnOpen() {
			base.OnOpen();
		}
		private void SetAnchor() {

			GameObject go = GameObject.Find("UI Root");

			
			UIWidget widget = GetComponent<UIWidget>();
			// Zero offsets on all four sides anchor the widget to "UI Root"; Find must locate that
			// object or the anchor call gets null.
			widget.SetAnchor(go, 0, 0, 0, 0);

		}

		public void OnTermOfUse() {
			// touch guard check
			if (TouchGuardManager.IsNGUIGuarded) { return; }

			TouchGuardManager.Guard("TermOfUseDialog.TermOfUseDialog");

			Singleton<WebViewManager>.Instance.OpenTermOfUseDialog(
				(WebViewDialog webView) => TouchGuardManager.Unguard("TermOfUseDialog.TermOfUseDialog")
			);
		}
		public void OnAgree() {
			// touch guard check
			if (TouchGuardManager.IsNGUIGuarded) { return; }

			// The callback runs through the close event rather than directly, so it fires only
			// after Close.
			OnDialogClosed += agreeCallback;
			Close();
		}
		public void OnDisagree() {
			// touch guard check
			if (TouchGuardManager.IsNGUIGuarded) { return; }

			OnDialogClosed += disagreeCallback;
			Close();
		}

		/// <summary>
		/// Cancel skips the touch guard check that the agree and disagree buttons perform.
		/// </summary>
		protected override void OnCancel() {
			OnDialogClosed += cancelCallback;
			Close();
		}
	}
}
