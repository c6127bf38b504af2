/*
 * Birthday prompt that checks a year and month before a purchase. OnInitialize limits the year
 * spinner to the range from OLDEST_YEAR to the current year. OnConfirm checks that both spinners
 * exist, then either opens a localized error alert for an invalid entry or closes the dialog.
 */
using System;
using UnityEngine;

using Landetix.Library;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Shop
{
	/// <summary>
	/// Shop用のダイアログ
	/// </summary>
	public class ShopLimitationByAgeCheckDialog : ShopDialog
	{
		/// <summary>
		/// 入力の選択肢として存在する誕生日の最小年
		/// </summary>
		private const int OLDEST_YEAR	= 1900;
		/// <summary>
		/// 年入力のスピンドラム
		/// </summary>
		[SerializeField]
		private UISpinnerNum yearSpinner;
		/// <summary>
		/// 月入力のスピンドラム
		/// </summary>
		[SerializeField]
		private UISpinnerNum monthSpinner;

		/// <summary>
		/// 誕生年
		/// </summary>
		public int BirthYear
		{
			// Returns 0 when the spinner is not assigned.
			get { return this.yearSpinner != null ? this.yearSpinner.Number : 0; }
		}
		
		/// <summary>
		/// 誕生月
		/// </summary>
		public int BirthMonth
		{
			get { return this.monthSpinner != null ? this.monthSpinner.Number : 0; }
		}

		/// <summary>
		/// 入力された年月が有効かどうか確認可能。
		/// </summary>
		public bool IsValidBirthdaySet
		{
			get
			{
				// The current time comes from DateUtil and is used for both the year and the month
				// check.
				DateTime currentTime = DateUtil.UnixDateTime();
				int y = this.yearSpinner.Number;
				int m = this.monthSpinner.Number;
				
				// Rejects years before OLDEST_YEAR and months in the future: if the current month
				// is 6, the current year with month 7 fails, and so does any later year with any
				// month.
				if (y < OLDEST_YEAR || (y >= currentTime.Year && m > currentTime.Month))
				{
					return false;
				}
				
				// The month is checked separately, so 0 or 13 fail even when the year is valid.
				if (m < 1 || m > 12)
				{
					return false;
				}
						
				return true;
			}
		}

		/// <summary>
		/// ダイアログ初期設定用メソッド
		/// </summary>
		protected override void OnInitialize()
		{
			// スピンボックスの設定
			if (this.yearSpinner != null)
			{
				DateTime currentTime = DateUtil.UnixDateTime();
				this.yearSpinner.SetRange(OLDEST_YEAR, currentTime.Year);
			}
		}

		/// <summary>
		/// ダイアログのOKボタンが押された時のコールバック
		/// </summary>
		public void OnConfirm()
		{
			// This check has to come first, because IsValidBirthdaySet reads both spinners without
			// a null check.
			if (this.yearSpinner == null || this.monthSpinner == null)
			{
				Debug.LogWarning("year spin drum or month spin drum is null.");
				return;
			}

			if(this.IsValidBirthdaySet == false)
			{
				this.OpenInputErrorDialog();
				return;
			}

			this.Close();
		}

		/// <summary>
		/// エラーダイアログを開く
		/// </summary>
		private void OpenInputErrorDialog()
		{
			GameComponent.Common.UI.AlertDialog.OpenOk(
				this.transform, string.Empty, TeldaRel.Localize.Text.Get("shop.confirm_invalid_birthday"));
		}
	}
}
