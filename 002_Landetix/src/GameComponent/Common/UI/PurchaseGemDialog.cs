/*
 * Base yes/no dialog for spending gems. Callers set the message and the required-gem label, and
 * subclasses set isNotEnoughGem. On yes, the dialog either reports the shortfall as true and
 * closes, or reports false and runs PurchaseGemProcess, which subclasses override to do the actual
 * spend.
 */
using System;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class PurchaseGemDialog : GameDialogBase
    {
        [SerializeField]
        private UILabel message;

        [SerializeField]
        private UILabel requireGemLabel;

        [SerializeField]
        private UIButton yesButton;

        [SerializeField]
        private UIButton noButton;

        public Action<bool> OnButtonClickAction;

        /// <summary>
        /// False unless a subclass sets it, so by default yes takes the purchase path.
        /// </summary>
        protected bool isNotEnoughGem;

        public void SetMessage(string message)
        {
            this.message.text = message;
        }

        public void SetRequireGem(uint requiredGem)
        {
            this.requireGemLabel.text = requiredGem.ToString();
        }

        public virtual void OnYesButtonClick()
        {
            // Both buttons are disabled before any callback runs, so a single tap decides the
            // outcome.
            this.DisableButton();

            if (this.isNotEnoughGem)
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
        /// The base version only closes; overrides take over closing, often after an asynchronous
        /// purchase.
        /// </summary>
        protected virtual void PurchaseGemProcess()
        {
            this.Close();
        }

        public void OnNoButtonClick()
        {
            this.DisableButton();

            if (this.OnButtonClickAction != null)
            {
                this.OnButtonClickAction(false);
            }
            this.Close();
        }

        protected void DisableButton()
        {
            this.yesButton.isEnabled = false;
            this.noButton.isEnabled = false;
        }
    }
}
