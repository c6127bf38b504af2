/*
 * Draws the player's battle power in the PvP header: a number label, one sprite per point, and a
 * countdown to the next recovery. Initialize must come first, because it stores the user that the
 * other methods read. It also wires the item shop button to hide the footer before the shop opens
 * and to restore the PvP footer after it closes. StartUpdatingBattlePower and
 * StopUpdatingBattlePower subscribe and unsubscribe UpdateBattlePowerView on the user's
 * BattlePowerTick event, and each also redraws at once.
 */
using System;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Boumaru;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpHeaderBattlePowerController : GameBehaviour
    {
        [SerializeField]
        private UISprite[] battlePowerSprites = null;

        [SerializeField]
        private UILabel currentBattlePowerLabel = null;

        [SerializeField]
        private UIWidget timeToRecoverRoot = null;

        [SerializeField]
        private UILabel timeToRecoverLabel = null;

        [SerializeField]
        private PvpItemShopButtonController itemShopButtonController = null;

        private IPvpUser user = null;
        /// <summary>
        /// Records whether UpdateBattlePowerView is subscribed, so repeated Start or Stop calls add
        /// or remove the handler at most once.
        /// </summary>
        private bool isUpdatingBattlePower = false;

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                gameObject.SetActive(value);
            }
        }

        private bool visible = false;
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                GetComponent<AnimatedAlpha>().alpha = value ? 1f : 0f;
            }
        }

        public void Initialize(IPvpUser user)
        {
            this.user = user;
            this.isUpdatingBattlePower = false;
            UpdateBattlePowerView(this.user.BattlePower);

            itemShopButtonController.Initialize(
                () =>
                {
                    HudManager.HideFooter();
                },
                () =>
                {
                    HudManager.ShowFooter(HudMode.Pvp);
                }
            );
        }

        public void StartUpdatingBattlePower()
        {
            if (false == this.isUpdatingBattlePower)
            {
                user.BattlePowerTick += UpdateBattlePowerView;
                this.isUpdatingBattlePower = true;
            }
            UpdateBattlePowerView(user.BattlePower);
        }

        public void StopUpdatingBattlePower()
        {
            if (true == this.isUpdatingBattlePower)
            {
                user.BattlePowerTick -= UpdateBattlePowerView;
                this.isUpdatingBattlePower = false;
            }
            UpdateBattlePowerView(user.BattlePower);
        }

        private void UpdateBattlePowerView(BattlePower battlePower)
        {
            int currentBattlePower = battlePower.Value;

            this.currentBattlePowerLabel.text = currentBattlePower.ToString();

            int index = 0;
            // Sprite i is shown when the value is greater than i. With a value of 3 and five
            // sprites, the first three get alpha 1 and the last two get alpha 0.
            Array.ForEach(battlePowerSprites, sprite =>
            {
                if (currentBattlePower > index)
                {
                    sprite.alpha = 1;
                }
                else
                {
                    sprite.alpha = 0;
                }
                index++;
            });

            int minutes = 0;
            int seconds = 0;
            // At maximum the countdown root is hidden and the label reads 00:00.
            if (battlePower.IsMax)
            {
                this.timeToRecoverRoot.alpha = 0;
            }
            else
            {
                this.timeToRecoverRoot.alpha = 1;
                var unixTime = battlePower.NextRecoverTime;
                // Duration makes the span non-negative, whichever of the two times is later.
                var timeSpan = (DateUtil.UnixTimeToDateTime(unixTime) - DateUtil.UnixDateTime()).Duration();
                if (timeSpan.TotalSeconds > 0)
                {
                    // Minutes come from the total span, so they can pass 59: 125 seconds shows as
                    // 02:05, and 75 minutes shows as 75:00.
                    minutes = Mathf.FloorToInt((float)timeSpan.TotalMinutes);
                    seconds = timeSpan.Seconds;
                }
            }
            var timeLabelText = System.String.Format("{0:D2}:{1:D2}", minutes, seconds);
            this.timeToRecoverLabel.text = timeLabelText;
        }
    }
}
