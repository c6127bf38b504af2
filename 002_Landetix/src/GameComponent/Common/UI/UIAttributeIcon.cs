/*
 * Sets the attribute icon sprite from an attribute ID. Each known ID selects a base sprite name
 * and isLarge appends _l or _s, so ARCHER with isLarge false gives icon_bow_s.
 */
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// ユーザー属性IDの値に応じて、スプライト上のアイコンを貼り替えます。
    /// </summary>
    public class UIAttributeIcon : GameBehaviour
    {
        /// <summary>
        /// Picks the large or small variant for every icon.
        /// </summary>
        [SerializeField]
        private bool isLarge;
		[SerializeField]
		private UISprite attributeIconSprite;
        
        public void Setup(uint attributeID)
        {
            var sizeChar = isLarge ? "_l" : "_s";

            string name = null;

            switch (attributeID)
            {
            case (uint)UserAttributeMaster.AttributeID.MELEE:
                name = "icon_spear" + sizeChar;
                break;
            case (uint)UserAttributeMaster.AttributeID.CAVALRY:
                name = "icon_horse" + sizeChar;
                break;
            case (uint)UserAttributeMaster.AttributeID.ARCHER:
                name = "icon_bow" + sizeChar;
                break;
            case (uint)UserAttributeMaster.AttributeID.GUNNER:
                name = "icon_gun" + sizeChar;
                break;
            case (uint)UserAttributeMaster.AttributeID.SUPPORT:
                name = "icon_enhance" + sizeChar;
                break;
            case (uint)UserAttributeMaster.AttributeID.MERCHANT:
                name = "icon_money" + sizeChar;
                break;
            // An unknown ID only logs a warning; name stays null and the sprite keeps its current
            // image.
            default:
                Debug.LogWarning(string.Format("Unhandled attributeID:{0}!", attributeID));
                break;
            }
            if (name != null)
            {
                attributeIconSprite.spriteName = name;
            }
        }
    }
}
