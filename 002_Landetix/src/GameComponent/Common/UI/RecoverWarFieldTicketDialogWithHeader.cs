/*
 * Ticket-shortage dialog with an animated header showing the stamina bar, current and maximum
 * stamina, a countdown to the next recovery, the gem count and the war field ticket count. Awake
 * caches the user model and both inventory items and fills every header value without count-up
 * animation. Update polls the clock each frame to refresh stamina and the countdown. The gem and
 * ticket labels are set only in Awake, and the header plays backwards when the dialog closes.
 */
using System;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class RecoverWarFieldTicketDialogWithHeader : RecoverWarFieldTicketDialog
    {
        [SerializeField]
        private Animation headerAnimation;

        [SerializeField]
        private UIProgressBarAnimator staminaSlider;

        [SerializeField]
        private CountupUILabel staminaCurrentLabel;

        [SerializeField]
        private CountupUILabel staminaMaxLabel;

        [SerializeField]
        private UILabel staminaRecoverTime;

        [SerializeField]
        private CountupUILabel gemLabel;

        [SerializeField]
        private CountupUILabel warFieldTicketLabel;

        private Model.UserModel userModel;

        private Model.Inventory.InventoryItemGem inventoryItemGem;

        private Model.Inventory.InventoryItemWarFieldTicket inventoryItemWarFieldTicket;

        /// <summary>
        /// Unix time in milliseconds of the next stamina refresh; 0 at the start makes the first
        /// Update refresh, and a negative value stops refreshing.
        /// </summary>
        private long nextStaminaUpdate;

        public override void Initialize()
        {
            base.Initialize();

            this.headerAnimation.Play();
        }

        /// <summary>
        /// The float conversion keeps the ratio fractional, so 45 of 60 stamina fills the bar to
        /// 0.75.
        /// </summary>
        private void UpdateStamina(bool withoutAnimation = false)
        {
            var current = this.userModel.GetCurrentStamina();
            var max = this.userModel.StaminaMax;
            if (withoutAnimation)
            {
                staminaSlider.SetValueWithoutAnimation((current * 1.0f) / (max * 1.0f));
                this.staminaCurrentLabel.SetValueWithoutAnimation(current);
                this.staminaMaxLabel.SetValueWithoutAnimation(max);
            }
            else
            {
                staminaSlider.SetValue((current * 1.0f) / (max * 1.0f));
                this.staminaCurrentLabel.SetValue(current);
                this.staminaMaxLabel.SetValue(max);
            }
        }

        private void UpdateGem(bool withoutAnimation = false)
        {
            if (withoutAnimation)
            {
                this.gemLabel.SetValueWithoutAnimation(inventoryItemGem.Count);
            }
            else
            {
                this.gemLabel.SetValue(inventoryItemGem.Count);
            }
        }

        private void UpdateWarFieldTicket(bool withoutAnimation = false)
        {
            if (withoutAnimation)
            {
                this.warFieldTicketLabel.SetValueWithoutAnimation(inventoryItemWarFieldTicket.Count);
            }
            else
            {
                this.warFieldTicketLabel.SetValue(inventoryItemWarFieldTicket.Count);
            }
        }

        /// <summary>
        /// Puts each header state at its last frame with speed -1, then samples and plays, so the
        /// header runs backwards while the dialog closes.
        /// </summary>
        protected override void CloseEffect(Action callback)
        {
            base.CloseEffect(callback);

            foreach (AnimationState state in this.headerAnimation)
            {
                state.normalizedTime = 1f;
                state.speed = -1;
                state.weight = 1;
                state.enabled = true;
            }

            this.headerAnimation.Sample();
            this.headerAnimation.Play();
        }

        /// <summary>
        /// Caches the models and fills every header label without animation before the dialog
        /// appears; the gem and ticket labels are not refreshed after this.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.userModel = Model.ModelFacade.Get<Model.UserModel>();
            this.inventoryItemGem = Model.Inventory.InventoryModel.Gem();
            this.inventoryItemWarFieldTicket = Model.Inventory.InventoryModel.WarFieldTicket();
            this.UpdateStamina(true);
            this.UpdateGem(true);
            this.UpdateWarFieldTicket(true);
         }

        /// <summary>
        /// Runs every frame; the stamina display is refreshed only when the stored refresh time has
        /// been reached.
        /// </summary>
        private void Update()
        {
            var unixTimeMilliseconds = DateUtil.UnixTime();
            if (unixTimeMilliseconds >= this.nextStaminaUpdate && this.nextStaminaUpdate >= 0)
            {
                this.nextStaminaUpdate = this.userModel.GetStaminaRecoverTime();
                this.UpdateStamina();
            }
            // Adding 999 ms rounds up to a whole second: 9,001 ms becomes 10,000 and shows as
            // 00:10.
            var timingTimes = TimeSpan.FromMilliseconds(this.nextStaminaUpdate - unixTimeMilliseconds + 999);


            // The countdown is visible only while stamina is below its maximum; the activeSelf
            // checks skip redundant SetActive calls.
            if (this.userModel.GetCurrentStamina() < this.userModel.StaminaMax)
            {
                if (!this.staminaRecoverTime.gameObject.activeSelf)
                {
                    this.staminaRecoverTime.gameObject.SetActive(true);
                }
                this.staminaRecoverTime.text = TeldaRel.Localize.Text.Get("time_to_recover",
                   new string[] { timingTimes.Minutes.ToString("00") + ":" + timingTimes.Seconds.ToString("00") });
            }
            else
            {
                if (this.staminaRecoverTime.gameObject.activeSelf)
                {
                    this.staminaRecoverTime.gameObject.SetActive(false);
                }
            }
        }
    }
}
