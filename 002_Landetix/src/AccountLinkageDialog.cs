using System;
using UnityEngine;
using Landetix.GameComponent.Common;

/// <summary>
/// アカウント連携を解除するダイアログ
/// Диалог отмены слияния аккаунтов
/// </summary>
public class AccountLinkageDialog : CheckboxDialog 
{
	/// <summary>
	/// Facebook連携ボタンオブジェクト
	/// Объект кнопки слияния с Facebook
	/// </summary>
	[SerializeField]
	private GameObject facebookLinkageButtonGameObject;

	/// <summary>
	/// Twitter連携ボタンオブジェクト
	/// Объект кнопки слияния с Twitter
	/// </summary>
	[SerializeField]
	private GameObject twitterLinkageButtonGameObject;

	/// <summary>
	/// 閉じる/連携は行わないチェックボタンオブジェクト
	/// 「閉じる」はどちらかの連携が済んでいるときにのみ表示される
    /// Объект закрытия / кнопка проверки, в которой не производится слияние
	/// «Закрыть» отображается, только если крепление одно 
	/// </summary>
	[SerializeField]
	private GameObject closeButtonGameObject;

	/// <summary>
	/// 連携は行わないボタンが押された時の動作
	/// Действие после того, как была нажата кнопка, в которой не производится слияние
	/// </summary>
	public event Action OnCancelLinkageAction = () => {};

	/// <summary>
	/// 初期化
	/// Инициализация
	/// </summary>
	public void Initialize(bool isFacebookLinked, bool isTwitterLinked, bool isToggleOn = false)
	{
		// Base setup runs first so ToggleButton exists before it is hidden below.
		base.Initialize (isToggleOn);

	  	// どちらかの連携が済んでいる場合はチェックは不要なので非表示
        // Проверка не требуется, если любой из двух подключен
		if (isFacebookLinked || isTwitterLinked) {
		UIToggle checkbox = ToggleButton;
			if (null != checkbox) { 
			checkbox.gameObject.SetActive (false);
			}
		}

	  	// Facebook連携済みの場合はFacebook連携ボタンを押せないように制御する
        // Если Facebook подключен, то кнопка слияния с Facebook не может быть нажата
		if (isFacebookLinked) {
		DisableLinkageButton (facebookLinkageButtonGameObject);
		}

	  	// Twitter連携済みの場合はTwitter連携ボタンを押せないように制御する
        // Если Twitter подключен, то кнопка слияния с Twitter не может быть нажата
		if (isTwitterLinked) {
		DisableLinkageButton (twitterLinkageButtonGameObject);
		}

		// 「閉じる」/「連携は行わない」のラベルを設定
        // «Закрыть» / «Слияние не будет выполнено» установить надпись
		SetCloseButtonLabel (isFacebookLinked, isTwitterLinked);
	}

	/// <summary>
	/// 連携は行わないボタンが押された時の動作
	/// Действие после нажатия кнопки, в которой не производится слияние
	/// </summary>
	public void OnCancelLinkage() {
		// 連携は行わないボタンが押された時のアクションを実行する
        // Выполнение действия по нажатию кнопки, в которой не производится слияние
		OnCancelLinkageAction();

		// ダイアログを破棄する
        // Закрыть диалог
		base.Close ();
	}

	/// <summary>
	/// 連携ボタン押下不可処理
	/// Обработка при невозможности нажать кнопку слияния 
	/// </summary>
	/// <param name="linkageButton">Linkage button.</param>
	private void DisableLinkageButton(GameObject linkageButton) {

		// A missing button reference is skipped, as is each missing component below.
		if (null != linkageButton) {
		  	// ボタンを押せないように制御する
            // Контроль чтобы кнопкой нельзя было нажимать
			BoxCollider targetBoxCollider = linkageButton.GetComponent<BoxCollider> (); 
			// 背景色をセットすることでボタンが押せなさそうな感じにする
            // Вы можете сделать так, что кнопку, похоже, нельзя нажать, установив цвет фона
			UISprite targetBackGroundSprite = linkageButton.GetComponent<UISprite> ();
			// ボタンのラベルをセットすることでボタンが押せなさそうな感じにする
            // Вы можете сделать так, что кнопку, похоже, нельзя нажать, установив ярлык кнопки
			UILabel targetButtonLabel = linkageButton.GetComponentInChildren<UILabel> ();

			if (null != targetBoxCollider) {
				// Turning off the collider is what blocks taps; the colour changes are only
				// visual.
				targetBoxCollider.enabled = false;
			}
			if (null != targetBackGroundSprite) {
				Color spriteColor = targetBackGroundSprite.color;
				// Halving each channel darkens the sprite but keeps its alpha, e.g. (1, 0.8, 0.4)
				// becomes (0.5, 0.4, 0.2). Calling this twice would darken it again.
				spriteColor.r *= 0.5f;
				spriteColor.g *= 0.5f;
				spriteColor.b *= 0.5f;
				targetBackGroundSprite.color = spriteColor;
			}
			if (null != targetButtonLabel) {
				Color labelColor = targetButtonLabel.color;
				labelColor.r *= 0.5f;
				labelColor.g *= 0.5f;
				labelColor.b *= 0.5f;
				targetButtonLabel.color = labelColor;
				// The label text is picked by comparing against the two serialized buttons; any
				// other object keeps its text.
				if (linkageButton == facebookLinkageButtonGameObject) {
					targetButtonLabel.text = TeldaRel.Localize.Text.Get("facebook.already_linked");
				} else if (linkageButton == twitterLinkageButtonGameObject) {
					targetButtonLabel.text = TeldaRel.Localize.Text.Get("twitter.already_linked");
				}
			}
		}
	}

	/// <summary>
	/// 「閉じる」/「キャンセル」のラベルを設定
    /// Установите ярлык на кнопку "Закрыть" / "Отмена"
	/// </summary>
	/// <param name="isFacebookLinked">Is facebook linked.</param>
	/// <param name="isTwitterLinked">Is twitter linked.</param>
	private void SetCloseButtonLabel(bool isFacebookLinked, bool isTwitterLinked) {

		// 「閉じる」/「連携は行わない」ボタン
        // Кнопка "Закрыть" / "Без слияния"
	   	UILabel closeButtonLabel = null;
		if (null != closeButtonGameObject) {
			if (null != (closeButtonLabel = closeButtonGameObject.GetComponentInChildren<UILabel> ())) {
				// Once either network is linked the button reads "close"; otherwise it offers to
				// skip linking.
				closeButtonLabel.text = (isFacebookLinked || isTwitterLinked) ? TeldaRel.Localize.Text.Get("button.close") : TeldaRel.Localize.Text.Get("account_linkage.cancel");
			}
		}
	}
}
