/*
 * Drives the war-field menu screen. Initialize wires the menu, close, retire and reward buttons
 * and fills the header and condition areas. It picks a chain layout when a WarFieldChain component
 * is on the war-field controller's object, and a normal layout otherwise. OnClickOpen and
 * OnClickClose set the base show/hide flags and call Show or Hide. The PlayShow and PlayHide
 * overrides wait for the dialog animation callback and the slide animations before enabling or
 * hiding buttons. The retire and reward handlers hide this menu with a left slide and then open
 * the other dialog, passing a callback that shows the menu again.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Controller.Chain;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// メニューテンプレートを管理するクラスです
    /// </summary>
    public class MenuController : FullScreenModalController
    {
        /// <summary>
        /// 戦域名
        /// </summary>
        [SerializeField]
        private UILabel warFieldNameLabel;

        /// <summary>
        /// シナリオ名
        /// </summary>
        [SerializeField]
        private UILabel scenarioNameLabel;

        /// <summary>
        /// シナリオ名（影）
        /// </summary>
        [SerializeField]
        private UILabel scenarioNameShadowLabel;

        /// <summary>
        /// 戦域名GameObject
        /// </summary>
        [SerializeField]
        private GameObject warFieldNameGO;

        /// <summary>
        /// コンテンツルート用GameObject
        /// </summary>
        [SerializeField]
        private GameObject contentRootGO;

        /// <summary>
        /// 勝利条件ヘッダー用GameObject
        /// </summary>
        [SerializeField]
        private GameObject winConditionHeaderGO;

        /// <summary>
        /// 勝利条件記載部分のGameObject
        /// </summary>
        [SerializeField]
        private GameObject winConditionGO;

        /// <summary>
        /// 勝利条件
        /// </summary>
        [SerializeField]
        private UILabel winConditionLabel;

        /// <summary>
        /// 敗北条件
        /// </summary>
        [SerializeField]
        private UILabel loseConditionLabel;

        /// <summary>
        /// 敗北条件のWidgetです
        /// </summary>
        [SerializeField]
        private UIWidget loseConditionWidget;

        /// <summary>
        /// 敗北条件ヘッダー用GameObject
        /// </summary>
        [SerializeField]
        private GameObject loseConditionHeaderGO;

        /// <summary>
        /// 敗北条件記載部分のGameObject
        /// </summary>
        [SerializeField]
        private GameObject loseConditionGO;

        /// <summary>
        /// 入手アイテムヘッダー用のUIWidgetです
        /// </summary>
        [SerializeField]
        private UIWidget lootHeaderWidget;

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        [SerializeField]
        private GameObject closeButton;

        /// <summary>
        /// リタイアボタン
        /// </summary>
        [SerializeField]
        private GameObject retireButton;

        /// <summary>
        /// 報酬確認ボタン
        /// </summary>
        [SerializeField]
        private GameObject rewardButton;

        /// <summary>
        /// ヘッダーのアニメーションです
        /// </summary>
        [SerializeField]
        private Animation[] headerAnimations;

        /// <summary>
        /// リタイアボタンのアニメーションです
        /// </summary>
        [SerializeField]
        private Animation retireButtonAnimation;

        /// <summary>
        /// 報酬確認ボタンのアニメーションです
        /// </summary>
        [SerializeField]
        private Animation rewardButtonAnimation;

        /// <summary>
        /// ドロップしたアイテムのリストを表示するコントローラです
        /// </summary>
        private DroppedLootListController droppedLootListController;

        /// <summary>
        /// リタイア確認ダイアログコントローラーです
        /// </summary>
        private RetireConfirmationDialogController retireConfirmationDialogController;

        /// <summary>
        /// 報酬確認画面を管理するコントローラです
        /// </summary>
        private RewardDetailController rewardDetailController;

        /// <summary>
        /// 戦域データです
        /// </summary>
        IWarField warField;

        /// <summary>
        /// リタイア可能状態かの判定です
        /// </summary>
        private bool allowRetire;

        /// <summary>
        /// Start
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="warFieldController">戦域コントローラ</param>
        public void Initialize(WarFieldController warFieldController)
        {
            // 戦域を設定
            warField = warFieldController.WarField;

            // 「メニュー」ボタンコントローラを取得
            ButtonController menuButtonController = warFieldController.UIRootController.MenuButtonController;
            // Each handler attached here is paired with a removal appended to destroy, so the
            // subscription on a button owned by another controller can be undone; every button
            // below follows the same pattern.
            menuButtonController.Click += OnClickOpen;
            destroy += () => { menuButtonController.Click -= OnClickOpen; };

            // 「閉じる」ボタンコントローラを取得
            ButtonController closeButtonController = closeButton.GetComponentInChildren<ButtonController>();
            closeButtonController.Click += OnClickClose;
            destroy += () => { closeButtonController.Click -= OnClickClose; };

            // チェイン手続き取得
            var chain = warFieldController.gameObject.GetComponent<WarFieldChain>();
            // Only the presence of a TutorialStatus component decides whether retire is allowed;
            // its contents are not read.
            var tutorial = warFieldController.gameObject.GetComponent<TutorialStatus>();
            //チュートリアル中はリタイア操作ができない
            ButtonController retireButtonController = retireButton.GetComponentInChildren<ButtonController>();

            // Outside a tutorial the retire handler is attached, and the NGUI disabled color is
            // set to white, so the button keeps a white tint during the times PlayShow and
            // PlayHide disable it.
            if (tutorial == null)
            {
                // リタイアボタンコントローラを取得
                retireButtonController.Click += OnClickRetire;
                destroy += () => { retireButtonController.Click -= OnClickRetire; };

                // リタイアボタンの色を変更
                retireButtonController.GetComponent<UIButton>().disabledColor = Color.white;
                // リタイアボタン活性判定フラグ
                allowRetire = true;
            }
            else
            {
                // In a tutorial no click handler is attached and the button is disabled, and
                // allowRetire stays false, so PlayShow never re-enables it after its animations
                // finish.
                retireButtonController.Enabled = false;
                allowRetire = false;
            }

            //チェイン手続き時の場合はメニュー情報を変える
            if (chain == null)
            {
                // The reward button is wired only in the normal layout; the chain branch below
                // deactivates it instead.
                ButtonController rewardButtonController = rewardButton.GetComponentInChildren<ButtonController>();
                rewardButtonController.Click += OnClickReward;
                destroy += () => { rewardButtonController.Click -= OnClickReward; };

                // 戦域名を設定
                warFieldNameLabel.text = warField.Title;

                // シナリオ名を設定
                string scenarioName = string.Format("{0}  {1}", warField.Scenario.Year, warField.Scenario.Title);
                // The year and the title are joined with two spaces, e.g. Year 1600 and Title "A"
                // give "1600  A". The same text goes to the label and to its shadow label so the
                // two stay in step.
                scenarioNameLabel.text = scenarioName;
                scenarioNameShadowLabel.text = scenarioName;

                // 勝利条件を設定
                winConditionLabel.text = warField.GetPlayerBySide(Side.User).WinConditionDescriptions[0][0];

                // One line is collected per lose condition. These come from the enemy player's
                // win-condition descriptions phrased as defeat conditions of opponents, and only
                // the first string of each inner array is kept.
                List<string> loseConditionDescriptions = new List<string>();

                // 勝利条件の有無に関する情報を取得
                // 型と記法がややこしいですが、
                // 条件を満たす条件がN個の場合、
                // 2次元配列で
                // list[N][n]で取得可能

                // あまりないケースですが、
                // 敗北条件が複数ある場合を考慮します。
                foreach (var winConditions in warField.GetPlayerBySide(Side.Enemy).WinConditionDescriptionsAsDefeatConditionOfOpponents)
                {
                    // 敗北条件
                    loseConditionDescriptions.Add(winConditions[0]);
                }

                // 敗北条件の数を元に条件エリアUIを拡縮
                var size = loseConditionLabel.localSize;
                var lw = loseConditionWidget;
                // The widget's own height covers one condition, and each extra condition adds one
                // label height. E.g. a label height of 30, a widget height of 100 and 3 conditions
                // give 30 * 2 + 100 = 160. With no conditions the multiplier is -1, giving 100 -
                // 30 = 70.
                float newHeight = size.y * (loseConditionDescriptions.Count - 1) + lw.localSize.y;
                // Only the bottom anchor moves: it is placed newHeight below the top anchor's
                // absolute offset, so the area grows or shrinks downward from a fixed top.
                lw.bottomAnchor.Set(0, lw.topAnchor.absolute - newHeight);

                // The condition texts are joined with newlines so that each condition takes one
                // line, which matches the per-line height growth computed above.
                loseConditionLabel.text = string.Join("\n", loseConditionDescriptions.ToArray());

                // 報酬確認ダイアログを設定
                UIRoot uiRoot = transform.GetComponentInParent<UIRoot>();
                // The reward detail dialog is searched for anywhere under the UIRoot, not only
                // under this menu. It is initialized once, then deactivated so that it stays
                // hidden until OnClickReward shows it.
                rewardDetailController = uiRoot.GetComponentInChildren<RewardDetailController>();
                rewardDetailController.Initialize(warFieldController);
                rewardDetailController.gameObject.SetActive(false);
            }
            // チェイン手続き時
            else
            {
                // チェイン手続きの色テーマを読み込み
                GameObject themePrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/WarFieldChainTheme");
                // AddChild instantiates the theme prefab under contentRootGO; PlayShow later finds
                // the WarFieldChainThemeController there and calls its Show.
                GameObject theme = NGUITools.AddChild (contentRootGO, themePrefab);
                WarFieldChainThemeController themeController = theme.GetComponent<WarFieldChainThemeController>();
                themeController.Initialize(null, chain);

                // Counts above 9 keep their plain ToString form, while single digits go through
                // ConvertNarrowNumberToWideNumber. E.g. a count of 12 stays "12", while 3 is
                // converted. The result fills the theme's ChainLevelFormat.
                string chainLevel = chain.CurrentChainCount > 9 ? chain.CurrentChainCount.ToString() : chain.CurrentChainCount.ToString().ConvertNarrowNumberToWideNumber();
                string areaLevel = string.Format(themeController.ChainLevelFormat, chainLevel);
                // The localized area-count text is appended, with ChainLevel formatted by the same
                // rule: converted when 9 or less, plain otherwise.
                areaLevel += chain.ChainLevel > 9 ? Text.Get("challenge_war_field.area_count", chain.ChainLevel.ToString()) : Text.Get("challenge_war_field.area_count", chain.ChainLevel.ToString().ConvertNarrowNumberToWideNumber());

                // In the chain layout, the scenario label and its shadow carry the level text at
                // the theme's position, centered. The war-field name label is turned off.
                scenarioNameLabel.transform.localPosition = themeController.ChainLevelLabelLocalPosition;
                scenarioNameLabel.text = areaLevel;
                scenarioNameLabel.alignment = NGUIText.Alignment.Center;
                scenarioNameShadowLabel.text = areaLevel;
                scenarioNameShadowLabel.alignment = NGUIText.Alignment.Center;
                warFieldNameLabel.enabled = false;

                // The loot header is anchored to the theme object, and its anchors are updated
                // right away so that the new position applies immediately.
                lootHeaderWidget.SetAnchor(theme);
                lootHeaderWidget.UpdateAnchors();

                // The win and lose condition areas, including their headers, are not shown in the
                // chain layout.
                winConditionHeaderGO.SetActive(false);
                winConditionGO.SetActive(false);
                loseConditionHeaderGO.SetActive(false);
                loseConditionGO.SetActive(false);

                // Deactivating the reward button makes rewardButton.activeSelf false. PlayShow and
                // PlayHide check this to skip its animation and its enabling.
                rewardButton.SetActive(false);
            }

            // ドロップしたアイテムのリストを初期化
            droppedLootListController = GetComponentInChildren<DroppedLootListController>();
			// The loot list is initialized once here with the war field. PlayShow calls Setup on
			// it again each time the menu opens.
			droppedLootListController.Initialize(warField);

            // リタイアダイアログを
            // ともに初期化
            retireConfirmationDialogController = warFieldController.UIRootController.RetireConfirmationDialogController;
        }

        /// <summary>
        /// バックします
        /// </summary>
        public override void Back()
        {
            // Back takes the same path as the close button, including the input-lock check.
            OnClickClose();
        }

        /// <summary>
        /// 表示ボタンを押した時に呼ばれます
        /// </summary>
        private void OnClickOpen()
        {
            // Clicks are ignored while UIRootController reports the input as locked.
            if (UIRootController.IsInputLocked) {
                return;
            }

            var currentPlayer = warField.GetCurrentPlayer();
            // When the current player is automated, the click does nothing, so the menu cannot be
            // opened during that player's turn.
            if(currentPlayer.IsAuto)
            {
                // PC手番時はメニューボタンを押せなくする
                return;
            }

            // Opening from the map hides the HUD and footer, shows the background and uses the
            // normal transition; OnClickRetire and OnClickReward change these flags before the
            // menu is reopened from their dialogs.
            HideHudBeforeShow = true;
            HideFooterBeforeShow = true;
            ShowBackgroundOnShow = true;
            DialogTransitionMode = DialogTransitionMode.Normal;
            Show(null);
        }

        /// <summary>
        /// 閉じるボタンを押した時に呼ばれます
        /// </summary>
        private void OnClickClose()
        {
            if (UIRootController.IsInputLocked) {
                return;
            }

            HideBackgroundOnHide = true;
            ShowHudAfterHide = true;
            ShowFooterAfterHide = true;
            DialogTransitionMode = DialogTransitionMode.Normal;
                Hide(null);
        }

        /// <summary>
        /// 表示処理を行います
        /// </summary>
        /// <returns>処理</returns>
        protected override IEnumerator PlayShow()
        {
            //表示のたびに更新
            droppedLootListController.Setup();

            // アニメーションの前にオフセットで隠しておく
            RemoveOffset();

            // waitCount starts at 1, and the completion callback of
            // BasicDialogAnimationController.Show drops it to 0; the loop below waits for that
            // before it checks the other animations.
            int waitCount = 1;

            // オブジェクト表示時処理
            BasicDialogAnimationController.Show(
                DialogTransitionMode,
                () => { waitCount -= 1; }
            );

            // ヘッダーのスライドイン
            string headerAnimName = "DialogHeaderContent@SlideIn";
            // Only headers that are active in the hierarchy are played, so the hidden condition
            // headers in the chain layout stay still.
            Array.ForEach(headerAnimations, (Animation animation) =>
            {
                if (animation.gameObject.activeInHierarchy)
                {
                    animation.Play(headerAnimName);
                }
            });

            // ドロップアイテムの拡大
            string droppledLootAnimName = "DroppedLootIcon@Enlarge";
            // Every dropped-loot icon animation is started, with no check that it is active.
            Array.ForEach(droppedLootListController.IconAnimations, (Animation animation) =>
            {
                animation.Play(droppledLootAnimName);
            });

            // A theme controller exists only in the chain layout, so in the normal layout this
            // lookup returns null and the theme step is skipped.
            var themeController = contentRootGO.GetComponentInChildren<WarFieldChainThemeController>();
            if (themeController != null) {
                themeController.Show();
            }

            // リタイアボタンのスライドアップ
            //リタイアボタンコントローラを取得
            ButtonController retireButtonController = retireButton.GetComponentInChildren<ButtonController>();
            // The retire button is made visible but disabled during the animations. Only the final
            // step below enables it, and only when allowRetire is set.
            retireButtonController.Enabled = false;
            retireButtonController.Visible = true;

            // 報酬確認ボタンのスライドアップ
            ButtonController rewardButtonController = null;
            string rewardButtonAnimName = null;
            // The reward button slides in only when it is active, which is the normal layout. Its
            // controller and animation name stay null otherwise, and every later use is guarded by
            // the same activeSelf check.
            if (rewardButton.activeSelf)
            {
                rewardButtonController = rewardButton.GetComponentInChildren<ButtonController>();
                rewardButtonController.Enabled = false;
                rewardButtonController.Visible = true;
                rewardButtonAnimName = "RewardButton@SlideIn";
                rewardButtonAnimation.enabled = true;
                rewardButtonAnimation.Play(rewardButtonAnimName);
            }

            // アニメーションが完了するまで処理をループさせる。
            bool isCompleted = false;

            // Each pass counts the animations still playing. The loop ends only when the dialog
            // callback has run and none of the headers, loot icons or reward slide-in is playing;
            // otherwise it waits one frame.
            while (!isCompleted)
            {
                // 最初にTRUEにしておき、以下の条件に当てはまれば変更する
                isCompleted = true;

                // 監視対象が残っている
                if (waitCount > 0)
                {
                    isCompleted = false;
                }
                else
                {
                    int playingCount;

                    // ヘッダーのアニメーション再生中判定
                    playingCount = 0;
                    Array.ForEach(headerAnimations, animation =>
                    {
                        // Header animations on inactive or disabled objects are not counted, so
                        // they cannot hold the loop open.
                        if (animation.gameObject.activeInHierarchy && animation.enabled && animation.IsPlaying(headerAnimName))
                        {
                            playingCount += 1;
                        }
                    });

                    // ドロップアイテムのアニメーション再生中判定
                    Array.ForEach(droppedLootListController.IconAnimations, (Animation animation) =>
                    {
                        if (animation.enabled && animation.IsPlaying(droppledLootAnimName))
                        {
                            playingCount += 1;
                        }
                    });

                    // 報酬確認ボタンのアニメーション再生中判定
                    if (rewardButton.activeSelf && rewardButtonAnimation.enabled && rewardButtonAnimation.IsPlaying(rewardButtonAnimName))
                    {
                        playingCount += 1;
                    }

                    if (playingCount > 0)
                    {
                        isCompleted = false;
                    }
                }

                if (isCompleted)
                {
                    break;
                }

                // Yielding null waits one frame before the next check.
                yield return null;
            }

            // The buttons are enabled only after every animation has finished, so they cannot be
            // clicked mid-transition.
            if (allowRetire)
            {
                retireButtonController.Enabled = true;
            }
            if (rewardButton.activeSelf)
            {
                rewardButtonController.Enabled = true;
            }
        }

        /// <summary>
        /// 非表示処理を行います
        /// </summary>
        /// <returns>処理</returns>
        protected override IEnumerator PlayHide()
        {
            // アニメーションの後にオフセットで隠す

            // 終了するアニメーション中
            int waitCount = 1;

            // オブジェクト非表示時処理
            BasicDialogAnimationController.Hide(
                DialogTransitionMode,
                () => { waitCount -= 1; }
            );

            // リタイアボタンのスライドダウン
            ButtonController retireButtonController = retireButton.GetComponentInChildren<ButtonController>();
            // The retire button is disabled at once but has no slide-out, and it stays visible
            // until the wait below ends.
            retireButtonController.Enabled = false;

            // 報酬確認ボタンのスライドダウン
            ButtonController rewardButtonController = null;
            string rewardButtonAnimName = null;
            // Only the reward button slides out, and only when it is active; it is the one
            // animation besides the dialog callback that the loop below waits for.
            if (rewardButton.activeSelf)
            {
                rewardButtonController = rewardButton.GetComponentInChildren<ButtonController>();
                rewardButtonController.Enabled = false;
                rewardButtonAnimName = "RewardButton@SlideOut";
                rewardButtonAnimation.enabled = true;
                rewardButtonAnimation.Play(rewardButtonAnimName);
            }

            // アニメーションの終了を待機
            bool isCompleted = false;
            // Same polling as in PlayShow: wait frame by frame until the dialog hide callback has
            // fired and the reward slide-out has stopped.
            while (!isCompleted)
            {
                isCompleted = true;

                // 終了アニメーション中であれば
                if (waitCount > 0)
                {
                    isCompleted = false;
                }
                else
                {
                    int playingCount = 0;

                    // 報酬確認ボタンアニメーション中判定
                    if (rewardButton.activeSelf && rewardButtonAnimation.enabled && rewardButtonAnimation.IsPlaying(rewardButtonAnimName))
                    {
                        playingCount += 1;
                    }

                    if (playingCount > 0)
                    {
                        isCompleted = false;
                    }
                }

                if (isCompleted)
                {
                    break;
                }

                yield return null;
            }

            // リタイアボタンを非表示状態に
            retireButtonController.Visible = false;

            // The reward controller is non-null here only when the button is active, matching the
            // branch that assigned it.
            if (rewardButton.activeSelf)
            {
                rewardButtonController.Visible = false;
            }

            // オフセットで状態を戻す
            ResetOffset();
        }

        /// <summary>
        /// リタイアボタンが押された時に呼ばれます
        /// </summary>
        private void OnClickRetire()
        {
            if (UIRootController.IsInputLocked) {
                return;
            }
            // Hiding toward the retire dialog leaves the background, HUD and footer as they are,
            // and slides the menu out to the left. The retire dialog is set to slide in from the
            // right without touching the HUD, footer or background.
            HideBackgroundOnHide = false;
            ShowHudAfterHide = false;
            ShowFooterAfterHide = false;
            DialogTransitionMode = DialogTransitionMode.SlideLeft;

            retireConfirmationDialogController.HideHudBeforeShow = false;
            retireConfirmationDialogController.HideFooterBeforeShow = false;
            retireConfirmationDialogController.ShowBackgroundOnShow = false;
            retireConfirmationDialogController.DialogTransitionMode = DialogTransitionMode.SlideRight;
            Hide(() =>
            {
                // Once hidden, the menu's show flags are changed so that reopening it from the
                // retire dialog slides it back from the left, with no HUD, footer or background
                // changes.
                HideHudBeforeShow = false;
                HideFooterBeforeShow = false;
                ShowBackgroundOnShow = false;
                DialogTransitionMode = DialogTransitionMode.SlideLeft;
                // The retire dialog gets a callback that calls Show(null) on this menu, so the
                // menu comes back with the flags set just above.
                retireConfirmationDialogController.Show(null, () => Show(null), null);
            });
        }

        /// <summary>
        /// 報酬確認ボタンが押された時に呼ばれます
        /// </summary>
        private void OnClickReward()
        {
            if (UIRootController.IsInputLocked) {
                return;
            }
            // Same hand-off as retire: the menu slides out left, keeping the background, HUD and
            // footer, and the reward detail dialog is set to slide in from the right.
            HideBackgroundOnHide = false;
            ShowHudAfterHide = false;
            ShowFooterAfterHide = false;
            DialogTransitionMode = DialogTransitionMode.SlideLeft;

            rewardDetailController.HideHudBeforeShow = false;
            rewardDetailController.HideFooterBeforeShow = false;
            rewardDetailController.ShowBackgroundOnShow = false;
            rewardDetailController.DialogTransitionMode = DialogTransitionMode.SlideRight;

            Hide(() =>
            {
                HideHudBeforeShow = false;
                HideFooterBeforeShow = false;
                ShowBackgroundOnShow = false;
                DialogTransitionMode = DialogTransitionMode.SlideLeft;

                // After the hide, the reward detail dialog is shown with a callback that reopens
                // this menu through Show(null), using the slide-left flags set just above.
                rewardDetailController.Show(() => Show(null), null);
            });
        }
    }
}
