/*
 * Runs the lose result screen. A caller passes a NPCBattleResultLoseModel to Initialize, which
 * fills the title and description labels, and then calls Open. Open registers the screen with
 * HistoryManager and plays the entry sequence under a touch guard: background, lose letters,
 * splash, the optional replay button, then the panel. Close, Replay and GachaTop each fade the
 * screen out, invoke their own event and destroy the GameObject. Back opens the application-quit
 * dialog instead of closing the screen.
 */
using UnityEngine;
using System.Collections;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;

using Landetix.Model.Inventory;
using TeldaRel.Scene;


namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    public class NPCBattleResultLoseController : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>
        /// Set only by Initialize. Open does nothing until it is true, so the labels are filled
        /// before the entry sequence runs.
        /// </summary>
        private bool bInitialize = false;

        #region Refer to objects

        [SerializeField]
        private GameObject backgroundObject;
        
        [SerializeField]
        private GameObject contentsObject;

        [SerializeField]
        private GameObject loseObject;
        
        [SerializeField]
        private GameObject splashObject;

        [SerializeField]
        private GameObject panel1Object;

        [SerializeField]
        private UILabel titleLabel;
    
        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
		private GameObject button1Object;
        
        [SerializeField]
        private GameObject button2Object;
        
        [SerializeField]
		private GameObject replayButtonObject;

        /// <summary>
        /// Seconds between the lose letters finishing and the splash starting; the offset animation
        /// plays during this wait.
        /// </summary>
        [SerializeField]
        private float waitFaeinPanel = 0.3f;

        #endregion

        private NPCBattleResultLoseModel loseModel;

        /// <summary>
        /// Each event starts with an empty handler, so invoking it with no subscribers does
        /// nothing. The event is raised at the end of its close sequence, before the GameObject is
        /// destroyed.
        /// </summary>
        public event System.Action pushCloseButton = () => { };
        public event System.Action pushGachaTopButton = () => { };
        /// <summary>
        /// Raised by Replay once CloseAnimation has faded the screen out.
        /// </summary>
        public event System.Action pushRelayButton = () => { };

        /// <summary>
        /// Read only after the splash finishes. When true, the replay button fades in before the
        /// panel does.
        /// </summary>
        public bool isReplayAvailable { private get; set; }

        /// <summary>
        /// データ初期化
        /// </summary>
        /// <param name="loseModel"></param>
        public void Initialize(NPCBattleResultLoseModel loseModel)
        {
            bInitialize = true;
            this.loseModel = loseModel;

            Init();
        }

        #region MonoBehaviourメソッド

        /// <summary>
        /// Awakes the.
        /// </summary>
		private void Awake()
		{
            // オブジェクト初期化
            backgroundObject.SetActive(false);
            // Everything the entry sequence reveals starts hidden; contentsObject and
            // button2Object keep their prefab state.
            loseObject.SetActive(false);
            splashObject.SetActive(false);
            panel1Object.SetActive(false);
            button1Object.SetActive(false);
            replayButtonObject.SetActive(false);

        }

		private void Start()
		{

        }

        #endregion

        public void Open()
        {
            // Calling Open before Initialize returns silently, without touching history or
            // starting any animation.
            if (!bInitialize) return;

            // Registers this IBackKeyAcceptable with HistoryManager; Close and Replay pop it
            // before they fade out.
            HistoryManager.PushBackableElem(this);
            StartCoroutine(StartAnimation());
        }

        public void Close()
        {
            HistoryManager.PopBackableElem();
            // Close and Replay share CloseAnimation and differ only in which event it raises at
            // the end.
            StartCoroutine(CloseAnimation(pushCloseButton));
        }

        /// <summary>
        /// バックキーで終了確認モーダルを表示
        /// </summary>
        public void Back()
        {
            AlertDialog.OpenQuitApplicationDialog();
        }

        public void GachaTop()
        {
            // Uses its own fade-out, which also fades button2Object, and raises pushGachaTopButton
            // instead of pushCloseButton.
            StartCoroutine(GachaTopAnimation());
        }

        public void Replay()
        {
            HistoryManager.PopBackableElem();
            StartCoroutine(CloseAnimation(pushRelayButton));
        }

        private void Init()
        {
            // These reads need the model passed to Initialize; a null model throws here.
            titleLabel.text = loseModel.Title;
            descriptionLabel.text = loseModel.Description;
        }

        /// <summary>
        /// 負けアニメーションスタート
        /// </summary>
        IEnumerator StartAnimation()
        {
            // 処理終了までの間、リトライボタンが押されないようにタッチをガードする
            TouchGuardManager.Guard("NPCBattleResultLoseController.StartAnimation");

            global::Debug.Log("NPCBattleResultLoseController::StartAnimation...Begin");
            // The background fade-in completes before the lose object is even activated.
            yield return StartCoroutine(BackAnimation());

            loseObject.SetActive(true);

            // The lose sound starts together with the letter animation.
            DeALAudio.Instance.Play("WarField3DSE", "Lose");

            // LOSE!!フェードイン
            yield return StartCoroutine(LoseStartAnimation());

            // LOSE!!オフセットアニメーション
            StartCoroutine(LoseOffsetAnimation());

            yield return new WaitForSeconds(waitFaeinPanel);
            
            // スプラッシュアニメーション
            yield return StartCoroutine(SplashAnimation());

            // When enabled, the replay button fades in fully before the panel appears.
            if (isReplayAvailable)
            {
                replayButtonObject.SetActive(true);
                var animReplay = replayButtonObject.GetComponent<Animation>();
                animReplay.Play("Fadein");

                while (animReplay.isPlaying)
                {
                    yield return 0;
                }
            }


            {
                panel1Object.SetActive(true);
                Animation anim = panel1Object.GetComponent<Animation>();
                anim.Play("Fadein");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }

            // button1Object appears with no fade, and only after the panel fade-in completes.
            button1Object.SetActive(true);

            yield return 0;

            // 処理終了のため、リトライボタンが押されてもいいようにする
            TouchGuardManager.Unguard("NPCBattleResultLoseController.StartAnimation");

            global::Debug.Log("NPCBattleResultLoseController::StartAnimation...End");

            yield return 0;
        }

        /// <summary>
        /// 背景フェードイン
        /// </summary>
        IEnumerator BackAnimation()
        {
            backgroundObject.SetActive(true);
            Animation animBack = backgroundObject.GetComponent<Animation>();
            animBack.Play("Fadein");

            while (animBack.isPlaying)
            {
                yield return 0;
            }
        }

        /// <summary>
        /// LOSE!!フェードイン
        /// </summary>
        IEnumerator LoseStartAnimation()
        {
            LoseLetterController loseLetter = loseObject.GetComponent<LoseLetterController>();
            yield return StartCoroutine(loseLetter.StartAnimation());
        }

        /// <summary>
        /// LOSE!!オフセットアニメーション
        /// </summary>
        IEnumerator LoseOffsetAnimation()
        {
            LoseLetterController loseLetter = loseObject.GetComponent<LoseLetterController>();
            // Steps the letter's enumerator by hand instead of running it as a nested coroutine.
            // Each MoveNext runs it to its next yield, and this loop waits one frame per step,
            // matching that enumerator's per-frame polling of isPlaying.
            System.Collections.IEnumerator iter = loseLetter.OffsetAnimation();

            while (iter.MoveNext())
            {
                yield return 0;
            }

            yield return 0;
        }

        /// <summary>
        /// スプラッシュアニメーション
        /// </summary>
        IEnumerator SplashAnimation()
        {
            splashObject.SetActive(true);
            Animation anim = splashObject.GetComponent<Animation>();
            anim.Play("Fadein");

            while (anim.isPlaying)
            {
                yield return 0;
            }

            yield return 0;
        }

        /// <summary>
        /// クローズアニメーション
        /// </summary>
        IEnumerator CloseAnimation(System.Action callback)
        {
            // Uses the same guard key as GachaTopAnimation; the matching Unguard runs after the
            // callback.
            TouchGuardManager.Guard("NPCBattleResultLoseController.Close");

            global::Debug.Log("NPCBattleResultLoseController::CloseAnimation...Begin");

            // 戻るボタンのタッチ音
            DeALAudio.Instance.Play("CommonUISE", "Okay");

            button1Object.SetActive(false);

            // Fetched even when the replay button is hidden; its Fadeout is played only if the
            // button is active.
            var animReplay = replayButtonObject.GetComponent<Animation>();

            if (replayButtonObject.activeSelf)
            {
                animReplay.Play("Fadeout");
            }

            {
                Animation anim = contentsObject.GetComponent<Animation>();
                anim.Play("Fadeout");

                // Waits until both the contents fade-out and the replay button fade-out have
                // stopped; the two run in parallel.
                while (anim.isPlaying || animReplay.isPlaying)
                {
                    yield return 0;
                }
            }

            {
                // The background fades only after the contents are gone, which reverses the entry
                // order.
                Animation anim = backgroundObject.GetComponent<Animation>();
                anim.Play("Fadeout");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }


            yield return 0;

            // The callback runs before Destroy, and Unity applies Destroy at the end of the frame,
            // so handlers still see this object.
            callback();

            TouchGuardManager.Unguard("NPCBattleResultLoseController.Close");

            global::Debug.Log("NPCBattleResultLoseController::CloseAnimation...End");

            Destroy(gameObject);

            yield return 0;
        }

        /// <summary>
        /// ガチャトップへのクローズアニメーション
        /// </summary>
        IEnumerator GachaTopAnimation()
        {
            TouchGuardManager.Guard("NPCBattleResultLoseController.Close");

            global::Debug.Log("NPCBattleResultLoseController::CloseAnimation...Begin");

            {
                // Fades the buttons, then the contents, then the background, each step starting
                // after the previous clip stops.
                Animation anim1 = button1Object.GetComponent<Animation>();
                Animation anim2 = button2Object.GetComponent<Animation>();
                anim1.Play("Fadeout");
                anim2.Play("Fadeout");
                while (anim1.isPlaying)
                {
                    yield return 0;
                }
            }

            {
                Animation anim = contentsObject.GetComponent<Animation>();
                anim.Play("Fadeout");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }

            {
                Animation anim = backgroundObject.GetComponent<Animation>();
                anim.Play("Fadeout");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }
            yield return 0;

            // Raised after the background fade-out, while the touch guard is still held.
            pushGachaTopButton();

            TouchGuardManager.Unguard("NPCBattleResultLoseController.Close");

            global::Debug.Log("NPCBattleResultLoseController::CloseAnimation...End");

            Destroy(gameObject);

            yield return 0;
        }
    }
}
