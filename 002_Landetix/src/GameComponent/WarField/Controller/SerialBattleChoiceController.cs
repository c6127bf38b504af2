/*
 * Shows a modal dialog asking whether to fight the attacking unit's next opponent as a serial
 * battle. Start hooks the Yes and No buttons, found by their parent objects' names, and queues
 * matching unhooks on the base class's destroy delegate. Initialize must run before the dialog
 * shows, because PlayShow reads the war field to pick the opponent through the attacking player's
 * SelectFirstOrderOpponentUnit. Either choice hides the dialog and, once it is hidden, locks input
 * and passes the answer to SelectSerialBattleChoice; Back counts as No.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.WarField.Controller.UnitDetail;
using Landetix.GameComponent.WarField.Model;

/// <summary>
/// 連戦選択コントローラ
/// </summary>
namespace Landetix.GameComponent.WarField.Controller
{
    public class SerialBattleChoiceController : FullScreenModalController
    {
        /// <summary>敵武将情報詳細コントローラ</summary>
        [SerializeField]
        UnitDetailController unitDetailController;

        /// <summary>詳細部分のアニメーション</summary>
        [SerializeField]
        Animation contentAnimation;

        /// <summary>戦場管理モデル</summary>
        IWarField warField;

        /// <summary>
        /// イベントハンドラ構築
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // Buttons whose parent is named neither YesButton nor NoButton are left unhooked.
            var buttons = GetComponentsInChildren<ButtonController>();
            foreach (var button in buttons)
            {
                var buttonParent = button.transform.parent.gameObject;

                if (buttonParent.name == "YesButton")
                {
                    button.Click += OnClickYes;
                    destroy += () =>
                    {
                        button.Click -= OnClickYes;
                    };
                }
                else if (buttonParent.name == "NoButton")
                {
                    button.Click += OnClickNo;
                    destroy += () =>
                    {
                        button.Click -= OnClickNo;
                    };
                }
            }
        }

        public void Initialize(WarFieldController warFieldController)
        {
            warField = warFieldController.WarField;
            unitDetailController.Initialize(warFieldController, true, false);
        }

        /// <summary>
        /// 戻るボタンイベント
        /// </summary>
        public override void Back()
        {
            OnClickNo();
        }

        /// <summary>
        /// 動作ボタン押下イベント
        /// </summary>
        void OnClickYes()
        {
            // Clicks are ignored while input is locked.
            if (UIRootController.IsInputLocked)
            {
                return;
            }

            // Yes keeps the HUD and footer hidden after the dialog closes, while No restores both.
            this.HideBackgroundOnHide = true;
            this.ShowHudAfterHide = false;
            this.ShowFooterAfterHide = false;

            this.DialogTransitionMode = DialogTransitionMode.Normal;

            Hide(() =>
            {
                // Input stays locked after the choice is handed to the war field; nothing in this
                // class unlocks it.
                UIRootController.LockInput();
                warField.SelectSerialBattleChoice(true);
            });
        }

        /// <summary>
        /// しないボタン押下時イベント
        /// </summary>
        void OnClickNo()
        {
            if (UIRootController.IsInputLocked)
            {
                return;
            }

            this.HideBackgroundOnHide = true;
            this.ShowHudAfterHide = true;
            this.ShowFooterAfterHide = true;

            this.DialogTransitionMode = DialogTransitionMode.Normal;

            Hide(() =>
            {
                UIRootController.LockInput();
                warField.SelectSerialBattleChoice(false);
            });
        }

        protected override IEnumerator PlayShow()
        {
            IUnit attackingUnit = this.warField.AttackingUnit;
            IPlayer attackingPlayer = warField.GetPlayerBySide(attackingUnit.Side);
            IUnit opponentUnit = attackingPlayer.SelectFirstOrderOpponentUnit(attackingUnit.CurrentArea);
            unitDetailController.Setup(opponentUnit);

            RemoveOffset();

            // The buttons appear 4/15 s, about 0.27 s, after the frame starts showing.
            float delay = 4.0f / 15.0f;

            var waitCount = 1;
            this.BasicDialogAnimationController.DelayBeforeShowButtons = delay;
            this.BasicDialogAnimationController.ShowWithoutContent(() =>
            {
                --waitCount;
            });

            var contentAnimName = "UnitDialogContent@Show";

            this.contentAnimation.Play(contentAnimName);

            // Waits until the frame's show callback has fired and the content animation has
            // stopped playing or its Animation is disabled.
            while (waitCount > 0 || this.contentAnimation.enabled && this.contentAnimation.IsPlaying(contentAnimName))
            {
                yield return null;
            }
        }

        protected override IEnumerator PlayHide()
        {
            var contentAnimName = "UnitDialogContent@Hide";

            this.contentAnimation.Play(contentAnimName);

            // The content starts hiding 2/15 s, about 0.13 s, before the frame does.
            yield return new WaitForSeconds(2.0f / 15.0f);

            var waitCount = 1;
            this.BasicDialogAnimationController.HideWithoutContent(() =>
            {
                --waitCount;
            });

            while (waitCount > 0 || contentAnimName != null && this.contentAnimation.enabled && this.contentAnimation.IsPlaying(contentAnimName))
            {
                yield return null;
            }

            // Runs only after both hide animations end, pairing with RemoveOffset in PlayShow.
            ResetOffset();
        }
    }
}
