/*
 * Shows a detail popup for one city facility: its name, icon, level, description and a parameter
 * grid, plus a live stock timer for resource producers. Initialize must be called with master
 * data, the current level entry, the player's facility record and the city controller. It decides
 * whether the facility is a producer, picks the grid, flags max level and turns on per-frame timer
 * updates. The facility-list button hides this popup, creates the list prefab beside it, and shows
 * this popup again when the list closes. A touch guard keyed on the class name blocks input while
 * the hide runs.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model;
using Landetix.Model.City;
using System;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    //============================================================================
    /// <summary>
    /// 施設詳細ポップアップ
    /// </summary>
    public class FacilityDetailPopup : CityDialogBase
    {

        #region プロパティ
        [SerializeField]
        private UIButton unlockPopupButton;

        [SerializeField]
        private FacilityIcon facilityIcon;

        [SerializeField]
        private UISprite maxImage;

        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel levelLabel;

        [SerializeField]
        private UILabel levelValueLabel;

        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
        private GameObject cityNextFacilityPrefab;

        // パラメーター
        [SerializeField]
        private FacilityParameterGrid parameterGridDefault;

        // パラメーター(生産施設用)
        [SerializeField]
        private FacilityParameterGrid parameterGridGenerator;

        [SerializeField]
        private GameObject constructingRoot;

        [SerializeField]
        private GameObject resourceFullRoot;

        [SerializeField]
        private GameObject resourceNotFullRoot;

        [SerializeField]
        private UILabel resourceTimeRemainingLabel;

        [SerializeField]
        private Color facilityLevelColorDefault;

        [SerializeField]
        private Color facilityLevelColorMax;

        #endregion

        #region 非パブリック変数



        [SerializeField]
        private UITexture backgroundTexture;

        /// <summary>
        /// True for MoneyMaker and MaterialMaker types. It selects the generator grid and the
        /// resource timer views.
        /// </summary>
        private bool isResourceFacility;
        /// <summary>
        /// Turned on in Initialize only for producers that are not under construction. Nothing in
        /// this class turns it off, so Update refreshes the timer every frame from then on.
        /// </summary>
        private bool updateResourceDisplay;
        private FacilityMasterEntry facilityMaster;
        private FacilityLevelMasterEntry facilityLevelMaster;
        private UserFacilityDataEntry facilityPanelInfo;
        /// <summary>
        /// Supplies the UI root used to anchor the facility list, so Initialize must run before
        /// OnFacilityListClicked.
        /// </summary>
        private CityController cityController;
        #endregion

        #region パブリック関数

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            LoadAssets();
        }


        // 背景テクスチャ読み込み
        private void LoadAssets()
        {
            if (backgroundTexture != null)
            {
                string path = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.Facility);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
            }
        }

        /// <summary>
        /// 施設一覧ボタンのクリック時の処理
        /// </summary>
        public void OnFacilityListClicked()
        {
            // Without a prefab, the method logs a warning and returns before taking any touch
            // guard, so input is never left blocked.
            if (cityNextFacilityPrefab == null)
            {
                Debug.LogWarning("cityNextFacilityPrefab is null");
                return;
            }

            // タッチガード
            var touchGuardKey = this.GetType().Name;
            // The same type-name key is used to guard and to unguard. The guard is released at the
            // start of the hide callback, once the popup has finished hiding.
            TouchGuardManager.Guard(touchGuardKey);

            // 現在の画面を閉じる
            Hide(() =>
            {
                // タッチガードの解除
                TouchGuardManager.Unguard(touchGuardKey);

                // 施設一覧ポップアップGameObjectのインスタンスを生成する
                GameObject instance = GameObject.Instantiate(cityNextFacilityPrefab) as GameObject;
                // The list is placed under this popup's parent and its local transform is reset,
                // so it appears at the same origin and scale. SetLayer copies this popup's layer
                // to the list.
                instance.transform.parent = this.gameObject.transform.parent.transform;
                instance.transform.localScale = Vector3.one;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(instance, this.gameObject.layer);

                // 施設一覧ポップアップを表示する
                var nextFacility = instance.GetComponent<GameDialogBase>();
                nextFacility.SetAnchor(cityController.UIRootTransform);
                nextFacility.LateOpen();
                // This popup is only hidden, not destroyed, so it can be shown again when the list
                // dialog closes.
                nextFacility.OnDialogClosed += () =>
                {
                    // 自身を再表示する
                    Show();
                };
            });
        }

        // 施設詳細ポップアップを初期化する
        public void Initialize(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry facilityLevelMaster, UserFacilityDataEntry panelInfo, CityController cityController)
        {
            this.facilityMaster = facilityMaster;
            this.facilityLevelMaster = facilityLevelMaster;
            this.facilityPanelInfo = panelInfo;
            this.cityController = cityController;

            var cityModel = ModelFacade.Get<CityModel>();
            // Looks up the level after the player's current one. A null result means there is no
            // next level, so the facility counts as maxed; e.g. a level 10 facility with no level
            // 11 entry shows the max image and uses the max colors.
            var sucheFacilityLevel = cityModel.GetFacilityLevelMasterData(this.facilityMaster.FacilityID, this.facilityPanelInfo.FacilityLevel + 1);

            // 生産施設かどうか
            switch (facilityMaster.FacilityType)
            {
            case FacilityMasterEntry.Type.MoneyMaker:
            case FacilityMasterEntry.Type.MaterialMaker:
                isResourceFacility = true;
                break;
            default:
                isResourceFacility = false;
                break;
            }

            // アップグレード中なら、建設中の表示にする
            if (panelInfo.CurrentState == FacilityState.building)
            {
                constructingRoot.SetActive(true);
                resourceFullRoot.SetActive(false);
                resourceNotFullRoot.SetActive(false);
            }
            else
            {
                constructingRoot.SetActive(false);

                if (isResourceFacility)
                {
                    // Run once right away so the gauge is correct before the first Update.
                    UpdateResourceTimer();
                    updateResourceDisplay = true;
                }
                else
                {
                    resourceFullRoot.SetActive(false);
                    resourceNotFullRoot.SetActive(false);
                }
            }

            if (sucheFacilityLevel == null)
            {
                maxImage.gameObject.SetActive(true);
                this.levelLabel.gradientBottom = facilityLevelColorMax;
                this.levelValueLabel.gradientBottom = facilityLevelColorMax;
            }
            else
            {
                maxImage.gameObject.SetActive(false);
                this.levelLabel.gradientBottom = facilityLevelColorDefault;
                this.levelValueLabel.gradientBottom = facilityLevelColorDefault;
            }

            // 画面の更新
            this.titleLabel.text = this.facilityMaster.Name;
            this.facilityIcon.SetFacility(this.facilityMaster.FacilityID, this.facilityLevelMaster.Level);

            this.levelValueLabel.text = CityUITools.NumericStringHalfToFull(panelInfo.FacilityLevel.ToString());

            // Producers use the generator grid and all other types use the default grid. Only the
            // grid in use is shown.
            if (isResourceFacility)
            {
                parameterGridGenerator.gameObject.SetActive(true);
                parameterGridDefault.gameObject.SetActive(false);
                parameterGridGenerator.GenerateGrid(this.facilityMaster, this.facilityLevelMaster, null, false, false);
            }
            else
            {
                parameterGridDefault.gameObject.SetActive(true);
                parameterGridGenerator.gameObject.SetActive(false);
                parameterGridDefault.GenerateGrid(this.facilityMaster, this.facilityLevelMaster, null, false, false);
            }

            this.descriptionLabel.text = this.facilityMaster.Description;

            // The unlock button is hidden for any facility that is not the castle, and nothing
            // here shows it again.
            if ( !CityModel.IsCastle(this.facilityMaster.FacilityID)) {
                unlockPopupButton.gameObject.SetActive(false);
            }
        }

        // Update
        public void Update()
        {
            if (updateResourceDisplay)
            {
                UpdateResourceTimer();
            }
        }

        // リソースゲージ更新
        private void UpdateResourceTimer()
        {
            var stockAmount = CityModel.GetStockAmount(facilityPanelInfo, facilityLevelMaster);
            // Hours to fill = (MaxStock - stock) / GenerateSpeed, computed in ticks; e.g. MaxStock
            // 1000, stock 400 and speed 300 per hour give TicksPerHour * 600 / 300, which is 2
            // hours.
            var timeToMax = new System.TimeSpan(TimeSpan.TicksPerHour * (facilityLevelMaster.MaxStock - stockAmount) / facilityLevelMaster.GenerateSpeed);

            // A positive result counts as not full and shows the time left via FormatTimeLeft; a
            // zero or negative result, stock at or over MaxStock, shows the full view.
            if (timeToMax.Ticks > 0)
            {
                resourceNotFullRoot.SetActive(true);
                resourceFullRoot.SetActive(false);
                resourceTimeRemainingLabel.text = FormatTimeLeft(timeToMax);
            }
            else
            {
                resourceFullRoot.SetActive(true);
                resourceNotFullRoot.SetActive(false);
            }
        }

        // 残り時間を文字列で取得
        private string FormatTimeLeft(TimeSpan timeSpan)
        {
            // Builds text from days, hours and minutes and drops seconds. Once a larger unit has
            // been written, smaller units are always added and zero-padded; e.g. 1 day 3 h 5 min
            // gives 1 day, 03 hours, 05 minutes, and 2 h 0 min gives 2 hours, 00 minutes.
            string res = string.Empty;
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int min = timeSpan.Minutes;
            if (days > 0)
            {
                res += days + Text.Get("days");
            }
            if (hours > 0 || res != string.Empty)
            {
                res += res != string.Empty ? hours.ToString("D2") : hours.ToString();
                res += Text.Get("hours");
            }
            if (min > 0 || res != string.Empty)
            {
                res += res != string.Empty ? min.ToString("D2") : min.ToString();
                res += Text.Get("minutes");
            }
            // Anything under one minute would leave the text empty, so it is shown as 1 minute
            // instead.
            if (res == string.Empty)
            {
                res = 1.ToString() + Text.Get("minutes");
            }
            return res;
        }
        #endregion
    }

}
