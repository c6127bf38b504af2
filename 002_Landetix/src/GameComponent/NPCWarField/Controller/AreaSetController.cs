/*
 * Drives the "AreaRingScale" clip on the attached Animation through a three-value state field
 * shared by two coroutines. The loop coroutine replays the clip while the state stays Selectable.
 * The stop coroutine sets StoppingSelectable, waits for the current play to end, then stops the
 * clip and sets NotSelectable. Both coroutines read the state every frame and use the Animation
 * cached in Start.
 */
using System;

using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// 各エリアのコントローラ
    /// </summary>
    public class AreaSetController : MonoBehaviour
    {
        Animation anim = null;

        /// <summary>
        /// Starts at NotSelectable, so a stop request made before any loop has run calls its
        /// callback at once.
        /// </summary>
        AnimationState currentAnimationState = AnimationState.NotSelectable;

        enum AnimationState
        {
            NotSelectable, Selectable, StoppingSelectable,
        }

        [SerializeField]
        public float RingScale = 0f;

        /// <summary>
        /// The empty delegate keeps the event non-null, so OnDestroy can raise it with no
        /// subscribers.
        /// </summary>
        private event Action destroy = delegate {};

        void Start(){
            this.anim = this.GetComponent<Animation>();
            
            // WrapMode.Once plays the clip a single time, so IsPlaying turns false at its end,
            // which both coroutines poll for.
            this.anim.wrapMode = WrapMode.Once;
            this.anim["AreaRingScale"].layer = 0;
            this.anim["AreaRingScale"].wrapMode = WrapMode.Once;
        }

        void OnDestroy(){
            this.destroy();
        }

        public void ShowSelectable(){
        }

        /// <summary>
        /// This overload calls the callback right away without touching the animation or the state.
        /// </summary>
        public void HideSelectable(Action callback){
            if (callback != null){
                callback();
            }
        }

        public void HideSelectable(){
            StartCoroutine(PlayStopSelectable(null));
        }

        private IEnumerator PlaySelectableLoop(){
            while(true){
                var lastState = this.currentAnimationState;
                
                switch (lastState){
                    case AnimationState.NotSelectable:
                        break;
                    // If the clip is still running from an earlier Selectable cycle, that play
                    // finishes before it is restarted.
                    case AnimationState.Selectable:
                        // 終わるまで待つ
                        while(anim.IsPlaying("AreaRingScale")){
                            yield return null;
                        }
                        break;
                    case AnimationState.StoppingSelectable:
                        break;
                }

                // The state is set before Play, and the stop coroutine ends the loop by changing
                // it.
                this.currentAnimationState = AnimationState.Selectable;
                this.anim.Play("AreaRingScale");

                // Waits one frame after Play before polling IsPlaying.
                yield return null;
                
                // 自分で止めない限り、終わったらもう一回！

                while(anim.IsPlaying("AreaRingScale") && this.currentAnimationState == AnimationState.Selectable){
                    yield return null;
                }
                
                // Any other state means a stop was requested, so the loop exits instead of
                // replaying; otherwise the outer while restarts the clip.
                if (this.currentAnimationState != AnimationState.Selectable){
                    yield break;
                }

                
            }
        }

        private IEnumerator PlayStopSelectable(Action callback){            
            if (this.currentAnimationState == AnimationState.NotSelectable){
                if (callback != null){
                    callback();
                }
                yield break;
            }else if (this.currentAnimationState == AnimationState.Selectable){
                // The loop sees StoppingSelectable and exits after its current play rather than
                // replaying.
                this.currentAnimationState = AnimationState.StoppingSelectable;
                yield return null;
            }else if (this.currentAnimationState == AnimationState.StoppingSelectable){
                // もう次のステートになっている
                if (callback != null){
                    callback();
                }

                yield break;
            }

            while(anim.IsPlaying("AreaRingScale")){
                // 別のアニメーションになってたら何もしない
                if (this.currentAnimationState != AnimationState.StoppingSelectable){
                    if (callback != null){
                        callback();
                    }
                    yield break;
                }
                yield return null;
            }

            // Only reached when the clip has ended with the state still StoppingSelectable.
            this.anim.Stop("AreaRingScale");
            this.currentAnimationState = AnimationState.NotSelectable;            

            // Every exit path calls the callback, so a caller gets it once whichever state it
            // started from.
            if (callback != null){
                callback();
            }

            yield break;
        }
    }
}
