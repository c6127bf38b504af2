/*
 * Shows or hides the signboard's number badge from BadgeCount, with the label capped at
 * PresentBoxController.MaxDisplayableMailCount.
 */
using UnityEngine;

using System;


namespace Landetix.GameComponent.City {
    public class SignboardBadgeController : GameBehaviour {
        [SerializeField] private UISprite badgeSprite;
        [SerializeField] private UILabel badgeLabel;

        private int badgeCount = 0;

        public int BadgeCount {
            get {
                return this.badgeCount;
            }
            // A count above zero shows the sprite and the label, so 150 shows "99". Zero or a
            // negative count hides both and clears the text.
            set {
                this.badgeCount = value;
                if (this.badgeCount > 0) {
                    this.badgeSprite.gameObject.SetActive(true);
                    this.badgeLabel.gameObject.SetActive(true);
                    this.badgeLabel.text = Math.Min(this.badgeCount, PresentBoxController.MaxDisplayableMailCount).ToString();
                } else {
                    this.badgeSprite.gameObject.SetActive(false);
                    this.badgeLabel.gameObject.SetActive(false);
                    this.badgeLabel.text = string.Empty;
                }
            }
        }


        /// <summary>
        /// Because the setter is applied here, the default count of 0 starts with the sprite and
        /// label hidden.
        /// </summary>
        void Awake() {
            // initialize badge count using setter
            this.BadgeCount = badgeCount;
        }
    }
}
