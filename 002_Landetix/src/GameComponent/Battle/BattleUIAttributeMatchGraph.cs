/*
 * Fades the attribute-match graph widget in or out by tweening its alpha, over 0.2 seconds by
 * default. Each call restarts the alpha tween on the same object, so a later Show or Hide
 * overrides an earlier one that is still running.
 */
namespace Landetix.GameComponent.Battle
{
	using UnityEngine;

	/// <summary>
	/// 相性グラフ操作を担当
	/// </summary>
	public class BattleUIAttributeMatchGraph : GameBehaviour
	{
		/// <summary>
		/// グラフSprite
		/// </summary>
		[SerializeField]
		private UIWidget graphSprite;

		/// <summary>
		/// グラフ非表示
		/// </summary>
		/// <param name="duration">非表示にかける時間</param>
		public void Hide(float duration = 0.2f)
		{
			TweenAlpha.Begin(this.graphSprite.gameObject, duration, 0);
		}

		/// <summary>
		/// グラフSprite表示
		/// </summary>
		/// <param name="duration">表示にかける時間</param>
		public void Show(float duration = 0.2f)
		{
			TweenAlpha.Begin(this.graphSprite.gameObject, duration, 1.0f);
		}
	}
}
