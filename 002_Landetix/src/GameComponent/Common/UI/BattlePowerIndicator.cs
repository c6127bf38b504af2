/*
 * Shows the battle power model as a row of sprites, an optional number label and an optional
 * recovery countdown. Initialize stores the model, sets up the shop button, resets the cached
 * values and draws once. Update then redraws every frame, but only after Initialize. Sprites and
 * label change only when the model value changes, and the countdown is recomputed only when the
 * whole-second clock ticks over.
 */
using UnityEngine;

using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 戦闘力の表示インジケータです.<br />
    /// </summary>
    public class BattlePowerIndicator : Landetix.GameBehaviour
    {
        [SerializeField]
        private UISprite[] battlePowerSprites;
        [SerializeField]
        private UILabel currentBattlePowerLabel;
        [SerializeField]
        private UIWidget timeToRecoverRoot;
        [SerializeField]
        private UILabel timeToRecoverLabel;
        [SerializeField]
        private BattlePowerShopWindowButton shopWindowOpener;

        private Landetix.Model.BattlePower battlePower;
        private bool initialized;
        /// <summary>
        /// Starts at -1 so the first redraw always runs.
        /// </summary>
        private int currentBattlePower;
        /// <summary>
        /// Starts at -1 so the countdown is drawn on the first check.
        /// </summary>
        private long lastCheckedTime;
        private AnimatedAlpha animatedAlpha;
        private bool visible;

        /// <summary>
        /// Gets or sets the display visibility.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
                // Relies on animatedAlpha, which is only looked up in Initialize, so Initialize
                // must run before this setter is used.
                this.animatedAlpha.alpha = value ? 1f : 0f;
            }
        }

        /// <summary>
        /// 初期化処理を行います.
        /// </summary>
        /// <param name="battlePower">Battle power model.</param>
        /// <param name="onOpenShopWindow">Callback when shop window opened.</param>
        /// <param name="onCloseShopWindow">Callback when shop window closed.</param>
        public void Initialize(Landetix.Model.BattlePower battlePower, System.Action onOpenShopWindow = null, System.Action onCloseShopWindow = null)
        {
            this.battlePower = battlePower;
            if (this.shopWindowOpener != null)
            {
                this.shopWindowOpener.Initialize(onOpenShopWindow, onCloseShopWindow);
            }

            this.animatedAlpha = this.GetComponent<AnimatedAlpha>();
            // Both caches are reset to -1 so the UpdateBattlePowerView call below redraws
            // everything.
            this.currentBattlePower = -1;
            this.lastCheckedTime = -1;
            this.UpdateBattlePowerView();
            this.initialized = true;
        }

        private void Update()
        {
            // Skips the work until Initialize has supplied the model.
            if (!this.initialized)
            {
                return;
            }

            this.UpdateBattlePowerView();
        }

        private void UpdateBattlePowerView()
        {
            // 戦闘力スプライトの更新
            if (this.currentBattlePower != this.battlePower.Value)
            {
                this.currentBattlePower = this.battlePower.Value;
                for (int i = 0; i < this.battlePowerSprites.Length; i++)
                {
                    // Shows the first Value sprites. For example, a value of 3 with five sprites
                    // makes sprites 0 to 2 opaque and 3 to 4 transparent.
                    if (this.currentBattlePower > i)
                    {
                        this.battlePowerSprites[i].alpha = 1f;
                    }
                    else
                    {
                        this.battlePowerSprites[i].alpha = 0f;
                    }
                }

                // ラベルテキストの更新
                if (this.currentBattlePowerLabel != null)
                {
                    this.currentBattlePowerLabel.text = this.currentBattlePower.ToString();
                }
            }

            // 回復時刻表示の更新
            if (this.timeToRecoverRoot != null && this.timeToRecoverLabel != null)
            {
                // The result is compared with NextRecoverTime and split into minutes and seconds
                // below, so it is used as whole seconds; the label updates at most once per
                // second.
                long currentTime = global::DateUtil.UnixTime() / 1000;
                if (currentTime != lastCheckedTime)
                {
                    lastCheckedTime = currentTime;
                    int recoverMinute = 0, recoverSecond = 0;

                    // At maximum the countdown widget is hidden and its text becomes 00:00.
                    if (battlePower.IsMax)
                    {
                        this.timeToRecoverRoot.alpha = 0f;
                    }
                    else
                    {
                        this.timeToRecoverRoot.alpha = 1f;
                        long recoverTime = battlePower.NextRecoverTime;
                        long remainTime = recoverTime - currentTime;
                        // A recovery time already reached also shows 00:00. Example: 125 seconds
                        // left gives 02:05.
                        if (remainTime > 0)
                        {
                            recoverMinute = (int)(remainTime / 60);
                            recoverSecond = (int)(remainTime % 60);
                        }
                    }

                    // D2 pads to at least two digits; more than 99 minutes prints three or more
                    // digits.
                    string recoverTimeStr = string.Format("{0:D2}:{1:D2}", recoverMinute, recoverSecond);
                    timeToRecoverLabel.text = recoverTimeStr;
                }
            }
        }
    }
}
