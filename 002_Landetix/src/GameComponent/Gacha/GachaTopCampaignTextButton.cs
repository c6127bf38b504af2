/*
 * Puts the campaign model's link text into both the link label and its shadow label so the two
 * always match.
 */
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.Gacha {
    public class GachaTopCampaignTextButton : GameBehaviour {
        [UnityEngine.SerializeField]
        private UILabel linkText;
        [UnityEngine.SerializeField]
        private UILabel linkTextShadow;

        public void Initialize (GachaCampaignTextModel model) {
            this.linkText.text = model.LinkText;
            this.linkTextShadow.text = model.LinkText;
        }
    }
}
