/*
 * Runs a full-screen dialog for renaming a deck. Open takes the current name and the names already
 * in use. Each edit runs Validate, which rewrites the input to its cleaned form, then disables the
 * change button and shows an alert when the name is too long, has unsupported characters or
 * repeats another name. The change and cancel handlers close the dialog before raising their
 * events. The focus handlers show or hide the placeholder label.
 */
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller {
    /// <summary>
    /// Open fetches this component with GetComponent, so requiring it keeps that lookup from coming
    /// back empty.
    /// </summary>
    [RequireComponent(typeof(UnicodeSupportChecker))]
    public class DeckNameDialogController : FullScreenDialogBase {
        [SerializeField]
        private UILabel alertLabel;

        [SerializeField]
        private UILabel defaultTextLabel;

        [SerializeField]
        private UIInput deckNameInput;

        [SerializeField]
        private UIButton changeButton;

        /// <summary>
        /// The limit is counted in UTF-16 chars after cleaning, which removes every surrogate.
        /// </summary>
        [SerializeField]
        private int maxDeckNameLength = 10;

        private UnicodeSupportChecker unicodeSupportChecker;

        private IList<string> otherDeckNames;

        /// <summary>
        /// Both events start with empty handlers, so they can be raised without a null check.
        /// </summary>
        public event Action ChangeSelected = () => { };

        public event Action CancelSelected = () => { };

        public string DeckName {
            get { return this.deckNameInput.value; }
        }

        public void OnChangeSelected() {
            Close();
            ChangeSelected();
        }

        public void OnCancelSelected() {
            Close();
            CancelSelected();
        }

        /// <summary>
        /// Call this overload before any edit produces a nonempty name, because Validate uses the
        /// checker cached here.
        /// </summary>
        public void Open(string deckName, IList<string> otherDeckNames) {
            unicodeSupportChecker = gameObject.GetComponent<UnicodeSupportChecker>();
            deckNameInput.value = deckName;
            this.otherDeckNames = otherDeckNames;
            Open();
        }

        public void OnDeckNameChanged() {
            Validate();
        }

        public void OnSelected() {
            defaultTextLabel.enabled = false;
        }

        /// <summary>
        /// The placeholder only comes back if the field is left empty.
        /// </summary>
        public void OnDeselected() {
            if (deckNameInput.value.Length == 0) {
                defaultTextLabel.enabled = true;
            }
        }

        private void Validate() {
            alertLabel.text = string.Empty;
            changeButton.isEnabled = true;
            defaultTextLabel.enabled = false;

            // For example, "ab😀c" loses both halves of the emoji's surrogate pair and becomes
            // "abc", as long as the font has a, b and c. Writing the result back shows the user
            // the cleaned text.
            var deckName = NGUIText.StripSymbols(TrimSurrogateString(deckNameInput.value));
            deckNameInput.value = deckName;

            // Each failing check overwrites the alert, so when several fail, only the last one's
            // message is shown.
            if (maxDeckNameLength < deckName.Length) {
                alertLabel.text = TeldaRel.Localize.Text.Get("deck.organize.ui.deck_name.error.length");
                changeButton.isEnabled = false;
            }
            // An empty name skips the character check and is not rejected here.
            if (1 <= deckName.Length && unicodeSupportChecker.HasUnsupportedString(deckName)) {
                alertLabel.text = TeldaRel.Localize.Text.Get("deck.organize.ui.deck_name.error.invalid_char");
                changeButton.isEnabled = false;
            }
            if (otherDeckNames != null) {
                bool hasSameName = false;
                foreach (var otherDeckName in otherDeckNames) {
                    // string.Equals is ordinal and case-sensitive, so "Deck" and "deck" are not
                    // treated as duplicates.
                    if (deckName.Equals(otherDeckName)) {
                        hasSameName = true;
                        break;
                    }
                }
                if (hasSameName) {
                    alertLabel.text = TeldaRel.Localize.Text.Get("deck.organize.ui.deck_name.error.has_the_same_name");
                    changeButton.isEnabled = false;
                }
            }
        }

        /// <summary>
        /// サロゲートペア文字とフォントに無い文字を削る。
        /// </summary>
        private string TrimSurrogateString(string utf8String) {
            char[] chars = utf8String.ToCharArray();
            string result = string.Empty;

            for (int i = 0; i < chars.Length; i++) {
                char c = chars[i];
                if (char.IsSurrogate(c)) {
                    continue;
                }
                // Characters that the label's font cannot draw are dropped without any alert.
                if (deckNameInput.label.trueTypeFont.HasCharacter(c)) {
                    result += c.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// This raises the cancel event only and does not call Close, unlike OnCancelSelected.
        /// </summary>
        protected override void OnCancel() {
            CancelSelected();
        }
    }
}
