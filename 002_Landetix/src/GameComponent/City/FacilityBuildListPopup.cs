/*
 * A scrollable list of buildable facilities for one facility panel. The caller injects the panel,
 * anchor parent, overlay and city controller; Initialize sets up close routing and the unlock
 * button, and PrepareOpen creates one FacilityBuildCell per eligible model. Clicking a cell hides
 * this popup under a touch guard and opens a build or rebuild detail popup. That popup's Yes
 * closes this list as confirmed, and its No shows the list again. The unlock button follows the
 * same hide-then-show pattern, and closing reports Back, Yes or No through three callbacks.
 */
using System;
using System.Collections;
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
    /// 施設ビルドリストポップアップ.
    /// </summary>
    public class FacilityBuildListPopup : CityDialogBase
    {
        /// <summary>
        /// 建築セルプレハブ参照.
        /// </summary>
        [SerializeField]
        private GameObject cellPrefab = null;

        /// <summary>
        /// スクロールビュー参照.
        /// </summary>
        [SerializeField]
        private UIScrollView scrollView = null;

        /// <summary>
        /// グリッド参照.
        /// </summary>
        [SerializeField]
        private UIGrid grid = null;

        /// <summary>
        /// The footer is shown only when the scroll view content needs vertical scrolling, decided
        /// one frame after Start.
        /// </summary>
        [SerializeField]
        private GameObject footerRoot = null;

        [SerializeField]
        private UIButton unlockPopupButton = null;

        [SerializeField]
        private GameObject facilityUnlockPopupPrefab = null;

        /// <summary>
        /// 建築詳細ポップアッププレハブ参照.
        /// </summary>
        [SerializeField]
        private GameObject facilityBuildDetailPopupPrefab = null;

        /// <summary>
        /// リビルド詳細ポップアッププレハブ参照.
        /// </summary>
        [SerializeField]
        private GameObject facilityRebuildDetailPopupPrefab = null;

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
        /// 施設選択可能モデル参照.
        /// </summary>
        private FacilityBuildTypeModel cityFacilitySelectModel = null;


        /// <summary>
        /// Set by Back before base.Back runs, so the close handler can report Back instead of Yes
        /// or No; Initialize resets it to false.
        /// </summary>
        private bool isBack;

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

        /// <summary>
        /// OnDialogClosedBackコールバック.
        /// </summary>
        public Action OnDialogClosedBack = () => { };

        /// <summary>
        /// 施設パネルのセット
        /// </summary>
        public void SetFacilityPanel(FacilityPanel facilityPanel)
        {
            this.facilityPanel = facilityPanel;
        }

        /// <summary>
        /// AnchorParentのセット
        /// </summary>
        public void SetAnchorParent(Transform anchorParent)
        {
            // The popup is reparented and its scale and position reset before anchoring, so the
            // widget anchor is measured against the new parent.
            this.transform.parent = anchorParent;
            this.transform.localScale = Vector3.one;
            this.transform.localPosition = Vector3.zero;

            this.gameObject.GetComponent<UIWidget>().SetAnchor(anchorParent.gameObject);
        }

        /// <summary>
        /// オーバーレイコントローラーのセット
        /// </summary>
        public void SetOverlayController(OverlayEffectController overlayController)
        {
            this.overlayController = overlayController;
        }

        /// <summary>
        /// シティコントローラーのセット
        /// </summary>
        public void SetCityController(CityController cityController)
        {
            this.cityController = cityController;
        }

        public void Initialize(FacilityBuildTypeModel cityFacilitySelectModel)
        {
            this.cityFacilitySelectModel = cityFacilitySelectModel;

            this.isBack = false;

            // Back takes precedence over the confirmed flag; otherwise confirmedClose chooses
            // between Yes and No.
            this.OnDialogClosed = () =>
            {
                if (this.isBack == true)
                {
                    this.OnDialogClosedBack();
                }
                else
                {
                    if (confirmedClose)
                    {
                        this.OnDialogClosedYes();
                    }
                    else
                    {
                        this.OnDialogClosedNo();
                    }
                }
            };


            var cityModel = ModelFacade.Get<CityModel>();
            // Looks up facilities still locked at the current main castle level; the unlock button
            // is disabled when there are none.
            var unlockTargetFacilities = cityModel.GetLockedFacilities(cityModel.GetMainCastleLevel());
            bool unlockButtonEnabled = unlockTargetFacilities.Count > 0;
            unlockPopupButton.isEnabled = unlockButtonEnabled;
        }

        /// <summary>
        /// 次の施設の存在を知らせるポップアップを開く.
        /// </summary>
        public void OpenNextFacilityPopup()
        {
            // The guard key is the class name, so Guard and Unguard pair up; input stays blocked
            // until the hide animation's callback runs.
            var touchGuardKey = GetType().Name;
            TouchGuardManager.Guard(touchGuardKey);

            // ポップアップを一旦隠し、ポップアップが閉じた段階で戻す.
            Hide(() =>
            {
                TouchGuardManager.Unguard(touchGuardKey);

                // The unlock popup becomes a sibling of this popup on the same layer. The added
                // close handler shows this list again when the unlock popup closes.
                var dialogObject = UnityEngine.Object.Instantiate(facilityUnlockPopupPrefab) as GameObject;
                
                dialogObject.transform.parent = (this.gameObject.transform.parent).transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject, this.gameObject.layer);

                var dialog = dialogObject.GetComponent<GameDialogBase>();
                dialog.SetAnchor(cityController.UIRootTransform);
                dialog.LateOpen(null);
                dialog.OnDialogClosed += () =>
                {
                    Show(null);
                };
            });
        }

        //-------------------------------------------------------------------------------------
        // private メソッド
        //-------------------------------------------------------------------------------------

        /// <summary>
        /// セルのクリックコールバック.
        /// </summary>
        /// <param name="cell">クリックされたセル.</param>
        private void OnClickCell(FacilityBuildCell cell)
        {
            // The same guard pattern as OpenNextFacilityPopup, so no second tap is taken while the
            // list hides.
            var touchGuardKey = GetType().Name;
            TouchGuardManager.Guard(touchGuardKey);

            // ポップアップを一旦隠し、ポップアップが閉じた段階で戻す.
            Hide(() =>
            {
                TouchGuardManager.Unguard(touchGuardKey);

                FacilityBuildModel model = cell.Model;

                if(model.IsRebuild == false)
                {
                    OnGoToBuildDetail(model);
                }
                else
                {
                    OnGoToRebuildDetail(model);
                }
            });
        }

        private void OnGoToBuildDetail(FacilityBuildModel model)
        {
            var dialogObject = UnityEngine.Object.Instantiate(facilityBuildDetailPopupPrefab) as GameObject;
            // When this popup has no parent, the detail popup keeps the prefab's transform and
            // layer.
            if (this.transform.parent != null)
            {
                dialogObject.transform.parent = (this.gameObject.transform.parent).transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject.gameObject, this.transform.parent.gameObject.layer);
            }

            // Anchoring to the overlay layer needs SetOverlayController to have been called
            // earlier.
            dialogObject.GetComponent<UIWidget>().SetAnchor(this.overlayController.OverlayLayer);
            FacilityBuildDetailPopup dialog = dialogObject.GetComponent<FacilityBuildDetailPopup>();

            // Initialize runs before LateOpen so the labels and grid are filled before display.
            // The Yes and No callbacks are assigned right after, replacing the detail popup's
            // empty defaults.
            dialog.Initialize(model);
            dialog.SetAnchor(cityController.UIRootTransform);
            dialog.SetFacilityPanel(this.facilityPanel);
            dialog.SetCityController(this.cityController);
            dialog.LateOpen(null);

            // ヘッダーの表示を一部ハイライトする
            HudManager.Header.HighlightObject(ObjectType.Carpenter);
            HudManager.Header.HighlightObject(ObjectType.MoneyAndMeterial);
            HudManager.Header.HighlightObject(ObjectType.MoneyAndMaterialContent);
            HudManager.Header.HighlightObject(ObjectType.Rank);

            dialog.OnDialogClosedYes = () => 
            { 
                // Closes this list as confirmed, which routes to OnDialogClosedYes through the
                // handler set in Initialize.
                ConfirmedClose();

                // ヘッダの表示を戻す
                HudManager.Header.ResetObject(ObjectType.Rank);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMaterialContent);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMeterial);
                HudManager.Header.ResetObject(ObjectType.Carpenter);
            };

            dialog.OnDialogClosedNo = () => 
            { 
                // Declining brings the hidden list back instead of closing it.
                Show(null);

                // ヘッダの表示を戻す
                HudManager.Header.ResetObject(ObjectType.Rank);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMaterialContent);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMeterial);
                HudManager.Header.ResetObject(ObjectType.Carpenter);
            };
        }

        private void OnGoToRebuildDetail(FacilityBuildModel model)
        {
            var dialogObject = UnityEngine.Object.Instantiate(facilityRebuildDetailPopupPrefab) as GameObject;
            if (this.transform.parent != null)
            {
                dialogObject.transform.parent = (this.gameObject.transform.parent).transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject.gameObject, this.transform.parent.gameObject.layer);
            }

            dialogObject.GetComponent<UIWidget>().SetAnchor(this.overlayController.OverlayLayer);
            FacilityRebuildDetailPopup dialog = dialogObject.GetComponent<FacilityRebuildDetailPopup>();

            dialog.Initialize(model);
            dialog.SetAnchor(cityController.UIRootTransform);
            dialog.SetFacilityPanel(this.facilityPanel);
            dialog.SetCityController(this.cityController);
            dialog.LateOpen(null);

            // The rebuild path highlights no header items, so it has nothing to reset.
            dialog.OnDialogClosedYes = () =>
            {
                ConfirmedClose();
            };

            dialog.OnDialogClosedNo = () =>
            {
                Show(null);
            };
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();
            this.StartCoroutine("InvalidateSelf");

            var cityFacilityModelList = this.cityFacilitySelectModel.FacilityBuildModelList;
            foreach (var cityFacilityModel in cityFacilityModelList)
            {
                // Facility IDs 1 and 100 never get a cell.
                if (cityFacilityModel.FacilityID == 1 || cityFacilityModel.FacilityID == 100)
                {
                    continue;
                }

                // Models that can't be built are left out entirely rather than shown disabled.
                if (!cityFacilityModel.CanBuild)
                {
                    continue;
                }

                var cellObject = UnityEngine.Object.Instantiate<GameObject>(cellPrefab);
                cellObject.transform.parent = grid.gameObject.transform;
                cellObject.transform.localScale = Vector3.one;


                FacilityBuildCell cell = cellObject.GetComponent<FacilityBuildCell>();
                // The click callback is wired before Initialize, so the cell is fully usable once
                // initialised.
                cell.OnClickCallback = OnClickCell;
                cell.Initialize(cityFacilityModel);

                // The facility 3 cell's button is registered as the tutorial's facility selection
                // mask target.
                if(cityFacilityModel.FacilityID == 3) {
                    TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.FacilitySelection, cell.Button.gameObject);
                }
            }

            // Grid layout and scroll position are recalculated once, after all cells have been
            // added.
            grid.Reposition();
            scrollView.ResetPosition();
        }

        private void Start()
        {
            grid.Reposition();
            scrollView.ResetPosition();
            // SetScrollParameters reads the scroll state only after waiting one frame.
            StartCoroutine(SetScrollParameters());
        }

        private IEnumerator SetScrollParameters()
        {
            // 1フレ余分に待たないとうまく座標を取れないため yield が必要.
            yield return null;
            // For example, content taller than the view makes shouldMoveVertically true, so the
            // footer is shown.
            footerRoot.SetActive(scrollView.shouldMoveVertically);
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.OnOpenSelectionMenu, null);
        }

        public override void Back()
        {
            // The flag must be set before base.Back, since the close handler reads it while
            // closing.
            this.isBack = true;
            base.Back();
        }
    }
}
