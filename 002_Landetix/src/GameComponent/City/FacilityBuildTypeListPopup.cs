/*
 * Shows a scrollable list of facility build types on the city screen and sends a tapped entry on
 * to the next dialog. PrepareOpen fills the grid with one cell per build type, and each cell calls
 * back into OnClickCell. OnClickCell hides this popup and opens a build list, a build detail or a
 * rebuild detail popup, chosen by how many of the type's build models can be built. The facility
 * panel, overlay controller and city controller come in through the setters and are handed on to
 * those child dialogs, so the setters must run before a cell is tapped. Child dialogs report back
 * through close callbacks that either close this popup or show it again.
 */
using System;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using static Landetix.GameComponent.Hud.Header;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.City;
using UnityEngine;
using TeldaRel.Localize;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設建築種別リストポップアップ.
    /// </summary>
    public class FacilityBuildTypeListPopup : CityDialogBase
    {
        /// <summary>
        ///セルプレハブ.
        /// </summary>
        [SerializeField]
        private GameObject cellPrefab;

        /// <summary>
        /// スクロールビュー.
        /// </summary>
        [SerializeField]
        private UIScrollView scrollView;

        /// <summary>
        /// グリッド.
        /// </summary>
        [SerializeField]
        private UIGrid grid;

        /// <summary>
        /// フッターのオブジェクトのルートオブジェクト.
        /// </summary>
        [SerializeField]
        private GameObject footerRoot;

        /// <summary>
        /// 増築可能な施設一覧を見るボタン.
        /// </summary>
        [SerializeField]
        private UIButton unlockPopupButton;

        /// <summary>
        /// 増築可能な施設一覧のプレハブ.
        /// </summary>
        [SerializeField]
        private GameObject facilityUnlockPopupPrefab;

        /// <summary>
        /// 1の施設建築のリストのポップアップのプレハブ.
        /// </summary>
        [SerializeField]
        private GameObject facilityBuildListPopupPrefab;

        /// <summary>
        /// 施設建築の詳細のポップアップのプレハブ.
        /// </summary>
        [SerializeField]
        private GameObject facilityBuildDetailPopupPrefab;

        /// <summary>
        /// 施設作り直しの詳細のポップアップのプレハブ.
        /// </summary>
        [SerializeField]
        private GameObject facilityRebuildDetailPopupPrefab;

        /// <summary>
        /// 施設パネル.
        /// </summary>
        private FacilityPanel facilityPanel;

        /// <summary>
        /// オーバーレイコントローラ.
        /// </summary>
        private OverlayEffectController overlayController;

        /// <summary>
        /// シティのコントローラ.
        /// </summary>
        private CityController cityController;

        /// <summary>
        /// 施設パネルのセッター.
        /// </summary>
        /// <param name="facilityPanel">施設パネル.</param>
        public void SetFacilityPanel(FacilityPanel facilityPanel)
        {
            this.facilityPanel = facilityPanel;
        }

        /// <summary>
        /// Sets the anchor parent.
        /// </summary>
        /// <param name="anchorParent">Anchor parent.</param>
        public void SetAnchorParent(Transform anchorParent)
        {
            // Moves this popup under the given transform and resets its local scale and position
            // so it sits at the parent's origin, then anchors the NGUI widget on this object to
            // that parent. The object needs a UIWidget component, or the last line throws.
            transform.parent = anchorParent;
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            gameObject.GetComponent<UIWidget>().SetAnchor (anchorParent.gameObject);
        }

        /// <summary>
        /// オーバーレイコントローラのセッター.
        /// </summary>
        /// <param name="overlayController">オーバーレイコントローラ.</param>
        public void SetOverlayController(OverlayEffectController overlayController)
        {
            this.overlayController = overlayController;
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
        /// 次の施設建築ポップアップを開く.
        /// </summary>
        public void OpenNextFacilityPopup()
        {
            // The guard key is this class's name, so this Guard pairs with the Unguard inside the
            // Hide callback under the same key.
            string touchGuardKey = GetType().Name;
            TouchGuardManager.Guard(touchGuardKey);

            Hide(() =>
                 {
                TouchGuardManager.Unguard(touchGuardKey);

                // The unlock popup is created as a sibling of this popup under the same parent.
                // Its scale, position and rotation are reset and its layer is set to match this
                // object.
                GameObject dialogObject = Instantiate(facilityUnlockPopupPrefab) as GameObject;
                dialogObject.transform.parent = gameObject.transform.parent.transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject, gameObject.layer);

                GameDialogBase dialog = dialogObject.GetComponent<GameDialogBase>();
                dialog.SetAnchor(cityController.UIRootTransform);
                dialog.LateOpen();
                // The handler is added with +=, so this list is shown again whenever the unlock
                // popup closes, whichever way it closes.
                dialog.OnDialogClosed += () => { Show(); };
            });
        }

        /// <summary>
        /// セルクリック時.
        /// </summary>
        /// <param name="cell">セル.</param>
        private void OnClickCell(FacilityBuildTypeCell cell)
        {
            // Uses the same guard key pattern as OpenNextFacilityPopup, and the choice of dialog
            // is made only after this popup has hidden.
            string touchGuardKey = GetType().Name;
            TouchGuardManager.Guard(touchGuardKey);

            Hide(() =>
            {
                TouchGuardManager.Unguard(touchGuardKey);

                // Only models whose CanBuild is true count. For example, a type with three models
                // of which two can be built opens the build list popup, while exactly one
                // buildable model goes straight to a detail popup.
                List<FacilityBuildModel> canBuildModelList = GetCanBuildModelList(cell.Model.FacilityBuildModelList);

                if (canBuildModelList.Count > 1)
                {
                    OnGoToBuildListPopup(cell);
                }
                else if (canBuildModelList.Count == 1)
                {
                    FacilityBuildModel model = canBuildModelList[0];
                    // A single buildable model opens the rebuild detail when IsRebuild is true and
                    // the normal build detail otherwise.
                    if (model.IsRebuild == false)
                    {
                        OnGoToBuildDetail(model);
                    }
                    else
                    {
                        OnGoToRebuildDetail(model);
                    }
                }
                else
                {
                    // A type with no buildable model throws here, inside the Hide callback and
                    // after the touch guard was released, and no dialog is opened.
                    throw new Exception("CanBuildModelList.Count == 0");
                }
            });
        }

        /// <summary>
        /// 建築可能な施設ビルドモデルリストを取得する.
        /// </summary>
        /// <returns>The can build model list.</returns>
        /// <param name="facilityBuildModelList">Facility build model list.</param>
        private List<FacilityBuildModel> GetCanBuildModelList(List<FacilityBuildModel> facilityBuildModelList)
        {
            // FindAll returns a new list, so the cell's own model list is left as it is. The
            // result is empty when no model can be built.
            return
            facilityBuildModelList.FindAll(buildModel => buildModel.CanBuild == true);
        }

        /// <summary>
        /// 施設建築の詳細へ遷移.
        /// </summary>
        /// <param name="model">施設.</param>
        private void OnGoToBuildDetail(FacilityBuildModel model)
        {
            GameObject dialogObject = Instantiate(facilityBuildDetailPopupPrefab) as GameObject;

            // The new dialog is parented, reset and layered only when this popup has a parent.
            // Either way its widget is anchored to the overlay layer, which needs the overlay
            // controller to have been set.
            if (transform.parent != null)
            {
                dialogObject.transform.parent = gameObject.transform.parent.transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject.gameObject, transform.parent.gameObject.layer);
            }
            dialogObject.GetComponent<UIWidget>().SetAnchor(overlayController.OverlayLayer);
            FacilityBuildDetailPopup dialog = dialogObject.GetComponent<FacilityBuildDetailPopup>();

            // LateOpen is called last, after the model, anchor, facility panel and city controller
            // have been passed in.
            dialog.Initialize(model);
            dialog.SetAnchor(cityController.UIRootTransform);
            dialog.SetFacilityPanel(facilityPanel);
            dialog.SetCityController(cityController);
            dialog.LateOpen();

            // Four header items are highlighted while the build detail is open. Both close
            // callbacks below reset the same four in reverse order, so the header returns to
            // normal whichever way the detail closes.
            HudManager.Header.HighlightObject(ObjectType.Carpenter);
            HudManager.Header.HighlightObject(ObjectType.MoneyAndMeterial);
            HudManager.Header.HighlightObject(ObjectType.MoneyAndMaterialContent);
            HudManager.Header.HighlightObject(ObjectType.Rank);

            // These use =, which replaces any earlier handler. Yes closes this list through
            // ConfirmedClose, and No shows the list again so another type can be picked.
            dialog.OnDialogClosedYes = () =>
            {
                ConfirmedClose();

                HudManager.Header.ResetObject(ObjectType.Rank);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMaterialContent);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMeterial);
                HudManager.Header.ResetObject(ObjectType.Carpenter);
            };

            dialog.OnDialogClosedNo = () =>
            {
                Show();

                HudManager.Header.ResetObject(ObjectType.Rank);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMaterialContent);
                HudManager.Header.ResetObject(ObjectType.MoneyAndMeterial);
                HudManager.Header.ResetObject(ObjectType.Carpenter);
            };
        }

        /// <summary>
        /// 施設作り直しの詳細へ遷移.
        /// </summary>
        /// <param name="model">施設.</param>
        private void OnGoToRebuildDetail(FacilityBuildModel model)
        {
            // Follows the build detail path, except that the header is not highlighted or reset.
            GameObject dialogObject = Instantiate(facilityRebuildDetailPopupPrefab) as GameObject;

            if (transform.parent != null)
            {
                dialogObject.transform.parent = gameObject.transform.parent.transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject.gameObject, transform.parent.gameObject.layer);
            }
            dialogObject.GetComponent<UIWidget>().SetAnchor(overlayController.OverlayLayer);
            FacilityRebuildDetailPopup dialog = dialogObject.GetComponent<FacilityRebuildDetailPopup>();

            dialog.Initialize(model);
            dialog.SetAnchor(cityController.UIRootTransform);
            dialog.SetFacilityPanel(facilityPanel);
            dialog.SetCityController(cityController);
            dialog.LateOpen();

            // Yes closes this list through ConfirmedClose, and No shows it again.
            dialog.OnDialogClosedYes = () =>
            {
                ConfirmedClose();
            };

            dialog.OnDialogClosedNo = () =>
            {
                Show();
            };
        }

        /// <summary>
        /// 施設建築リストのポップアップへ遷移.
        /// </summary>
        /// <param name="cell">セル情報.</param>
        private void OnGoToBuildListPopup(FacilityBuildTypeCell cell)
        {
            GameObject dialogObject = Instantiate(facilityBuildListPopupPrefab) as GameObject;
            if (transform.parent != null)
            {
                dialogObject.transform.parent = gameObject.transform.parent.transform;
                dialogObject.transform.localScale = Vector3.one;
                dialogObject.transform.localPosition = Vector3.zero;
                dialogObject.transform.localRotation = Quaternion.identity;
                NGUITools.SetLayer(dialogObject.gameObject, transform.parent.gameObject.layer);
            }
            dialogObject.GetComponent<UIWidget>().SetAnchor(overlayController.OverlayLayer);
            FacilityBuildListPopup dialog = dialogObject.GetComponent<FacilityBuildListPopup>();

            // The list popup gets the whole type model, not the filtered list. Unlike the detail
            // popups, it is also given the overlay controller.
            dialog.Initialize(cell.Model);
            dialog.SetAnchor(cityController.UIRootTransform);
            dialog.SetOverlayController(overlayController);
            dialog.SetCityController(cityController);
            dialog.SetFacilityPanel(facilityPanel);
            dialog.LateOpen();

            // Three outcomes are added with +=: Yes closes this list as confirmed, No closes it
            // through Close, and Back shows this list again.
            dialog.OnDialogClosedYes += () => { ConfirmedClose(); };
            dialog.OnDialogClosedNo += () => { Close(); };
            dialog.OnDialogClosedBack += () => { Show(); };
        }

        /// <summary>
        /// オープン前の用意.
        /// </summary>
        protected override void PrepareOpen()
        {
            base.PrepareOpen();

            // The coroutine is started by its name as a string, so it is looked up on this
            // component at run time and would not be found if the method were renamed.
            StartCoroutine("InvalidateSelf");

            FacilityBuildModelBuilder builder =
                new FacilityBuildModelBuilder();
            
            List<FacilityBuildTypeModel> facilityBuildTypeModelList =
                builder.BuildFacilityBuildTypeModelList();

            foreach (var facilityBuildTypeModel in facilityBuildTypeModelList)
            {
                // Build types with FacilityID 1 or 100 get no cell.
                if (facilityBuildTypeModel.FacilityID == 1 ||
                    facilityBuildTypeModel.FacilityID == 100)
                {
                    continue;
                }
                
                // Each cell is parented under the grid, and its click callback is set before
                // Initialize runs.
                GameObject cellObject = Instantiate(cellPrefab) as GameObject;
                cellObject.transform.parent = grid.gameObject.transform;
                cellObject.transform.localScale = Vector3.one;
                FacilityBuildTypeCell cell = cellObject.GetComponent<FacilityBuildTypeCell>();
                cell.OnClickCallback = OnClickCell;
                cell.Initialize(facilityBuildTypeModel);

                // The cell for FacilityID 3 registers its button with the tutorial director under
                // the FacilitySelection mask ID.
                if (facilityBuildTypeModel.FacilityID == 3)
                {
                    TutorialDirector.Instance.RegisterNGUIMaskedGameObject(
                        TouchMaskDataHolder.TutorialMaskID.FacilitySelection,
                        cell.Button.gameObject);
                }
            }

            // Layout runs once after every cell has been added, and then the scroll view is reset
            // to its start position.
            grid.Reposition();
            scrollView.ResetPosition();

            // The unlock button is enabled only when the city model reports at least one locked
            // facility for the current main castle level; an empty locked list disables it.
            CityModel cityModel = ModelFacade.Get<CityModel>();
            var lockedList = cityModel.GetLockedFacilities(cityModel.GetMainCastleLevel());
            unlockPopupButton.isEnabled = (lockedList.Count > 0);
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // Layout is redone in Start as well, and the footer check is deferred to a coroutine.
            grid.Reposition();
            scrollView.ResetPosition();

            StartCoroutine(SetScrollParameters());
        }

        /// <summary>
        /// スクロールビューの動き方を変更する.
        /// </summary>
        /// <returns>The scroll parameters.</returns>
        private IEnumerator SetScrollParameters()
        {
            // Waiting one frame lets the grid and scroll view update before shouldMoveVertically
            // is read. The footer is active only when the scroll view reports that it can move
            // vertically.
            yield return null;

            footerRoot.SetActive(scrollView.shouldMoveVertically);
        }

        /// <summary>
        /// オープン中処理.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();

            // Opening this popup is reported to the tutorial director as the
            // OpenFacilityBuildListPopup trigger.
            TutorialDirector.Instance.TryProgress(Dao.MasterData.TutorialProcess.TutorialFlowTrigger.OpenFacilityBuildListPopup);
        }
    }
}
