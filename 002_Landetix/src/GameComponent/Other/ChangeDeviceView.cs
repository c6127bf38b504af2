/*
 * Entry screen of the device-transfer flow. It has a back button and three buttons that each close
 * this view and open a prefab: the notice, the code-issuing screen or the code-input screen.
 * PrepareOpen registers the click handlers, then anchors this widget to the scene's "UI Root"
 * object so the screen follows the root's bounds.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Dao.PlayerData;
using Landetix.TransactionObject;
using Landetix.Library;

namespace Landetix.GameComponent.Other
{
		/// <summary>
		/// 引き継ぎデバイス画面管理
		/// </summary>
		public class ChangeDeviceView : OtherViewBase 
		{
				/// <summary>
				/// 戻るボタン
				/// </summary>
				[SerializeField] private UIButton goBackButton;
				
				/// <summary>
				/// 注意書きボタン
				/// </summary>
				[SerializeField] private UIButton goNoticeButton;
				
				/// <summary>
				/// コード発行ボタン
				/// </summary>
				[SerializeField] private UIButton goCodePublishButton;
				
				/// <summary>
				/// コード入力ボタン
				/// </summary>
				[SerializeField] private UIButton goCodeInputButton;
				
				
				/// <summary>
				/// 注意表示画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabNoticeView;
				
				/// <summary>
				/// コード表示画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabCodePublishView;
				
				/// <summary>
				/// コード入力画面のプレハブ
				/// </summary>
				[SerializeField] private GameObject prefabCodeInputView;
				
				public ChangeDeviceView ()
				{
				}
				
				/// <summary>
				/// 呼び出し前に行う処理
				/// </summary>
				protected override void PrepareOpen (){
						base.PrepareOpen ();
						
						//initializeだとCallメソッドが効かないため
						//戻るボタンが押された時
						this.goBackButton.onClick.Add(new EventDelegate(delegate(){
							//遷移
								this.GoBackAfterClose();	
						}));
						
						//注意ボタンが押された時
						this.goNoticeButton.onClick.Add(new EventDelegate(delegate(){
							//遷移
								this.GoNotice();		
						}));
						//コード発行
						this.goCodePublishButton.onClick.Add(new EventDelegate(delegate(){
							//遷移
								this.GoCodePublish();		
						}));
						//コード入力
						this.goCodeInputButton.onClick.Add(new EventDelegate(delegate(){
								//遷移
								this.GoCodeInput();		
						}));
						
						// Anchoring runs on each preparation, after the handlers are added.
						this.SetAnchor();
				}
				
				/// <summary>
				/// 開く時にアンカーを設定する
				/// </summary>
				private void SetAnchor(){
						//アンカーをパネルに設定する
						var panel = GameObject.Find("UI Root");
						// Requires a UIWidget on this object. All four offsets are zero, so the
						// widget's edges match the found object.
						var widget = this.GetComponent<UIWidget>();
						widget.SetAnchor(panel,0,0,0,0);
				}
				
				/// <summary>
				/// 注釈ビューを開く
				/// </summary>
				private void GoNotice(){
						this.OpenNextViewAfterClose(this.prefabNoticeView);
				}
				
				/// <summary>
				/// 発行ビューを開く
				/// </summary>
				private void GoCodePublish(){
						// Leads to the screen that requests and displays a transfer code.
						this.OpenNextViewAfterClose(this.prefabCodePublishView);
				}
				
				/// <summary>
				/// 確認ビューを開く
				/// </summary>
				private void GoCodeInput(){
						// Leads to the screen where an existing code and ID are entered.
						this.OpenNextViewAfterClose(this.prefabCodeInputView);
				}
		}
}
