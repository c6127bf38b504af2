/*
 * Tweens a UIBasicSprite's fill on the same object by linear interpolation from from to to; the
 * sprite is looked up lazily, and without one, reads return from and writes are dropped. Begin
 * starts from the current fill, and a duration of zero or less jumps straight to the target and
 * disables the tween.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary> Tweens the fill amount of the sprite (or texture) on the same object. </summary>
	public class TweenFillAmount : UITweener
	{
		public float from = 1f;

		public float to = 1f;

		private UIBasicSprite sprite;

		public float value
		{
			get
			{
				if (sprite == null)
				{
					sprite = GetComponent<UIBasicSprite>();
				}
				return sprite != null ? sprite.fillAmount : from;
			}
			set
			{
				if (sprite == null)
				{
					sprite = GetComponent<UIBasicSprite>();
				}
				if (sprite != null)
				{
					sprite.fillAmount = value;
				}
			}
		}

		protected override void OnUpdate(float factor, bool isFinished)
		{
			value = Mathf.Lerp(from, to, factor);
		}

		public static TweenFillAmount Begin(GameObject go, float duration, float fillAmount)
		{
			TweenFillAmount comp = Begin<TweenFillAmount>(go, duration);
			comp.from = comp.value;
			comp.to = fillAmount;
			if (duration <= 0f)
			{
				comp.Sample(1f, true);
				comp.enabled = false;
			}
			return comp;
		}

		public override void SetEndToCurrentValue()
		{
			to = value;
		}
	}
}
