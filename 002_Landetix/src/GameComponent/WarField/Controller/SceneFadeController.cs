/*
 * Fades out a screen cover for a war field scene and then removes it. Initialize must run first to
 * find the child UITexture and set its alpha; FadeIn then tweens that alpha from 1 to 0 with
 * iTween and, when done, runs the callback and destroys this GameObject.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 戦場のシーン遷移時のフェードイン、フェードアウトを制御する
/// </summary>
namespace Landetix.GameComponent.WarField.Controller
{
    public class SceneFadeController : GameBehaviour
    {
        [SerializeField]
        float fadeDuration = 0.5f;

        UITexture texture;

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="alpha">画面の不透明度</param>
        public void Initialize(float alpha)
        {
            this.texture = GetComponentInChildren<UITexture>();
            this.texture.alpha = alpha;
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        /// <param name="callback">完了後に呼ばれるメソッド</param>
        public IEnumerator FadeIn(Action callback)
        {
            Action<float> onUpdate = (val) =>
            {
                texture.alpha = val;
            };

            Action onComplete = () =>
            {
                if (callback != null)
                {
                    callback();
                }

                Destroy(gameObject);
            };

            // The coroutine ends right after starting the tween, so yielding on it does not wait
            // for the fade; completion is signalled only through callback. The tween starts at 1
            // whatever alpha Initialize set.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "easetype", iTween.EaseType.easeOutCubic,
                "time", fadeDuration,
                "onupdate", onUpdate,
                "oncomplete", onComplete
                ));

            yield break;
        }
    }
}
