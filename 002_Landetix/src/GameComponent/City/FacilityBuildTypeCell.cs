/*
 * A list cell for a facility type. Initialize shows the name, description, a level 1 icon and a
 * built-over-max count coloured by whether the model can be built. When it can't be built, the
 * cannot-build overlay appears and the button is disabled. Clicks go through OnClickCallback,
 * which defaults to an empty handler.
 */
using System;
using UnityEngine;
using Landetix.Model.City;
using Landetix.Model;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設ビルドタイプセル.
    /// </summary>
    public class FacilityBuildTypeCell : GameBehaviour
    {
        /// <summary>
        /// ボタン参照.
        /// </summary>
        [SerializeField]
        private UIButton button = null;

        [SerializeField]
        private GameObject cannotBuildUIRoot = null;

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
        /// 建築数ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel buildCount = null;

        /// <summary>
        /// 説明ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel descriptionLabel = null;

        /// <summary>
        /// 施設ビルドタイプカラー.
        /// </summary>
        [SerializeField]
        private Color availableColor;

        /// <summary>
        /// 施設ビルドタイプカラー.
        /// </summary>
        [SerializeField]
        private Color unavailableColor;

        /// <summary>
        /// モデル取得.
        /// </summary>
        public FacilityBuildTypeModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="model">モデル.</param>
        public void Initialize(FacilityBuildTypeModel model)
        {
            this.Model = model;

            // NGUIText.EncodeColor gives a hex colour string that is wrapped in brackets to form
            // an NGUI colour tag placed before the count.
            string availableColorHex = string.Format("[{0}]", NGUIText.EncodeColor(availableColor));
            string unavailableColorHex = string.Format("[{0}]", NGUIText.EncodeColor(unavailableColor));

            int facilityID = this.Model.FacilityID;
            var cityModel = ModelFacade.Get<CityModel>();

            nameLabel.text = this.Model.Name;
            descriptionLabel.text = this.Model.Description;

            facilityIcon.SetFacility(facilityID, 1);
            bool canBuild = model.CanBuild;

            if (canBuild == false)
            {
                // For example, 2 built with a maximum of 5 gives the count "2/5" preceded by the
                // unavailable colour tag.
                buildCount.text = string.Format("{0}{1}/{2}", unavailableColorHex, cityModel.GetFacilityBuildCount(facilityID), this.Model.BuildMaxCount);
            }
            else
            {
                buildCount.text = string.Format("{0}{1}/{2}", availableColorHex, cityModel.GetFacilityBuildCount(facilityID), this.Model.BuildMaxCount);
            }

            // The overlay and the button's enabled state both follow the same CanBuild flag, so a
            // disabled cell always shows the overlay.
            cannotBuildUIRoot.SetActive(!canBuild);
            button.isEnabled = canBuild;
        }

        /// <summary>
        /// クリック時コールバック.
        /// </summary>
        public Action<FacilityBuildTypeCell> OnClickCallback = (a) => { };

        /// <summary>
        /// クリック時処理.
        /// </summary>
        public void OnClick()
        {
            OnClickCallback(this);
        }
    }
}
