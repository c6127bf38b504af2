/*
 * Runs the flow for hiring another carpenter with gems. Initialize classifies the situation with
 * GetEmployCarpenterStatus. At the carpenter maximum it opens a dialog showing that maximum.
 * Otherwise it opens the hiring dialog with a message chosen by the message mode, and forwards the
 * optional facility panel and facility ID so that facility can be built after the hire. Each path
 * starts a coroutine that waits for its dialog object to be destroyed; the hiring path may then
 * chain into the inherited not-enough-gem dialog, and every other outcome ends with TerminateSelf.
 * ProcessOnToGemShop clears the carpenter, money/material and rank highlights.
 */
using UnityEngine;

using System.Collections;

using Landetix.GameComponent.City;
using Landetix.GameComponent.Shop;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 棟梁を雇う処理クラス。
    /// </summary>
    public class EmployCarpenter : MultiFlowDialogBase
    {
        // 棟梁雇うDlgの生成するPrefab.
        [SerializeField]
        private GameObject prefabEmployCarpenterDialog;

        // 棟梁が最大数Dlgの生成するPrefab.
        [SerializeField]
        private GameObject prefabMaxCarpenterDialog;

        /// <summary>
        /// 棟梁を雇えるかの状態。
        /// </summary>
        private EmployCarpenterStatus employCarpenterStatus;

        // 棟梁が最大数のダイアログ。
        private GameObject maxCarpenterDialogObj;

        // 棟梁を雇うダイアログ。
        private GameObject employCarpenterDialogObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.GameComponent.Common.UI.EmployCarpenter"/> class.
        /// </summary>
        public EmployCarpenter()
        {
        }

        /// <summary>
        ///  初期化処理.
        /// </summary>
        /// <param name="messageMode">メッセージの種類。</param>
        /// <param name="anchorTarget">アンカー設定の対象。</param>
        /// <param name="onOveredAction">ダイアログ決定後のコールバック。</param>
        /// <param name="facilityPanel">施設パネル。</param>
        /// <param name="facilityIDForBuild">建設する施設のID。</param>
        public void Initialize(EmployCarpenterMessageMode messageMode, Transform anchorTarget, System.Action onOveredAction = null, FacilityPanel facilityPanel = null, int facilityIDForBuild = -1 )
        {
            base.Initialize(anchorTarget, onOveredAction);

            // The status is fixed here, and it later decides whether the gem-shortage dialog may
            // follow.
            this.employCarpenterStatus = GetEmployCarpenterStatus();

            // The carpenter item is highlighted on every path; the gem item is added only when the
            // hiring dialog opens.
            Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);

            // 状態で分岐。
            switch (this.employCarpenterStatus)
            {
                // 最大数だからもう無理ダイアログ。
                case EmployCarpenterStatus.MaxCarpenter:
                    this.maxCarpenterDialogObj = this.SpawnPrefab(this.prefabMaxCarpenterDialog);

                    MaxCarpenterDialog maxCarpenterDialog = this.maxCarpenterDialogObj.GetComponent<MaxCarpenterDialog>();
                    maxCarpenterDialog.SetAnchor(this.anchorTarget);
                    // Initialize fills in the maximum count after the anchor is set and before
                    // Open.
                    maxCarpenterDialog.Initialize();
                    maxCarpenterDialog.Open();

                    // 開いているダイアログを監視.
                    this.StartCoroutine(ObserveMaxCarpenterDialog());
                    break;

                // 雇える場合とジェムが足りない場合.
                case EmployCarpenterStatus.Possible:
                // Hiring and gem shortage share one dialog, and EmployCarpenterDialog checks the
                // gem count again itself in its Initialize.
                case EmployCarpenterStatus.NotEnoughGem:
                    Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Gem);

                    // SpawnPrefab must assign employCarpenterDialogObj before
                    // SetEmployCarpenterDialogMessage runs, because that method finds the dialog
                    // through this field.
                    this.employCarpenterDialogObj = this.SpawnPrefab(this.prefabEmployCarpenterDialog);

                    // ダイアログの生成。
                    EmployCarpenterDialog employCarpenterDialog = this.employCarpenterDialogObj.GetComponent<EmployCarpenterDialog>();
                    employCarpenterDialog.SetAnchor(this.anchorTarget);

                    // メッセージの設定。
                    this.SetEmployCarpenterDialogMessage (messageMode);

                    // ダイアログの初期化。
                    employCarpenterDialog.Initialize( facilityPanel, facilityIDForBuild );

                    // ボタンクリック時のコールバックを設定。
                    employCarpenterDialog.OnButtonClickAction = (isToNotEnoughGemDialog) =>
                    {
                        // True comes only from the dialog when gems were short;
                        // ObserveEmployCarpenterDialog reads it after the dialog is gone.
                        this.isToNotEnoughGemDialog = isToNotEnoughGemDialog;
                    };
                    // Open comes after the message, panel data and callback are all set.
                    employCarpenterDialog.Open();

                    // 開いているダイアログを監視.
                    this.StartCoroutine(ObserveEmployCarpenterDialog());
                    break;
            }
        }

        /// <summary>
        /// 雇うダイアログのメッセージを設定する。
        /// </summary>
        /// <param name="messageMode">メッセージの種類。</param>
        private void SetEmployCarpenterDialogMessage(EmployCarpenterMessageMode messageMode)
        {
            CityModel cityModel = ModelFacade.Get<CityModel>();
            // The current maximum is inserted as the argument of either localized message.
            int maxCarpenter = cityModel.MaxCarpenter();
            string message = string.Empty;

            switch (messageMode)
            {
                // 通常のメッセージ。
                case EmployCarpenterMessageMode.Normal:

                    // Normal and NotEnoughCarpenter select different text keys with the same
                    // maximum as argument.
                    message = TeldaRel.Localize.Text.Get("employ_carpenter_msg", maxCarpenter);
                    break;

                // 棟梁が足りない場合のメッセージ。
                case EmployCarpenterMessageMode.NotEnoughCarpenter:
                    message = TeldaRel.Localize.Text.Get("not_enough_carpenter_msg", maxCarpenter);
                    break;
            }

            EmployCarpenterDialog employCarpenterDialog = this.employCarpenterDialogObj.GetComponent<EmployCarpenterDialog>();
            employCarpenterDialog.SetMessage(message);
        }

        /// <summary>
        /// 棟梁を雇えるかの状態を取得する。
        /// </summary>
        /// <returns>棟梁を雇えるかの状態。</returns>
        private EmployCarpenterStatus GetEmployCarpenterStatus()
        {
            CityModel cityModel = ModelFacade.Get<CityModel>();

            // 最大数なら雇えない。
            if (cityModel.IsMaxCarpenter())
            {
                // At the maximum the price is never checked, so MaxCarpenter wins over a gem
                // shortage.
                return EmployCarpenterStatus.MaxCarpenter;
            }

            // The price of the next carpenter product is compared with the gems held. For example,
            // a price of 250 with 100 gems gives NotEnoughGem, while a price of 250 with 250 gems
            // gives Possible.
            IShopProduct isp = cityModel.GetNextCarpenterProduct();

            // 次の棟梁の価格と所持ジェム数を比べる。
            uint requiredGemCount = isp.Price;
            var gemInventory = InventoryModel.Gem();
            if (gemInventory.Count < requiredGemCount)
            {
                return EmployCarpenterStatus.NotEnoughGem;
            }

            // 雇える。
            return EmployCarpenterStatus.Possible;
        }

        /// <summary>
        /// 棟梁が最大数のダイアログを監視。
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveMaxCarpenterDialog()
        {
            // ダイアログが閉じるまで待つ。
            while (this.maxCarpenterDialogObj != null)
            {
                yield return null;
            }

            // The maximum-count dialog offers no purchase, so its closing always ends the flow.
            this.TerminateSelf();
        }

        /// <summary>
        /// 棟梁を雇うダイアログを監視。
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveEmployCarpenterDialog()
        {
            // ダイアログが閉じるまで待つ。
            while (this.employCarpenterDialogObj != null)
            {
                yield return null;
            }

            // Only a short-gem status combined with a true report from the dialog chains to the
            // gem-shortage dialog; any other combination ends the flow here.
            if (this.employCarpenterStatus == EmployCarpenterStatus.NotEnoughGem && this.isToNotEnoughGemDialog == true)
            {
                // ジェム不足のダイアログを生成。
                this.SpawnNotEnoughGemDialog();

                // ジェム不足のダイアログを監視。
                this.StartCoroutine(this.ObserveNotEnoughGemDialog());
            }
            else
            {
                this.TerminateSelf();
            }
        }

        /// <summary>
        /// ジェムショップへ移る時の処理。ヘッダーの強調表示をやめる。
        /// </summary>
        protected override void ProcessOnToGemShop()
        {
            // Gem stays highlighted while the other three header items are reset.
            Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);
            Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);
            Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Rank);
        }
    }
}
