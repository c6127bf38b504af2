/*
 * Screen in the device-transfer flow that only offers a way back. Preparing it registers one click
 * handler on the back button, which closes this view and returns through the base view's
 * navigation.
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
using Landetix.GameComponent.Common.Sound;
using Landetix.Exceptions;

namespace Landetix.GameComponent.Other
{
		/// <summary>
		/// 引き継ぎデバイス入力確認画面
		/// </summary>
		public class ChangeDeviceInputConfirmView : OtherViewBase 
		{
				/// <summary>
				/// 戻るボタン
				/// </summary>
				[SerializeField] private UIButton goBackButton;
				
				/// <summary>
				/// IDラベル
				/// </summary>
				[SerializeField] private UILabel idLabel;
	
				/// <summary>
				/// The constructor does nothing; all wiring happens in PrepareOpen.
				/// </summary>
				public ChangeDeviceInputConfirmView ()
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
				}
		}
}
