/*
 * Shows the opponent header on the match preparation screen: spot title sprite, opponent name with
 * a localized suffix, points, and a retreat timer passed on to RmcOpponentTimerController.
 * Initialize must come before Setup, because Setup ends by posing the Animation that Initialize
 * fetched.
 */
using UnityEngine;

using Landetix.Library;

namespace Landetix.GameComponent.RankMatch {
    // 対戦表示用
    public class RmcPrepareOpponentInfoController : GameBehaviour {
        [SerializeField] private UISprite spotNameSprite;
        [SerializeField] private UILabel opponentNameLabel;
        [SerializeField] private UILabel opponentNameShadowLabel;
        [SerializeField] private UILabel pointLabel;
        [SerializeField] private RmcOpponentTimerController opponentTimerCtrl;

        private Animation anim;

        public void Initialize() {
            anim = GetComponent<Animation>();
        }

        /// <param name="retreatInterval">退却インターバル</param>
        public void Setup(uint spotID, string opponentName, uint point, bool isRival, 
            long enemyRetreatTime, long retreatInterval) {

            // The sprite name is built from the spot ID, so spot 3 looks up "TxtEnemy3Horizonal".
            spotNameSprite.spriteName = string.Format("TxtEnemy{0}Horizonal", spotID);
            opponentNameLabel.text = opponentName + TeldaRel.Localize.Text.Get("rmc.force_of");
            opponentNameShadowLabel.text = opponentName;
            pointLabel.text = point.ToString();

            // Only rivals get the green gradient. For non-rivals the gradient is left alone, so
            // colors from an earlier rival Setup remain.
            if (isRival) {
                pointLabel.gradientTop = new Color(200f / 255f, 1f, 0f);
                pointLabel.gradientBottom = new Color(0f, 220f / 255f, 40f / 255f);
            }
            
            opponentTimerCtrl.Setup(enemyRetreatTime, retreatInterval);
            ResetAnimation();
        }

        public void Show(System.Action onFinish = null) {
            StartCoroutine(anim.PlayWithCallback("EnemyUserInfoIn", onFinish));
        }

        public void Hide(System.Action onFinish = null) {
            StartCoroutine(anim.PlayWithCallback("EnemyUserInfoOut", onFinish));
        }

        private void ResetAnimation() {
            // The order matters: the Out clip is sampled first and the In clip last, so the final
            // pose is the start of the fade-in, ready for Show.
            anim.SampleBegin("EnemyUserInfoOut");
            anim.SampleBegin("EnemyUserInfoIn");
        }
    }
}
