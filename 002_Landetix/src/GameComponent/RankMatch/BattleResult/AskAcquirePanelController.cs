/*
 * Drives a panel that shows the won total from a BattleResultWinModel and answers the back key by
 * calling the win controller's OnClickAcquireNo. Initialize must run before OpenAnimation so the
 * point letters hold the total. OpenAnimation resets the total-score object, fades the panel in,
 * and only then registers with HistoryManager. Either close coroutine fades out and then removes
 * that registration.
 */
using TeldaRel.Scene;
using UnityEngine;
using Landetix.GameComponent;
using System.Collections;


namespace Landetix.GameComponent.RankMatch.BattleResult
{
    public class AskAcquirePanelController : GameBehaviour, IBackKeyAcceptable
    {
        // Prefab
        [SerializeField]
        GameObject totalScoreObject;
        [SerializeField]
        PointLetterController pointLetterController;
        [SerializeField]
        BattleResultWinController battleResultWinController;


        // method

        public AskAcquirePanelController() : base()
        {
        }

        private void Awake() {
            // The panel starts fully transparent, so nothing shows until OpenAnimation's fade-in.
            GetComponent<AnimatedAlpha>().alpha = 0;
        }

        public void Initialize(BattleResultWinModel winModel) {
            pointLetterController.Initialize(winModel.TotalWon);
        }

        public void Back() {
            battleResultWinController.OnClickAcquireNo();
        }

        /// <summary>
        /// Puts the total-score object back at its rest rotation, position and full alpha before
        /// each opening, whatever earlier animations left it at.
        /// </summary>
        void ResetHinge() {
            Transform baseTransform = totalScoreObject.transform;
            Transform hinge = baseTransform.FindChild("Hinge");

            hinge.localRotation = Quaternion.identity;
            baseTransform.localPosition = Vector3.zero;
            totalScoreObject.GetComponent<AnimatedAlpha>().alpha = 1;
        }

        /// <summary>
        /// パネルを開くアニメーションです。
        /// <p>Start()から呼んでくださいね。</p>
        /// </summary>
        public IEnumerator OpenAnimation() {

            ResetHinge();

            // イベントを登録したりパネルを出したりするアニメーション
            Animation anim = GetComponent<Animation>();
            anim.Play("Fadein");
            while (anim.isPlaying) {
                yield return null;
            }

            // Registered only after the fade-in finishes, so the back key cannot reach Back while
            // the panel is still appearing.
            HistoryManager.PushBackableElem(this);

            yield return null;
        }

        /// <summary>
        /// パネルを閉じるアニメーションです。
        /// </summary>
        public IEnumerator CloseAnimationYes() {

            Animation anim = GetComponent<Animation>();
            anim.Play("Fadeout");
            while (anim.isPlaying) {
                yield return null;
            }

            HistoryManager.RemoveBackableElem(this);

            yield return null;
        }
        

        /// <summary>
        /// Unlike CloseAnimationYes, this also plays "FadeoutNo" on the total-score object and
        /// waits until both animations stop before unregistering.
        /// </summary>
        public IEnumerator CloseAnimationNo() {
            Animation anim = GetComponent<Animation>();
            Animation animTotal = totalScoreObject.GetComponent<Animation>();

            anim.Play("Fadeout");
            animTotal.Play("FadeoutNo");

            while (anim.isPlaying || animTotal.isPlaying) {
                yield return null;
            }

            HistoryManager.RemoveBackableElem(this);

            yield return null;
        }
    }
}
