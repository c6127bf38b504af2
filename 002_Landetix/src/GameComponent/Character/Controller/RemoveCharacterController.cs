/*
 * Drives the remove button on the owned-card screen. It raises Tapped and Press from prefab button
 * callbacks and gives visual feedback by greying out, enlarging or bouncing. GetInitializer has to
 * run before SetGrayOut, because it builds the list of grey-out targets, which holds only the main
 * texture. All the effects are NGUI tweens started on this object or on its targets.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// 所持カード管理画面の外すボタンコントローラです
    /// </summary>
    public class RemoveCharacterController : GameBehaviour
    {
        /// <summary>
        /// メインテクスチャ
        /// </summary>
        [SerializeField]
        private GameObject mainTexture;

        /// <summary>
        /// グレーアウト対象リスト
        /// </summary>
        IList<GameObject> grayOutTargets;

        /// <summary>
        /// タップされた
        /// </summary>
        public event Action<RemoveCharacterController> Tapped = (a) => {};

        /// <summary>
        /// 押した/離した
        /// </summary>
        public event Action<RemoveCharacterController, bool> Press = (a, b) => {};

        /// <summary>
        /// 初期化する
        /// </summary>
        public IEnumerator GetInitializer()
        {
            // Builds the grey-out list, and the coroutine ends right after, so its first step
            // completes initialization.
            SetGrayOutTarget();
            yield break;
        }

        /// <summary>
        /// プレハプのボタンにアタッチするメソッド
        /// </summary>
        public void OnTap()
        {
            Tapped(this);
        }

        /// <summary>
        /// プレハプのボタンにアタッチするメソッド
        /// </summary>
        /// <param name="isDown">true:押した瞬間、false:離した瞬間</param>
        public void OnPress(bool isDown)
        {
            Press(this, isDown);
        }

        /// <summary>
        /// グレーアウトするかをセットする
        /// </summary>
        /// <param name="isGrayOut"></param>
        public void SetGrayOut(bool isGrayOut)
        {
            if (isGrayOut)
            {
                foreach (var t in grayOutTargets)
                {
                    // Entries that were destroyed after the list was built compare equal to null
                    // in Unity and are skipped.
                    if (t == null)
                    {
                        continue;
                    }
                    // Fades to an RGB 140 grey over 0.05 seconds, and the else branch fades back
                    // to full white the same way.
                    TweenColor.Begin(t, 0.05f, new Color32(140, 140, 140, 255));
                }
            }
            else
            {
                foreach (var t in grayOutTargets)
                {
                    if (t == null)
                    {
                        continue;
                    }
                    TweenColor.Begin(t, 0.05f, new Color32(255, 255, 255, 255));
                }
            }
        }

        /// <summary>
        /// 拡大表示するかをセットする
        /// </summary>
        /// <param name="isEnlarged"></param>
        public void SetEnlarged(bool isEnlarged)
        {
            if (isEnlarged)
            {
                // Scales this object to 110 percent in x and y over 0.05 seconds, while z stays at
                // 1.
                TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1.1f, 1.1f, 1f));
            }
            else
            {
                TweenScale.Begin(this.gameObject, 0.05f, new Vector3(1f, 1f, 1f));
            }
        }

        /// <summary>
        /// バウンドさせる
        /// </summary>
        public void Bounce()
        {
            var scale = TweenScale.Begin(gameObject, 0.1f, new Vector3(1.05f, 1.05f, 1f));
            // The curve rises from 0 to 1 at the midpoint and falls back to 0. The object
            // therefore grows toward 1.05 and returns to its starting scale within the 0.1
            // seconds.
            scale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            scale.AddOnFinished(() => {
                Destroy(scale);
            });
        }

        /// <summary>
        /// グレーアウトの対象を指定する
        /// </summary>
        void SetGrayOutTarget()
        {
            grayOutTargets = new List<GameObject>();
            grayOutTargets.Add(mainTexture);
        }
    }
}
