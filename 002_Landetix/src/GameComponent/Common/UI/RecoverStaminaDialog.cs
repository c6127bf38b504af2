/*
 * Gem-for-stamina dialog: Initialize shows the cost and sets the shortfall flag. The yes handler
 * checks for full stamina before the shortfall and purchase branches. The purchase refills stamina
 * to its maximum, records the spent gems, plays a sound, and closes when the shop purchase reports
 * completion.
 */
using System;
using TeldaRel.DeAL;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.Inventory;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class RecoverStaminaDialog : PurchaseGemDialog
    {
        [SerializeField]
        protected ShopPurchaseStaminaRecovery shopPurchaseStaminaRecovery;

        /// <summary>
        /// Added to OnDialogClosed, so it runs only after this dialog has closed.
        /// </summary>
        public Action OnStaminaMaxAction;

        /// <summary>
        /// For example, a cost of 10 with 8 gems held sets isNotEnoughGem to true.
        /// </summary>
        public virtual void Initialize()
        {
            var userModel = ModelFacade.Get<UserModel>();
            var requiredGem = userModel.GemNumToRecoverStamina;
            this.SetRequireGem(requiredGem);
            var inventoryItemGem = InventoryModel.Gem();
            this.isNotEnoughGem = inventoryItemGem.Count < requiredGem;
        }

        public override void OnYesButtonClick()
        {
            this.DisableButton();

            var userModel = ModelFacade.Get<UserModel>();
            // Checked at tap time because stamina may have filled while the dialog was open; in
            // that case no gems are spent.
            if (userModel.IsStaminaMax)
            {
                if (this.OnStaminaMaxAction != null)
                {
                    this.OnDialogClosed += OnStaminaMaxAction;
                }
                this.Close();
            }
            else if (this.isNotEnoughGem)
            {
                if (this.OnButtonClickAction != null)
                {
                    this.OnButtonClickAction(true);
                }
                this.Close();
            }
            else
            {
                if (this.OnButtonClickAction != null)
                {
                    this.OnButtonClickAction(false);
                }
                this.PurchaseGemProcess();
            }
        }

        protected override void PurchaseGemProcess()
        {
            var userModel = ModelFacade.Get<UserModel>();
            // The model is updated before Run; closing waits for OnCompleteAction.
            userModel.RecoverStamina(userModel.StaminaMax);
            userModel.AddSpentGem((int)userModel.GemNumToRecoverStamina);
            TeldaRel.Singleton<Common.Sound.DeALAudio>.Instance.Play("BattleUISE", "AuraGaugeAdd", (Action<PlayCompletedAudioNotice>)null);
            this.shopPurchaseStaminaRecovery.OnCompleteAction = delegate()
            {
                this.Close();
            };
            this.shopPurchaseStaminaRecovery.Run();
        }
    }
}
