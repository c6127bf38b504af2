/*
 * A confirmation popup for constructing a new facility. The caller sets the facility panel and
 * city controller and calls Initialize, which fills the labels, the parameter grid and the cost
 * requirements, and registers the build button as a tutorial mask target. OnClickedBuild checks
 * the build limit, then the construction conditions, then carpenter availability, and picks the
 * OnDialogClosed handler to run before closing. That handler reports back through
 * OnDialogClosedYes or OnDialogClosedNo and may hand off to CityController. Close and Back both
 * reset the carpenter item in the header.
 */
using System;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using static Landetix.GameComponent.Hud.Header;
using Landetix.GameComponent.Tutorial;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model;
using Landetix.Model.City;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設建築詳細ポップアップ.
    /// </summary>
    public class FacilityBuildDetailPopup : CityDialogBase
    {
        /// <summary>
        /// 施設アイコン参照.
        /// </summary>
        [SerializeField]
        private FacilityIcon facilityIcon = null;

        /// <summary>
        /// 施設パラメーターグリッド（アイコン配置版）.
        /// </summary>
        [SerializeField]
        private FacilityParameterGrid parameterGrid = null;


        /// <summary>
        /// 処理時間参照.
        /// </summary>
        [SerializeField]
        private UILabel timeLabel = null;


        /// <summary>
        /// 金貨ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel moneyLabel = null;

        /// <summary>
        /// 木材ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel materialLabel = null;


        /// <summary>
        /// タイトルラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel titleLabel = null;

        /// <summary>
        /// 説明ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel descriptionLabel = null;

        /// <summary>
        /// 建築数ラベル参照.
        /// </summary>
        [SerializeField]
        private UILabel buildCountLabel = null;


        /// <summary>
        /// 決定ボタン参照.
        /// </summary>
        [SerializeField]
        private UIButton buildButton = null;

        [SerializeField]
        private GameObject imageRoot = null;

        [SerializeField]
        private GameObject requirementsRoot = null;

        [SerializeField]
        private GameObject parametersRoot = null;

        [SerializeField]
        private Transform imageTransform4Params = null;

        [SerializeField]
        private Transform requirementsTransform4Params = null;

        [SerializeField]
        private Transform parametersTransform4Params = null;

        [SerializeField]
        private UITexture backgroundTexture = null;


        /// <summary>
        /// 施設パネル参照.
        /// </summary>
        private FacilityPanel facilityPanel = null;

        /// <summary>
        /// オーバーレイコントローラー参照.
        /// </summary>
        private OverlayEffectController overlayController = null;

        /// <summary>
        /// シティコントローラー参照.
        /// </summary>
        private CityController cityController = null;

        /// <summary>
        /// シティモデル参照.
        /// </summary>
        private CityModel cityModel = null;

        /// <summary>
        /// 施設建築モデル参照.
        /// </summary>
        private FacilityBuildModel facilityBuildModel = null;

        //-------------------------------------------------------------------------------------
        // public メソッド
        //-------------------------------------------------------------------------------------

        /// <summary>
        /// OnDialogClosedYesコールバック.
        /// </summary>
        public Action OnDialogClosedYes = () => { };

        /// <summary>
        /// OnDialogClosedNoコールバック.
        /// </summary>
        public Action OnDialogClosedNo = () => { };

        //-------------------------------------------------------------------------------------
        // protected メソッド
        //-------------------------------------------------------------------------------------

        private void Start()
        {
            LoadAssets();
        }

        /// <summary>
        /// アセットを読み込む.
        /// </summary>
        private void LoadAssets()
        {
            // The background texture is optional; when the reference is unset, the prefab's
            // texture is left alone.
            if (backgroundTexture != null)
            {
                string path = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.Medium1);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
            }
        }

        /// <summary>
        /// 施設パネルのセット
        /// </summary>
        public void SetFacilityPanel(FacilityPanel facilityPanel)
        {
            this.facilityPanel = facilityPanel;
        }

        /// <summary>
        /// シティコントローラーのセット
        /// </summary>
        public void SetCityController(CityController cityController)
        {
            this.cityController = cityController;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize(FacilityBuildModel facilityBuildModel)
        {
            // cityModel is fetched only here, and both SetBuildRequirements and OnClickedBuild
            // read it, so Initialize must run before either.
            cityModel = ModelFacade.Get<CityModel>();

            this.facilityBuildModel = facilityBuildModel;

            int facilityID = facilityBuildModel.FacilityID;

            titleLabel.text = this.facilityBuildModel.Name;
            descriptionLabel.text = this.facilityBuildModel.Description;
            // Shows built count over maximum; for example, 2 built with a maximum of 5 gives
            // "2/5".
            buildCountLabel.text = string.Format("{0}/{1}", this.cityModel.GetFacilityBuildCount(facilityID), this.facilityBuildModel.BuildMaxCount);

            // A new build always shows the level 1 icon.
            facilityIcon.SetFacility(facilityID, 1);

            // 建築条件を使用するのでマスターはLv1ではなくNext
            // 施設建築の場合次レベルは無いはず
            SetBuildRequirements(this.facilityBuildModel.FacilityLevelMasterEntry);

            parameterGrid.GenerateGrid(
                this.facilityBuildModel.FacilityMasterEntry,
                null,
                this.facilityBuildModel.FacilityLevelMasterEntry,
                false,
                false
                );

            // パラメーターの数に応じてアンカーを調整.
            if (parameterGrid.NumParams > 2)
            {
                imageRoot.transform.localPosition = imageTransform4Params.localPosition;
                requirementsRoot.transform.localPosition = requirementsTransform4Params.localPosition;
                parametersRoot.transform.localPosition = parametersTransform4Params.localPosition;
            }

            TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.FacilitySelectionConfirmSelection, buildButton.gameObject);

            // This is the default close handler. Any close that doesn't pass through the failure
            // branches of OnClickedBuild ends up here.
            this.OnDialogClosed = OnDialogClosedCanConstruction;
        }

        /// <summary>
        /// 決定が押された時の処理.
        /// </summary>
        public void OnClickedBuild()
        {
            int facilityID = this.facilityBuildModel.FacilityID;
            FacilityLevelMasterEntry facilityLevelMaster = this.facilityBuildModel.FacilityLevelMasterEntry;
            bool isBuildFacilityMax = this.cityModel.IsBuildFacilityMax(facilityID);
            // At the build limit the click does nothing and the popup stays open.
            if(isBuildFacilityMax)
            {
                return;
            }

            // Any status other than None blocks construction.
            bool canNotConstructionStatus = CanNotConstruct.GetCanNotConstructionStatus(facilityLevelMaster) != CanNotConstructStatus.None;
            bool notEnoughCarpenter = !this.cityModel.CanUseCarpenter();

            // Failed conditions take priority over a carpenter shortage. Each failure branch swaps
            // the close handler before ConfirmedClose, so the matching follow-up runs once the
            // popup has closed.
            if(canNotConstructionStatus)
            {
                // 施設建築条件を満たしていない時
                this.OnDialogClosed = OnDialogClosedCanNotConstruction;
                ConfirmedClose();
                return;
            }
            else if(notEnoughCarpenter)
            {
                // 棟梁数が足りない時
                this.OnDialogClosed = OnDialogClosedNotEnoughCarpenter;
                ConfirmedClose();
                return;
            }
            else
            {
                // 施設建築実行.
                this.facilityPanel.BuildFacility(facilityBuildModel.FacilityID);
                TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.OnClickBuildConfirm, null);
                ConfirmedClose();
            }
        }

        public override void Close()
        {
            base.Close();
            // Resets the carpenter header item that FacilityBuildListPopup highlights when it
            // opens this popup.
            HudManager.Header.ResetObject(ObjectType.Carpenter);
        }

        public override void Back()
        {
            base.Back();
            HudManager.Header.ResetObject(ObjectType.Carpenter);
        }

        /// <summary>
        /// 建築条件を設定する.
        /// </summary>
        /// <param name="facilityLevelMaster">施設建築マスター.</param>
        private void SetBuildRequirements(FacilityLevelMasterEntry facilityLevelMaster)
        {
            // LevelUpTime is read as seconds; for example, 90 becomes a TimeSpan of 1 minute 30
            // seconds before formatting.
            var timeSpan = new TimeSpan(0, 0, facilityLevelMaster.LevelUpTime);

            timeLabel.text = CityUITools.FormattedShortTimeString(timeSpan);

            // Each cost label gets an NGUI colour tag: black when the player has at least the
            // cost, red otherwise. For example, Money 500 against a cost of 800 gives a red "800".
            string moneyColorString = cityModel.UserModel.Money >= facilityLevelMaster.LevelUpMoneyCost ? GameColor.Hex.Black : GameColor.Hex.Red;
            moneyLabel.text = "[" + moneyColorString + "]" + facilityLevelMaster.LevelUpMoneyCost;
            
            string materialColorString = cityModel.UserModel.Material >= facilityLevelMaster.LevelUpMaterialCost ? GameColor.Hex.Black : GameColor.Hex.Red;
            materialLabel.text = "[" + materialColorString + "]" + facilityLevelMaster.LevelUpMaterialCost;
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Lets the tutorial advance to its step for the opened selection detail.
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.OnOpenSelectionDetail, null);
        }

        private void OnDialogClosedCanConstruction()
        {
            // The result depends on the inherited confirmedClose flag; in this class a successful
            // build closes through ConfirmedClose.
            if (confirmedClose)
            {
                this.OnDialogClosedYes();
            }
            else
            {
                this.OnDialogClosedNo();
            }
        }

        private void OnDialogClosedCanNotConstruction()
        {
            // Yes is reported first, so the owning list closes as confirmed, and only then does
            // the city controller show why construction is impossible for this level entry.
            this.OnDialogClosedYes();
            FacilityLevelMasterEntry facilityLevelMaster = this.facilityBuildModel.FacilityLevelMasterEntry;
            this.cityController.CanNotConstruct(facilityLevelMaster);
        }

        private void OnDialogClosedNotEnoughCarpenter()
        {
            // After reporting Yes, the city controller starts the carpenter hiring flow, given the
            // panel and facility ID it needs to resume the build.
            this.OnDialogClosedYes();
            int facilityID = this.facilityBuildModel.FacilityID;
            this.cityController.EmployCarpenter(EmployCarpenterMessageMode.NotEnoughCarpenter, facilityPanel, facilityID);
        }
    }
}
