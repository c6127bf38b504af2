/*
 * Stamina recovery dialog with an animated header that shows the stamina bar, current and maximum
 * stamina, a countdown to the next recovery and the gem count. Awake caches the user model and gem
 * item and fills the header without count-up animation. Update polls the clock each frame to
 * refresh the stamina display and the countdown. Its purchase override refills stamina and runs
 * the shop purchase, then animates the new stamina and gem values and closes one second later.
 */
using System;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class RecoverStaminaDialogWithHeader : RecoverStaminaDialog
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

        private Model.UserModel userModel;

        private Model.Inventory.InventoryItemGem inventoryItemGem;

        /// <summary>
        /// Unix time in milliseconds of the next stamina refresh; it starts at 0 so the first
        /// Update refreshes at once, and a negative value stops further refreshes.
        /// </summary>
        private long nextStaminaUpdate;

        public override void Initialize()
        {
            base.Initialize();

            this.headerAnimation.Play();
        }

        /// <summary>
        /// Multiplying by 1.0f makes the division floating point, so 30 of 60 stamina fills the bar
        /// to 0.5.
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

        protected override void PurchaseGemProcess()
        {
            var userModel = Model.ModelFacade.Get<Model.UserModel>();
            userModel.RecoverStamina(userModel.StaminaMax);

            TeldaRel.Singleton<Common.Sound.DeALAudio>.Instance.Play("BattleUISE", "AuraGaugeAdd", (Action<TeldaRel.DeAL.PlayCompletedAudioNotice>)null);
            // The callback is set before Run so it is in place when the purchase finishes.
            this.shopPurchaseStaminaRecovery.OnCompleteAction = delegate()
            {
                this.UpdateStamina();
                this.UpdateGem();
                // The one-second delay inside OnTransactionOverProcess lets the count-up
                // animations play before the dialog closes.
                StartCoroutine(OnTransactionOverProcess());
            };
            this.shopPurchaseStaminaRecovery.Run();
        }

        /// <summary>
        /// Plays the header backwards from its last frame, the same way as the challenge war field
        /// dialog.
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
        private System.Collections.IEnumerator OnTransactionOverProcess()
        {
            yield return new WaitForSeconds(1);

            this.Close();
        }

        protected override void Awake()
        {
            base.Awake();
            this.userModel = Model.ModelFacade.Get<Model.UserModel>();
            this.inventoryItemGem = Model.Inventory.InventoryModel.Gem();
            this.UpdateStamina(true);
            this.UpdateGem(true);
         }

        /// <summary>
        /// Runs every frame; the stamina display is refreshed only once the stored refresh time has
        /// passed.
        /// </summary>
        private void Update()
        {
            var unixTimeMilliseconds = DateUtil.UnixTime();
            if (unixTimeMilliseconds >= this.nextStaminaUpdate && this.nextStaminaUpdate >= 0)
            {
                this.nextStaminaUpdate = this.userModel.GetStaminaRecoverTime();
                this.UpdateStamina();
            }
            // Adding 999 ms rounds the remaining time up to a whole second: 61,500 ms becomes
            // 62,499, which shows as 01:02, and 1 ms shows as 00:01.
            var timingTimes = TimeSpan.FromMilliseconds(this.nextStaminaUpdate - unixTimeMilliseconds + 999);


            // The countdown shows only while stamina is below its maximum; the activeSelf checks
            // avoid calling SetActive every frame.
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
