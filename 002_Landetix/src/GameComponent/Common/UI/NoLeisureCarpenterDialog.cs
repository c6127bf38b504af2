/*
 * Shows the carpenter count as a localized fraction of zero idle carpenters over the city's
 * maximum, and disables its buttons whenever it closes.
 */
using UnityEngine;


using TeldaRel.Localize;

using Landetix.GameComponent.City;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.City;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 暇な棟梁が居ない旨を示すダイアログクラス。
    /// </summary>
    public class NoLeisureCarpenterDialog : DisableButtonDialog
    {
        // 棟梁の数のラベル。
        [SerializeField] private UILabel iconNum;

        // ボタンの無効化。
        [SerializeField] private ButtonDisabler buttonDisabler;

        /// <summary>
        /// 棟梁の数を更新。
        /// </summary>
        public void UpdateIconNum()
        {
            CityModel cityModel = ModelFacade.Get<CityModel>();
            // Zero is fixed as the numerator because CanNotConstruct opens this dialog only when
            // no carpenter is idle.
            this.iconNum.text = Text.Get("fraction", 0, cityModel.MaxCarpenter());
        }

        /// <summary>
        /// ダイアログのクローズ。
        /// </summary>
        public override void Close()
        {
            // Overriding Close means every close path disables the buttons before the base close
            // runs.
            this.DisableAllButtons();
            base.Close();
        }
    }
}
