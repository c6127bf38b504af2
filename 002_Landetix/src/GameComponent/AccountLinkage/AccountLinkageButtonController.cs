/*
 * Connects the account linkage button to the AccountLinkageFlowController on the same GameObject,
 * which RequireComponent guarantees. Initialize stores up to four optional callbacks, and a click
 * passes them to the flow controller's Open.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common;


namespace Landetix.GameComponent.AccountLinkage
{
	[RequireComponent (typeof(AccountLinkageFlowController))]
	public class AccountLinkageButtonController : GameBehaviour
	{
		private Action<Action> beforeGetLinkageAction;
		
		private Action<Action> afterGetLinkageAction;
		
		private Action<Action> beforeOpenDialogAction;
		
		private Action<Action> afterCloseDialogAction;
		
		/// <summary>
		/// Each callback defaults to null; if Initialize is not called before a click, Open
		/// receives null for all four.
		/// </summary>
		public void Initialize (
                Action<Action> beforeGetLinkageAction = null,
                Action<Action> afterGetLinkageAction = null, 
                Action<Action> beforeOpenDialogAction = null,
                Action<Action> afterCloseDialogAction = null) {
			this.beforeGetLinkageAction = beforeGetLinkageAction;
			this.afterGetLinkageAction = afterGetLinkageAction;
			this.beforeOpenDialogAction = beforeOpenDialogAction;
			this.afterCloseDialogAction = afterCloseDialogAction;
		}
		
		/// <summary>
		/// アカウント連携ボタンが押下されたときに呼び出されるハンドラ
		/// Обработчик, который называют, когда кнопка слияния аккаунтов была нажата.
		/// </summary>
		public void OnClickLinkButton () {
			// The stored callbacks are forwarded unchanged, with afterCloseDialogAction passed as
			// onCloseAction.
			gameObject.GetComponent<AccountLinkageFlowController>().Open(
			     beforeGetLinkageAction: beforeGetLinkageAction,
			     afterGetLinkageAction: afterGetLinkageAction,
			     beforeOpenDialogAction: beforeOpenDialogAction,
			     startGameAction: delegate(bool isLinkedFacebook, bool isLinkedTwitter) {
				// ダイアログは表示するので処理しない
				// Не требуется обработка, так как должен быть показан диалог.
			},
			gotoTitleAction: delegate() {
				// The flow's go-to-title request switches to the Title scene.
				SceneSwitcher.SwitchScene(Scenes.Title);
			},
			onCloseAction: afterCloseDialogAction);
		}
    
		private void Start() {
		}
	
		private void Update() {
		}
	}
}
