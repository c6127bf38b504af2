/*
 * A list cell for one facility build option. Initialize stores the model and fills the name,
 * description and icon. It then shows either the new-build panel with coin, lumber and time costs,
 * or the rebuild panel with level and storage ID. A click is forwarded through OnClickCallback,
 * which defaults to an empty handler so clicking before a handler is assigned does nothing. The
 * owning list reads Model and Button back from the cell.
 */
using System;
using UnityEngine;
using Landetix.Model.City;
using Landetix.Model;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設建築セル.
    /// </summary>
    public class FacilityBuildCell : GameBehaviour
    {
        /// <summary>
        /// ボタン参照.
        /// </summary>
        [SerializeField]
        private UIButton button = null;

        /// <summary>
        /// ボタン参照.
        /// </summary>
        public UIButton Button
        {
            get
            {
                return button;
            }
            private set
            {
                button = value;
            }
        }

        /// <summary>
        /// アイコン参照.
        /// </summary>
        [SerializeField]
        private FacilityIcon facilityIcon = null;

        /// <summary>
        /// 名前ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel nameLabel = null;

        /// <summary>
        /// 金貨ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel coinLabel = null;

        /// <summary>
        /// 木材ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel lumberLabel = null;

        /// <summary>
        /// 時間ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel timeLabel = null;

        /// <summary>
        /// 説明ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel descriptionLabel = null;

        /// <summary>
        /// レベルラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel levelLabel = null;

        /// <summary>
        /// 倉庫IDラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel storageIDLabel = null;

        /// <summary>
        /// 新規建築表示ルート参照.
        /// </summary>
        [SerializeField]
        private GameObject newBuildRoot = null;

        /// <summary>
        /// リビルド表示ルート参照.
        /// </summary>
        [SerializeField]
        private GameObject reBuildRoot = null;

        /// <summary>
        /// モデル取得.
        /// </summary>
        public FacilityBuildModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="model">モデル.</param>
        public void Initialize(FacilityBuildModel model)
        {
            // Model has to be stored here because the list popup reads cell.Model when the cell is
            // clicked to decide between build and rebuild details.
            this.Model = model;

            int facilityID = this.Model.FacilityID;
            int facilityLevel = this.Model.FacilityLevel;

            nameLabel.text = this.Model.Name;
            descriptionLabel.text = this.Model.Description;

            // The icon uses the model's own level here, while the type cell and detail popup
            // always use level 1.
            facilityIcon.SetFacility(facilityID, facilityLevel);

            // リビルドじゃなかったら大丈夫
            if(model.IsRebuild == false)
            {
                // Costs and time are shown as plain integer strings. Only the visible panel's
                // labels are filled, so the hidden panel's labels keep their prefab text.
                coinLabel.text = this.Model.LevelUpMoneyCost.ToString();
                lumberLabel.text = this.Model.LevelUpMaterialCost.ToString();
                timeLabel.text = this.Model.LevelUpTime.ToString();
                reBuildRoot.SetActive(false);
                newBuildRoot.SetActive(true);
            }
            else
            {
                // Only in rebuild mode are the level and storage ID labels written. The level
                // string goes through CityUITools before display, while the storage ID is shown as
                // a raw integer.
                levelLabel.text = CityUITools.NumericStringHalfToFull(facilityLevel.ToString());
                storageIDLabel.text = model.FacilityStorageID.ToString();
                reBuildRoot.SetActive(true);
                newBuildRoot.SetActive(false);
            }
        }

        /// <summary>
        /// クリック時コールバック.
        /// </summary>
        public Action<FacilityBuildCell> OnClickCallback = (a) => { };

        /// <summary>
        /// クリック時処理.
        /// </summary>
        public void OnClick()
        {
            // Passes this cell rather than the model, so the handler can also reach Button and
            // Model.
            OnClickCallback(this);
        }
    }
}
