/*
 * Base for shop steps that run as coroutines. Run clears IsFinish and starts a wrapper that calls
 * PreTransaction, waits for the subclass's Transaction coroutine and calls PostTransaction. It
 * then sets IsFinish and fires the completion events. Subclasses bracket their server calls with
 * OpenCommicationDialog and CloseCommicationDialog; these share the delay, parent and dialog
 * fields, and must be called in pairs to release the touch guard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Shop {

/// <summary>
/// ショップの買い物デリゲートに対するトランザクション
/// </summary>
public class ShopTransaction : GameBehaviour {
	[SerializeField]
	private List<EventDelegate> OnCompleteEvent = new List<EventDelegate>();
	[SerializeField]
	public System.Action OnCompleteAction;

	/// <summary>
	/// Starts true, so a component that has never run reads as finished; only Run clears it.
	/// </summary>
	private bool isFinish = true;
	/// <summary>
	/// 準備完了
	/// </summary>
	public bool IsFinish {
		get { return this.isFinish; }
	}

	private float delayTime = 1.0f;

	private GameObject commicationDialogParent = null;
	private UICommunicatingWithServerDialog commDialog = null;

	/// <summary>
	/// トランザクションの実行後処理
	/// </summary>
	public void Run() {
		isFinish = false;
		StartCoroutine( "InternalTransaction" );
	}

	/// <summary>
	/// 共通のトランザクションの前処理と後処理をはさむコルーチン
	/// </summary>
	private IEnumerator InternalTransaction() {
		PreTransaction();

		yield return StartCoroutine( "Transaction" );

		PostTransaction();
		// Set before the callbacks run, so handlers already see the transaction as done.
		isFinish = true;

		EventDelegate.Execute( this.OnCompleteEvent );
		if ( OnCompleteAction != null ) {
			OnCompleteAction();
		}

		yield break;
	}

	protected virtual void PreTransaction() {
	}

	protected virtual IEnumerator Transaction() {
		yield break;
	}

	protected virtual void PostTransaction() {
	}

	/// <summary>
	/// 通信中ダイアログを指定した遅延の後で表示する
	/// </summary>
	protected void OpenCommicationDialog( float delay = 1.0f, GameObject parentGameObject = null ) {
		this.delayTime = delay;
		this.commDialog = null;

		this.commicationDialogParent = parentGameObject != null ? parentGameObject : UIMisc.GetParentPanel( this.gameObject ).gameObject;

		TouchGuardManager.Guard( "ComminicatingWithServerForShopping" );

		// Started by name so that the same-named StopCoroutine in CloseCommicationDialog can
		// cancel it. For example, with delay 0.5 and a reply after 0.3 seconds, the close cancels
		// the wait and commDialog stays null, so the dialog never appears.
		StartCoroutine( "DelayOpenComminiationDialog" );
	}

	/// <summary>
	/// 通信中ダイアログを閉じる
	/// </summary>
	protected void CloseCommicationDialog() {
		if ( commDialog != null ) commDialog.Close();

		StopCoroutine( "DelayOpenComminiationDialog" );

		TouchGuardManager.Unguard( "ComminicatingWithServerForShopping" );
	}

	private IEnumerator DelayOpenComminiationDialog() {
		if ( delayTime > 0 ) {
			yield return new WaitForSeconds( delayTime );
		}

		commDialog = GameDialogFactory.OpenCommunicatingWithServerDlg( commicationDialogParent );
	}

	protected IEnumerator LoopForever() {
		while ( true ) {
			Debug.Log( "shop transaction in eternal loop..." );
			yield return new WaitForSeconds( 1.0f );
		}
	}
}

}
