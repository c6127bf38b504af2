/*
 * Animates one line of the score log. ShowText sets the text and colours and fades the whole
 * widget in from alpha 0 to 1. It also shrinks a drop sprite from 1.5x to normal scale, and when
 * that scale tween finishes, a second tween drains the mask's fill from 1 to 0 and the mask is
 * then hidden. The owning window resets a reused line with Initialize before ShowText. It then
 * ages the line through DisplayTime, and reads Alpha and IsHalfAlpha while fading it out with
 * SetHalfAlpha and SetZeroAlpha.
 */
using System;
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>1行分のスコア傾向履歴コントローラ</summary>
	[RequireComponent (typeof (UIWidget))]
	public class WarFieldScoreLogLine : GameBehaviour
	{
		/// <summary>ライン背景の色</summary>
		[Serializable]
		private class BGColor
		{
			/// <summary>
			/// Applied to both the text background and the drop sprite, so the two always share one
			/// colour.
			/// </summary>
			public Color Color = Color.white;
		}

		/// <summary>文字色と縁取りの色</summary>
		[Serializable]
		private class TextColor
		{
			public Color BaseColor = Color.white;
			public Color OutlineColor = Color.black;
		}

		/// <summary>渡されたメッセージ表示Label</summary>
		[SerializeField]
		private UILabel textLine;

		/// <summary>右に表示する文字列</summary>
		[SerializeField]
		private UILabel rightText;

		/// <summary>テキスト背景</summary>
		[SerializeField]
		private UISprite textLineBG;

		/// <summary>開く時に落ちてくるスプライト</summary>
		[SerializeField]
		private UISprite dropSprite;

		/// <summary>テキスト背景を覆うマスク</summary>
		[SerializeField]
		private UITexture mask;

		/// <summary>UIウィジェットのキャッシュ</summary>
		[SerializeField]
		private UIWidget uiWidgetCache;

		/// <summary>ライン背景の色</summary>
		[SerializeField]
		private BGColor bgColor;

		/// <summary>ラインテキストの色</summary>
		[SerializeField]
		private TextColor textColor;

		/// <summary>テキスト背景の横幅の最大値</summary>
		[SerializeField]
		private int MaxWidth = 620;

		/// <summary>横幅を固定するかどうか。
		/// falseの場合は文字列に合わせて横幅を調整する。</summary>
		[SerializeField]
		private bool FixedWidth = true;

		/// <summary>文字の透明度を変える時間</summary>
		[SerializeField]
		private float FadeAlphaTime = 0.1f;

		/// <summary>マスクを開ける時間</summary>
		[SerializeField]
		private float OpenTextBGTime = 0.4f;

		/// <summary>表示時刻</summary>
		private float displayTime;

		/// <summary>文字列表示も含めたUIウィジェット</summary>
		private UIWidget uiWidget
		{
			// A widget assigned in the inspector is used as is; otherwise it is looked up once and
			// kept, and RequireComponent guarantees there is one to find.
			get
			{
				if (this.uiWidgetCache == null)
				{
					this.uiWidgetCache = this.GetComponent<UIWidget>();
				}
				return this.uiWidgetCache;
			}
		}

		/// <summary>透明度</summary>
		private float _alpha
		{
			// This is the same widget alpha that TweenAlpha.Begin on this game object animates, so
			// reads return the tween's current value.
			get
			{
				return this.uiWidget.alpha;
			}
			set
			{
				this.uiWidget.alpha = value;
			}
		}

		/// <summary>透明度</summary>
		public float Alpha
		{
			get
			{
				return this._alpha;
			}
		}

		/// <summary>半透明状態か</summary>
		public bool IsHalfAlpha { get; private set; }

		/// <summary>表示時刻</summary>
		public float DisplayTime
		{
			get
			{
				return this.displayTime;
			}
			set
			{
				this.displayTime = value;
			}
		}

		/// <summary>ログ1行を初期化する</summary>
		public void Initialize()
		{
			// This restores the full width with ShrinkContent, so long text shrinks to fit
			// MaxWidth; ShowText may narrow the label again when FixedWidth is false.
			this.IsHalfAlpha = false;
			this.textLine.width = this.MaxWidth;
			this.textLine.overflowMethod = UILabel.Overflow.ShrinkContent;
			this.rightText.text = string.Empty;
		}

		/// <summary>メッセージを表示する</summary>
		/// <param name="message">表示するメッセージ</param>
		/// <param name="subMessage">右寄りに表示する文字列</param>
		public void ShowText(string message, string subMessage)
		{
			this.textLine.text = message;
			this.rightText.text = subMessage;
			this.textLine.color = this.textColor.BaseColor;
			this.textLine.effectColor = this.textColor.OutlineColor;
			this.textLineBG.color = this.bgColor.Color;
			this.dropSprite.color = this.bgColor.Color;

			// Alpha is forced to 0 before the fade so that a reused line, which may still be at
			// 0.5 or 1, always fades in from invisible.
			this._alpha = 0.0f;

			TweenAlpha tweenAlpha = TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 1);
			// With ignoreTimeScale false, the fade follows Time.timeScale, as do the scale and
			// fill tweens below.
			tweenAlpha.ignoreTimeScale = false;
			// The half-alpha flag is cleared so that SetHalfAlpha can dim this line again after
			// reuse.
			this.IsHalfAlpha = false;

			// The window adds scaled frame time to this each Update and retires the line once it
			// exceeds the display limit.
			this.displayTime = 0.0f;

			// ドロップが落ちる開始サイズの設定
			this.dropSprite.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

			// ドロップが落ちるアニメーション
			TweenScale tweenScale = TweenScale.Begin(this.dropSprite.gameObject, this.FadeAlphaTime, Vector3.one);
			tweenScale.ignoreTimeScale = false;

			// ドロップが落ちたのでMask表示
			tweenScale.onFinished.Add(new EventDelegate(() => { this.OnDropFinished(); }));

			// At full fill the mask hides the background until OnDropFinished drains it to 0 over
			// OpenTextBGTime seconds.
			this.mask.fillAmount = 1.0f;
			this.mask.gameObject.SetActive(true);

			if (!this.FixedWidth)
			{
				this.SetTextBGWidth(message);
			}
		}

		/// <summary>
		/// This runs from the drop sprite's scale tween, so the background is revealed only after
		/// the drop has landed, FadeAlphaTime seconds after ShowText.
		/// </summary>
		private void OnDropFinished()
		{
			TweenFillAmount tweenFillAmount = TweenFillAmount.Begin(this.mask.gameObject, this.OpenTextBGTime, 0.0f);
			tweenFillAmount.ignoreTimeScale = false;
			tweenFillAmount.onFinished.Add(new EventDelegate(() => { this.OnFinishMaskTween(); }));
		}

		/// <summary>
		/// Once the fill reaches 0, the mask is switched off; ShowText switches it back on for the
		/// next message.
		/// </summary>
		private void OnFinishMaskTween()
		{
			this.mask.gameObject.SetActive(false);
		}

		/// <summary>半透明化</summary>
		public void SetHalfAlpha()
		{
			// The guard stops repeated calls, such as one per frame from the window, from
			// restarting the fade to 0.5.
			if (!this.IsHalfAlpha)
			{
				TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 0.5f);
				this.IsHalfAlpha = true;
			}
		}

		/// <summary>透明化</summary>
		public void SetZeroAlpha()
		{
			// There is no guard here, and the window waits until Alpha drops to 0.005 or less
			// before moving the line to its cache.
			TweenAlpha.Begin(this.gameObject, this.FadeAlphaTime, 0);
		}

		/// <summary>テキスト背景の横幅を変更</summary>
		private void SetTextBGWidth(string message)
		{
			// The printed width is capped at MaxWidth; for example, text measuring 800 gives 620
			// with the default, while text measuring 300 gives 300.
			Vector2 ret = NGUIText.CalculatePrintedSize(message);
			int targetWidth = (int)Mathf.Min(ret.x, this.MaxWidth);

			this.textLine.width = targetWidth;
		}
	}
}
