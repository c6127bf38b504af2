/*
 * Base for battle phases that, while the phase coroutine runs, checks every frame for the
 * battle-skip flag and jumps to the "finish" phase when the subclass allows skipping. When the
 * subclass opts in, it also registers itself with HistoryManager as a back-key handler on start
 * and removes itself on stop. A back-key press first turns auto mode off if it is on. Otherwise it
 * skips during a replay, and failing both it opens a quit dialog. While that dialog is open,
 * IsSwitchablePhase is false, so every phase switch made through this class waits until the dialog
 * closes.
 */
using TeldaRel.Scene;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character.Trait;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルにおける描画関連状態を処理する基底クラス
	/// </summary>
	public class BattlePhase : BattleState, IBackKeyAcceptable
	{
		private AlertDialog alertDialog;

		private IEnumerator subCoroutine;

		protected BattleSceneStateMachine SceneStateMachine
		{
			get { return this.StateMachine as BattleSceneStateMachine; }
		}

		protected override void OnCreateCorutine()
		{
			// Stop any poller left from an earlier start so two skip checks never run at once.
			if(subCoroutine != null){
				base.StopCoroutine(subCoroutine);
				subCoroutine = null;
			}

			// スキップ演出チェック用のコルーチン開始
			subCoroutine = SubCoroutine();
			base.StartCoroutine(subCoroutine);

			// Registration depends on IsBackkeyAcceptable, and OnStopCorutine removes under the
			// same check, so an override should give the same answer at start and stop.
			if( this.IsBackkeyAcceptable() ) {
				HistoryManager.PushBackableElem( this );
			}
		}

		protected override void OnStopCorutine()
		{
			if( this.IsBackkeyAcceptable() ) {
				HistoryManager.RemoveBackableElem( this );
			}

			if(subCoroutine != null){
				base.StopCoroutine(subCoroutine);
				subCoroutine = null;
			}
		}

		private IEnumerator SubCoroutine()
		{
			// This loop never ends by itself; only StopCoroutine in OnStopCorutine or
			// OnCreateCorutine ends it.
			while(true){
				// フェイズスキップ演出中
				if( BattleSceneSingletonBase<BattleGameInfo>.Instance.IsBattleSkip ) {
					//スキップ処理
					this.ProcessSkip();
				}
				yield return null;
			}
		}

		/// <summary>
		/// Backキーの入力タイミングを受ける
		/// </summary>
		public void Back()
		{
			this.ProcessBackkey();
		}

		/// <summary>
		/// もし自動モードが有効なら自動モードを無効にする。
		/// </summary>
		private bool CancelAutoModeIfEnabled()
		{
			var autoModeUI = BattleSceneSingletonBase<BattleHUD>.Instance.GetAutoModeUI();
			if( autoModeUI == null || autoModeUI.IsEnabled == false ){
				return false;
			}
			autoModeUI.DisableAutoMode();
			return true;
		}

		/// <summary>
		/// Backキー入力時の処理
		/// </summary>
		private void ProcessBackkey()
		{
			// もし自動モードが有効なら自動モードを無効にする
			bool canceled = this.CancelAutoModeIfEnabled();
			// If auto mode was just turned off, that alone uses up the press: no skip and no
			// dialog.
			if( canceled ){
				return;
			}

			// リプレイ中はスキップ
			if( BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsReplay )
			{
				this.ProcessSkip();
				return;
			}

			// 確認画面を表示
			alertDialog = AlertDialog.OpenQuitApplicationDialog();
			// Clearing the field when the dialog closes makes IsSwitchablePhase true again, so
			// waiting switches can go ahead.
			alertDialog.OnDialogClosed += () => {
				alertDialog = null;
			};
		}

		/// <summary>
		/// スキップ処理
		/// </summary>
		private void ProcessSkip()
		{
			// スキップ可能な状態にStateにいるかどうか
			if( !this.IsSkippableState() ) {
				return;
			}

			// ダイアログを隠す
			if( alertDialog != null ) {
				// The dialog has to be cleared before switching, because IsSwitchablePhase is
				// false while alertDialog is set.
				alertDialog.Cancel();
				alertDialog = null;
			}

			// 戦闘終了フェイズに移行
			this.SwitchPhaseIfSwichable( "finish" );
		}

		/// <summary>
		/// スキップ可能な状態にStateにいるかどうか。デフォルトではfalse。
		/// </summary>
		protected virtual bool IsSkippableState()
		{
			return false;
		}
		
		/// <summary>
		/// バトル中にBackKeyが入力されたとき処理するかどうか
		/// </summary>
		protected virtual bool IsBackkeyAcceptable()
		{
			return false;
		}

		/// <summary>
		/// フェイズが切替可能であれば切替をする。
		/// </summary>
		/// <param name="phaseToSwitch"></param>
		/// <returns>切替可能なら true / 切替できない状態なら false</returns>
		private bool SwitchPhaseIfSwichable( string phaseToSwitch )
		{
			// On false nothing is retried here, but the skip poller calls again next frame for as
			// long as IsBattleSkip stays set.
			if( this.IsSwitchablePhase() ) {
				// フェイズを切り替える
				this.StateMachine.Goto( phaseToSwitch );
				return true;
			}

			return false;
		}

		/// <summary>
		/// ダイアログなどの状態を見て、現在フェイズが切替可能かどうかを判断して、フェイズが切り替え可能なタイミングで指定したフェイズに切り替えるようなコルーチンを返す。
		/// </summary>
		/// <param name="phaseToSwitch"></param>
		/// <returns></returns>
		protected Coroutine SwitchPhaseRoutine( string phaseToSwitch )
		{
			// Runs on this behaviour, so the caller can yield the returned Coroutine to wait until
			// the switch happens.
			return base.StartCoroutine( this.SwitchPhaseJob( phaseToSwitch ) );
		}

		/// <summary>
		/// ダイアログなどの状態を見て、現在フェイズが切替可能かどうかを判断して、フェイズが切り替え可能なタイミングで指定したフェイズに切り替えるコルーチン用メソッド
		/// </summary>
		/// <param name="phaseToSwitch"></param>
		private IEnumerator SwitchPhaseJob( string phaseToSwitch )
		{
			// Checks once per frame and leaves as soon as no alert dialog is open.
			while( true ) {
				if( this.IsSwitchablePhase() ) {
					break;
				}
				yield return null;
			}

			// フェイズを切り替える
			this.StateMachine.Goto( phaseToSwitch );
		}
		
		/// <summary>
		/// フェイズが切替可能かどうかを返す。
		/// </summary>
		protected bool IsSwitchablePhase()
		{
			// Only an open quit dialog blocks a switch.
			if( this.alertDialog != null ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// 指定した時間が経過する間に画面がタップされなかったらコルーチンを返す
		/// </summary>
		/// <param name="waitTime"></param>
		/// <returns></returns>
		protected Coroutine WaitIfNotScreenIsTapped( float waitTime )
		{
			// Hands off to the scene state machine and returns its coroutine.
			return this.SceneStateMachine.WaitIfNotScreenIsTapped( waitTime );
		}
	}
}
