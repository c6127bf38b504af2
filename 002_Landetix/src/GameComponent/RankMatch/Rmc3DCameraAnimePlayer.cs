/*
 * Tweens the attached camera's position and field of view toward one of a list of preset points,
 * picked by their index field. Initialize copies the point array into a list. Play then starts a
 * coroutine that looks up the point, waits out an optional delay, and eases the camera each frame
 * from where it stood when Play was called. Only one tween runs at a time, because Play stops the
 * previous coroutine before it starts a new one. A new tween therefore starts from wherever the
 * interrupted one left the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch
{
    [RequireComponent(typeof(Camera))]
    public class Rmc3DCameraAnimePlayer : GameBehaviour
    {
        /// <summary>
        /// Filled lazily by the thisCamera getter, so GetComponent runs only on the first access or
        /// after the cached camera is destroyed.
        /// </summary>
        Camera thisCameraCache;
        Camera thisCamera
        {
            get
            {
                if (thisCameraCache == null)
                {
                    thisCameraCache = GetComponent<Camera>();
                }
                return thisCameraCache;
            }
        }

        /// <summary>
        /// Only Initialize assigns this list, so Initialize must run before Play; otherwise the
        /// lookup in PlayAnimationBody throws inside the coroutine.
        /// </summary>
        List<Rmc3DCameraPoint> camPoints;

        /// <summary>
        /// Holds the running tween so that a later Play can stop it; it is left non-null after the
        /// tween ends, which is harmless because StopCoroutine on a finished routine does nothing.
        /// </summary>
        IEnumerator currentAnimation;


        /// <summary>
        /// Captures the camera's live state as a fresh point each time it is read, with index -1 so
        /// it cannot be mistaken for a preset.
        /// </summary>
        Rmc3DCameraPoint currentPoint
        {
            get
            {
                return new Rmc3DCameraPoint
                {
                    fov = thisCamera.fieldOfView,
                    position = thisCamera.transform.position,
                    index = -1 // どのインデックスでもない
                };
            }
        }

        
        /* ==========================================================================================
         * なんかポイントとかをリストにぶちこむのね
         * ========================================================================================== */
        public void Initialize(Rmc3DCameraPoint[] animationDataArray)
        {
            // Copies the points into a new list, so changes to the caller's array afterwards do
            // not reach this component; a null array throws at Length.
            var cameraPoints = new List<Rmc3DCameraPoint>();
            for (int i = 0; i < animationDataArray.Length; i++)
            {
                cameraPoints.Add(animationDataArray[i]);
            }
            camPoints = cameraPoints;
        }

        
        /* ==========================================================================================
         * こいつでアニメーションを再生するのね？
         * ========================================================================================== */
        public void Play(int index, float duration = 0.3f, float delay = 0f)
        {
            // Stopping first keeps two tweens from writing the camera in the same frame.
            if (currentAnimation != null)
            {
                StopCoroutine(currentAnimation);
                currentAnimation = null;
            }
            // StartCoroutine runs the body right away up to its first yield, so the target lookup
            // and the start snapshot happen inside this Play call.
            currentAnimation = PlayAnimationBody(index, duration, delay);
            StartCoroutine(currentAnimation);
        }

        
        /* ==========================================================================================
         * アニメーションってのをやるbodyのやつね
         * ポイントのインデックスを検索してほんで何が今ターゲットなのかを見るのね
         * ==========================================================================================*/
        IEnumerator PlayAnimationBody(int index, float duration, float delay)
        {
            #region どこを見てるのか
            /* ==========================================================================================
             * かめらのポイントみたいなリスト
             * このリストの中から引数が指定するポイントの情報を抜いて持ってくるのね
             * ========================================================================================== */
            var targetPoint = camPoints.Find(x => x.index == index);
            // List.Find returns the first point whose index matches, or null when none does, so
            // duplicate indices resolve to the earliest entry and an unknown index only logs.
            if (targetPoint == null)
            {
                Debug.LogError(string.Format("camera point index [{0}] is null", index));
                yield break;
            }


            // The start is taken before the delay, so if something else moves the camera during
            // the delay, the tween still begins from the state it had at Play.
            var startPoint = currentPoint;

            /* ==========================================================================================
             * まずはちょろっとdelayさせるのね
             * ========================================================================================== */
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            #endregion

            #region 動く
            #region 動かす時間に入るタイミングを待つ
            float time = 0;

            while (true)
            {
                // A factor of 1 is the fallback for a zero or negative duration: the camera snaps
                // to the target and the loop exits on its first pass without yielding.
                float lerpFactor = 1f;


                if (duration > 0)
                {
                    lerpFactor = time / duration;
                    // Raising the linear factor to the power 1.3 makes the motion start slow and
                    // speed up; for example, with duration 0.3 and time 0.15 the factor is 0.5,
                    // which becomes about 0.406.
                    lerpFactor = Mathf.Pow(lerpFactor, 1.3f);
                }

                // The point is rebuilt from the start and target every frame instead of being
                // stepped forward, so uneven frame times cannot accumulate error.
                var lerpPoint = Rmc3DCameraPoint.Lerp(startPoint, targetPoint, lerpFactor);
                #endregion

                #region  動かす処理/ 動かし終えてたらバイバイするやつ
                /* ==========================================================================================
                 * カメラの位置をlerpや
                 * ========================================================================================== */
                thisCamera.transform.position = lerpPoint.position;

                
                /* ==========================================================================================
                 * カメラの視野角をlerpや
                 * ========================================================================================== */
                thisCamera.fieldOfView = lerpPoint.fov;


                /* ==========================================================================================
                 * さっき時間測ってた定義むじーのやつが時間をいっぱいに使い切ったらバイバイするのね
                 * ========================================================================================== */
                if (time >= duration)
                {
                    // The exit check comes after the camera is written, so the last frame applies
                    // a factor of at least 1 before the loop ends.
                    break;
                }

                /* ==========================================================================================
                 * 補間処理をして動かしつつ時間も進めるのね
                 * ========================================================================================== */
                time += Time.deltaTime;
                // Time advances by the frame delta, so the tween's length follows real time rather
                // than a frame count.
                yield return null;
                #endregion
            }
            #endregion
        }
    }
}
