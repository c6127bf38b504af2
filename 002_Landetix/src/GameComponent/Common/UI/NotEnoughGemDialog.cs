/*
 * Yes/no dialog for a gem shortfall: either button disables all buttons, reports true for the shop
 * or false for no, and closes.
 */
using System;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class NotEnoughGemDialog : DisableButtonDialog
    {
        [SerializeField]
        private ButtonDisabler buttonDisabler;

        /// <summary>
        /// Optional listener; both handlers check it for null before calling.
        /// </summary>
        public Action<bool> OnButtonClickAction;

        public void OnToShopButtonClick()
        {
            this.DisableAllButtons();

            if (this.OnButtonClickAction != null)
            {
                this.OnButtonClickAction(true);
            }
            this.Close();
        }

        public void OnNoButtonClick()
        {
            this.DisableAllButtons();

            if (this.OnButtonClickAction != null)
            {
                this.OnButtonClickAction(false);
            }
            this.Close();
        }
    }
}
