/*
 * Drives the rank match footer through three display states, Advance, Top and Prepare, each with
 * its own child controller. Initialize must run first: it places the anchors, deactivates the
 * advance and prepare roots, and initializes the three children with the battle power model. The
 * Setup methods pass callbacks to a child before its UI appears. The Show methods record the
 * current state and start its entry, and Hide reads that recorded state to pick the matching exit.
 * Fever time and weather go to the top controller, and the boost button calls go to the prepare
 * controller.
 */
using System;
using UnityEngine;
using Landetix.Library;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// ランクマッチのHUDのアニメーションを制御するクラスです。
    /// </summary>
    public class RmcFooterController : RmcResourceUIBase
    {
        [SerializeField] private Animation anim = null;
        [SerializeField] private GameObject advanceStateGO = null;
        [SerializeField] private GameObject prepareStateGO = null;
        [SerializeField] private RmcFooterAdvanceController footerAdvanceCtrl = null;
        [SerializeField] private RmcFooterTopController footerTopCtrl = null;
        [SerializeField] private RmcFooterPrepareController footerPrepareCtrl = null;

        /// <summary>
        /// RmcFooterの現在の状態を表す列挙値です。
        /// </summary>
        private enum RmcFooterState { Uninitialized, Advance, Top, Prepare }
        /// <summary>
        /// State last shown, which Hide reads to choose its exit path. Hide does not reset it, so a
        /// second Hide replays the same state's exit.
        /// </summary>
        private RmcFooterState currentState = RmcFooterState.Uninitialized;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="battlePowerModel">BattlePowerModel</param>
        public void Initialize(RmcBattlePowerModel battlePowerModel)
        {
            // アニメーションのオブジェクトの置き場所を求める。
            InitializeAnchors();

            // With this reset, a Hide before any Show logs a warning and finishes at once instead
            // of playing an exit clip.
            currentState = RmcFooterState.Uninitialized;

            // 非アクティブにしておく
            advanceStateGO.SetActive(false);
            prepareStateGO.SetActive(false);

            footerAdvanceCtrl.Initialize(battlePowerModel);
            // The top controller deactivates its own GameObject in its Initialize, so all three
            // state roots start hidden.
            footerTopCtrl.Initialize();
            footerPrepareCtrl.Initialize(battlePowerModel);
        }

        /// <summary>
        /// 戦場選択 UI の表示前に、 FooterAdvanceController を初期化する。
        /// </summary>
        /// <param name="onTapGoToTopButton">
        /// 先頭に戻るボタンがタップされたときの処理。<br />
        /// true が返されると、ボタンを非表示にする。
        /// </param>
        public void SetupAdvanceState(Func<bool> onTapGoToTopButton)
        {
            // This only stores the tap callback and resets the button's last seen power. Nothing
            // is shown here.
            footerAdvanceCtrl.Setup(onTapGoToTopButton);
        }

        /// <summary>
        /// 先頭 UI の表示前に、 FooterTopController を初期化する。
        /// </summary>
        public void SetupTopState()
        {
            footerTopCtrl.Setup();
        }

        /// <summary>
        /// 編成UI の表示前に、 FooterPrepareController を初期化します。
        /// </summary>
        /// <param name="isBoostOn">補助バトルのオン/オフ。</param>
        /// <param name="onTapGobackToTopButton">戻るボタンがタップされたときの処理</param>
        /// <param name="onTapGoToBattleButton">戦闘にでるボタンがタップされたときの処理</param>
        /// <param name="onTapBoostOnButton">補助バトルのボタンがタップされたときの処理</param>
        /// <param name="onTapBoostOffButton">補助バトルのボタンがもう一度タップされたときの処理</param>
        public void SetupPrepareState(bool isBoostOn, Action onTapGobackToTopButton, Action onTapGoToBattleButton, Func<bool> onTapBoostOnButton, Action onTapBoostOffButton)
        {
            footerPrepareCtrl.Setup(isBoostOn, onTapGobackToTopButton, onTapGoToBattleButton, onTapBoostOnButton, onTapBoostOffButton);
        }

        /// <summary>
        /// FeverLimitTimeを設定します
        /// </summary>
        public void SetFeverLimitTime(long time)
        {
            footerTopCtrl.SetFeverLimitTime(time);
        }

        // 天候を設定する
        public void SetWeather(RmcFeverState weather)
        {
            footerTopCtrl.SetWeather(weather);
        }

        /// <summary>
        /// アドバンス画面を表示します。
        /// </summary>
        public void ShowAdvanceState(Action onFinish = null)
        {
            // The state is recorded before the clip starts, so a Hide during the entry animation
            // already takes the Advance exit.
            currentState = RmcFooterState.Advance;
            advanceStateGO.SetActive(true);
            StartCoroutine(anim.PlayWithCallback("FooterAdvanceIn", onFinish));
        }

        /// <summary>
        /// トップ画面を表示します。
        /// </summary>
        public void ShowTopState(Action onFinish = null)
        {
            // The top state has no root in this class. footerTopCtrl.Show activates its own object
            // and calls onFinish after the weather icon's entry.
            currentState = RmcFooterState.Top;
            footerTopCtrl.Show(onFinish);
        }

        /// <summary>
        /// スタンバイ画面を表示します。
        /// </summary>
        public void ShowPrepare(Action onFinish = null)
        {
            currentState = RmcFooterState.Prepare;
            // The prepare root is activated before the boost button is shown and before the
            // FooterStandbyIn clip is played on the shared Animation.
            prepareStateGO.SetActive(true);
            footerPrepareCtrl.Show();
            StartCoroutine(anim.PlayWithCallback("FooterStandbyIn", onFinish));
        }

        /// <summary>
        /// 画面を隠します。
        /// </summary>
        public void Hide(Action onFinish = null)
        {
            // A no-op delegate replaces null because the Uninitialized branch invokes onFinish
            // directly, and that call would throw on null.
            if (onFinish == null)
            {
                onFinish = () => { };
            }

            switch (currentState)
            {
                case RmcFooterState.Advance:
                    // Delegate combination runs the caller's callback first and deactivates the
                    // advance root after it. Both are handed to PlayWithCallback with the exit
                    // clip.
                    onFinish += () => { advanceStateGO.SetActive(false); };
                    StartCoroutine(anim.PlayWithCallback("FooterAdvanceOut", onFinish));
                    break;
                case RmcFooterState.Top:
                    // The top exit is left to its controller, which calls onFinish and then
                    // deactivates its own object.
                    footerTopCtrl.Hide(onFinish);
                    break;
                case RmcFooterState.Prepare:
                    // Same order as the advance case: the caller's callback runs first, then the
                    // prepare root is deactivated.
                    onFinish += () => { prepareStateGO.SetActive(false); };
                    StartCoroutine(anim.PlayWithCallback("FooterStandbyOut", onFinish));
                    break;
                case RmcFooterState.Uninitialized:
                    Debug.LogWarning("Tried to hide the uninitilized RmcFooter.");
                    // There is nothing to animate, so the callback runs synchronously right after
                    // the warning.
                    onFinish();
                    break;
                default:
                    // ここには到達しない。
                    throw new ArgumentException(string.Format("Unhandled RmcFooterState:{0}", currentState));
            }
        }

        /// <summary>
        /// サポートバトルボタンの光るアニメーションを止めます。
        /// </summary>
        public void HideBoostButtonEffect()
        {
            footerPrepareCtrl.HideBoostButtonEffect();
        }

        /// <summary>
        /// サポートバトルボタンを再表示します。
        /// 戦闘準備画面が再び出される時に呼ばれます。
        /// </summary>
        public void RefreshBoostButton()
        {
            footerPrepareCtrl.RefreshBoostButton();
        }
    }
}
