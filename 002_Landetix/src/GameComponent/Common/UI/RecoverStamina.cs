/*
 * Drives the stamina recovery flow under a host object. Initialize sorts the state into full
 * stamina, affordable or short of gems. For full stamina it shows an OK alert and ends the flow
 * when the alert is destroyed; the other two cases spawn a recovery dialog, with or without a
 * header, and watch it. When that dialog goes, a shortfall the player chose to act on leads into
 * the base not-enough-gem dialog and maybe the gem shop. Otherwise the flow ends, unless stamina
 * was full at the tap, which re-runs Initialize to show the full-stamina alert.
 */
using System;
using TeldaRel.Localize;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using Landetix.Model.Inventory;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class RecoverStamina : MultiFlowDialogBase
    {
        [SerializeField]
        private GameObject prefabRecoverStaminaDialog;

        [SerializeField]
        private GameObject prefabRecoverStaminaDialogWithHeader;

        /// <summary>
        /// Set once per Initialize call; ObserveRecoverStaminaDialog reads it after the dialog is
        /// gone.
        /// </summary>
        private RecoverStaminaStatus recoverStaminaStatus;

        private GameObject staminaMaxDialogObj;

        private GameObject recoverStaminaDialogObj;

        /// <summary>
        /// Set when the dialog finds stamina full at tap time, so the earlier observer does not end
        /// the flow that the re-run Initialize has just started.
        /// </summary>
        private bool isStaminaMaxOnRecoveryDialogOpen;

        public void Initialize(
            RecoverStaminaMessageMode messageMode,
            Transform anchorTarget,
            Action onOveredAction = null,
            bool withHeader = false)
        {
            base.Initialize(anchorTarget, onOveredAction);
            this.recoverStaminaStatus = this.GetRecoverStaminaStatus();
            string title = TeldaRel.Localize.Text.Get("recover_stamina");
            // Stamina is highlighted in every case; gems are highlighted as well only when the
            // recovery dialog is shown.
            HudManager.Header.HighlightObject(Header.ObjectType.Stamina);
            switch (this.recoverStaminaStatus)
            {
                case RecoverStaminaStatus.StaminaMax:
                    // Destroying this alert ends the flow through ObserveStaminaMaxDialog.
                    var dialog = AlertDialog.OpenOk(this.gameObject.transform, title, TeldaRel.Localize.Text.Get("max_stamina_msg"), null, true);
                    dialog.SetAnchor(this.anchorTarget);
                    dialog.GrayMask = false;
                    this.staminaMaxDialogObj = dialog.gameObject;
                    StartCoroutine(ObserveStaminaMaxDialog());
                    break;
                // Both states share one dialog; its own Initialize computes the gem shortfall
                // again to choose the yes branch.
                case RecoverStaminaStatus.Possible:
                case RecoverStaminaStatus.NotEnoughGem:
                    HudManager.Header.HighlightObject(Header.ObjectType.Gem);
                    var prefab = withHeader ? this.prefabRecoverStaminaDialogWithHeader : this.prefabRecoverStaminaDialog;
                    this.recoverStaminaDialogObj = this.SpawnPrefab(prefab);
                    var recoverStaminaDialog = this.recoverStaminaDialogObj.GetComponent<RecoverStaminaDialog>();
                    recoverStaminaDialog.SetAnchor(this.anchorTarget);
                    // SetStaminaDialogMessage reads recoverStaminaDialogObj, so it has to run
                    // after the spawn above.
                    this.SetStaminaDialogMessage(messageMode);
                    recoverStaminaDialog.Initialize();
                    recoverStaminaDialog.OnButtonClickAction = delegate(bool isToNotEnoughGemDialog)
                    {
                        this.isToNotEnoughGemDialog = isToNotEnoughGemDialog;
                    };
                    // The dialog attaches this to OnDialogClosed, so it runs after the close and
                    // calls Initialize again with the same arguments, which now finds full
                    // stamina.
                    recoverStaminaDialog.OnStaminaMaxAction = delegate()
                    {
                        this.isStaminaMaxOnRecoveryDialogOpen = true;
                        this.StopCoroutine(ObserveRecoverStaminaDialog());
                        Initialize(messageMode, anchorTarget, onOveredAction, withHeader);
                    };
                    recoverStaminaDialog.Open();
                    StartCoroutine(ObserveRecoverStaminaDialog());
                    break;
            }
        }

        private void SetStaminaDialogMessage(RecoverStaminaMessageMode messageMode)
        {
            string msg = string.Empty;

            // Modes other than these two leave the message empty.
            switch (messageMode)
            {
                case RecoverStaminaMessageMode.Normal:
                    msg = TeldaRel.Localize.Text.Get("recover_stamina_msg");
                    break;
                case RecoverStaminaMessageMode.LackStamina:
                    msg = TeldaRel.Localize.Text.Get("not_enough_stamina_msg");
                    break;
            }
            var dialog = this.recoverStaminaDialogObj.GetComponent<RecoverStaminaDialog>();
            dialog.SetMessage(msg);
        }

        /// <summary>
        /// Full stamina is checked first, so full stamina with too few gems still gives StaminaMax;
        /// with a cost of 5 and 3 gems held when not full, the result is NotEnoughGem.
        /// </summary>
        private RecoverStaminaStatus GetRecoverStaminaStatus()
        {
            var userModel = Model.ModelFacade.Get<Model.UserModel>();
            var num = userModel.GemNumToRecoverStamina;
            var inventoryItemGem = InventoryModel.Gem();
            if (userModel.IsStaminaMax)
            {
                return RecoverStaminaStatus.StaminaMax;
            }
            else if (inventoryItemGem.Count < num)
            {
                return RecoverStaminaStatus.NotEnoughGem;
            }
            else
            {
                return RecoverStaminaStatus.Possible;
            }
        }

        private System.Collections.IEnumerator ObserveStaminaMaxDialog()
        {
            while (this.staminaMaxDialogObj != null)
            {
                yield return null;
            }

            this.TerminateSelf();
        }

        private System.Collections.IEnumerator ObserveRecoverStaminaDialog()
        {
            while (this.recoverStaminaDialogObj != null)
            {
                yield return null;
            }

            // The flag is only true after a yes tap with a shortfall, so a no tap or a purchase
            // ends the flow here instead.
            if (this.recoverStaminaStatus == RecoverStaminaStatus.NotEnoughGem && this.isToNotEnoughGemDialog)
            {
                this.SpawnNotEnoughGemDialog();
                StartCoroutine(ObserveNotEnoughGemDialog());
            }
            else if (!this.isStaminaMaxOnRecoveryDialogOpen)
            {
                this.TerminateSelf();
            }
        }

        /// <summary>
        /// The stamina highlight is reset before the gem shop opens.
        /// </summary>
        protected override void ProcessOnToGemShop()
        {
            HudManager.Header.ResetObject(Header.ObjectType.Stamina);
        }
    }
}
