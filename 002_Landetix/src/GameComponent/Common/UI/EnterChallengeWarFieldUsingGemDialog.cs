/*
 * Shows a dialog that offers to spend gems to enter the challenge war field, built on the shared
 * yes/no gem-purchase dialog. Initialize reads the gem cost from a newly built user challenge war
 * field and compares it with the gem inventory to set the shortfall flag that the yes handler
 * branches on. On yes, leftover challenge power only closes the dialog and runs the
 * remaining-power callback after the close, and a gem shortfall reports true and closes. Otherwise
 * the purchase path calls Recover on challenge power, records the spent gems and runs the shop
 * purchase. When that completes, it animates the gem count, closes one second later and reports
 * the cost through OnClosedAction.
 */
using System;
using TeldaRel.Localize;
using Landetix.Model.Inventory;
using UnityEngine;
using Landetix.Model.ChallengeWarField;


namespace Landetix.GameComponent.Common.UI
{
    public class EnterChallengeWarFieldUsingGemDialog : PurchaseGemDialog
    {
        /// <summary>
        /// Header animation played forward by Initialize and played backwards from its last frame
        /// by CloseEffect.
        /// </summary>
        [SerializeField]
        private Animation headerAnimation;

        /// <summary>
        /// Count-up label for the gem inventory, filled without animation in Awake and animated
        /// once a purchase completes.
        /// </summary>
        [SerializeField]
        private CountupUILabel gemLabel;

        [SerializeField]
        protected Shop.ShopPurchaseEnterChallengeWarField shopPurchaseEnterChallengeWarField;

        private Model.UserModel userModel;

        private InventoryItemGem inventoryItemGem;

        /// <summary>
        /// Cost cached by Initialize so it can be handed to OnClosedAction after the purchase.
        /// </summary>
        private uint requiredGem;

        /// <summary>
        /// Added to OnDialogClosed so it fires after the dialog has closed, either when challenge
        /// power remains or when Recover returns false.
        /// </summary>
        public System.Action OnRemainingChallengePowerAction;

        /// <summary>
        /// Defaults to an empty delegate, so OnTransactionOverProcess can call it without a null
        /// check; it receives the gem cost.
        /// </summary>
        public System.Action<int> OnClosedAction = delegate(int a) { };

        /// <summary>
        /// Must run before the yes button is usable, since it sets isNotEnoughGem; for example, a
        /// cost of 50 with 30 gems held sets it to true.
        /// </summary>
        public virtual void Initialize()
        {
            var userChallengeWarField = new UserChallengeWarFieldBuilder().Build();
            this.requiredGem = userChallengeWarField.GemNumToEnterChallengeWarField;
            this.SetRequireGem(this.requiredGem);
            var inventoryItemGem = InventoryModel.Gem();
            this.isNotEnoughGem = inventoryItemGem.Count < this.requiredGem;

            this.headerAnimation.Play();
        }

        public override void OnYesButtonClick()
        {
            // Both buttons are disabled first, so a second tap cannot start another branch while
            // the dialog closes or the purchase runs.
            this.DisableButton();

            // Challenge power is read again at tap time, so its state at that moment decides the
            // branch, not the state when the dialog opened.
            var userChallengeWarField = new UserChallengeWarFieldBuilder().Build();
            // Remaining power wins over the gem checks, and in that case no gems are spent.
            if (userChallengeWarField.ChallengePower.Value > 0)
            {
                if(this.OnRemainingChallengePowerAction != null)
                {
                    this.OnDialogClosed += OnRemainingChallengePowerAction;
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

        /// <summary>
        /// Reads the inventory item cached in Awake, so Awake must have run before this is called.
        /// </summary>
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
            // Input stays blocked for the whole transaction; the matching unguard runs only at the
            // end of OnTransactionOverProcess.
            Common.TouchGuardManager.Guard(Model.TouchGuardKeys.ChallengeWarFieldEnterChallengeWarFieldUsingGemDialog.ToString ());
            var userChallengeWarField = new UserChallengeWarFieldBuilder().Build();
            // Recover's result decides whether the close path with the remaining-power callback is
            // taken.
            var flag = userChallengeWarField.ChallengePower.Recover();
            if (!flag)
            {
                if (this.OnRemainingChallengePowerAction != null)
                {
                    this.OnDialogClosed += OnRemainingChallengePowerAction;
                }
                this.Close();
            }
            var userModel = Model.ModelFacade.Get<Model.UserModel>();
            // The uint cost is cast to int for AddSpentGem.
            userModel.AddSpentGem((int)userChallengeWarField.GemNumToEnterChallengeWarField);

            Action unguard = () =>
            {
                Common.TouchGuardManager.Unguard(Model.TouchGuardKeys.ChallengeWarFieldEnterChallengeWarFieldUsingGemDialog.ToString());
            };

            // The completion callback is set before Run, so it is already in place when the shop
            // purchase reports completion.
            this.shopPurchaseEnterChallengeWarField.OnCompleteAction = () =>
            {
                this.UpdateGem();
                StartCoroutine(this.OnTransactionOverProcess(unguard));
            };
            this.shopPurchaseEnterChallengeWarField.Run();
        }

        /// <summary>
        /// After the base close effect, each header state is placed at its last frame with speed -1
        /// and full weight, so the header plays backwards to its start.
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

            // Sample applies the end-frame pose at once, so Play does not briefly show the first
            // frame.
            this.headerAnimation.Sample();
            this.headerAnimation.Play();
        }

        /// <summary>
        /// Waits one second so the animated gem count is visible, then closes the dialog and polls
        /// each frame until IsOpen is false.
        /// </summary>
        private System.Collections.IEnumerator OnTransactionOverProcess(Action finished)
        {
            yield return new WaitForSeconds(1);

            this.Close();

            while (this.IsOpen)
            {
                yield return null;
            }

            // Runs only after the dialog has fully closed, then the passed unguard lifts the touch
            // guard.
            this.OnClosedAction((int)this.requiredGem);

            if (finished != null)
            {
                finished();
            }
        }

        /// <summary>
        /// Caches the gem inventory item and shows its count without the count-up animation before
        /// the dialog appears.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.userModel = Model.ModelFacade.Get<Model.UserModel>();
            this.inventoryItemGem = InventoryModel.Gem();
            this.UpdateGem(true);
        }
    }
}
