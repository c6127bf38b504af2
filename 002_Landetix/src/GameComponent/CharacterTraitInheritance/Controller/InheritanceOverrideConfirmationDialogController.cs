/*
 * Full-screen yes/no dialog that shows a trait book's name together with a before and after trait
 * name, and reports the answer through YesSelected, NoSelected or Cancelled. Yes and No close the
 * dialog before raising their event, and cancel only raises Cancelled.
 */
using System;
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.CharacterTraitInheritance.Controller
{
    public class InheritanceOverrideConfirmationDialogController : FullScreenDialogBase
    {
        public event Action YesSelected = () => {};

        public event Action NoSelected = () => {};

        public event Action Cancelled = () => {};

        [SerializeField]
        private UILabel traitBookNameLabel;

        [SerializeField]
        private UILabel beforeTraitNameLabel;

        [SerializeField]
        private UILabel afterTraitNameLabel;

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
        /// Fills all three labels before the base Open shows the dialog. The before and after names
        /// go into separate labels, so passing them in the wrong order swaps what is shown.
        /// </summary>
        public void Open(string traitBookName, string beforeTraitName, string afterTraitName)
        {
            traitBookNameLabel.text = traitBookName;
            beforeTraitNameLabel.text = beforeTraitName;
            afterTraitNameLabel.text = afterTraitName;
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
