/*
 * Makes a set of button sprites glow on request and then restores them. GetInitializer stores the
 * glow atlas and enables blinking. OnStartBlink moves each target sprite to that atlas, tints the
 * sprites and their buttons black, and plays the "AutoOrganizeButtonBlink" animation. OnStopBlink
 * stops the animation and, one fixed update later, restores the default atlas, white tint and
 * normal button colours. While blinking, Update writes additiveColor to the targets every frame
 * and LateUpdate deletes any TweenColor found on them.
 */
using UnityEngine;
using System.Collections;
using Landetix.Library;
using Landetix.Library.Resource;
using TeldaRel.Localize;

namespace Landetix.GameComponent.DeckOrganize.Controller {
	/// <summary>
	/// 自動編成ボタンコンポーネント
	/// </summary>
	public class AutoOrganizeButtonsController : GameBehaviour {

		[SerializeField] private UIAtlas buttonsAtlasPrefab;
		/// <summary>
		/// Every target needs a UIButton component, because SetUIButtonColors reads it without a
		/// check.
		/// </summary>
		[SerializeField] private UISprite[] additiveTarget = null;
		[SerializeField] private UIAtlas defaultButtonsAtlasPrefab;
		private UIAtlas additiveAtlas;

		/// <summary>
		/// isBlinkフラグ
		/// </summary>
		public bool IsBlinkEnabled {
			get;
			set;
		}

		private bool isBlinking;

		/// <summary>
		/// Written to each target sprite on every frame while blinking.
		/// </summary>
		public Color additiveColor;

		public IEnumerator GetInitializer(UIAtlas additiveDeckUIAtlas)
		{
			additiveAtlas = additiveDeckUIAtlas;

			// Until this runs, IsBlinkEnabled is false, so OnStartBlink does nothing.
			this.IsBlinkEnabled = true;

			yield break;
		}

		public void Update()
		{
			if(this.IsBlinkEnabled) {
				if(this.isBlinking) {
					//点滅中は着色をadditiveColor
					foreach(UISprite sprite in additiveTarget) {
						sprite.color = additiveColor;
					}
				}
			}
		}

		public void LateUpdate() {
			if(this.IsBlinkEnabled) {
				//エフェクトによって色が書き換えられるのを防ぐ
				if(this.isBlinking) {
					foreach(UISprite sprite in additiveTarget) {
						TweenColor tween = sprite.gameObject.GetComponent<TweenColor>();
						if(tween != null) {
							GameObject.Destroy(tween);
						}
					}
				}
			}
		}

		/// <summary>
		/// [フェイズ専用]ボタン光らせ開始
		/// </summary>
		public void OnStartBlink()
		{
			// Repeated starts are ignored, as is any start before GetInitializer.
			if(this.isBlinking || !this.IsBlinkEnabled) {
				return;
			}

			foreach(UISprite sprite in additiveTarget) {
				//着色をBlack
				sprite.color = Color.black ;

				//Atlas変更,Rendering更新
				sprite.atlas = additiveAtlas;
				sprite.enabled = false;
				sprite.enabled = true;

				//TweenColorコンポーネントを有効化を防ぐ
				TweenColor tween = sprite.gameObject.GetComponent<TweenColor>();
				if(tween != null) {
					GameObject.Destroy(tween);
				}
			}

			//ボタン本体の色を変更
			this.SetUIButtonColors(Color.black, Color.black, Color.black, Color.black);

			// Needs an Animation component on this GameObject with a clip of this name.
			this.GetComponent<Animation>().Play("AutoOrganizeButtonBlink");

			this.isBlinking = true;
		}

		/// <summary>
		/// [フェイズ専用]ボタン光らせ終了
		/// </summary>
		public void OnStopBlink()
		{
			// IsBlinkEnabled is not checked here, so a blink still stops if the flag was cleared
			// while it ran.
			if(!this.isBlinking) {
				return;
			}

			this.GetComponent<Animation>().Stop();
			// isBlinking stays true until the routine resumes, so a start request in that gap is
			// ignored.
			this.StartCoroutine(this.StopBlinkRoutine());
		}

		private IEnumerator StopBlinkRoutine() {

			yield return new WaitForFixedUpdate();

			foreach(UISprite sprite in additiveTarget) {
				//色を戻す
				sprite.color = Color.white;
				
				//Atlas変更,Rendering再生成API

				sprite.atlas = defaultButtonsAtlasPrefab;
				sprite.enabled = false;
				sprite.enabled = true;

				//TweenColorコンポーネントを削除
				TweenColor tween = sprite.gameObject.GetComponent<TweenColor>();
				if(tween != null) {
					GameObject.Destroy(tween);
				}
			}

			//ボタンのカラーを通常時の色に変更
			this.SetUIButtonColors(Color.white, Color.white,
				new Color32(183, 163, 123, 255), new Color32(128,128,128,255));

			// Cleared only after the restore, which allows OnStartBlink to run again.
			this.isBlinking = false;
			yield break;
		}

		/// <summary>
		/// ボタンのカラーを変更する。
		/// </summary>
		/// <param name="defaultColor">デフォルトのカラー</param>
		/// <param name="hoverColor">HOVER時のカラー</param>
		/// <param name="pressedColor">押下時のカラー</param>
		/// <param name="disabledColor">非アクティブ時のカラー</param>
		private void SetUIButtonColors(Color defaultColor, Color hoverColor, Color pressedColor, Color disabledColor) {
			foreach(UISprite sprite in additiveTarget) {
				// Throws if a target has no UIButton.
				UIButton thisButton = sprite.gameObject.GetComponent<UIButton>();
				thisButton.defaultColor = defaultColor;
				thisButton.hover = hoverColor;
				thisButton.pressed = pressedColor;
				thisButton.disabledColor = disabledColor;
			}
		}
	}
}
