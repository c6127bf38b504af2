/*
 * Plays the lose screen of a battle result as a one-shot sequence and then destroys itself.
 * Initialize stores the model, shows OldPoint and sets up the replay button. Open, which only
 * works after Initialize, registers for the back key and starts the reveal: lose letters, splash,
 * panel, the point count down to NewPoint, description, replay button and finally the close
 * button, all under a touch guard. Close and Replay pop the back-key entry and run the same
 * fade-out, differing only in which callback fires before the object is destroyed.
 */
using TeldaRel.Scene;
using UnityEngine;
using System.Collections;
using System;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;


namespace Landetix.GameComponent.RankMatch.BattleResult
{
    public class BattleResultLoseController : GameBehaviour, IBackKeyAcceptable
    {
        // 変数
        bool bInitialize = false;
        // 遷移系
        [SerializeField]
        float waitFaeinPanel = 0.3f;
        // NGUIコンポーネント
        [SerializeField]
        GameObject backgroundObject;
        [SerializeField]
        GameObject contentsObject;
        [SerializeField]
        GameObject loseObject;
        [SerializeField]
        GameObject splashObject;
        [SerializeField]
        GameObject panel1Object;
        [SerializeField]
        PointLetterController pointController;
        [SerializeField]
        GameObject descriptionObject;
        [SerializeField]
        GameObject closeButtonObject;
        [SerializeField]
        RmcResultReplayButtonController replayButtonController;
        /// <summary>
        /// CloseAnimation invokes one of these after the fade-out; the empty defaults let it call
        /// them even when nothing was assigned.
        /// </summary>
        public Action pushReplayButton = () => { };
        public Action pushCloseButton = () => { };

        BattleResultLoseModel loseModel;


        /// <summary>
        /// Must run before Open, since Open does nothing while bInitialize is false.
        /// </summary>
        public void Initialize(BattleResultLoseModel loseModel, bool replayButtonEnabled) {
        
            bInitialize = true;

            this.loseModel = loseModel;

            Init();

            replayButtonController.Initialize(replayButtonEnabled);
        
        }


        /// <summary>
        /// Every stage starts hidden so StartAnimation can reveal them one at a time.
        /// </summary>
        private void Awake() {
            loseObject.SetActive(false);
            splashObject.SetActive(false);
            panel1Object.SetActive(false);
            closeButtonObject.SetActive(false);
            descriptionObject.SetActive(false);
        }


        // Use this for initialization
        private void Start() {
        
        }

        public void Open() {

            if (bInitialize) {
                HistoryManager.PushBackableElem(this);

                StartCoroutine(StartAnimation());
            }
        }

        public void Close() {

            HistoryManager.PopBackableElem();

            StartCoroutine(CloseAnimation(pushCloseButton));

        }

        /// <summary>
        /// The back key does not close this screen; it opens the quit-application dialog instead.
        /// </summary>
        public void Back() {

            AlertDialog.OpenQuitApplicationDialog();

        }

        public void Replay() {

            HistoryManager.PopBackableElem();

            StartCoroutine(CloseAnimation(pushReplayButton));
        }



        /// <summary>
        /// Shows the starting value; StartAnimation later counts it to NewPoint.
        /// </summary>
        void Init() {

            pointController.Initialize(loseModel.OldPoint);
        }

        /// <summary>
        /// 開始アニメーション
        /// </summary>
        IEnumerator StartAnimation() {
            // Touches stay blocked for the whole sequence; the Unguard at the end uses the same
            // key string, so the two must match.
            TouchGuardManager.Guard("BattleResultLoseController.StartAnimation");
            /* StartAnimation */
            Debug.Log("BattleResultLoseController::StartAnimation...Begin");

            loseObject.SetActive(true);
            // SEを再生する
            DeALAudio deal = DeALAudio.Instance;

            deal.Play("WarField3DSE", "Lose");

            yield return StartCoroutine(LoseStartAnimation());
            // Started without yield, so the letter offset movement runs alongside the rest of the
            // sequence.
            StartCoroutine(LoseOffsetAnimation());

            // Pause of waitFaeinPanel seconds (0.3 by default) between the lose letters and the
            // splash.
            yield return new WaitForSeconds(waitFaeinPanel);

            yield return StartCoroutine(SplashAnimation());

            panel1Object.SetActive(true);
            Animation animPanel1 = panel1Object.GetComponent<Animation>();

            animPanel1.Play("Fadein");

            while (animPanel1.isPlaying) {
                yield return null;
            }

            deal = DeALAudio.Instance;

            deal.Play("WarField3DSE", "Withdraw");

            // Animates the shown points from OldPoint to NewPoint; the sequence waits until that
            // finishes.
            yield return StartCoroutine(pointController.AnimateExchange(loseModel.NewPoint));

            descriptionObject.SetActive(true);

            Animation anim = descriptionObject.GetComponent<Animation>();
            anim.Play("Fadein");

            while (anim.isPlaying) {
                yield return null;
            }

            // Show reports completion only through its callback, so this flag turns it into
            // something the coroutine can wait on.
            bool hasShownReplayButton = false;
            replayButtonController.Show(() => {
                                            hasShownReplayButton = true;
                                        });

            while (!hasShownReplayButton) {
                yield return null;
            }

            // The close button appears last, after the replay button has finished showing.
            closeButtonObject.SetActive(true);

            yield return null;

            TouchGuardManager.Unguard("BattleResultLoseController.StartAnimation");

            /* End */
            Debug.Log("BattleResultLoseController::StartAnimation...End");

            yield return null;
        }

        IEnumerator LoseStartAnimation() {
            LoseLetterController loseLetter = loseObject.GetComponent<LoseLetterController>();
            yield return StartCoroutine(loseLetter.StartAnimation());
        }

        /// <summary>
        /// Steps the letter's offset iterator once per frame by hand and discards whatever it
        /// yields.
        /// </summary>
        IEnumerator LoseOffsetAnimation() {
            LoseLetterController loseLetter = loseObject.GetComponent<LoseLetterController>();
            var iter = loseLetter.OffsetAnimation();

            while (iter.MoveNext()) {
                yield return null;
            }

            yield return null;

        }


        IEnumerator SplashAnimation() {
            splashObject.SetActive(true);
            Animation animBack = splashObject.GetComponent<Animation>();

            animBack.Play("Fadein");

            while (animBack.isPlaying) {
                yield return null;
            }

            yield return null;
        }



        /// <summary>
        /// Fades the contents out and hides the replay button at the same time, waits until both
        /// are done, then runs the callback, lifts the touch guard and destroys this object.
        /// </summary>
        private IEnumerator CloseAnimation(Action callback) {
            TouchGuardManager.Guard("BattleResultLoseController.Close");
            Debug.Log("BattleResultLoseController::CloseAnimation...Begin");


            DeALAudio deal = DeALAudio.Instance;

            deal.Play("CommonUISE", "Okay");

            // Hidden right away so the close button cannot be pressed again during the fade-out.
            closeButtonObject.SetActive(false);

            Animation anim = contentsObject.GetComponent<Animation>();
            anim.Play("Fadeout");

            bool hasHidedReplayButton = false;
            replayButtonController.Hide(() => {
                                            hasHidedReplayButton = true;
                                        });


            while (anim.isPlaying || !hasHidedReplayButton) {
                yield return null;
            }

            yield return null;

            callback();

            TouchGuardManager.Unguard("BattleResultLoseController.Close");
            Debug.Log("BattleResultLoseController::CloseAnimation...End");

            // Destroyed only after the callback has run, so the callback still sees a live object.
            Destroy(gameObject);

            yield return null;
        }
        
    }
}
