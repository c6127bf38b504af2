/*
 * Shows the city's maximum carpenter count and closes when its confirm button is pressed,
 * disabling its buttons first so they cannot be pressed again while it closes.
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
    /// 最大数の棟梁を抱えてるダイアログクラス。
    /// </summary>
    public class MaxCarpenterDialog : DisableButtonDialog
    {
        // 棟梁の最大数値。
        [SerializeField] private UILabel maxCarpenterNum;

        // ボタンの無効化。
        [SerializeField] private ButtonDisabler buttonDisabler;

        /// <summary>
        /// 棟梁の最大数を表示する。
        /// </summary>
        public void Initialize()
        {
            CityModel cityModel = ModelFacade.Get<CityModel>();
            // The count comes straight from CityModel.MaxCarpenter at the moment Initialize is
            // called.
            this.maxCarpenterNum.text = cityModel.MaxCarpenter().ToString();
        }

        /// <summary>
        /// 確認ボタンが押された時の処理。
        /// </summary>
        public void OnConfirmButtonClick()
        {
            this.DisableAllButtons();
            this.Close();
        }
    }
}
