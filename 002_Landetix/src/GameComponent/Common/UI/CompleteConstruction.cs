/*
 * Runs the flow for finishing a facility under construction at once by paying gems. Initialize
 * prices the remaining build time in gems, compares that price with the gem inventory, highlights
 * the gem header item and opens the confirmation dialog, telling it whether gems are short. A
 * coroutine waits until that dialog is destroyed. If gems were short and the player confirmed, it
 * chains into the inherited not-enough-gem dialog; otherwise it ends the flow with TerminateSelf.
 */
using UnityEngine;

using System.Collections;

using Landetix.GameComponent.City;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Hud;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Model.ChallengeWarField;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 建設中の施設を即時完了させるダイアログの処理クラス.
    /// </summary>
    public class CompleteConstruction : MultiFlowDialogBase
    {
        // 即時完了確認ダイアログのPrefab.
        [SerializeField]
        private GameObject prefabCompleteConstructionDialog;

        /// <summary>
        /// 即時完了確認ダイアログ.
        /// </summary>
        private GameObject completeConstructionDialogObj;

        /// <summary>
        /// 即時完了できるかの状態.
        /// </summary>
        private CompleteConstructionStatus completeConstructionStatus;

        /// <summary>
        /// 必要なジェム数.
        /// </summary>
        private uint requiredGemCount;

        /// <summary>
        /// 初期化処理.
        /// </summary>
        /// <param name="facilityPanel">施設パネル.</param>
        /// <param name="anchorTarget">アンカー設定の対象.</param>
        /// <param name="shopCompleteConstruction">即時完了のショップ処理.</param>
        /// <param name="onOveredAction">ダイアログ決定後のコールバック.</param>
        public void Initialize(FacilityPanel facilityPanel, Transform anchorTarget, ShopCompleteConstruction shopCompleteConstruction, System.Action onOveredAction = null)
        {
            base.Initialize(anchorTarget, onOveredAction);

            CityModel cityModel = ModelFacade.Get<CityModel>();
            // Panel data is looked up by the panel's ID in the current city, and its
            // FinishUpgradingTime drives the gem price.
            UserFacilityDataEntry panelInfo = cityModel.GetUserFacilityPanelInfoInCurrent(facilityPanel.PanelID);

            // The model's result is cast to uint so it can be compared with the gem count and
            // passed to the dialog.
            this.requiredGemCount = (uint)cityModel.GetGemForCompleteBulidFacility(panelInfo.FinishUpgradingTime);

            // Must follow the price calculation, because the status check reads requiredGemCount.
            this.completeConstructionStatus = GetCompleteConstructionStatus();

            Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Gem);

            this.completeConstructionDialogObj = this.SpawnPrefab(this.prefabCompleteConstructionDialog);

            // 即時完了確認ダイアログの初期化とオープン。
            CompleteConstructionDialog completeConstructionDialog = this.completeConstructionDialogObj.GetComponent<CompleteConstructionDialog>();
            // The last argument tells the dialog to route its yes button to the gem-shortage path
            // instead of spending gems.
            completeConstructionDialog.Initialize(shopCompleteConstruction, this.requiredGemCount, facilityPanel, panelInfo, this.completeConstructionStatus == CompleteConstructionStatus.NotEnoughGem);
            completeConstructionDialog.SetAnchor(this.anchorTarget);
            // The dialog reports true only when gems were short and yes was pressed; the flag is
            // read after the dialog is gone.
            completeConstructionDialog.OnButtonClickAction = (isToNotEnoughGemDialog) =>
            {
                this.isToNotEnoughGemDialog = isToNotEnoughGemDialog;
            };
            completeConstructionDialog.Open();

            // 開いているダイアログを監視.
            this.StartCoroutine(this.ObserveCompleteConstructionDialog());
        }

        /// <summary>
        /// 即時完了できるかの状態を取得する.
        /// </summary>
        /// <returns>即時完了できるかの状態.</returns>
        private CompleteConstructionStatus GetCompleteConstructionStatus()
        {
            var currentGemCount = InventoryModel.Gem();

            // The test is strictly less than, so holding exactly the required gems counts as
            // Possible; for example, 12 held against 12 required.
            if (currentGemCount.Count < this.requiredGemCount)
            {
                return CompleteConstructionStatus.NotEnoughGem;
            }

            return CompleteConstructionStatus.Possible;
        }

        /// <summary>
        /// 即時完了確認ダイアログを監視.
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveCompleteConstructionDialog()
        {
            while (this.completeConstructionDialogObj != null)
            {
                yield return null;
            }

            // Both conditions are needed. A yes from a short-gem dialog leads to the gem-shortage
            // dialog, while a no, or a close caused by construction finishing, ends the flow.
            if(this.completeConstructionStatus == CompleteConstructionStatus.NotEnoughGem && this.isToNotEnoughGemDialog == true)
            {
                // ジェム不足のダイアログを生成。
                this.SpawnNotEnoughGemDialog();

                // ジェム不足のダイアログを監視.
                this.StartCoroutine(this.ObserveNotEnoughGemDialog());
            }
            else
            {
                this.TerminateSelf();
            }
        }
    }
}
