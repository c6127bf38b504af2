/*
 * Shows the details of one facility that can be rebuilt and lets the player confirm the rebuild.
 * Initialize fills the title, icon, level, description, build count and parameter grid from a
 * FacilityBuildModel. It also installs a close handler that calls OnDialogClosedYes or
 * OnDialogClosedNo depending on whether the close was confirmed. OnClickRebuildButton either
 * rebuilds through the facility panel from SetFacilityPanel or, at the build maximum, swaps the
 * close handler so the city controller is told the facility cannot be built. The Yes and No
 * callbacks default to empty actions, so they can be called even when the opener never sets them.
 */
using UnityEngine;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.Model.City;
using Landetix.Model;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設作り直し詳細ポップアップ.
    /// </summary>
    public class FacilityRebuildDetailPopup : CityDialogBase
    {
        /// <summary>
        /// 施設アイコン.
        /// </summary>
        [SerializeField]
        private FacilityIcon facilityIcon;

        /// <summary>
        /// タイトルラベル.
        /// </summary>
        [SerializeField]
        private UILabel titleLabel;

        /// <summary>
        /// レベルラベル.
        /// </summary>
        [SerializeField]
        private UILabel levelLabel;

        /// <summary>
        /// レベル値ラベル.
        /// </summary>
        [SerializeField]
        private UILabel levelValueLabel;

        /// <summary>
        /// 施設の説明ラベル.
        /// </summary>
        [SerializeField]
        private UILabel descriptionLabel;

        /// <summary>
        /// 建築可能数ラベル.
        /// </summary>
        [SerializeField]
        private UILabel buildCountLabel;

        /// <summary>
        /// ステータスアップの数値表示プレハブ.
        /// </summary>
        [SerializeField]
        private GameObject cityNextFacilityPrefab;

        /// <summary>
        /// ステータスパラメータグリッド.
        /// </summary>
        [SerializeField]
        private FacilityParameterGrid parameterGrid;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合のパネルスタート位置.
        /// </summary>
        [SerializeField]
        private GameObject imageRoot;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合に必要なもの.
        /// </summary>
        [SerializeField]
        private GameObject requirementsRoot;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合に必要なもの.
        /// </summary>
        [SerializeField]
        private GameObject parametersRoot;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合のパネルスタート位置.
        /// </summary>
        [SerializeField]
        private Transform imageTransform4Params;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合に必要なもの.
        /// </summary>
        [SerializeField]
        private Transform requirementsTransform4Params;

        /// <summary>
        /// ステータスパラメータグリッド4つ分の場合に必要なもの.
        /// </summary>
        [SerializeField]
        private Transform parametersTransform4Params;

        /// <summary>
        /// 施設レベル色.
        /// </summary>
        [SerializeField]
        private Color facilityLevelColorDefault;

        /// <summary>
        /// 施設レベル色(レベル上昇時).
        /// </summary>
        [SerializeField]
        private Color facilityLevelColorMax;

        /// <summary>
        /// バックグラウンドテクスチャ.
        /// </summary>
        [SerializeField]
        private UITexture backgroundTexture;

        /// <summary>
        /// 施設パネル.
        /// </summary>
        private FacilityPanel facilityPanel;

        /// <summary>
        /// オーバーレイ.
        /// </summary>
        private OverlayEffectController overlayController;

        /// <summary>
        /// シティ.
        /// </summary>
        private CityController cityController;

        /// <summary>
        /// ポップアップ閉じた(はい)時.
        /// </summary>
        public System.Action OnDialogClosedYes = () => { };

        /// <summary>
        /// ポップアップ閉じた(いいえ)時.
        /// </summary>
        public System.Action OnDialogClosedNo = () => { };

        /// <summary>
        /// 施設作り直し情報.
        /// </summary>
        private FacilityBuildModel facilityBuildModel;
        
        /// <summary>
        /// 初期化.
        /// </summary>
        private void Start()
        {
            LoadAssets();
        }

        /// <summary>
        /// リソースのロード.
        /// </summary>
        private void LoadAssets()
        {
            // The background texture is optional. When it is assigned, the normal popup background
            // is fetched from the cached resource manager by its path.
            if (backgroundTexture != null)
            {
                string path = Library.Resource.Path.Common.PopupBGPath(Library.Resource.Path.Common.EPopupBG.PopupBG_Normal);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
            }
        }

        /// <summary>
        /// 施設パネルのセッター.
        /// </summary>
        /// <param name="facilityPanel">施設パネル.</param>
        public void SetFacilityPanel(FacilityPanel facilityPanel)
        {
            this.facilityPanel = facilityPanel;
        }

        /// <summary>
        /// シティコントローラのセッター.
        /// </summary>
        /// <param name="cityController">シティコントローラ.</param>
        public void SetCityController(CityController cityController)
        {
            this.cityController = cityController;
        }

        /// <summary>
        /// 施設データから初期化.
        /// </summary>
        /// <param name="facilityBuildModel">施設データ.</param>
        public void Initialize(FacilityBuildModel facilityBuildModel)
        {
            this.facilityBuildModel = facilityBuildModel;

            CityModel cityModel = ModelFacade.Get<CityModel>();

            int facilityId = facilityBuildModel.FacilityID;

            // Both level labels start with the default color at the bottom of their gradient.
            levelLabel.gradientBottom = facilityLevelColorDefault;
            levelValueLabel.gradientBottom = facilityLevelColorDefault;

            titleLabel.text = facilityBuildModel.Name;

            facilityIcon.SetFacility(facilityBuildModel.FacilityID, facilityBuildModel.FacilityLevel);

            // The level number goes through CityUITools.NumericStringHalfToFull before it is
            // displayed.
            levelValueLabel.text = CityUITools.NumericStringHalfToFull(facilityBuildModel.FacilityLevel.ToString());

            parameterGrid.GenerateGrid(this.facilityBuildModel.FacilityMasterEntry, null, 
                                       this.facilityBuildModel.FacilityLevelMasterEntry, false, true);

            // More than two parameters moves the image, requirements and parameter roots to the
            // four-parameter layout positions. For example, three parameters use that layout,
            // while two keep the prefab positions.
            if (parameterGrid.NumParams > 2)
            {
                imageRoot.transform.localPosition = imageTransform4Params.localPosition;
                requirementsRoot.transform.localPosition = requirementsTransform4Params.localPosition;
                parametersRoot.transform.localPosition = parametersTransform4Params.localPosition;
            }

            descriptionLabel.text = facilityBuildModel.Description;

            // Shows the built count over the maximum; for example, two built with a maximum of
            // three reads "2/3".
            buildCountLabel.text = string.Format("{0}/{1}", cityModel.GetFacilityBuildCount(facilityId)
                                                 , facilityBuildModel.BuildMaxCount);

            // A close with confirmedClose true goes to OnDialogClosedYes, and any other close goes
            // to OnDialogClosedNo.
            OnDialogClosed = () =>
            {
                if (this.confirmedClose == true)
                {
                    OnDialogClosedYes();
                }
                else
                {
                    OnDialogClosedNo();
                }
            };
        }

        /// <summary>
        /// 作り直しボタン押下.
        /// </summary>
        public void OnClickRebuildButton()
        {
            int facilityId = this.facilityBuildModel.FacilityID;
            CityModel cityModel = ModelFacade.Get<CityModel>();

            // At the build maximum, the handler from Initialize is replaced before closing, so the
            // close runs OnDialogClosedCanNotConstruction instead. Otherwise the rebuild runs and
            // then the dialog closes.
            bool isBuildFacilityMax = cityModel.IsBuildFacilityMax(facilityId);
            
            if (isBuildFacilityMax == true)
            {
                OnDialogClosed = OnDialogClosedCanNotConstruction;
                ConfirmedClose();
            }
            else
            {
                RebuldFacility();
            }
        }

        /// <summary>
        /// 施設作り直し実施.
        /// </summary>
        private void RebuldFacility()
        {
            // The rebuild is keyed by the facility's storage ID, not its facility ID, and it needs
            // the facility panel to have been set.
            facilityPanel.RebuildFacility(facilityBuildModel.FacilityStorageID);
            ConfirmedClose();
        }

        /// <summary>
        /// ポップアップ閉じた時の処理(建造不可の場合).
        /// </summary>
        private void OnDialogClosedCanNotConstruction()
        {
            // The Yes callback runs first, so the opener handles this like a confirmed close. Then
            // the city controller receives the level master entry for the facility that could not
            // be built.
            OnDialogClosedYes();

            var level = facilityBuildModel.FacilityLevelMasterEntry;
            cityController.CanNotConstruct(level);
        }
    }
}
