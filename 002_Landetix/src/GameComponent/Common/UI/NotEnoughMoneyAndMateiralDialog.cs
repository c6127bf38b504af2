/*
 * Explains a money or material shortage for a facility level. SetContents chooses the title and
 * body by shortage status and writes both required costs. When only one resource is short, it
 * hides the other cost display and centers the remaining one. The battle button reports true
 * through OnButtonClickAction before closing, and every close disables the buttons first.
 */
using UnityEngine;

using System;

using TeldaRel.Localize;

using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 資金・素材が足りない旨を示すダイアログクラス
    /// </summary>
    public class NotEnoughMoneyAndMateiralDialog : DisableButtonDialog
    {
        // タイトルのラベル。
        [SerializeField]
        private UILabel title;

        // 本文のラベル。
        [SerializeField]
        private UILabel contents;

        // 必要な資金の表示。
        [SerializeField]
        private GameObject necessaryMoneyObj;

        // 必要な素材の表示。
        [SerializeField]
        private GameObject necessaryMaterialObj;

        // 必要な資金の数値。
        [SerializeField]
        private UILabel necessaryMoneyNum;

        // 必要な素材の数値。
        [SerializeField]
        private UILabel necessaryMaterialNum;

        // ボタンの無効化。
        public ButtonDisabler buttonDisabler;

        /// <summary>
        /// ボタンが押された時のコールバック。
        /// </summary>
        public Action<bool> OnButtonClickAction;

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="canNotConstructStatus">施設が作れなくなっている状況。</param>
        /// <param name="facilityLevelMaster">目的とするレベルの施設情報。</param>
        public void Initialize(CanNotConstructStatus canNotConstructStatus, FacilityLevelMasterEntry facilityLevelMaster)
        {
            // Only the three shortage statuses fit here, since SetContents indexes three-entry
            // arrays with the status value.
            this.SetContents(canNotConstructStatus, facilityLevelMaster);
        }

        /// <summary>
        /// 状況に応じた内容を設定する。
        /// </summary>
        /// <param name="canNotConstructStatus">施設が作れなくなっている状況。</param>
        /// <param name="facilityLevelMaster">目的とするレベルの施設情報。</param>
        private void SetContents(CanNotConstructStatus canNotConstructStatus, FacilityLevelMasterEntry facilityLevelMaster)
        {
            // タイトルを設定。
            string[] titleKeys = { "not_enough_money_material", "not_enough_money", "not_enough_material" };
            // The status's integer value picks the key, so NotEnoughMoneyAndMateiral,
            // NotEnoughMoney and NotEnoughMaterial must be 0, 1 and 2 for the titles to match. A
            // value outside 0 to 2 would index past the array.
            this.title.text = Text.Get(titleKeys[(int)canNotConstructStatus]);

            // 本文を設定。
            string[] msgKeys = { "not_enough_money_material_warning_msg", "not_enough_money_warning_msg", "not_enough_material_warning_msg" };
            // The message keys follow the same order as the title keys.
            this.contents.text = Text.Get(msgKeys[(int)canNotConstructStatus]);

            // 必要な資金と素材の数値を設定。
            this.necessaryMoneyNum.text = facilityLevelMaster.LevelUpMoneyCost.ToString();
            // Both costs are written every time; the switch below only decides which one stays
            // visible.
            this.necessaryMaterialNum.text = facilityLevelMaster.LevelUpMaterialCost.ToString();

            switch (canNotConstructStatus)
            {
                // 資金も素材も足りない場合はそのまま。
                case CanNotConstructStatus.NotEnoughMoneyAndMateiral:
                    // With both short, both displays keep their prefab positions.
                    break;

                // 資金が足りない場合は資金の位置を真ん中にする。
                case CanNotConstructStatus.NotEnoughMoney:
                    this.necessaryMaterialObj.SetActive(false);
                    // The material display is hidden and money moves to the local origin, which
                    // centers the single remaining cost.
                    this.necessaryMoneyObj.transform.localPosition = Vector3.zero;
                    break;

                // 資材が足らんは資材の位置を真ん中に求める。
                case CanNotConstructStatus.NotEnoughMaterial:
                    this.necessaryMoneyObj.SetActive(false);
                    // The mirror case: money is hidden and material is centered.
                    this.necessaryMaterialObj.transform.localPosition = Vector3.zero;
                    break;
            }
        }

        /// <summary>
        /// 戦場へボタンが押された時の処理。
        /// </summary>
        public void OnToBattleButtonClick()
        {
            this.DisableAllButtons();

            if (this.OnButtonClickAction != null)
            {
                // In CanNotConstruct, this true becomes the isToBattle value passed to its
                // callback.
                this.OnButtonClickAction(true);
            }

            // Close disables the buttons again, which has no further effect.
            this.Close();
        }

        /// <summary>
        /// ダイアログのクローズ。
        /// </summary>
        public override void Close()
        {
            this.DisableAllButtons();
            base.Close();
        }
    }
}
