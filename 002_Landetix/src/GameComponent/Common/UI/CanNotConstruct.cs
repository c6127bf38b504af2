/*
 * Works out why a facility level cannot be built and runs the matching follow-up dialog.
 * Initialize classifies the case with GetCanNotConstructionStatus, changes which header items are
 * highlighted, and spawns either the idle-carpenter dialog or the money/material dialog. It then
 * starts a coroutine that waits for that dialog object to be destroyed. When the dialog is gone,
 * or at once when nothing blocks construction, TerminateSelf passes isToBattle to the caller's
 * callback and destroys this object. isToBattle only becomes true through the money/material
 * dialog's button callback.
 */
using UnityEngine;

using System;
using System.Collections;

using TeldaRel.Localize;

using Landetix.Dao.MasterData;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using Landetix.Model.City;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 施設を建設できない理由を表示するダイアログの処理クラス.
    /// </summary>
    public class CanNotConstruct : MultiFlowDialogBase
    {
        /// <summary>
        /// 建設できない理由.
        /// </summary>
        private CanNotConstructStatus canNotConstructStatus;

        /// <summary>
        /// ダイアログ終了時のコールバック.
        /// </summary>
        private Action<bool> onOveredActionLocal;

        /// <summary>
        /// 戦場に行くフラグ.
        /// </summary>
        private bool isToBattle;

        // 棟梁がいないViewのPrefab.
        [SerializeField]
        private GameObject prefabNoLeisureCarpenterDialog;

        /// <summary>
        /// 棟梁がいない場合のダイアログ。
        /// </summary>
        private GameObject noLeisureCarpenterDialogObj;

        // 素材が足りない場合のダイアログのPrefab.
        [SerializeField]
        private GameObject prefabNotEnoughMoneyAndMateiralDialog;

        /// <summary>
        /// 素材が足りない場合のダイアログ。
        /// </summary>
        private GameObject notEnoughMoneyAndMateiralDialogObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.GameComponent.Common.UI.CanNotConstruct"/> class.
        /// </summary>
        public CanNotConstruct()
        {
        }

        /// <summary>
        /// ダイアログの初期化処理。
        /// </summary>
        /// <param name="facilityLevelMaster">目的とするレベルの施設データ。</param>
        /// <param name="anchorTarget">アンカー設定の対象。</param>
        /// <param name="onOveredAction">ダイアログ決定後のコールバック。</param>
        public void Initialize(FacilityLevelMasterEntry facilityLevelMaster, Transform anchorTarget, Action<bool> onOveredAction = null)
        {
            // The base gets no callback because this class keeps its own Action<bool> and calls it
            // from its TerminateSelf override together with the battle flag.
            base.Initialize(anchorTarget, null);
            onOveredActionLocal = onOveredAction;

            // The status is evaluated once here, so changes to funds or carpenters while the
            // dialog is open do not reclassify it.
            this.canNotConstructStatus = CanNotConstruct.GetCanNotConstructionStatus(facilityLevelMaster);

            switch (this.canNotConstructStatus)
            {
                // 棟梁が少なくて作れないよDialog。
                case CanNotConstructStatus.NoLeisureCarpenter:
                    // 資金・素材とランクの強調表示をやめる.
                    Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);
                    // Only the carpenter count stays highlighted in this case.
                    Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Rank);

                    Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);

                    // ゲームコンポーネントを生成する。
                    this.noLeisureCarpenterDialogObj = SpawnPrefab(this.prefabNoLeisureCarpenterDialog);

                    // ダイアログのオープン。
                    NoLeisureCarpenterDialog noLeisureCarpenterDialog = this.noLeisureCarpenterDialogObj.GetComponent<NoLeisureCarpenterDialog>();
                    // SetAnchor and UpdateIconNum run before Open, so the dialog opens already
                    // positioned and showing the carpenter count.
                    noLeisureCarpenterDialog.SetAnchor(this.anchorTarget);
                    noLeisureCarpenterDialog.UpdateIconNum();
                    noLeisureCarpenterDialog.Open();

                    // 開いているダイアログを監視.
                    this.StartCoroutine(ObserveNoLeisureCarpenterDialog());
                    break;

                // 素材が足りないよDialog。
                case CanNotConstructStatus.NotEnoughMoney:
                // All three shortage cases share one dialog, and the status is passed on so that
                // dialog can pick its title, text and which cost to show.
                case CanNotConstructStatus.NotEnoughMaterial:
                case CanNotConstructStatus.NotEnoughMoneyAndMateiral:

                    // 棟梁の強調表示をやめる.
                    Landetix.GameComponent.Hud.HudManager.Header.ResetObject(Landetix.GameComponent.Hud.Header.ObjectType.Carpenter);

                    // The money/material item becomes the single highlighted header item here.
                    Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.MoneyAndMeterial);

                    // ゲームコンポーネントを生成する。
                    this.notEnoughMoneyAndMateiralDialogObj = SpawnPrefab(this.prefabNotEnoughMoneyAndMateiralDialog);

                    // ダイアログのオープン。
                    NotEnoughMoneyAndMateiralDialog notEnoughMoneyAndMateiralDialog = this.notEnoughMoneyAndMateiralDialogObj.GetComponent<NotEnoughMoneyAndMateiralDialog>();
                    notEnoughMoneyAndMateiralDialog.Initialize(this.canNotConstructStatus, facilityLevelMaster);
                    // The dialog reports true from its battle button; the value is stored and
                    // handed to the caller only when TerminateSelf runs.
                    notEnoughMoneyAndMateiralDialog.OnButtonClickAction = (isToBattle) =>
                    {
                        this.isToBattle = isToBattle;
                    };
                    notEnoughMoneyAndMateiralDialog.SetAnchor(this.anchorTarget);
                    notEnoughMoneyAndMateiralDialog.Open();

                    // 開いているダイアログを監視.
                    this.StartCoroutine(ObserveNotEnoughMoneyAndMateiralDialog());
                    break;

                // Reached for None: nothing blocks construction, so the flow ends at once and the
                // callback receives false.
                default:
                    this.TerminateSelf();
                    break;
            }
        }

        /// <summary>
        /// 施設が作れない状況を取得する。
        /// </summary>
        /// <returns>施設が作れない状況。</returns>
        /// <param name="facilityLevelMaster">目的とするレベルの施設情報。</param>
        public static CanNotConstructStatus GetCanNotConstructionStatus(FacilityLevelMasterEntry facilityLevelMaster)
        {
            UserModel userModel = ModelFacade.Get<UserModel>();
            CityModel cityModel = ModelFacade.Get<CityModel>();
            // Carpenters block only when the city is at its carpenter maximum and none of them is
            // idle. With room to hire, zero idle carpenters falls through to the cost checks. This
            // check wins over any cost shortage.
            if (cityModel.IsMaxCarpenter() && cityModel.LeisureCarpenterNum() == 0)
            {
                return CanNotConstructStatus.NoLeisureCarpenter;
            }

            // Both shortages are tested together first so they are reported as one status.
            // Example: money 100 and material 50 against costs 200 and 30 fails this test because
            // material is enough, then fails the money check below and returns NotEnoughMoney.
            if (userModel.Money < facilityLevelMaster.LevelUpMoneyCost && userModel.Material < facilityLevelMaster.LevelUpMaterialCost)
            {
                return CanNotConstructStatus.NotEnoughMoneyAndMateiral;
            }

            if (userModel.Money < facilityLevelMaster.LevelUpMoneyCost)
            {
                return CanNotConstructStatus.NotEnoughMoney;
            }

            if (userModel.Material < facilityLevelMaster.LevelUpMaterialCost)
            {
                return CanNotConstructStatus.NotEnoughMaterial;
            }

            // Equal amounts count as enough, because each test uses strictly less than.
            return CanNotConstructStatus.None;
        }

        /// <summary>
        /// 棟梁がいない場合のダイアログを監視するコルーチン.
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveNoLeisureCarpenterDialog()
        {
            // Polls once per frame. A destroyed Unity object compares equal to null, so the loop
            // ends when the dialog destroys itself.
            while (this.noLeisureCarpenterDialogObj != null)
            {
                yield return null;
            }

            this.TerminateSelf();
        }

        /// <summary>
        /// 資金・素材が足りない場合のダイアログを監視するコルーチン.
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveNotEnoughMoneyAndMateiralDialog()
        {
            // Same frame-by-frame wait; TerminateSelf then reports whether the battle button was
            // chosen.
            while (this.notEnoughMoneyAndMateiralDialogObj != null)
            {
                yield return null;
            }

            this.TerminateSelf();
        }

        /// <summary>
        /// コールバックを呼び、自身を破棄する。
        /// </summary>
        protected override void TerminateSelf()
        {
            // The callback is optional, and destruction happens whether or not one was given.
            if (this.onOveredActionLocal != null)
            {
                this.onOveredActionLocal(this.isToBattle);
            }

            Destroy(this.gameObject);
        }
    }
}
