/*
 * Turns the looping new-battle-log animation on or off through the write-only Notification
 * property.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpNewBattleLogNotificationController : GameBehaviour
    {
        [SerializeField]
        private string newBattleLogAnimationName = "AssaultRecord";
        [SerializeField]
        private Animation newBattleLogAnimation;

        public bool Notification
        {
            set
            {
                SetNotification(value);
            }
        }

        /// <summary>
        /// Turning on sets the clip to loop and plays it. Turning off sets it to play once,
        /// backwards from time 0, and leaves the stop to StopAnimationRoutine. The serialized clip
        /// name must exist on the assigned Animation.
        /// </summary>
        private void SetNotification(bool notify)
        {
            if (notify)
            {
                this.newBattleLogAnimation[this.newBattleLogAnimationName].wrapMode = WrapMode.Loop;
                this.newBattleLogAnimation.Play(this.newBattleLogAnimationName);
            }
            else
            {
                this.newBattleLogAnimation[this.newBattleLogAnimationName].wrapMode = WrapMode.Once;
                // ここだけ、1度処理し続けないと、1フレーム消えて了う為、逆再生させて2Fで停止
                this.newBattleLogAnimation[this.newBattleLogAnimationName].speed = -1f;
                this.newBattleLogAnimation[this.newBattleLogAnimationName].time = 0f;
                this.StartCoroutine(this.StopAnimationRoutine());
            }
        }

        /// <summary>
        /// Waits past the next frame and then until the end of that frame before stopping, so the
        /// reversed clip is sampled for at least one frame.
        /// </summary>
        private IEnumerator StopAnimationRoutine()
        {
            yield return null;
            yield return new WaitForEndOfFrame();
            this.newBattleLogAnimation.Stop(newBattleLogAnimationName);
        }
    }
}
