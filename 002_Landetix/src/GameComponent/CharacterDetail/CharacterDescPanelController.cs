/*
 * Sets a panel's title sprite and its description and alert texts. The choice depends on whether
 * the character's attribute maps to the enhance icon, and every other attribute gets the money
 * texts.
 */
using UnityEngine;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterDetail
{
    public class CharacterDescPanelController : MonoBehaviour {
        [SerializeField]
        UISprite titleSprite;

        [SerializeField]
        UILabel descriptionLabel;

        [SerializeField]
        UILabel aleartLabel;

        /// <summary>
        /// The table is indexed by AttributeID minus 2, so AttributeID 2 reads the first entry and
        /// 7 reads the last. An ID outside 2..7 throws.
        /// </summary>
        private string[] kindIconName = new string[] {
        "icon_spear_l", // 槍
        "icon_horse_l", // 馬
        "icon_bow_l", // 弓
        "icon_gun_l", // 銃
        "icon_enhance_l", // 強化
        "icon_money_l" // 金策
		};

        public void Initialize(CharacterModel characterModel) {
            // For example, AttributeID 6 gives index 4, which is "icon_enhance_l", so the panel
            // shows "hime_ttl" and the enhance texts.
            string iconName = kindIconName[characterModel.AttributeID - 2];
            if (iconName == "icon_enhance_l") {
                titleSprite.spriteName = "hime_ttl";
                descriptionLabel.text = Text.Get("CharacterDetail.enhance_description");
                aleartLabel.text = Text.Get("CharacterDetail.enhance_alert");
            } else {
                titleSprite.spriteName = "syonin_ttl";
                descriptionLabel.text = Text.Get("CharacterDetail.money_description");
                aleartLabel.text = Text.Get("CharacterDetail.money_alert");
            }
        }
    }
}
