/*
 * Shows the gem summary panel of the war field result. Initialize copies the view model out of
 * WarFieldResultModel, fills every label and hides the root, panel and next button. StartAnimation
 * fades them in. OnNextPhase is reached from the next button or, through Back, from the back key,
 * and raises EndAnimation to hand control onward. Initialize must run before StartAnimation,
 * because it is the call that zeroes the alphas and sets the label texts. The back key is
 * registered with HistoryManager only after the panel fade-in finishes, and OnNextPhase removes it
 * again.
 */
using System;
using System.Collections;
using Landetix.Model.WarFieldResult;
using UnityEngine;
using TeldaRel.Scene;

namespace Landetix.GameComponent.WarFieldResult {

    /// <summary>
    /// 補填されたジェムのコントローラ
    /// </summary>
    public class GemsController : GameBehaviour, IBackKeyAcceptable {

        [SerializeField]
        private GameObject panelObject;
        [SerializeField]
        private GameObject nextButton;
        [SerializeField]
        private UILabel turnNAmountLabel;
        [SerializeField]
        private UILabel turnMAmountLabel;
        [SerializeField]
        private UILabel reactNAmountLabel;
        [SerializeField]
        private UILabel reactMAmountLabel;
        [SerializeField]
        private UILabel currentAmountLabel;
        [SerializeField]
        private UILabel consumedAmountLabel;

        /// <summary>
        /// Null until Initialize runs, which is why HasContents checks it before reading
        /// ComsumedAmount.
        /// </summary>
        private GemsResultViewModel gemsResultViewModel;

        /// <summary>
        /// Starts as an empty delegate, so OnNextPhase can invoke it without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action EndAnimation = () => { };

        /**
         * コンストラクタ
         */
        public GemsController() {
        }

        // イベント処理

        private void Start() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="warFieldResultModel"></param>
        public void Initialize(WarFieldResultModel warFieldResultModel) {
            gemsResultViewModel = warFieldResultModel.GemsResultViewModel;
            SetInit();
        }

        // IBackKeyAcceptable

        public void Back() {
            OnNextPhase();
        }

        // publicメソッド

        /// <summary>
        /// 初期化
        /// </summary>
        private void SetInit() {
            GetComponent<UIWidget>().alpha = 0.0f;
            panelObject.GetComponent<UIWidget>().alpha = 0.0f;
            nextButton.GetComponent<UIWidget>().alpha = 0.0f;

            // Each row pairs a fixed count with a multiplier from the view model. With turnN 1 and
            // ExtendTimes 4, the turn labels read "1個" and "×  4回＝  4個".
            int turnN = 1;
            int turnM = (int)gemsResultViewModel.ExtendTimes;
            int reactN = 3;
            int reactM = (int)gemsResultViewModel.RecoverTimes;
            turnNAmountLabel.text = GetNString(turnN);
            turnMAmountLabel.text = GetNMString(turnN, turnM);
            reactNAmountLabel.text = GetNString(reactN);
            reactMAmountLabel.text = GetNMString(reactN, reactM);
            currentAmountLabel.text = gemsResultViewModel.CurrentAmount.ToString();
            consumedAmountLabel.text = gemsResultViewModel.ComsumedAmount.ToString();
        }

        /// <summary>
        /// n個のラベルを返す
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        private string GetNString(int n) {
            return string.Format("{0}個", n);
        }

        /// <summary>
        /// n x m 個のラベルを返す(p＝n×m)
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <returns></returns>
        private string GetNMString(int n, int m) {
            int p = n * m;
            // Both values are right-aligned to a width of 3. For n 3 and m 4, p is 12 and the
            // result is "×  4回＝ 12個". Longer numbers are not cut; they just lose the padding.
            return string.Format("×{0, 3}回＝{1, 3}個", m, p);
        }

        /// <summary>
        /// パネルアニメーションを開始する
        /// </summary>
        public void StartAnimation() {
            StartCoroutine(StartAnimationIter());
        }

        /// <summary>
        /// パネルをフェードアウト
        /// </summary>
        public void Fadeout() {
            StartCoroutine(FadeoutIter());
        }

        /// <summary>
        /// コンテンツがあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool HasContents() {
            // Returns false before Initialize and also when ComsumedAmount is zero or less.
            if (gemsResultViewModel != null &&
                gemsResultViewModel.ComsumedAmount > 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// アニメーション開始コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartAnimationIter() {
            // Undoes the zero alpha that SetInit put on the root widget; the panel and button come
            // up through their own Fadein clips.
            GetComponent<UIWidget>().alpha = 1.0f;
            Animation animPanel = panelObject.GetComponent<Animation>();
            Animation animButton = nextButton.GetComponent<Animation>();
            nextButton.gameObject.SetActive(true);
            animPanel.Play("Fadein");
            animButton.Play("Fadein");
            // Only the panel clip is waited on, so the back key becomes active once the panel has
            // faded in, even if the button clip is still running.
            while (animPanel.isPlaying) {
                yield return 0;
            }

            HistoryManager.PushBackableElem(this);
        }

        /// <summary>
        /// フェードアウトコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator FadeoutIter() {
            Animation animPanel = panelObject.GetComponent<Animation>();
            Animation animButton = nextButton.GetComponent<Animation>();
            animPanel.Play("Fadeout");
            animButton.Play("Fadeout");
            while (animPanel.isPlaying) {
                yield return 0;
            }
            // The button is deactivated only after the panel fade-out completes, so it stays in
            // place while it fades.
            nextButton.gameObject.SetActive(false);
            yield return 0;
        }

        /// <summary>
        /// 次のステップ
        /// </summary>
        public void OnNextPhase() {
            Debug.Log("OnNextPhase@Panel1");
            // Unregisters from HistoryManager before notifying listeners, so the back key no
            // longer reaches this panel once it has moved on.
            HistoryManager.RemoveBackableElem(this);
            EndAnimation();
        }
    }
}
