/*
 * Plays the mark shown when a character dies. Initialize registers a finish callback, resets the
 * child sprites and hides the object. Play shows the object and runs PlayMain, which plays the
 * UIPlayTween's open group, waits for the finish flag, calls the caller's callback, waits half a
 * second and then plays the close group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// キャラクターが死んだときのエフェクトです。
    /// </summary>
    public class BattleStatusPartsDeadCross : GameBehaviour
    {
        /// <summary>
        /// 表示のtweenGroup
        /// </summary>
        const int openTweenGroup = 20;

        /// <summary>
        /// 終了のtweenGroup
        /// </summary>
        const int closeTweenGroup = 30;

        /// <summary>
        /// 死んだときに表示するマークやエフェクト用のアニメーション
        /// </summary>
        [SerializeField]
        UIPlayTween deadMarkTween;

        /// <summary>
        /// デッドクロスのフェードアウトが終了しているか
        /// </summary>
        bool isTweenFinished;

        /// <summary>
        /// キャッシュデッドクロスの余白に付けられているスプライト達
        /// </summary>
        List<UIBasicSprite> spritesCache;

        /// <summary>
        /// デッドクロスの余白に付けられているスプライト達
        /// </summary>
        List<UIBasicSprite> sprites
        {
            get
            {
                // Collected once, including inactive children, and reused by later Initialize
                // calls.
                if (spritesCache == null)
                {
                    spritesCache = new List<UIBasicSprite>();
                    UIBasicSprite[] ary = gameObject.GetComponentsInChildren<UIBasicSprite>(true);
                    for (int index = 0; index < ary.Length; ++index)
                    {
                        spritesCache.Add(ary[index]);
                    }
                }
                return spritesCache;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // tweenのコールバック登録
            deadMarkTween.onFinished.Clear();
            // Clearing the list first keeps repeated Initialize calls from stacking
            // OnTweenFinished.
            deadMarkTween.onFinished.Add(new EventDelegate(OnTweenFinished));

            // 各種初期値
            foreach (var sprite in sprites)
            {
                // Sprites are fully opaque but have nothing filled, so nothing shows until
                // fillAmount rises.
                sprite.alpha = 1f;
                sprite.fillAmount = 0f;
            }

            // 最初に非表示
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Also fires for the close group, but only PlayMain's wait reads the flag.
        /// </summary>
        void OnTweenFinished()
        {
            isTweenFinished = true;
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="finishCallback"></param>
        public void Play(Action finishCallback = null)
        {
            // The object is activated before StartCoroutine because Unity cannot start a coroutine
            // on an inactive object.
            gameObject.SetActive(true);

            StartCoroutine(PlayMain(finishCallback));
        }

        IEnumerator PlayMain(Action finishCallback)
        {
            // Reset before playing, so a flag left over from an earlier run does not end the wait
            // at once.
            isTweenFinished = false;

            /// 通常の表示へ
            deadMarkTween.tweenGroup = openTweenGroup;
            deadMarkTween.Play(true);

            while (!isTweenFinished)
            {
                yield return null;
            }

            if (finishCallback != null) {
                finishCallback();
            }

            // The callback runs before this pause, so the caller learns the mark has finished
            // appearing before it fades.
            yield return BattleTapSpeedupUtil.WaitTime(0.5f);

            /// だんだん見えなくする
            deadMarkTween.tweenGroup = closeTweenGroup;
            // PlayMain ends without waiting for the close tween to finish.
            deadMarkTween.Play(true);
        }
    }
}
