/*
 * Draws a skill gauge made of up to 8 segments. The maximum skill value sets how many segments are
 * visible (the fill of emptyGauge and backGauge), and the current value fills that visible part
 * proportionally. A change with a positive duration is tweened through iTween, and the current bar
 * blinks brighter while it runs. AddCurrentGauge also plays a sound whenever the value actually
 * moves. Initialize hides the whole object for a character without a skill.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsSkillGauge : BattleStatusFramePartsBase
	{
		private const int	MaxSize		= 8;
		private const int	MaxGauge	= 400;  //MaxSizeにするのに必要なゲージ量

		[SerializeField] private UISprite currentGauge = null;
		[SerializeField] private UISprite emptyGauge = null;
		[SerializeField] private UISprite backGauge = null;
		[SerializeField] private UILabel  currentGaugeLabel = null;
		private int						  gaugeSize = 0;
		private int						  currentValue = 0;
		private int						  maxGaugeValue = 0;
		private bool					  isGaugeMax = false;
		public bool						  EnableCurrentGaugeLabel{
			get{
				if(currentGaugeLabel != null){
					return currentGaugeLabel.enabled;
				}
				return false;
			}
			set{
				if(currentGaugeLabel != null){
					currentGaugeLabel.enabled = value;
				}
			}
		}
		public int						  CurrentValue{
			get{
				return currentValue;
			}
		}

		public static readonly Color gaugeBlinkColor = new Color(0.9f, 0.9f, 1f);
		public static readonly Color gaugeDefaultColor = new Color(0.5f, 0.5f, 0.5f);
		private Color currentSkillGaugeColor = gaugeDefaultColor;
		private float blinkStartTime = -1f;
		private float blinkDuration = 0f;
		/// <summary>
		/// iTween drives a value from 0 to 1 and calls UpdateGaugeColor and FinishUpdateGaugeColor
		/// by name. The start time is stored so that ColorSetToWidgetsRGB can drop an expired
		/// blink.
		/// </summary>
		private void BlinkGaugeColor(float duration)
		{
			if(duration <= 0f){
				return;
			}
			blinkStartTime = Time.time;
			blinkDuration = duration;
			iTween.ValueTo(this.gameObject,
			               iTween.Hash("from",         0f,
					                   "to",           1f,
			                           "time",         duration,
			                           "easetype",     iTween.EaseType.easeInOutSine,
			                           "onupdate",     "UpdateGaugeColor"	,
			                           "oncomplete",   "FinishUpdateGaugeColor"
			                          )
						  );
		}
		void UpdateGaugeColor(float blinkValue)
		{
			// Folds 0..1 into a rise and fall: 0.25 becomes 0.5, 0.5 becomes 1, and 0.75 becomes 2
			// − 1.5 = 0.5, so the colour peaks halfway through.
			float level = blinkValue * 2f;
			if(level >= 1f){
				level = 1f - (level - 1f);
			}
			currentSkillGaugeColor = Color.Lerp(gaugeDefaultColor, gaugeBlinkColor, level);
			ColorSetToWidgetsRGB(this.NowColorRGB);
		}
		void FinishUpdateGaugeColor()
		{
			currentSkillGaugeColor = gaugeDefaultColor;
			ColorSetToWidgetsRGB(this.NowColorRGB);
		}

		protected override void ColorSetToWidgetsRGB(UnityEngine.Color setColorRGB)
		{
			// Once the blink's time has passed, the colour falls back to default here, even if
			// FinishUpdateGaugeColor has not run.
			if(blinkStartTime >= 0f && blinkStartTime + blinkDuration <= Time.time){
				currentSkillGaugeColor = gaugeDefaultColor;
			}
			// The default 0.5 grey times 2 leaves the tint unchanged, while the blink peak of 0.9
			// times 2 brightens it to 1.8 times the tint.
			UnityEngine.Color finalCurrentSkillGaugeColor = setColorRGB * currentSkillGaugeColor * 2f;
			SetWidgetColorRGB(currentGauge, finalCurrentSkillGaugeColor);
			SetWidgetColorRGB(emptyGauge, setColorRGB);
			SetWidgetColorRGB(backGauge, setColorRGB);
		}

		public void Initialize(int currentValue, int maxSkillGauge, bool charaHasSkill)
		{
			blinkStartTime = -1f;
			blinkDuration = 0f;
			currentSkillGaugeColor = gaugeDefaultColor;
			if(charaHasSkill){
				ResetGaugeSize(currentValue, maxSkillGauge);
				ResetColorRGB(0f);
			}else{
				this.gameObject.SetActive(false);
			}
			EnableCurrentGaugeLabel = false;
		}
		/// <summary>
		/// Example: 100 gives (99 / 400) × 8 = 1.98, so int 1 + 1 = 2 segments. Both 400 and 500
		/// (clamped to 400) give 8, and 1 gives 1. Zero or a negative value gives 0.
		/// </summary>
		private int CalcGaugeSize(int maxSkillGauge)
		{
			if(maxSkillGauge <= 0){
				return 0;
			}
			int tmpMaxGauge = Mathf.Clamp(maxSkillGauge, 0, MaxGauge);
			float p = (float)(tmpMaxGauge - 1)/(float)MaxGauge;
			int p2 = (int)(p * MaxSize) + 1;
			return Mathf.Clamp(p2, 1, MaxSize);
		}
		private void ResetGaugeSize(int currentValue, int maxSkillGauge)
		{
			gaugeSize = CalcGaugeSize(maxSkillGauge);
			maxGaugeValue = maxSkillGauge;

			// Example: 2 segments fill 0.25. The back gauge gets one extra pixel's worth of fill,
			// 1 / width; a width of 200 adds 0.005.
			float gField = (float)gaugeSize / (float)MaxSize;
			emptyGauge.fillAmount = gField;
			backGauge.fillAmount = gField;
			if(backGauge.width > 0f){
				float delta = 1.0f / backGauge.width;
				backGauge.fillAmount += delta;
			}

			SetCurrentGauge(currentValue, 0f);
		}
		public void AddCurrentGauge(int addValue, float duration = 0.3f)
		{
			int prevValue = currentValue;
			SetCurrentGauge(currentValue + addValue, duration);

			// The sound plays only if clamping left the value changed. The max sound plays when
			// the gauge is now full, and the add sound otherwise.
			if(prevValue != currentValue){
				if(IsGaugeMax()){
					BattleSoundUtil.PlaySE("BattleUISE", "AuraGaugeMax");
				}else{
					BattleSoundUtil.PlaySE("BattleUISE", "AuraGaugeAdd");
				}
			}
		}
		public void SetCurrentGauge(int skillGaugeValue, float duration = 0.3f)
		{
			skillGaugeValue = Mathf.Clamp(skillGaugeValue, 0, maxGaugeValue);
			
			float from = currentGauge.fillAmount;
			float to = 0;
			
			if(maxGaugeValue > 0){
				// The fill is scaled by the visible segment fill. Example: max 100 gives
				// emptyGauge 0.25, so a value of 50 fills 0.5 × 0.25 = 0.125.
				to = (float)skillGaugeValue / maxGaugeValue * emptyGauge.fillAmount;
			}

			bool changedGauge = !(currentValue == skillGaugeValue);
			currentValue = skillGaugeValue;

			// With maxGaugeValue 0 the gauge never counts as full, and the target fill stays 0.
			isGaugeMax = skillGaugeValue >= maxGaugeValue && maxGaugeValue > 0;

			if(duration > 0 && changedGauge){
				iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", duration, "easetype", iTween.EaseType.linear, "onupdate", "OnUpdateSkillGauge"));

				// The blink lasts 1.5 times the tween time, doubled when the gauge reaches max.
				// Example: 0.3 gives 0.45, or 0.9 at max.
				float gaugeDur = duration * 1.5f;
				if(isGaugeMax){
					gaugeDur *= 2;
				}
				BlinkGaugeColor(gaugeDur);
			}else{
				OnUpdateSkillGauge(to);
			}

			if(currentGaugeLabel != null){
				currentGaugeLabel.text = skillGaugeValue.ToString();
			}
		}
		/// <summary>
		/// iTween calls this by name on every update, so the method name must stay as it is.
		/// </summary>
		private void OnUpdateSkillGauge(float value)
		{
			currentGauge.fillAmount = value;
		}
		
		public bool IsGaugeMax()
		{
			return isGaugeMax;
		}
	}
}
