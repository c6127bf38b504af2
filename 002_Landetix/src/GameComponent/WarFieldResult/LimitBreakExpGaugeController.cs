/*
 * Scales a normal and a bonus experience gauge sprite to a fraction of the widths they had in
 * Awake, and shows or hides each one through its alpha. Awake hides both gauges.
 */
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.WarFieldResult;
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult {

    /// <summary>
    /// 経験値ゲージ
    /// </summary>
    public class LimitBreakExpGaugeController : GameBehaviour {

        [SerializeField]
        private UISprite normalGauge;
        [SerializeField]
        private UISprite bonusGauge;

        private int normalWidth;
        private int bonusWidth;

        public LimitBreakExpGaugeController() {
        }

        void Awake() {
            // The widths are captured once as the full-gauge size, so every later call scales from
            // these values and not from the current width.
            normalWidth = normalGauge.width;
            bonusWidth = bonusGauge.width;
            HideGauge();
        }

        public void SetExpPercentage(float percent, bool isBonus, bool isDisplay = true) {
            UISprite gauge;
            float width;
            if (isBonus) {
                gauge = bonusGauge;
                width = bonusWidth;
            } else {
                gauge = normalGauge;
                width = normalWidth;
            }
            // percent is used as a fraction. A 200-pixel gauge at 0.45 becomes 90 pixels, 1.0
            // gives full width, and the int cast truncates 199.8 to 199.
            gauge.width = (int)(width * percent);
            SetAlpha(gauge, isDisplay ? 1 : 0);
        }

        public void HideGauge() {
            SetAlpha(normalGauge, 0.0f);
            SetAlpha(bonusGauge, 0.0f);
        }

        private void SetAlpha(Component comp, float alpha) {
            // Uses AnimatedAlpha when the object has one and falls back to UIWidget otherwise;
            // with neither, the call does nothing.
            AnimatedAlpha animAlpha = comp.GetComponent<AnimatedAlpha>();
            if (animAlpha != null) {
                animAlpha.alpha = alpha;
            } else {
                UIWidget widget = comp.GetComponent<UIWidget>();
                if (widget != null) {
                    widget.alpha = alpha;
                }
            }
        }
    }
}
