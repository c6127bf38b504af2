/*
 * Shows an int in a UILabel, building the text in Rebuild and optionally counting from the old
 * value to a new one with an iTween value tween. SetNumber stores the target, cancels any tween
 * running on this object and runs the previous completion callback before starting the new
 * animation or rebuilding at once. Most display setters call Rebuild immediately, and Start builds
 * the first text.
 */
using System;
using UnityEngine;
using TeldaRel.Localize;
using Landetix.Library;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent (typeof (UIWidget))]
	[ExecuteInEditMode]
	public class UINumber : GameBehaviour
	{
		/// <summary>
		/// Rebuild uses Plus and Minus when they are not null, and "+" or "-" otherwise.
		/// </summary>
		[Serializable]
		public class ReplaceSignSpec {
			/// <summary>
			/// プラス記号を変換する際の文字列
			/// </summary>
			public string Plus;

			/// <summary>
			/// マイナス記号を変換する際の文字列
			/// </summary>
			public string Minus;
		}

		[Serializable]
		public class ReplaceSpec {
			/// <summary>
			/// 置換を行うかどうか
			/// </summary>
			public bool Enable;

			/// <summary>
			/// 置換対象となる文字列
			/// </summary>
			public string Old;

			/// <summary>
			/// 置換後の文字列
			/// </summary>
			public string New;
		}

		/// <summary>
		/// 表示タイプ
		/// </summary>
		public enum DisplayType {
			None,				//!<なにもしない
			Count,				//!<カウント
			RealMoney,			//!<通貨（日本：円）
			RealMoney_prefix,	//!<通貨（日本：円。記号を先にするタイプ）
		}

		[SerializeField] UILabel countLabel;

		/// <summary>
		/// ラべルを取得する
		/// </summary>
		/// <value>The label.</value>
		public UILabel CountLabel { get { return countLabel; } }
		
		[SerializeField]
		float timeToComplete = 0.5f;
		
		public float TimeToComplete {
			get { return timeToComplete; }
			set { timeToComplete = value; }
		}

		[SerializeField] bool bCountAnimation;
		[SerializeField] int number;
		
		/// <summary>
		/// 数値の取得/設定
		/// 取得は現在の値を返す。
		/// 設定するとカウントアニメーションを行う。
		/// </summary>
		/// <value>Number.</value>
		public int Number {
			get { return number; }
			set { SetNumber(value); }
		}
		
		[SerializeField] DisplayType dispType;

		public DisplayType DispType {
			get { return dispType; }
			set { dispType = value; Rebuild(); }
		}

		[SerializeField] bool withSign;

		public bool WithSign {
			get { return withSign; }
			set { withSign = value; Rebuild(); }
		}

		[SerializeField] ReplaceSignSpec replaceSign;

		public ReplaceSignSpec ReplaceSign {
			get { return replaceSign; }
			set { replaceSign = value; Rebuild(); }
		}

		[SerializeField] string format;

		public string Format {
			get { return format; }
			set { format = value; Rebuild(); }
		}

		[SerializeField] ReplaceSpec replace;

		public ReplaceSpec Replace {
			get { return replace; }
			set { replace = value; Rebuild(); }
		}

		[SerializeField] bool upperLimit;

		public bool UpperLimit {
			get { return upperLimit; }
			set { upperLimit = value; Rebuild(); }
		}

		[SerializeField] int upperLimitNumber = int.MaxValue;

		/// <summary>
		/// Setting the limit does not call Rebuild; the new limit shows at the next rebuild.
		/// </summary>
		public int UpperLimitNumber {
			get { return upperLimitNumber; }
			set { upperLimitNumber = value; }
		}

		[SerializeField] bool useWideNumber;

		public bool UseWideNumber {
			get { return useWideNumber; }
			set { useWideNumber = value; Rebuild(); }
		}

		System.Action currentCallback;

		/// <summary>
		/// UIWidgetを取得する
		/// </summary>
		/// <value>The sprite.</value>
		public UIWidget Widget { get { return GetComponent<UIWidget>(); } }

		/// <summary>
		/// 指定した数値を表示する。
		/// </summary>
		/// <param name="inNum">表示させたい数値.</param>
		/// <param name="bForce">強制的に速度変化で表示させます。</param>
		/// <param name="bImmediately">どんな場合でも即時表示します。（Tableのままと同じです）</param>
		public void SetNumber(int inNum, bool bForce = false, bool bImmediately = false, Action callback = null)
		{
			// number takes the target before the label check, so Number returns the new value even
			// when no label is assigned and nothing is drawn.
			int prev = number;
			number = inNum;
			
			if (countLabel == null)
			{
				// UIが見つからないので
				return;
			}
			
			// The replaced callback runs after the old tween is destroyed, so a caller's callback
			// still runs once even when a newer value interrupts its animation.
			var ac = currentCallback;
			currentCallback = callback;
			var it = gameObject.GetComponent<iTween>();
			if(it != null) {
				UnityEngine.Object.Destroy(it);
			}
			if (ac != null) {
				ac();
			}

			if (bCountAnimation && !bImmediately)
			{
				Action complete = () =>
				{
					number = inNum;
					Rebuild ();
					currentCallback = null;
					
					if (callback != null)
					{
						callback();
					}
				};

				// The endpoints are ordered so the clamp in UpdateNumber works in both directions:
				// counting from 100 down to 40 gives min 40 and max 100.
				var min = prev;
				var max = inNum;
				if (min > max) {
					min = inNum;
					max = prev;
				}

				Action <float>onUpdateValue = val =>
				{
					UpdateNumber (val, min, max);
				};

				iTween.ValueTo (
					gameObject,
					iTween.Hash (
						"from", prev,										
						"to", number,										
						"time", this.timeToComplete,							
						"easetype", iTween.EaseType.easeOutSine,					
						"onupdate", onUpdateValue,
						"oncomplete", complete
					));										
			}
			else
			{
				Rebuild ();
				currentCallback = null;
				if (callback != null)
				{
					callback();
				}
			}
		}
		
		/// <summary>
		/// カウントアニメーションで数値を動かす
		/// </summary>
		/// <param name="value">Value.</param>
		void UpdateNumber (float value, int min, int max)
		{
			// During the tween number holds the interim value, so Number reads what is shown; the
			// complete action writes the exact target at the end.
			number = Mathf.Clamp ((int)value, min, max);
			Rebuild ();
		}
		
		void Start ()
		{
			Rebuild ();
		}
		
		/// <summary>
		/// 数値テキストを更新する
		/// </summary>
		public void Rebuild ()
		{
			// Text is built in a fixed order: format, replacement, wide digits, sign, upper limit,
			// then unit wrapping; 1500 with format "{0:N0}" and withSign gives "+1,500".
			var numberText = number.ToString();

			if (format != null && format.Length > 0) {
				numberText = string.Format(format, number);
			}

			if (replace != null && replace.Enable && replace.Old != null && replace.New != null) {
				numberText = numberText.Replace(replace.Old, replace.New);
			}

			if (useWideNumber) {
				numberText = numberText.ConvertNarrowNumberToWideNumber();
			}

			if (withSign) {
				// The sign follows the numeric value, so zero gets no sign.
				if (number > 0) {
					string plusSign = replaceSign.Plus != null ? replaceSign.Plus : "+";
					numberText = plusSign + numberText;
				}
				else if (number < 0) {
					string minusSign = replaceSign.Minus != null ? replaceSign.Minus : "-";
					numberText = minusSign + numberText;
				}
			} 

			// Above the limit the whole text becomes the limit plus "+", dropping the earlier
			// steps: with limit 99, 150 shows "99+" before unit wrapping.
			if (upperLimit && number > upperLimitNumber) {
				numberText = upperLimitNumber.ToString() + "+";
			}

			// Each unit type wraps the text in a localized template; None leaves it unchanged.
			switch (dispType) {
				case DisplayType.None:
					break;
				case DisplayType.Count:
					numberText = Text.Get ("number.with_unit", numberText);
					break;
				case DisplayType.RealMoney:
					numberText = Text.Get ("number.with_real_money_currency", numberText);
					break;
				case DisplayType.RealMoney_prefix:
					numberText = Text.Get ("number.with_real_money_currency_prefix", numberText);
					break;
				default:
					break;
			}
			
			countLabel.text = numberText;
		}
	}
}
