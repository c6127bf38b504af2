/*
 * Yes/no dialog for lacking war field tickets: Initialize sets the localized message, and each
 * button reports its choice through OnButtonClickAction (true for yes) and closes.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    public class RecoverWarFieldTicketDialog : GameDialogBase
    {
        
        [SerializeField]
        private UILabel descriptionLabel;

        public System.Action<bool> OnButtonClickAction;

        public virtual void Initialize()
        {
            var message = TeldaRel.Localize.Text.Get("not_enough_warfieldticket_msg");

            this.descriptionLabel.text = message;
        }

        public void OnYesButtonClick()
        {
            
            if (this.OnButtonClickAction != null)
            {
                this.OnButtonClickAction(true);
            }
            this.Close();
        }

        public void OnNoButtonClick()
        {
            if (this.OnButtonClickAction != null)
            {
                this.OnButtonClickAction(false);
            }
            this.Close();
        }

        /// <summary>
        /// The back key counts as no, so the owner still receives false and can end its flow.
        /// </summary>
        public override void Back()
        {
            this.OnNoButtonClick();
        }
    }
}
