/*
 * Drives the limit break result screen as a chain of coroutines. StartAnimation fades in the panel
 * and title, fills the scrollable grid with one content per character view model and starts the
 * cells' slide-in. Each stage then uses WaitAnimationEnd to wait until no cell is playing that
 * stage's animation, and starts the next one: slide-in, then luck bonus, then level up, then
 * EndAnimationProcess. The stage currently running is kept in workingCoroutine, so OnPress can
 * stop it, show every cell in its final state and jump straight to EndAnimationProcess.
 * EndAnimationProcess hands the character list to the level-up controller, fades in the next
 * button, clears the tap guard alpha and registers the back key; OnNextPhase then raises
 * EndAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.WarFieldResult;
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult {

    /// <summary>
    /// キャラ覚醒のコントローラ
    /// </summary>
    public class LimitBreakController : GameBehaviour, IBackKeyAcceptable {

        [SerializeField]
        private UIPanel tapGuard;
        [SerializeField]
        private GameObject panelObject;
        [SerializeField]
        private GameObject titleObject;
        [SerializeField]
        private GameObject nextButton;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private LimitBreakLevelUpController lvUpController;
        [SerializeField]
        private UIScrollBar scrollBar;
        [SerializeField]
        private UIScrollableGrid uiScrollableGrid;

        private UIPanel scrollViewPanel;
        private LimitBreakResultViewModel limitBreakResultViewModel;
        /// <summary>
        /// Every stage stores the next stage here before starting it, and EndAnimationProcess
        /// clears it. This way StopCoroutine in OnPress and OnNextPhase halts the stage that is
        /// live, not one that has already finished.
        /// </summary>
        private IEnumerator workingCoroutine;
        /// <summary>
        /// Only PlayLuckBonusSound sets this, and nothing in this class resets it, so the drum
        /// sound plays at most once per controller instance.
        /// </summary>
        private bool isPlaySound;

        public event Action EndAnimation = () => { };

        public LimitBreakController() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="warFieldResultModel">戦場終了後の情報</param>
        public void Initialize(WarFieldResultModel warFieldResultModel)
        {
            // The tap guard stays fully opaque until EndAnimationProcess sets it to zero.
            tapGuard.alpha = 1;
            this.limitBreakResultViewModel = warFieldResultModel.LimitBreakResultViewModel;
            scrollBar.alpha = 0.0f;
            scrollView.verticalScrollBar = scrollBar;
            workingCoroutine = null;
        }

        // IBackKeyAcceptable

        public void Back() {
            OnNextPhase();
        }
        // publicメソッド

        /// <summary>
        /// パネルアニメーションを開始する
        /// </summary>
        public void StartAnimation() {
            StartCoroutine(StartAnimationIter());
        }

        /// <summary>
        /// パネルをフェードアウト
        /// </summary>
        public void Fadeout()
        {
            StartCoroutine(FadeoutIter());
        }

        /// <summary>
        /// コンテンツがあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasContents() {
            // Returns false before Initialize, or when CanAddLimitBreakExp is false.
            if (limitBreakResultViewModel != null &&
                limitBreakResultViewModel.CanAddLimitBreakExp()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// アニメーション開始コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartAnimationIter() {
            GetComponent<UIWidget>().alpha = 1.0f;
            Animation animPanel = panelObject.GetComponent<Animation>();
            Animation animTitle = titleObject.GetComponent<Animation>();
            animPanel.Play("Fadein");
            animTitle.Play("Fadein");
            while (animPanel.isPlaying) {
                yield return 0;
            }

            // The grid contents are built only after the panel fade-in ends, one
            // LimitBreakListGridContent per character view model, in list order.
            IResourceCache resourceCache = Singleton<CachedResourceManager>.Instance.ResourceCache;
            List<IScrollableGridContent> contents = new List<IScrollableGridContent>();
            foreach (LimitBreakResultUserCharacterViewModel vm in limitBreakResultViewModel.UserCharacterViewModelList) {

                LimitBreakListGridContent content = new LimitBreakListGridContent(resourceCache, vm);
                contents.Add(content);
            }
            uiScrollableGrid.Contents = contents;

            // The cells are read back from the grid's children after Contents is set, so the
            // animation chain works on whatever cells the grid created for those contents.
            LimitBreakListCell[] cells = uiScrollableGrid.GetComponentsInChildren<LimitBreakListCell>();
            workingCoroutine = SlideinAnimation(cells);
            StartCoroutine(workingCoroutine);
        }

        /// <summary>
        /// フェードアウトコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator FadeoutIter() {
            Animation animPanel = panelObject.GetComponent<Animation>();
            Animation animTitle = titleObject.GetComponent<Animation>();
            Animation animButton = nextButton.GetComponent<Animation>();
            // The scroll view is hidden at once instead of fading with the panel, title and
            // button.
            scrollView.gameObject.SetActive(false);
            animPanel.Play("Fadeout");
            animTitle.Play("Fadeout");
            animButton.Play("Fadeout");
            // Waits on the button clip alone; the panel and title clips are not checked.
            while (animButton.isPlaying) {
                yield return 0;
            }
            yield return 0;
        }

        /// <summary>
        /// 次のステップ
        /// </summary>
        public void OnNextPhase() {
            // Stops only the stage held in workingCoroutine. After EndAnimationProcess that field
            // is null, so nothing is stopped.
            if (workingCoroutine != null) {
                StopCoroutine(workingCoroutine);
            }
            HistoryManager.RemoveBackableElem(this);
            EndAnimation();
        }

        /// <summary>
        /// 押下されたときの処理
        /// </summary>
        public void OnPress() {

            // A tap skips ahead: it halts the current stage, stops every cell's animations and
            // forces each cell to its fully shown state before the usual end processing runs.
            if (workingCoroutine != null) {
                StopCoroutine(workingCoroutine);
            }

            LimitBreakListCell[] cells = uiScrollableGrid.GetComponentsInChildren<LimitBreakListCell>();
            foreach (LimitBreakListCell cell in cells) {
                cell.StopAllAnimations();
            }
            foreach (LimitBreakListCell cell in cells) {
                cell.ShowAll();
            }

            StartCoroutine(EndAnimationProcess(cells));

            HistoryManager.PushBackableElem(this);
        }

        /// <summary>
        /// スライドインアニメーション
        /// </summary>
        /// <returns></returns>
        private IEnumerator SlideinAnimation(LimitBreakListCell[] cells) {
            foreach (LimitBreakListCell cell in cells) {
                // Cells start almost transparent, and one frame passes before any slide-in begins.
                cell.SetCellAlpha(0.01f);
            }
            yield return null;

            foreach (LimitBreakListCell cell in cells) {
                cell.StartAnimation(LimitBreakListCell.AnimeType.Slidein);
                // Slide-ins are started 0.02 seconds apart. With 10 cells the last one starts 0.18
                // seconds after the first, and one more wait passes before the chain begins
                // checking for the end of the slide-in.
                yield return new WaitForSeconds(0.02f);
            }
            workingCoroutine = WaitAnimationEnd(cells, LimitBreakListCell.AnimeType.Slidein, LuckBonusAnimation);
            StartCoroutine(workingCoroutine);
        }

        /// <summary>
        /// 幸運ボーナスアニメーション
        /// </summary>
        /// <returns></returns>
        private IEnumerator LuckBonusAnimation(LimitBreakListCell[] cells) {
            foreach (LimitBreakListCell cell in cells) {
                // Every cell can ask for the drum sound through PlaySound, but PlayLuckBonusSound
                // lets only the first request through.
                cell.PlaySound += PlayLuckBonusSound;
                cell.StartAnimation(LimitBreakListCell.AnimeType.LuckBonus);
            }
            yield return null;

            // All cells start their luck bonus in the same frame. From the next frame the chain
            // waits for them to finish and then moves on to LevelUpAnimation.
            workingCoroutine = WaitAnimationEnd(cells, LimitBreakListCell.AnimeType.LuckBonus, LevelUpAnimation);
            StartCoroutine(workingCoroutine);
            yield break;
        }

        public void PlayLuckBonusSound() {
            if (isPlaySound) {
                return;
            }
            isPlaySound = true;
            Singleton<DeALAudio>.Instance.Play("Common3DSE", "Drum2", null);
        }

        /// <summary>
        /// レベルアップアニメーション
        /// </summary>
        /// <returns></returns>
        private IEnumerator LevelUpAnimation(LimitBreakListCell[] cells) {
            foreach (LimitBreakListCell cell in cells) {
                cell.StartAnimation(LimitBreakListCell.AnimeType.LevelUp);
            }
            yield return null;

            // Once the level-up clips have finished on every cell, EndAnimationProcess runs as the
            // last stage.
            workingCoroutine = WaitAnimationEnd(cells, LimitBreakListCell.AnimeType.LevelUp, EndAnimationProcess);
            StartCoroutine(workingCoroutine);
            yield break;
        }

        /// <summary>
        /// アニメーション終了後の処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator EndAnimationProcess(LimitBreakListCell[] cells) {
            // Clearing the field marks the chain as finished, so later presses or OnNextPhase have
            // no stage to stop.
            workingCoroutine = null;

            foreach (LimitBreakListCell cell in cells) {
                cell.SetAnimationEnd(true);
            }
            // The full list is passed on; LimitBreakLevelUpController.Initialize itself keeps only
            // the characters whose IsLevelUp is true.
            lvUpController.Initialize(limitBreakResultViewModel.UserCharacterViewModelList);

            Animation animButton = nextButton.GetComponent<Animation>();
            animButton.Play("Fadein");

            tapGuard.alpha = 0;

            HistoryManager.PushBackableElem(this);
            yield break;
        }

        /// <summary>
        /// アニメーションの終了を待つ
        /// </summary>
        /// <param name="cells">アニメーションするセル</param>
        /// <param name="animeType">アニメーションの種類</param>
        /// <param name="func">アニメーション終了後に実行したい関数</param>
        /// <returns></returns>
        private IEnumerator WaitAnimationEnd(LimitBreakListCell[] cells, LimitBreakListCell.AnimeType animeType, Func<LimitBreakListCell[], IEnumerator> func) {

            // Starts as true so the loop body runs at least once. Each pass checks the cells and
            // stops at the first one still playing animeType, then yields a frame. The loop ends
            // one frame after a pass finds no cell playing, so even an empty cell array takes one
            // frame before func starts.
            bool playing = true;
            while (playing) {
                playing = false;
                foreach (LimitBreakListCell cell in cells) {
                    if (cell.IsAnimationPlaying(animeType)) {
                        playing = true;
                        break;
                    }
                }
                yield return null;
            }

            if (func != null) {
                // The next stage is stored before it starts, so OnPress and OnNextPhase can stop
                // it.
                workingCoroutine = func(cells);
                StartCoroutine(workingCoroutine);
            }
        }
    }
}
