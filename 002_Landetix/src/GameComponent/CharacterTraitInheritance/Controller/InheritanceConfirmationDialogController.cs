/*
 * Full-screen yes/no dialog that shows a trait book's name and reports the answer through
 * YesSelected, NoSelected or Cancelled. Yes and No close the dialog before raising their event,
 * and cancel only raises Cancelled.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class InheritanceConfirmationDialogController : FullScreenDialogBase
    {
        public event Action YesSelected = () => {};

        public event Action NoSelected = () => {};

        public event Action Cancelled = () => {};

        [SerializeField]
        private UILabel traitBookNameLabel;

        public void Yes()
        {
            this.Close();
            YesSelected();
        }

        public void No()
        {
            this.Close();
            NoSelected();
        }

        /// <summary>
        /// The label is set before the base Open shows the dialog.
        /// </summary>
        public void Open(string traitBookName)
        {
            traitBookNameLabel.text = traitBookName;
            this.Open();
        }

        #region Overrides of FullScreenDialogBase

        protected override void OnCancel()
        {
            Cancelled();
        }

        #endregion
    }
}
