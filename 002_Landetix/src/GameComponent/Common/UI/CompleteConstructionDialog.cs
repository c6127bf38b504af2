/*
 * Confirmation dialog for finishing construction with gems. It shows the gem price and the
 * facility's icon, name and target level. Its yes button either reports a gem shortage to the
 * owning flow, or completes the build in the city model, notifies the facility panel, runs the
 * shop step and deducts the gems. A coroutine checks the panel data every frame and closes the
 * dialog with a false report once the facility is no longer being built. OnButtonClickAction is
 * how the owning flow learns whether to go on to the gem-shortage dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Model.ChallengeWarField;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 早回しのダイアログの処理.
    /// </summary>
    public class CompleteConstructionDialog : CityDialogBase
    {
        /// <summary>
        /// ボタンでクローズ行われた時に設定されるアクションパラメータ.
        /// </summary>
        public Action<bool> OnButtonClickAction;

        // 必要なジェム数のラベル.
        [SerializeField]
        private UILabel requireGemLabel;

        // 施設アイコンUI.
        [SerializeField]
        private FacilityIcon facilityIcon;

        // 施設の名前とレベル.
        [SerializeField]
        private UILabel facilityName;
        [SerializeField]
        private UILabel facilityLevel;

        // 即時完了のショップ処理.
        [SerializeField]
        private ShopCompleteConstruction shopCompleteConstruction;

        // ボタンの無効化.
        [SerializeField]
        private ButtonDisabler buttonDisabler;

        // 背景のテクスチャ.
        [SerializeField]
        private UITexture backgroundTexture;

        /// <summary>
        /// ジェムが足りないか。
        /// </summary>
        protected bool isNotEnoughGem;

        /// <summary>
        /// 対象の施設パネル。
        /// </summary>
        private FacilityPanel facilityPanel;

        /// <summary>
        /// 対象の施設パネルの情報。
        /// </summary>
        private UserFacilityDataEntry panelInfo;

        /// <summary>
        /// 必要なジェム数。
        /// </summary>
        private uint requiredGemCount;

        /// <summary>
        /// 城のモデル。
        /// </summary>
        private CityModel cityModel;

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="shopCompleteConstruction">即時完了のショップ処理.</param>
        /// <param name="requiredGemCount">必要なジェム数.</param>
        /// <param name="facilityPanel">施設パネル.</param>
        /// <param name="panelInfo">施設パネルの情報.</param>
        /// <param name="isNotEnoughGem">true:ジェムが足りない,false:ジェムが足りる.</param>
        public void Initialize(ShopCompleteConstruction shopCompleteConstruction, uint requiredGemCount, FacilityPanel facilityPanel, UserFacilityDataEntry panelInfo, bool isNotEnoughGem)
        {
            // The serialized ShopCompleteConstruction reference is replaced by the one the caller
            // passes in.
            this.shopCompleteConstruction = shopCompleteConstruction;
            this.requiredGemCount = requiredGemCount;
            this.facilityPanel = facilityPanel;
            this.panelInfo = panelInfo;
            this.isNotEnoughGem = isNotEnoughGem;

            this.requireGemLabel.text = this.requiredGemCount.ToString();

            // 施設情報を設定.
            this.SetFacilityInfo();

            // Started only after the fields above are set, because the coroutine reads panelInfo.
            this.StartCoroutine(ObserveFacilityPanelState());
        }

        /// <summary>
        /// 背景テクスチャを設定する。
        /// </summary>
        private void Start()
        {
            // Start is called by Unity rather than by Initialize. The background comes from the
            // shared resource cache through the event-popup background path.
            var idPath = Landetix.Library.Resource.Path.Common.PopupBGPath( Landetix.Library.Resource.Path.Common.EPopupBG.EventPopup );
            this.backgroundTexture.mainTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(idPath);
        }

        /// <summary>
        /// 対象の情報を設定。
        /// </summary>
        private void SetFacilityInfo()
        {
            this.cityModel = ModelFacade.Get<CityModel>();

            FacilityMasterEntry facilityMaster = this.cityModel.GetFacilityMasterData(this.panelInfo.FacilityID);
            // The shown level is one above the current one, the level the construction leads to; a
            // facility at level 2 displays 3.
            int facilityLevel = panelInfo.FacilityLevel + 1;

            this.facilityIcon.SetFacility(this.panelInfo.FacilityID, facilityLevel);

            this.facilityName.text = facilityMaster.Name;
            this.facilityLevel.text = CityUITools.NumericStringHalfToFull(facilityLevel.ToString());
        }

        /// <summary>
        /// はいボタンが押された時の処理。
        /// </summary>
        public void OnYesButtonClick()
        {
            // Buttons are disabled first so a second tap cannot repeat the purchase while the
            // dialog closes.
            this.buttonDisabler.DisableAllButtons();

            // ジェムが足りない場合はジェム不足のダイアログへ。
            if (this.isNotEnoughGem == true)
            {
                // In the shortage case no gems are spent. True tells the owning flow to open the
                // gem-shortage dialog after this one closes.
                if (this.OnButtonClickAction != null)
                {
                    this.OnButtonClickAction(true);
                }

                this.ConfirmedClose();
            }
            else
            {

                if (this.OnButtonClickAction != null)
                {
                    this.OnButtonClickAction(false);
                }

                // The gem cost is recorded in the model before the model completes the facility
                // immediately.
                this.cityModel.SetUnpurchasedGemForCompleteConstruction(this.requiredGemCount);
                this.cityModel.CompleteLevelupFacilityRightNow(this.facilityPanel.PanelID);

                // 施設パネルに即時完了を通知.
                if( this.facilityPanel != null )
                {
                    // The panel is given the gem count before the QuickFinish event, so it has the
                    // amount when it handles the event.
                    this.facilityPanel.QuickFinishGemCount = (int)this.requiredGemCount;
                    this.facilityPanel.SendEvent(FacilityPanel.Event.QuickFinish);
                }

                this.ConfirmedClose();

                // ショップ処理の実行.
                this.shopCompleteConstruction.GemCount = this.requiredGemCount;
                // The shop step runs with the same gem count, after the dialog has started
                // closing.
                this.shopCompleteConstruction.Run();

                // 所持ジェムを減らす.
                var gemInventory = InventoryModel.Gem();
                // The gem inventory is reduced last, by the same amount.
                gemInventory.Decrease(this.requiredGemCount);
            }
        }

        /// <summary>
        /// いいえボタンが押された時の処理。
        /// </summary>
        public void OnNoButtonClick()
        {
            this.buttonDisabler.DisableAllButtons();

            // ボタンクリックのコールバックを呼ぶ。
            if (this.OnButtonClickAction != null)
            {
                // No reports false so the owning flow ends instead of chaining. This path uses
                // Close rather than ConfirmedClose.
                this.OnButtonClickAction(false);
            }

            this.Close();
        }

        /// <summary>
        /// 施設パネルの状態を監視する。
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveFacilityPanelState()
        {
            while (this.gameObject != null)
            {
                yield return null;
                // The check comes after the yield, so the first test happens on the next frame;
                // CurrentState is then checked once per frame.
                if (panelInfo.CurrentState != FacilityState.building)
                {
                    // 建設中でなくなったらコールバックを呼んで閉じる。
                    if (this.OnButtonClickAction != null)
                    {
                        // Reporting false makes the owning flow end instead of opening the
                        // gem-shortage dialog.
                        this.OnButtonClickAction(false);
                    }

                    this.Close();
                    // yield break stops polling after the single close.
                    yield break;
                }
            }
        }
    }
}
