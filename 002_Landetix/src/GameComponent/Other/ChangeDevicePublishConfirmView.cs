/*
 * Consent screen shown before a transfer code is issued. The publish button stays disabled until
 * the agreement toggle is on. CheckNotice keeps the toggle, a cached flag and the button in step,
 * and publishing closes this view and opens the code-display prefab.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Other;
using Landetix.Dao.PlayerData;
using Landetix.TransactionObject;
using Landetix.Library;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Other
{
		public class ChangeDevicePublishConfirmView : OtherViewBase
		{
				/// <summary>
				/// 戻るボタン
				/// </summary>
				[SerializeField] private UIButton goBackButton;
				
				/// <summary>
				/// 発行ボタン
				/// </summary>
				[SerializeField] private UIButton goPublishButton;
				
				/// <summary>
				/// 注意表示画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabNoticeView;
				
				/// <summary>
				/// コード表示画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabPublicView;
				
				/// <summary>
				/// 同意チェックボタン
				/// </summary>
				[SerializeField] private UIToggle checkButton;
				
				/// <summary>
				/// チェックされたかどうか
				/// </summary>
				private bool isChecked=false;
				
				public ChangeDevicePublishConfirmView ()
				{
				}
				
				/// <summary>
				/// 呼び出し前に行う処理
				/// </summary>
				protected override void PrepareOpen (){
						base.PrepareOpen ();
						
						//戻るボタンが押された時
						this.goBackButton.onClick.Add(new EventDelegate(delegate(){
							//戻る
								this.GoBackAfterClose();	
						}));
						
						//発行ボタンが押された時
						this.goPublishButton.onClick.Add(new EventDelegate(delegate(){
								//発行
								this.GoPublish();		
						}));
						//同意チェックを初期化
						this.isChecked = false;
						// Reset on every preparation, so reopening always requires ticking the
						// agreement again.
						this.goPublishButton.isEnabled = false;
				}

				/// <summary>
				/// 注意書き表示
				/// </summary>
				private void GoNotice(){
						this.OpenNextViewAfterClose(this.prefabNoticeView);
				}
				
				/// <summary>
				/// 発行画面
				/// </summary>
				private void GoPublish(){
						// Opens the view that fetches and shows the transfer code.
						this.OpenNextViewAfterClose(this.prefabPublicView);
				}
				
				/// <summary>
				/// 同意チェックボタンを押して、確認
				/// </summary>
				public void CheckNotice(){
						// Compares the toggle with the cached flag, so the select sound and button
						// update run only on a real change. For example, a second call while the
						// toggle stays on does nothing.
						if(this.isChecked!=checkButton.value){
								Singleton<DeALAudio>.Instance.Play("CommonUISE","Select_Normal");
								this.isChecked = checkButton.value;
								this.goPublishButton.isEnabled = this.isChecked;
						}
				}
		}
}
