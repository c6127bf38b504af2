using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Other;
using Landetix.Library;
using Landetix.Model.Inventory;
using Landetix.TransactionObject;
using UnityEngine;

namespace Landetix.GameComponent.Other {
	/// <summary>
	/// メッセージを表示するダイアログ.
	/// </summary>
	public class OtherTextDialog : Common.UI.GameDialogBase {
		/// <summary>
		/// ダイアログのタイプを設定する.
		/// </summary>
		/// <value>ダイアログのタイプ.</value>
		public TextDialogType DialogType{get;set;}
		
		/// <summary>
		/// ダイアログのタイトルラベル
		/// </summary>
		[SerializeField]
		private UILabel dialogTitle;

		/// <summary>
		/// スクロールビュー
		/// </summary>
		[SerializeField]
		private UIScrollView scrollView;
	
		/// <summary>
		/// テキストダイアログを開く
		/// </summary>
		/// <param name="type">ダイアログのタイプ</param>	
		/// <param name="parent">Parent.</param>
		/// <param name="layer">Layer.</param>
		public static void OpenDialog(TextDialogType type,Transform parent=null,int? layer = null){
				//プレハブ取得
				var prefab = (Resources.Load("Prefabs/Other/OtherTextDialog",typeof(Transform))) as Transform;
				//インスタンスを生成
				var dialog = UnityEngine.Object.Instantiate(prefab) as Transform;
				// Without a parent, the dialog stays at the scene root with no depth or layer
				// adjustment.
				if(parent!=null){
						//親の設定をする
						dialog.parent = parent;
						dialog.localScale = Vector3.one;
						dialog.localPosition = Vector3.zero;
						dialog.localRotation = Quaternion.identity;
						//パネルの深さを調整する
						int depth = 0;
						// Finds the highest depth among the parent's panels, starting from 0, so
						// negative depths never lower the base.
						var panelList = parent.GetComponentsInChildren<UIPanel>();
						foreach(var panel in panelList){
								var d = panel.depth;
								if(d > depth){
										depth = d;
										Debug.Log(depth);
								}
						}
						var dialogPanelList = dialog.gameObject.GetComponentsInChildren<UIPanel>();
						int i = 1;
						foreach(var dp in dialogPanelList){
								// Dialog panels get consecutive depths above that maximum, in
								// GetComponentsInChildren order. For example, parent depths 3 and
								// 7 give the dialog panels 8, 9 and so on.
								dp.depth = depth + i++;
						}
						//レイヤーを設定する
						if(layer != null){
								// An explicit layer wins; otherwise the dialog inherits the
								// parent's layer so the parent's camera renders it.
								NGUITools.SetLayer(dialog.gameObject,layer.Value);
						}else{
								//親のレイヤーを設定する
								NGUITools.SetLayer(dialog.gameObject,parent.gameObject.layer);
						}
				}
				var dlg = dialog.GetComponent<OtherTextDialog>();
				dlg.DialogType = type;
				dlg.Open();
		}
		
		/// <summary>
		/// ダイアログが開いた時
		/// </summary>
		protected override void OnOpen (){
				base.OnOpen ();
				// Any other dialog type opens with no content added.
				switch(DialogType){
				case TextDialogType.CreditDialog:
						this.OpenCreditDialog();
						break;
				case TextDialogType.CopyRightDialog:
						this.OpenCopyRightDialog();
						break;
				}
		}

		/// <summary>
		/// クレジットダイアログを表示する
		/// </summary>
		private void OpenCreditDialog(){

				//タイトルをセットする
				this.dialogTitle.text = "CREDIT";

				var loadText = Resources.Load("Texts/Credit") as TextAsset;

				// The credit text must be a JSON array of objects, each with a "title" string and
				// a "list" of names.
				var credits = MiniJSON.Json.Deserialize(loadText.text,false) as IList;
				var x = 0;
				var yy = 0;
				//ポジションラベルのオブジェクト
				var positionLabelPrefab = (Resources.Load("Prefabs/Other/PositionLabel")) as GameObject;
				//スタッフ名のオブジェクト
				var staffLabelPrefab = (Resources.Load("Prefabs/Other/StaffLabel")) as GameObject;

				// Labels are stacked downward. yy accumulates label heights plus a 20-unit gap
				// after each group, and x stays 0. For example, a 30-high title and two 24-high
				// names put the next title at y = -98.
				foreach(IDictionary credit in credits){
						var title = credit["title"] as string;
						//ポジションの座標
						var posPosition = Vector3.zero;
						posPosition.x = x;
						posPosition.y = -yy;
						//ポジションオブジェクトを生成
						var positionObj = NGUITools.AddChild(scrollView.gameObject,positionLabelPrefab);
						var positionLabel = positionObj.GetComponent<UILabel>();
						positionLabel.text = title;
						positionLabel.color = Color.blue;
						var positionLabelHeight = positionLabel.height;
						yy += positionLabelHeight;
				
						positionObj.transform.localPosition = posPosition;
				
						var staffNames = credit["list"] as IList;
						foreach(string staffName in staffNames){
								//名前の座標
								var staffPosition = Vector3.zero;
								staffPosition.x = x;
								staffPosition.y = -yy;
								//スタッフオブジェクトを生成
								var staffObj = NGUITools.AddChild(scrollView.gameObject,staffLabelPrefab);
								staffObj.GetComponent<UILabel>().text = staffName;
								var staffLabelHeight = staffObj.GetComponent<UILabel>().height;
								staffObj.transform.localPosition = staffPosition;
								yy += staffLabelHeight;
						}
						//スペースを開ける
						yy += 20;
				}
				// Called after all labels are added so the scroll view re-fits to the content.
				scrollView.ResetPosition();
		}

		private void OpenCopyRightDialog(){
				this.dialogTitle.text = "CopyRight";
				var loadText = Resources.Load("Texts/CopyRight") as TextAsset;

				var textListPrefab = (Resources.Load("Prefabs/Other/TextList")) as GameObject;
				var textList = NGUITools.AddChild(this.gameObject,textListPrefab);
				textList.GetComponent<UITextList>().Add(loadText.text);
				
		}
	}


	/// <summary>
	/// その他のウィンドウ
	/// このウィンドウ上に開くViewたちをまとめておく
	/// </summary>
	[RequireComponent (typeof(UIPanel))]
	public class OtherWindow : GameBehaviour {
		
		/// <summary>
		/// OtherTopViewのプレハブ
		/// </summary>
		[SerializeField] private GameObject otherTopViewPrefab;
		
		/// <summary>
		/// OtherWindowを閉じる際に実行するアクション
		/// </summary>
		public Action BackAction;

		/// <summary>
		/// OtherWindowを開く
		/// </summary>
		public void Open () {
				// 戻る処理を作成
				var backAction = new OtherBackKeyAcceptor (otherTopViewPrefab, gameObject, CloseOtherWindow);
				// 戻る処理を遷移管理に登録
				HistoryManager.PushBackableElem (backAction);
				// Topビューを開かせる
				backAction.OpenView();
				
		}
		
		/// <summary>
		/// OtherWindowを閉じる
		/// </summary>
		public void CloseOtherWindow() {
				// 戻るアクションがnullならエラーログ
				if (BackAction == null) {
						// Closing without a BackAction only logs; the window is left open.
						Debug.LogError ("BackAction must be set before closing OtherWindow!");
						return;
				}

				BackAction ();
		}
	}
}
