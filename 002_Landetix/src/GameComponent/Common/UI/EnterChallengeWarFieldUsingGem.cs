/*
 * Runs the flow for entering a challenge battlefield, paying gems when no challenge power is left.
 * Initialize classifies the state. With power remaining it shows a plain OK alert. Otherwise it
 * highlights gems and opens the gem entry dialog, wiring the dialog's close to onSuccess and its
 * button report to isToNotEnoughGemDialog. If that dialog reports that power has come back,
 * Initialize runs again with the same arguments and the status is recomputed. Coroutines wait for
 * the open dialog to be destroyed, then end the flow or chain into the inherited not-enough-gem
 * dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Model.ChallengeWarField;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// ジェムを使って挑戦戦場に入る処理。
    /// </summary>
    public class EnterChallengeWarFieldUsingGem : MultiFlowDialogBase
    {
        // ジェムを使って入るダイアログの生成するPrefab.
        [SerializeField]
        private GameObject prefabEnterUsingGemDialog;

        /// <summary>
        /// 挑戦体力の状態。
        /// </summary>
        private ChallengePowerStatus challengePowerStatus;

        /// <summary>
        ///体力が残っているダイヤログ。
        /// </summary>
        private GameObject remainingChallengePowerDialogObj;

        /// <summary>
        /// ジェムを使って入るダイアログ。
        /// </summary>
        private GameObject enterUsingGemDialogObj;

        /// <summary>
        /// ダイアログを開いている間に日付が変わったか。
        /// </summary>
        private bool isChangedDateOnEnterDialogOpen;

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="onSuccess">入場に成功した時のコールバック処理。</param>
        /// <param name="anchorTarget">アンカー設定の対象。</param>
        /// <param name="onOveredAction">ダイアログ決定後のコールバック。</param>
        /// <param name="withHeader">ヘッダー付きか。</param>
        public void Initialize(Action<int> onSuccess, Transform anchorTarget, Action onOveredAction = null, bool withHeader = false)
        {
            base.Initialize(anchorTarget, onOveredAction);

            // Recomputed on every Initialize call, including the rerun triggered by
            // OnRemainingChallengePowerAction.
            this.challengePowerStatus = GetChallengePowerStatus();

            // The title is used only by the alert in the Remaining case.
            string title = Text.Get("challenge_war_field.enter_confirmation.title");

            // 体力の状態で分岐.
            switch (this.challengePowerStatus)
            {
                // 体力が残っている.
                case ChallengePowerStatus.Remaining:

                    // The alert is created under this object's transform and then anchored like
                    // the other dialogs, with its gray mask switched off.
                    AlertDialog remainingChallengePowerDialog = AlertDialog.OpenOk(this.gameObject.transform, title, Text.Get("challenge_war_field.enter_confirmation.remaining_msg"));
                    remainingChallengePowerDialog.SetAnchor(this.anchorTarget);
                    remainingChallengePowerDialog.GrayMask = false;

                    // Only the GameObject is kept, and the observer polls it until it is
                    // destroyed.
                    this.remainingChallengePowerDialogObj = remainingChallengePowerDialog.gameObject;

                    // 開いているダイアログを監視.
                    this.StartCoroutine(this.ObserveRemainingChallengePowerDialog());
                    break;

                // 体力がない場合はジェムを使って入るダイアログ.
                case ChallengePowerStatus.Lack:
                // A short-gem status opens the same entry dialog; the shortage is acted on only
                // after that dialog closes.
                case ChallengePowerStatus.NotEnoughGem:
                    Landetix.GameComponent.Hud.HudManager.Header.HighlightObject(Landetix.GameComponent.Hud.Header.ObjectType.Gem);

                    GameObject enterConfirmationDialog = this.prefabEnterUsingGemDialog;
                    this.enterUsingGemDialogObj = this.SpawnPrefab(enterConfirmationDialog);
                    EnterChallengeWarFieldUsingGemDialog enterFieldDialog = this.enterUsingGemDialogObj.GetComponent<EnterChallengeWarFieldUsingGemDialog>();
                    enterFieldDialog.SetAnchor(this.anchorTarget);
                    // The message is set before the dialog's Initialize.
                    // SetEnterUsingGemDialogMessage finds the dialog through
                    // enterUsingGemDialogObj, so the spawn must come first.
                    this.SetEnterUsingGemDialogMessage();
                    enterFieldDialog.Initialize();

                    // 閉じた時のコールバックを設定.
                    enterFieldDialog.OnClosedAction += onSuccess;

                    // ボタンクリック時のコールバックを設定.
                    enterFieldDialog.OnButtonClickAction = (isToNotEnoughGemDialog) =>
                    {
                        // The dialog reports true when gems are short and the player chose to go
                        // on; the observer reads this after the dialog is gone.
                        this.isToNotEnoughGemDialog = isToNotEnoughGemDialog;
                    };

                    // 体力が回復していた場合は初めからやり直す.
                    enterFieldDialog.OnRemainingChallengePowerAction = () =>
                        {
                            // Setting the flag keeps ObserveEnterUsingGemDialog from calling
                            // TerminateSelf once the old dialog is gone. Initialize then reruns
                            // with the same arguments.
                            this.isChangedDateOnEnterDialogOpen = true;
                            this.StopCoroutine(this.ObserveEnterUsingGemDialog());
                            this.Initialize(onSuccess, anchorTarget, onOveredAction, withHeader);
                        };

                    enterFieldDialog.Open();

                    // 開いているダイアログを監視.
                    this.StartCoroutine(this.ObserveEnterUsingGemDialog());
                    break;
            }
        }

        /// <summary>
        /// ジェムを使って入るダイアログのメッセージ設定。
        /// </summary>
        private void SetEnterUsingGemDialogMessage()
        {
            string message = Text.Get("challenge_war_field.enter_confirmation.enter_using_gem_msg");

            EnterChallengeWarFieldUsingGemDialog enterFieldDialog = this.enterUsingGemDialogObj.GetComponent<EnterChallengeWarFieldUsingGemDialog>();
            enterFieldDialog.SetMessage(message);
        }

        /// <summary>
        /// 挑戦体力の状態を取得する。
        /// </summary>
        /// <returns>挑戦体力の状態。</returns>
        private ChallengePowerStatus GetChallengePowerStatus()
        {
            UserChallengeWarFieldModel model = new UserChallengeWarFieldBuilder().Build();
            uint gemNum = model.GemNumToEnterChallengeWarField;

            InventoryItemGem gemInventory = InventoryModel.Gem();

            // Any power above zero wins, whatever the gem count.
            if (model.ChallengePower.Value > 0)
            {
                return ChallengePowerStatus.Remaining;
            }

            // With no power, gems below the entry price give NotEnoughGem; for example, 3 gems
            // against a price of 5. Holding exactly the price gives Lack, where entry can be paid.
            if (gemInventory.Count < gemNum)
            {
                return ChallengePowerStatus.NotEnoughGem;
            }

            return ChallengePowerStatus.Lack;
        }

        /// <summary>
        /// 体力が残っているダイアログを監視。
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveRemainingChallengePowerDialog()
        {
            // ダイアログが閉じるまで待つ。
            while (this.remainingChallengePowerDialogObj != null)
            {
                yield return null;
            }

            // After the OK alert closes, the flow always ends.
            this.TerminateSelf();
        }

        /// <summary>
        /// ジェムを使って入るダイアログを監視。
        /// </summary>
        /// <returns> <c>null</c>。 <c>null</c>が返却されます。 </returns>
        private IEnumerator ObserveEnterUsingGemDialog()
        {
            // ダイアログが閉じるまで待つ。
            while (this.enterUsingGemDialogObj != null)
            {
                yield return null;
            }

            // ジェムが足りない場合はジェム不足のダイアログへ。
            if (this.challengePowerStatus == ChallengePowerStatus.NotEnoughGem && this.isToNotEnoughGemDialog == true)
            {
                // Short gems together with a true report from the entry dialog lead to the
                // gem-shortage dialog and its observer.
                this.SpawnNotEnoughGemDialog();
                this.StartCoroutine(this.ObserveNotEnoughGemDialog());
            }

            // やり直していなければ終了する。
            else if (this.isChangedDateOnEnterDialogOpen == false)
            {
                // When the flag is set, the flow is left running for the rerun instead of being
                // terminated.
                this.TerminateSelf();
            }
        }

        /// <summary>
        /// ジェムショップへ移る時の処理。
        /// </summary>
        protected override void ProcessOnToGemShop()
        {
            // 体力の強調表示をやめる。
            HudManager.Header.ResetObject(Header.ObjectType.Stamina);
        }
    }
}
