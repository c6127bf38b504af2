/*
 * Plays a cut-in animation on this object's AnimatorData and reports its end through a callback.
 * Initialize sets whether skipping is allowed. Play starts a coroutine that clears the skip flag,
 * plays the take named by TakeName and polls each frame until the animation stops or Skip has set
 * the flag, then runs the callback. Subclasses can override the routine or the click hook, attach
 * UI particles with Load2DParticle, and schedule delayed actions with Wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MateAnimatorExt;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// カットイン演出のコントローラ基底。
    /// </summary>
    public abstract class CutInControllerBase : GameBehaviour, ICutInController
    {
        /// <summary>
        /// Default take played unless another name is assigned through TakeName.
        /// </summary>
        private string takeName = "Take1";

        public string TakeName
        {
            get { return takeName; }
            set { takeName = value; }
        }

        protected AnimatorData AnimData;

        #region フィールド

        private bool canSkip;

        private bool isSkipped;

        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="canSkip"></param>
        public virtual void Initialize(bool canSkip = false)
        {
            this.canSkip = canSkip;
        }

        public virtual void Play(Action callback)
        {
            StartCoroutine(GetPlayRoutine(callback));
        }

        protected virtual IEnumerator GetPlayRoutine(Action callback)
        {
            // Reset on each play so a skip from an earlier cut-in does not end this one at once.
            isSkipped = false;

            // アニメーション取得
            AnimData = gameObject.GetComponent<AnimatorData>();

            // カットインアニメーション再生
            AnimData.Play(TakeName, false);
            // Skip only ends this wait; nothing here stops the animation, and the callback runs
            // both on a natural finish and on a skip.
            while (AnimData.isPlaying && !isSkipped)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        public virtual void OnClickCutIn()
        {
        }

        /// <summary>
        /// スキップ
        /// </summary>
        protected void Skip()
        {
            // Ignored unless Initialize was called with true, since canSkip defaults to false.
            if (canSkip)
            {
                isSkipped = true;
            }
        }

        /// <summary>
        /// 2DUIパーティクルプレハブ読み込み
        /// </summary>
        /// <param name="prefabPath"></param>
        protected void Load2DParticle(string prefabPath, GameObject parentGameObject)
        {
            int layerIndex = LayerMask.NameToLayer("2DUI");
            GameObject particlePrefab = Resources.Load<GameObject>(prefabPath);
            GameObject particleChildGameObject = NGUITools.AddChild(parentGameObject, particlePrefab);
            NGUITools.SetLayer(particleChildGameObject, layerIndex);
            particleChildGameObject.name = "Particle";
        }

        public void Wait(float duration, Action callback)
        {
            StartCoroutine(WaitRoutine(duration, callback));
        }

        private IEnumerator WaitRoutine(float duration, Action callback)
        {
            yield return new WaitForSeconds(duration);

            if (callback != null)
            {
                callback();
            }
        }

    }
}
