/*
 * Shows the current sort type on its button. It sets the normal and hover sprites of each UIButton
 * on this object whose tween target is this object, and leaves other UIButtons alone.
 */
#pragma warning disable 1591

using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// 並べ替えボタンのコントローラです
    /// </summary>
    public class SortTypeButtonController : GameBehaviour
    {
        /// <summary>
        /// 並び順の設定
        /// </summary>
        public void SetSortType(SortType sortType)
        {
            UpdateButtonSprite(sortType);
        }

        /// <summary>
        /// ボタン表示を更新する
        /// </summary>
        void UpdateButtonSprite(SortType sortType)
        {
            foreach (var button in base.gameObject.GetComponents<UIButton>())
            {
                if (button.tweenTarget != base.gameObject)
                    continue;

                // The normal and hover states share the same sprite.
                button.normalSprite = GetSpriteName(sortType);
                button.hoverSprite = GetSpriteName(sortType);
            }
        }

        /// <summary>
        /// 元となるスプライト名を取得する
        /// </summary>
        string GetSpriteName(SortType sortType)
        {
            // The name comes from the enum name, so SortType.Rarity gives SortTypeRarityOff.
            return string.Format("SortType{0}Off", sortType.ToString());
        }
    }
}
