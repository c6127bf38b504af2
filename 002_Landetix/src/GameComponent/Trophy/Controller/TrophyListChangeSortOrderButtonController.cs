/*
 * Toggles the trophy list between sorting by evaluation and sorting by closing time. Initialize
 * reads the list's mode and comparer to set the button's visibility and which of the two labels is
 * visible. A click runs a coroutine that blocks touch, swaps the comparer, animates both labels
 * and refreshes the list. It releases touch only after all three completion callbacks have come
 * back.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Trophy.UI;
using Landetix.Model.Inventory;
using System.Collections;
using UniRx.Triggers;
using UnityEngine;

namespace Landetix.GameComponent.Trophy.Controller {
    /// <summary>
    /// トロフィー一覧の表示順序を変更するボタンのコントローラーです。
    /// </summary>
    public class TrophyListChangeSortOrderButtonController : GameBehaviour {
        #region サブコンポーネント
        /// <summary>
        /// ボタンです。
        /// </summary>
        [SerializeField]
        UIButton changeSortOrderButton;
        /// <summary>
        /// UIWireはボタンにアタッチしているWidgetの名前詳細ソートするとき表示する名前です。
        /// </summary>
        [SerializeField]
        UIWidget sortEvaluationWidget;
        /// <summary>
        /// UIWireはボタンにアタッチしているWidgetの名前開催順にするとき表示する名前です。
        /// </summary>
        [SerializeField]
        UIWidget sortClosedAtWidget;
        /// <summary>
        /// ボタンのアニメーションを管理するコンポーネントです。
        /// </summary>
        [SerializeField]
        Animation buttonAnimation;
        /// <summary>
        /// 詳細ソートのボタンの見た目の切り替えアニメーションを管理するコンポーネントです。
        /// </summary>
        [SerializeField]
        Animation sortEvaluationAnimation;
        /// <summary>
        /// 開催順のボタンの見た目の切り替えアニメーションを管理するコンポーネントです。
        /// </summary>
        [SerializeField]
        Animation sortClosedAtAnimation;
        #endregion

        /// <summary>
        /// UIを変更したいTrophyUIList
        /// </summary>
        private TrophyUIList trophyUIList;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(TrophyUIList trophyUIList) {
            // This reference is required, because OnClickButton does nothing while it is null.
            this.trophyUIList = trophyUIList;
            // The button is visible and clickable only in Categorized mode; in any other mode it
            // is transparent and disabled.
            if (this.trophyUIList.CurrentMode == TrophyUIList.Mode.Categorized) {
                this.GetComponent<AnimatedAlpha>().alpha = 1f;
                this.changeSortOrderButton.enabled = true;
            } else {
                this.GetComponent<AnimatedAlpha>().alpha = 0f;
                this.changeSortOrderButton.enabled = false;
            }
            // While evaluation order is active the closed-at label shows, which is the order a
            // click switches to, and the reverse also holds.
            if (this.trophyUIList.CurrentComparer is TrophyEvaluationComparer) {
                this.sortEvaluationWidget.GetComponent<AnimatedAlpha>().alpha = 0f;
                this.sortClosedAtWidget.GetComponent<AnimatedAlpha>().alpha = 1f;
            } else {
                this.sortEvaluationWidget.GetComponent<AnimatedAlpha>().alpha = 1f;
                this.sortClosedAtWidget.GetComponent<AnimatedAlpha>().alpha = 0f;
            }
        }

        /// <summary>
        /// ボタンを表示する。
        /// </summary>
        public void Show() {

        	// Show and Hide only slide the button and toggle its input; the alpha set by
        	// Initialize is left unchanged.
        	this.buttonAnimation.Play("SortSlideIN");
            this.changeSortOrderButton.enabled = true;
        }

        /// <summary>
        /// ボタンを非表示する。
        /// </summary>
        public void Hide() {
        	this.buttonAnimation.Play("SortSlideOut");
            this.changeSortOrderButton.enabled = false;
        }

        /// <summary>
        /// 並び替えボタンが押された時の処理
        /// </summary>
        public void OnClickButton() {
            // Clicks before Initialize are ignored.
            if (this.trophyUIList == null) {
                return;
            }

            this.StartCoroutine(OnClickButtonRoutine());
        }

        /// <summary>
        /// 並び替えの処理
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator OnClickButtonRoutine() {
            // タッチを抑止する
            string touchGuardKey = "TrophyListChangeSortOrderButtonController.OnClickButtonRoutine";
            // Unguard must later use this same key to lift the block.
            TouchGuardManager.Guard(touchGuardKey);

            // Counts pending callbacks, one for each label animation and one for the list update,
            // so it reaches 3 before the wait loop. Each callback lowers it by one, and the loop
            // exits at 0.
            int waitCount = 0;
            // Evaluation order switches to closing-time order, with SortIN played on the
            // evaluation label and SortOut on the closed-at label. The else branch reverses all
            // three.
            if (trophyUIList.CurrentComparer is TrophyEvaluationComparer) {
            	// アニメーションを振り分ける
                this.trophyUIList.ChangeSortOrder(new TrophyEventClosedAtComparer());
                
               	// The counter is raised before each start, so a callback that fires at once cannot
               	// drive it to zero early.
               	waitCount++;
				this.PlayAnimation(sortEvaluationAnimation,"SortIN", () => {
                    waitCount--;
                });
                waitCount++;
				this.PlayAnimation(sortClosedAtAnimation,"SortOut", () => {
                    waitCount--;
                });

            } else {
            	// アニメーションを振り分ける
                this.trophyUIList.ChangeSortOrder(new TrophyEvaluationComparer());
                
               	waitCount++;
				this.PlayAnimation(sortEvaluationAnimation,"SortOut", () => {
                    waitCount--;
                });
                waitCount++;
				this.PlayAnimation(sortClosedAtAnimation,"SortIN", () => {
                    waitCount--;
                });
            }

            // Listを再更新する
            waitCount++;
            // The list refresh runs at the same time as the label animations, and its completion
            // is counted like theirs.
            this.trophyUIList.UpdateContent(true, () => {
                waitCount--;
            });

            // コールバックが全て呼ばれるまで待つ
            while (waitCount > 0) {
                yield return null;
            }

            // Touch input is restored only once the counter is back to zero.
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// 指定されたアニメーションを再生する
        /// </summary>
        /// <param name="animation">アニメーターコンポーネント</param>
        /// <param name="clipName">アニメーション名</param>
        /// <param name="callback">再生終了時に呼ばれるコールバック</param>
        private void PlayAnimation(Animation animation, string clipName, System.Action callback) {
            // Each call runs as its own coroutine, so both label animations play at the same time.
            this.StartCoroutine(PlayAnimationRoutine(animation, clipName, callback));
        }

        /// <summary>
        /// 指定されたアニメーションを再生する
        /// </summary>
        /// <param name="animation">アニメーターコンポーネント</param>
        /// <param name="clipName">アニメーション名</param>
        /// <param name="callback">再生終了時に呼ばれるコールバック</param>
        private IEnumerator PlayAnimationRoutine(Animation animation, string clipName, System.Action callback) {
            animation.Play(clipName);
            // Disabling the Animation component ends the wait early, so the callback still fires
            // and the counter still drops.
            while (animation.enabled && animation.IsPlaying(clipName)) {
                yield return null;
            }
            // The callback is optional here, although OnClickButtonRoutine always passes one.
            if (callback != null) {
                callback();
            }
        }
    }
}
