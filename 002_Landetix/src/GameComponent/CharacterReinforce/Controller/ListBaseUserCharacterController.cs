/*
 * Shows a list cell's selection frame and, for two attribute IDs, a type badge and an unavailable
 * overlay, and moves the character unit to a second local position while they show. Both public
 * properties redraw as soon as they are set. GetInitializer redraws from whatever the fields
 * already hold, so the last assigned values win whatever the call order.
 */
using System.Collections;

using UnityEngine;

namespace Landetix.GameComponent.CharacterReinforce.Controller
{
    public class ListBaseUserCharacterController : GameBehaviour
    {
        [SerializeField]
        private UISprite selectedFrameSprite;
        [SerializeField]
        private UISprite characterTypeBadgeSprite;
        [SerializeField]
        private UISprite unavailableCharacterSprite;
        [SerializeField]
        private GameObject charaUnit;
        [SerializeField]
        private Vector3 disabledCharaUnitPosition;
        [SerializeField]
        private Vector3 enabledCharaUnitPosition;
        /// <summary>
        /// These backing fields are written only through the properties, so every change reaches
        /// the sprites.
        /// </summary>
        private bool isSelected;
        private uint characterAttributeID;

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                this.UpdateSelectedSprite();
            }
        }

        public uint CharacterAttributeID
        {
            get
            {
                return this.characterAttributeID;
            }
            set
            {
                this.characterAttributeID = value;
                this.UpdateUnavailableCharacterSprite();
            }
        }

        #region Initialize

        /// <summary>
        /// Yields nothing, so a caller can drain it with MoveNext in one pass. It applies the
        /// current field values, which are false and 0 on a fresh component. With those values the
        /// frame is hidden, both sprites are off and the unit sits at enabledCharaUnitPosition.
        /// </summary>
        public IEnumerator GetInitializer()
        {
            this.UpdateSelectedSprite();
            this.UpdateUnavailableCharacterSprite();

            yield break;
        }

        #endregion

        private void UpdateSelectedSprite()
        {
            if (this.IsSelected)
            {
                this.selectedFrameSprite.enabled = true;
            }
            else
            {
                this.selectedFrameSprite.enabled = false;
            }
        }

        /// <summary>
        /// Attribute 6 selects "MaterialCharacterBadge" with the pink overlay, and 7 selects
        /// "MoneyCharacterBadge" with the orange overlay. Both move the unit to the disabled
        /// position. Any other ID, including 0, hides both sprites and puts the unit back at the
        /// enabled position, so assigning another ID undoes the earlier state.
        /// </summary>
        private void UpdateUnavailableCharacterSprite()
        {
            if (this.CharacterAttributeID == 6)
            {
                // マテリアル
                this.characterTypeBadgeSprite.enabled = true;
                this.characterTypeBadgeSprite.spriteName = "MaterialCharacterBadge";
                this.unavailableCharacterSprite.enabled = true;
                unavailableCharacterSprite.spriteName = "UnavailableCharacterPink";
                this.SetDisabled(true);
            }
            else if (this.CharacterAttributeID == 7)
            {
                // お金
                this.characterTypeBadgeSprite.enabled = true;
                this.characterTypeBadgeSprite.spriteName = "MoneyCharacterBadge";
                this.unavailableCharacterSprite.enabled = true;
                unavailableCharacterSprite.spriteName = "UnavailableCharacterOrange";
                this.SetDisabled(true);
            }
            else
            {
                this.characterTypeBadgeSprite.enabled = false;
                this.unavailableCharacterSprite.enabled = false;
                this.SetDisabled(false);
            }
        }

        private void SetDisabled(bool disabled)
        {
            if (disabled)
            {
                this.charaUnit.transform.localPosition = this.disabledCharaUnitPosition;
            }
            else
            {
                this.charaUnit.transform.localPosition = this.enabledCharaUnitPosition;
            }
        }
    }
}
