/*
 * Screen where a user types a transfer code and a nine-digit ID to take over an existing player on
 * this device. PrepareOpen wires the buttons and input events: typing re-evaluates whether the
 * confirm button is enabled, and leaving a field validates it and raises at most one alert at a
 * time. Confirming asks yes/no, then a coroutine runs the pass-phrase player-creation transaction
 * and waits for it. On success it shows a result dialog, waits for it to close, and switches to
 * the title scene. The isAlertShown flag is shared by the select and deselect handlers of both
 * inputs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using Localize = TeldaRel.Localize;
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Dao.PlayerData;
using Landetix.TransactionObject;
using Landetix.Library;
using Landetix.GameComponent.Common.Sound;
using System.Collections;
using Landetix.Exceptions;

namespace Landetix.GameComponent.Other
{
		/// <summary>
		/// 引き継ぎデバイス入力画面
		/// </summary>
		public class ChangeDeviceInputView : OtherViewBase 
		{
				/// <summary>
				/// 戻るボタン
				/// </summary>
				[SerializeField] private UIButton goBackButton;
				
				/// <summary>
				/// 確認画面ボタン
				/// </summary>
				[SerializeField] private UIButton goConfirmButton;
				
				/// <summary>
				/// 注意書き表示ボタン
				/// </summary>
				[SerializeField] private UIButton goNoticeButton;
				
				/// <summary>
				/// 注意表示画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabNoticeView;

				/// <summary>
				/// コード確認画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabCodeInputConfirmView;
			
				/// <summary>
				/// コード入力後のテキストを保持するラベル
				/// </summary>
				[SerializeField] private UILabel label;

				/// <summary>
				/// コードの入力ボックス
				/// </summary>
				[SerializeField] private UIInput codeInput;

				/// <summary>
				/// IDの入力ボックス
				/// </summary>
				[SerializeField] private UIInput idInput;

				/// <summary>
				/// ID入力後のテキストを保持するラベル
				/// </summary>
				[SerializeField] private UILabel idLabel;
				/// <summary>
				/// コードの長さ
				/// </summary>
				private const int DesiredCodeLength = 10;
				/// <summary>
				/// idの長さ
				/// </summary>
				private const int IdCodeLength = 9;
				/// <summary>
				/// アラートを開いているかどうか
				/// </summary>
				private bool isAlertShown=false;
				
				/// <summary>
				/// 親ビューのトランスフォーム
				/// </summary>
				private Transform parentTransform;
				/// <summary>
				/// The type of the loading condition.
				/// </summary>
				public enum LoadingCondition{
						Waiting,	//!< 以下、すべてシステムロード中の場合
						Available,	//!< システムロード完了
						Swallowed	//!< システムロードは完了したけど、ダウンロードで使う場合
				}
				/// <summary>
				/// 親ビューのトランスフォーム
				/// </summary>
				public Transform ParentTransform{
						// Looked up once and cached; dialogs opened by this view are parented to
						// this panel's transform.
						get{
								if(parentTransform == null){
										parentTransform = UIMisc.GetParentPanel(this.gameObject).transform;
								}
								return parentTransform;
						}
				}
				
				
				/// <summary>
				/// 呼び出し前に行う処理
				/// </summary>
				protected override void PrepareOpen (){
						// The confirm button starts disabled and is only re-enabled by the
						// onChange handler once both fields pass IdAndSerialPassWordMached.
						base.PrepareOpen ();
						//initializeだとCallメソッドが効かないため
						//戻るボタンが押された時
						this.goBackButton.onClick.Add(new EventDelegate(delegate(){
								//遷移
								this.GoBackAfterClose();	
						}));
						this.goNoticeButton.onClick.Add(new EventDelegate(delegate(){
								GoNotice();		
						}));
						this.goConfirmButton.onClick.Add(new EventDelegate(delegate(){
								GoConfirm();		
						}));	
						this.goConfirmButton.isEnabled=false;
						// Selecting a field raises a named touch guard, unless an alert is already
						// open. The same name is released on deselect, so select and deselect must
						// pair up.
						this.codeInput.onSelect.Add(new EventDelegate(delegate() {
								if(!this.isAlertShown){
										TouchGuardManager.Guard("ChangeDevice.Input");		
								}
						}));
						this.idInput.onSelect.Add(new EventDelegate(delegate() {
								if(!this.isAlertShown){
										TouchGuardManager.Guard("ChangeDevice.Input");		
								}
						}));
						// One delegate instance is shared by both inputs, so a change in either
						// field re-checks the pair together.
						var eventChange = new EventDelegate(delegate(){
								InputKeyBindEnabled();		
						});
						this.codeInput.onChange.Add(eventChange);
						this.idInput.onChange.Add(eventChange);
						this.idInput.onDeselect.Add(new EventDelegate(delegate() {
								TouchGuardManager.Unguard("ChangeDevice.Input");
								// An ID alert fires when the label is empty, its length is not 9,
								// it does not parse as an int, or it holds any two-byte character.
								// For example, "12345678" fails on length, and "000012345" passes.
								if(string.IsNullOrEmpty(this.idLabel.text) || this.idLabel.text.Length != IdCodeLength 
								   || !this.numberCheck(this.idLabel.text) || this.IsString2Byte(this.idLabel.text)){
										//メッセージの表示
										if(!this.isAlertShown){
												//アラートは2回出したくない
												this.isAlertShown = true;
												//リスナの無効化
												this.idInput.enabled = false;
												//OKで帰ってきたときのメソッド
												Action backAction = delegate() {
														this.isAlertShown = false;
														this.idInput.enabled = true;
												};
												// The same backAction is given as both callback
												// arguments, so whichever one the dialog invokes
												// clears the flag and re-enables the input.
												AlertDialog.OpenOk(this.ParentTransform, string.Empty, Localize.Text.Get("device_change.input_9_characters")
												                   ,backAction,true,backAction);
										}
								}
						}));
						
						this.codeInput.onDeselect.Add(new EventDelegate(delegate() {
								TouchGuardManager.Unguard("ChangeDevice.Input");
								// The code alert checks only emptiness and length. Any
								// 10-character text passes, whatever characters it contains.
								if(string.IsNullOrEmpty(this.label.text) || this.label.text.Length != DesiredCodeLength){
										//メッセージの表示
										if(!this.isAlertShown){
												//アラートは2回出したくない
												this.isAlertShown = true;
												//リスナの無効化
												this.codeInput.enabled = false;
												//OKで帰ってきたときのメソッド
												Action backAction = delegate() {
													this.isAlertShown = false;
													this.codeInput.enabled = true;
												};
												AlertDialog.OpenOk(this.ParentTransform, string.Empty, Localize.Text.Get("device_change.input_10_characters")
												                   ,backAction,true,backAction);
										}
								}
						}));
						
				}
				/// <summary>
				/// 数値として解釈できるか判定する
				/// </summary>
				/// <returns>数値として解釈できればTrue</returns>
				/// <param name="str">対象文字列.</param>
				private bool numberCheck(string str){
						// int.Parse throws on non-numeric or out-of-range text, and the catch-all
						// turns that into false. Any 9-digit string fits, since 999999999 is below
						// int.MaxValue.
						try{
								int.Parse(str);
								return true;
						}catch{
								return false;
						}
				}

				
				/// <summary>
				/// 文字列の中に2バイト文字が入っていないか判定する.
				/// </summary>
				/// <returns> ヒットすればTrue</returns>
				/// <param name="str">対象文字列.</param>
				private bool IsString2Byte(string str){
						// Empty or null input counts as having no two-byte characters. Otherwise
						// it returns true at the first character the helper flags.
						if(string.IsNullOrEmpty(str)){
								return false;
						}
						foreach(char c in str){
								if(MethodExtensionForMonoBehaviour.IsChar2Byte(c)){
										return true;
								}
						}
						return false;
				}
				
				/// <summary>
				/// 入力可能判定
				/// </summary>
				private void InputKeyBindEnabled(){
						// Called on every text change of either field, so the button state always
						// reflects the current contents.
						if(this.IdAndSerialPassWordMached()){
								this.goConfirmButton.isEnabled=true;	
						}else{
								this.goConfirmButton.isEnabled=false;		
						}
				}
				/// <summary>
				/// IDとパスワードがマッチしているかどうか
				/// </summary>
				/// <returns><c>true</c>, if and serial pass word mached was idged, <c>false</c> otherwise.</returns>
				private bool IdAndSerialPassWordMached(){
						// Requires a 10-character code and a 9-character ID that parses as an int.
						// Both are read from the labels that mirror the inputs.
						return (!string.IsNullOrEmpty(this.label.text) && this.label.text.Length == DesiredCodeLength && !string.IsNullOrEmpty(this.idLabel.text) && this.idLabel.text.Length == IdCodeLength && this.numberCheck(this.idLabel.text));
				}
				/// <summary>
				/// 注意書き表示
				/// </summary>
				private void GoNotice(){
						this.OpenNextViewAfterClose(this.prefabNoticeView);
				}
				/// <summary>
				/// 入力コード確認画面
				/// </summary>
				private void GoConfirm(){
						//アラートの引数に使うためにここで定義する
						Action action = delegate() {
								// The only callback passed to the yes/no dialog. The transaction
								// coroutine starts only when the dialog invokes it.
								StartCoroutine(this.CreatePlayerInternal());
						};
						
						AlertDialog.OpenYesNo(this.ParentTransform, string.Empty, Localize.Text.Get("device_change.confirm")
						                      ,action);
				}
				
				/// <summary>
				/// プレイヤー生成コールバック
				/// </summary>
				/// <param name="playerId">プレイヤーID</param>
				private void CreatePlayerCallback(int playerId){
				}
				
				/// <summary>
				/// プレイヤー生成トランザクション
				/// </summary>
				/// <returns>待ち用のIEnum</returns>
				private IEnumerator CreatePlayerInternal(){
						//タッチガード
						TouchGuardManager.Guard("ChangeDeviceInputView.CreatePlayerTransaction");
						// The touch guard and loading indicator stay up for the whole transaction
						// and are released before the result is handled.
						var loadingIndicator = LoadingIndicator.Open();
						//コード利用してプレイヤー作成においてトランザクションを発行する
						var CreatePlayerTrasaction = new SakashoCreatePlayerByPassPhrase(label.text, CreatePlayerCallback);
						var handler = TransactionManager.EnqueueAndExec(CreatePlayerTrasaction);
						//終了フレームまで待機
						yield return null;
						//コードが正常に取得できるまで待機する
						while(!handler.IsDone)
						{
								yield return null;
						}
						TouchGuardManager.Unguard("ChangeDeviceInputView.CreatePlayerTransaction");
						
						loadingIndicator.Close();
						
						// With an error object set, the coroutine simply ends and the view stays
						// open.
						if(CreatePlayerTrasaction.ErrorObj == null)
						{
								// The back key is guarded before the success dialog, so it stays
								// blocked until the scene switch.
								TouchGuardManager.GuardBackKey("ChangeDevice.Input.BackKey");
								//作成が完了したらダイアログを表示してOKが押されたらタイトルシーンに遷移する
								var reasonDlg = Common.UI.AlertDialog.OpenOk(this.ParentTransform,string.Empty,Localize.Text.Get("device_change.succeed")
								                                             ,null,true);
								
								//表示が終わるまでここで停止
								while(reasonDlg != null && reasonDlg.IsOpen)
								{
										// Waits until the dialog reports closed or the reference
										// is gone, and only then leaves for the title scene.
										yield return null;
								}
								SceneSwitcher.SwitchScene(Common.Scenes.Title);
						}
				}
		}
}
