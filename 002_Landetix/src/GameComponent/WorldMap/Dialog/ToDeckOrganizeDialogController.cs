/*
 * Dialog with a title, a message and one organize button. Initialize sets both labels and stores
 * the button action, and OnClickToOrganizeButton invokes that stored action, so Initialize has to
 * run before the button is clicked.
 */
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using System;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Dialog
{
    // DeckCostOverDialogと同様のダイアログ
    public class ToDeckOrganizeDialogController : GameDialogBase
    {

        [SerializeField]
        UILabel messageLabel;

        [SerializeField]
        UILabel titleLabel;

        Action clickToOrganizeButtonAction;

        public void Initialize(string message, string title, Action clickToOrganizeButtonAction)
        {
            this.messageLabel.text = message;
            this.titleLabel.text = title;
            this.clickToOrganizeButtonAction = clickToOrganizeButtonAction;
        }

        public void OnClickToOrganizeButton()
        {
            this.clickToOrganizeButtonAction();
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
