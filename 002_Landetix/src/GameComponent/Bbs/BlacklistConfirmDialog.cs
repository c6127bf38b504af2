/*
 * Confirmation dialog for adding a player to or removing a player from the blacklist. Initialize
 * picks the message and which buttons show from the Type, and the button handlers run the owner's
 * callbacks before closing. Add and Remove ask yes or no, while Added and Removed only report,
 * with a single confirm button.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.Common.UI;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
    public class BlacklistConfirmDialog : GameDialogBase
    {
        [SerializeField]
        private UILabel playerNameLabel = null;
        [SerializeField]
        private UILabel playerIDLabel = null;
        [SerializeField]
        private UILabel messageLabel = null;
        [SerializeField]
        private GameObject confirmButton = null;
        [SerializeField]
        private GameObject yesButton = null;
        [SerializeField]
        private GameObject noButton = null;

        private Type dialogType = Type.Add;

        /// <summary>
        /// Both actions default to no-ops; because they are public they can be set to null, hence
        /// the null checks in the handlers.
        /// </summary>
        public Action OnYesAction = () => { };

        public Action OnConfirmAction = () => { };

        public enum Type
        {
            Add,
            Added,
            Remove,
            Removed,
        }

        public void Initialize(Type type, int playerID, string playerName)
        {
            playerNameLabel.text = playerName;
            // D9 pads to nine digits, so player 12345 shows as ID:000012345.
            playerIDLabel.text = "ID:" + playerID.ToString("D9");
            dialogType = type;

            switch (dialogType)
            {
                case Type.Add:
                    messageLabel.text = Text.Get("blacklist.add");
                    confirmButton.SetActive(false);
                    yesButton.SetActive(true);
                    noButton.SetActive(true);
                    break;
                case Type.Added:
                    messageLabel.text = Text.Get("blacklist.added");
                    confirmButton.SetActive(true);
                    yesButton.SetActive(false);
                    noButton.SetActive(false);
                    break;
                case Type.Remove:
                    messageLabel.text = Text.Get("blacklist.remove");
                    confirmButton.SetActive(false);
                    yesButton.SetActive(true);
                    noButton.SetActive(true);
                    break;
                case Type.Removed:
                    messageLabel.text = Text.Get("blacklist.removed");
                    confirmButton.SetActive(true);
                    yesButton.SetActive(false);
                    noButton.SetActive(false);
                    break;
            }
        }

        public void OnConfirmButtonClick()
        {
            if (OnConfirmAction != null)
            {
                OnConfirmAction();
            }
            Close();
        }

        /// <summary>
        /// The back key dismisses only the report variants, running OnConfirmAction; during a
        /// yes/no question it does nothing.
        /// </summary>
        public override void Back()
        {
            if (dialogType == Type.Added || dialogType == Type.Removed)
            {
                OnConfirmButtonClick();
            }
        }

        public void OnYesButtonClick()
        {
            if (OnYesAction != null)
            {
                OnYesAction();
            }
            Close();
        }

        /// <summary>
        /// No closes the dialog without running any callback.
        /// </summary>
        public void OnNoButtonClick()
        {
            Close();
        }
    }
}
