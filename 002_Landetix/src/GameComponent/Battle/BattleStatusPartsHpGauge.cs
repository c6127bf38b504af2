/*
 * Shows a character's HP as a number and a fill gauge. The first Reset adds a TweenFillAmount
 * component, and after that every SetHp animates the fill from its current amount to hp / maxHp.
 * dispNowHp holds the HP value most recently applied, clamped to 0..maxHp.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsHpGauge : BattleStatusFramePartsBase
	{
		[SerializeField] private UISprite hpGauge = null;
		[SerializeField] private UILabel  hpLabel = null;

		private int				dispNowHp = 0;
		private int				maxHp     = 1;

		private TweenFillAmount fillAmount = null;

		public int DispNowHp{
			get{
				return dispNowHp;
			}
		}
		public int MaxHp{
			get{
				return maxHp;
			}
		}

		protected override void ColorSetToWidgetsRGB(UnityEngine.Color setColorRGB)
		{
			SetWidgetColorRGB(hpGauge, setColorRGB);
			SetWidgetColorRGB(hpLabel, setColorRGB * 2f);
		}

		public void Initialize(int maxHp, int nowHp)
		{
			Reset(maxHp, nowHp);
			ResetColorRGB(0f);
		}
		/// <summary>
		/// Reset has to run before SetHp for the fill to animate; without the component, the fill
		/// jumps straight to its target. The duration of 0 here snaps the gauge to the starting HP.
		/// </summary>
		public void Reset(int maxHp, int nowHp)
		{
			this.maxHp = maxHp;
			if(fillAmount == null){
				fillAmount = this.gameObject.AddComponent<Landetix.GameComponent.Common.TweenFillAmount>();
				fillAmount.enabled = false;
			}

			SetHp(nowHp, 0f);
		}

		public float GetHpRate()
		{
			// Example: 30 / 120 = 0.25.
			return (float)dispNowHp / maxHp;
		}
		public void AddHp(int addHp, float duration = 0.3f)
		{
			SetHp(dispNowHp + addHp, duration);
		}
		/// <summary>
		/// The label updates immediately while the fill tweens. Example: maxHp 200 and hp 250
		/// clamps to 200 and fills to 1.0.
		/// </summary>
		public void SetHp(int hp, float duration = 0.3f)
		{
			hp = Mathf.Clamp(hp, 0, maxHp);

			hpLabel.text = hp.ToString();

			float from = hpGauge.fillAmount;
			float to = (float)hp / (float)maxHp;

			if(fillAmount != null){
				fillAmount.duration = 0f;
				fillAmount.from = from;
				fillAmount.to = to;
				fillAmount.duration = duration;
				fillAmount.style = UITweener.Style.Once;
				fillAmount.method = UITweener.Method.Linear;
				// The tween is rewound to factor 0 and restarted, so a new change always starts
				// from the gauge's current fill.
				fillAmount.tweenFactor = 0f;
				fillAmount.PlayForward();
				fillAmount.enabled = true;
			}else{
				hpGauge.fillAmount = to;
			}
			// This stores the target value rather than the value partway through the tween, so
			// repeated AddHp calls stack on the target.
			dispNowHp = hp;
		}
	}
}
