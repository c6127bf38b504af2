/*
 * Shows a freshly issued transfer code together with the player's nine-digit ID, and lets the user
 * send both by mail. PrepareOpen wires the buttons and starts a coroutine that requests the pass
 * phrase. The request's callback stores the code and flips condition to Available. The coroutine
 * polls condition each frame, keeping the send button disabled until then, and finally fills the
 * labels. GoSend reuses the stored code field.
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
		public class ChangeDevicePublishView : OtherViewBase 
		{
				/// <summary>
				/// 戻るボタン
				/// </summary>
				[SerializeField] private UIButton goBackButton;
				
				/// <summary>
				/// 送信ボタン
				/// </summary>
				[SerializeField] private UIButton goSendButton;
				
				/// <summary>
				/// コード表示ラベル
				/// </summary>
				[SerializeField] private UILabel goLabel;
				
				/// <summary>
				/// ユーザーID表示ラベル
				/// </summary>
				[SerializeField] private UILabel userIDLabel;
				
				/// <summary>
				/// 取得した引き継ぎコード
				/// </summary>
				string code;
				/// <summary>
				/// The type of the loading condition.
				/// </summary>
				 public enum LoadingCondition{
						Waiting,	//!< 以下、すべてシステムロード中の場合
						Available,	//!< システムロード完了
						Swallowed	//!< システムロードは完了したけど、ダウンロードで使う場合
				}
				/// <summary>
				/// ローディングの状態を設定する
				/// </summary>
				LoadingCondition condition = LoadingCondition.Waiting;
				public ChangeDevicePublishView ()
				{
						
				}
				
				/// <summary>
				/// 呼び出し前に行う処理
				/// </summary>
				protected override void PrepareOpen (){
						base.PrepareOpen ();
						
						this.goBackButton.onClick.Add(new EventDelegate(delegate(){
								//戻る
								this.GoBackAfterClose();	
						}));
						//送信を押された時
						this.goSendButton.onClick.Add(new EventDelegate(delegate(){
								//送信
								this.GoSend();		
						}));
						//キーの取得
						StartCoroutine(GetPassPhraseInternal());
				}
				
				/// <summary>
				/// キーを問い合わせる
				/// </summary>
				private void GetPassPhrase(){
						// The returned wait object is ignored; completion is signalled only
						// through the callback setting condition.
						PassPhraseTransaction.GetPassPhrase(this.GetPassPhraseCallback);
						this.condition = LoadingCondition.Waiting;
				}

				/// <summary>
				/// キーを返却する
				/// </summary>
				/// <param name="code">キー</param>
				/// <param name="expireAt">期限</param>
				private void GetPassPhraseCallback(string code,long expireAt){
						// The expiry value is received but not kept or shown.
						this.code = code;
						this.condition = LoadingCondition.Available;
				}
				/// <summary>
				/// キーを問い合わせる交信
				/// </summary>
				/// <returns>待ち用IEnumrator</returns>
				private IEnumerator GetPassPhraseInternal(){
						//タッチガード
						TouchGuardManager.Guard("ChangeDevicePublishView.GetPassPhrase");
						var loadingIndicator = LoadingIndicator.Open();
						//キー取得におけるトランザクションを発行する
						this.GetPassPhrase();
						bool isDone = false;
						// While Waiting, the send button is disabled and one frame is yielded per
						// pass. Available enables the button and ends the loop.
						while(!isDone){
							switch(this.condition){
							case LoadingCondition.Waiting:
									this.goSendButton.isEnabled = false;
									yield return null;
									break;
							case LoadingCondition.Available:
									this.goSendButton.isEnabled = true;
									isDone = true;
									break;
							}
						}
						TouchGuardManager.Unguard("ChangeDevicePublishView.GetPassPhrase");
						loadingIndicator.Close();
						// An empty code leaves both labels untouched and logs an error.
						if(string.IsNullOrEmpty(this.code)){
								Debug.LogError("Code is not valid!");
								yield break;
						}
						this.goLabel.text = this.code;
						// "D9" pads the ID to nine digits, for example 12345 becomes "000012345".
						// This matches the nine-character ID the input screen expects.
						this.userIDLabel.text = SakashoLoginSetting.PlayerId.ToString("D9");
				}
				
				/// <summary>
				/// アラートダイアログの表示
				/// </summary>
				private void GoSend(){
					string mailTitle = Localize.Text.Get("device_change.mail.title");
					// The localized body is filled with the padded player ID and the code, and a
					// trailing newline is appended.
					string mailBody = Localize.Text.Get("device_change.mail.content", SakashoLoginSetting.PlayerId.ToString("D9"), this.code);
					mailBody += Environment.NewLine;
						Action callback = delegate(){
						Debug.Log(string.Format("PostMessage2Mail succedded!. Change Device UserID:{0}, Code:{1}",SakashoLoginSetting.PlayerId.ToString("D9"),this.code));
						};
						// The localized wiki URL is passed along with the title and body. The
						// callback only logs the sent ID and code.
						PostMessageSNS.PostMessage2Mail(mailTitle,mailBody,Localize.Text.Get("url.wiki.home"),callback);	
					
					
				}
		}
}
