/*
 * Displays the PvP win and loss counts in a label and can fade that display out. UpdateCount needs
 * Initialize to have supplied a status first; it makes the display visible and fills countFormat
 * with the wins and losses. Hide runs a coroutine that tweens the AnimatedAlpha to zero and then
 * invokes the callback.
 */
using UnityEngine;
using System;
using System.Collections;

using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{

	/// <summary>
	/// PvP 勝数・敗数の表示コントローラ.
	/// </summary>
	public class PvpBattleCountController : GameBehaviour
	{
		[SerializeField]
		private UILabel	countLabel;

		// パース（解析）定義：
		// {0}：勝数
		// {1}：敗数
		[SerializeField]
		private string  countFormat;

		private IPvpUserStatus	userStatus;
		private bool       		visible;

		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;

				AnimatedAlpha animatedAlpha = GetComponent<AnimatedAlpha>();
				animatedAlpha.alpha = (value ? 1f : 0f);
			}
		}

		/// <summary>
		/// Initialize the specified userStatus.
		/// </summary>
		/// <param name="userStatus">User status.</param>
		public void Initialize(IPvpUserStatus userStatus)
		{
			this.userStatus = userStatus;
		}

		/// <summary>
		/// 最新の勝数、負数に更新された表示に切り替える。
		/// </summary>
		public void UpdateCount()
		{
			Visible = true;

			// Losses are derived as battles minus wins; for example, 12 battles with 7 wins shows
			// 7 and 5.
			countLabel.text = string.Format(
				countFormat,
				userStatus.WinCount,
				userStatus.BattleCount - userStatus.WinCount);
		}

		/// <summary>
		/// ゆっくり消す。
		/// </summary>
		/// <param name="duration">Duration.</param>
		/// <param name="callback">Callback.</param>
		public void Hide(float duration, Action callback)
		{
			StartCoroutine(HideRoutine(duration, callback));
		}

		private IEnumerator HideRoutine(float duration, Action callback)
		{
			AnimatedAlpha animatedAlpha = GetComponent<AnimatedAlpha>();

			float alpha = animatedAlpha.alpha;
			// If the display is already transparent, the callback runs at once and no tween is
			// started.
			if (alpha == 0f) {
				if (callback != null) {
					callback();
				}
				yield break;
			}

			Action<float> onUpdate = (float val) =>
			{
				animatedAlpha.alpha = val;
			};

			bool fadingOut = true;
			Action onComplete = () =>
			{
				fadingOut = false;
			};

			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", alpha,
					"to", 0f,
					"easetype", iTween.EaseType.easeInSine,
					"time", duration,
					"onupdate", onUpdate,
					"oncomplete", onComplete));
			// Waits frame by frame until the tween's oncomplete clears the flag, so the callback
			// runs only after the full fade.
			while (fadingOut) {
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}
	}
}
